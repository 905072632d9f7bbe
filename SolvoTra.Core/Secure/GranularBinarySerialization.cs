/*
 * Turns a ramp into a grain packet. The packet holds a file header (ID, grain count, frequency
 * range, duration, rate, control data), a block of per-grain headers, and a sample file. In the
 * sample file, each grain is resized to one period at its own frequency and all grains are joined
 * in order. Format stores the ramp and its grains in this object, and the properties at the bottom
 * read that state, so Format must run first. Offsets in the header are filled in later by
 * reference handlers, each of which receives its write position and returns the bytes to place
 * there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SolvoTra.Core.Wave;
using SolvoTra.Wrappers;
using SolvoTra.Core.Process;
using SolvoTra.Core.Data;
using SolvoTra.Process;
using EvriTec.Core;
using EvriTec.Core.Services;
using SolvoTra.Managed;

namespace SolvoTra.Core.Secure
{
	public class GranularBinarySerialization : SerializableHeader
	{
		private Ramp Ramp { get; set; }

		public List<AdjustedGrain> AdjustedGrains;

		/// <summary>
		/// Returns the bytes of the packet built by Format, using the base class's Serialize.
		/// </summary>
		public byte[] Serialize(Ramp ramp, CreateProperties properties, GranularModelControlData controlData = null)
		{
			Packet<GrainFileHeader> packet = Format(ramp, properties, controlData);

			Serialize(packet, properties);

			return Serialize(packet, properties);
		}

		public Packet<GrainFileHeader> Format(Ramp ramp, CreateProperties properties, GranularModelControlData controlData = null)
		{
			Ramp = ramp;
			AdjustedGrains = GrainAdjustment.InitializeAllGrains(ramp);

            Packet<GrainFileHeader> packet = new Packet<GrainFileHeader>();

			// Must run before the grain-header loop, because it sets SamplesExported on every
			// grain.
			Packet<SampleFile> sampleFilePacket = PrepareWaveFilePitchCorrecting(properties);

			var minimumFrequency = AdjustedGrains.First().Frequency;
			var maximumFrequency = AdjustedGrains.Last().Frequency;

			// For a non-accelerating ramp the first grain is the highest, so the two values are
			// swapped.
			if (Ramp.IsAccelerating == false)
			{
				var secondMax = maximumFrequency;
				maximumFrequency = minimumFrequency;
				minimumFrequency = secondMax;
			}

			if(controlData == null)
			{
				controlData = new GranularModelControlData();
			}

			// Calculate greatest Crossfade for this Ramp.
			int maxInterGrainCrossingPointInSamples = 0;
			// The crossfade bound is the exported size of the last grain when accelerating, or the
			// first grain otherwise, minus 5 samples.
			if(Ramp.IsAccelerating)
			{
				maxInterGrainCrossingPointInSamples = AdjustedGrains.Last().SamplesExported - 5;
			}
			else
			{
				maxInterGrainCrossingPointInSamples = AdjustedGrains.First().SamplesExported - 5;
			}


			// The duration can only be shortened here, and the change is made on the caller's
			// control data object.
			if(maxInterGrainCrossingPointInSamples < controlData.CrossfadeDuration)
			{
				controlData.CrossfadeDuration = maxInterGrainCrossingPointInSamples;
				Logging.Instance.Debug("Crossfade was adjusted to:" + maxInterGrainCrossingPointInSamples);
			}

			GrainFileHeader GrainFileHeader = new GrainFileHeader();

			GrainFileHeader.ID = "GRN1";
			GrainFileHeader.EndianStatus = 1;
			GrainFileHeader.NumberOfGrains = AdjustedGrains.Count;
			GrainFileHeader.RampType = Ramp.PlayerType;
			GrainFileHeader.MinFrequency = minimumFrequency;
			GrainFileHeader.MaxFrequency = maximumFrequency;
			GrainFileHeader.Duration = Ramp.Duration;
			GrainFileHeader.SamplingRate = properties.SamplingRate;
			GrainFileHeader.ControlData = controlData;
			GrainFileHeader.Version = GrainFileHeader.VERSION;

			// The sample packet's existing references are moved to the front of this packet and
			// then cleared from it.
			packet.References.AddRange(sampleFilePacket.References);
			sampleFilePacket.References.Clear();

			var grainIndex = 0;
			var waveIndex = 0;

			// Grain indices are written as 16-bit values; too many grains aborts Format.
			if(AdjustedGrains.Count> ushort.MaxValue)
			{
				throw new Exception("Too many grains for UInt16");
			}

			MemoryStream memory = new MemoryStream();
			EndianBinaryWriter binaryWriter = new EndianBinaryWriter(memory, false);

			var grainHeader = new List<GrainHeader>();
			foreach (var resultGrain in AdjustedGrains)
			{
				GrainHeader header = new GrainHeader();
				header.Index = (ushort) grainIndex++;
				header.SizeOfGrain = (ushort) resultGrain.SamplesExported;
				header.Frequency = resultGrain.Frequency;
				// The offset is the running sum of exported sizes. This matches the order in which
				// PrepareWaveFilePitchCorrecting joins the grains into the sample file.
				header.OffsetIntoWav = waveIndex;
				
				if(resultGrain.SamplesExported > ushort.MaxValue)
				{
					throw new Exception("Too many samples for Uint16");
				}

				waveIndex += resultGrain.SamplesExported;
				header.Serialize(binaryWriter.BinaryWriter);
			}

			memory.Close();
			binaryWriter.Close();
			// MemoryStream.ToArray still returns the data after the stream is closed.
			var pGrains = memory.ToArray();

			packet.MetaData = GrainFileHeader;
			packet.References.Add(new Reference()
			{
				MetaDataPriority = BinaryDataPriority.MetaData,
				Handler = (uint position) =>
				{
					// Records where the grain-header block lands in the output.
					GrainFileHeader.pGrainsOffset = position;
					return pGrains;
				}
			});

			packet.References.Add(new Reference()
			{
				MetaDataPriority = BinaryDataPriority.Boundary,
				Handler = (uint position) =>
				{
					// The boundary reference writes no bytes; it only records its position as the
					// metadata size.
					GrainFileHeader.MetaDataSize = position;
					return new byte[0];
				}
			});

			packet.References.Add(new Reference()
			{
				MetaDataPriority = BinaryDataPriority.MetaData,
				Handler = (uint position) =>
				{
					GrainFileHeader.SampleFileOffset = position;
					// The sample file is serialized only when this handler runs, at its write
					// position.
					var sWaveFile = Serialize(sampleFilePacket, properties);
					return sWaveFile;
				}
			});

			packet.References.AddRange(sampleFilePacket.References);

			return packet;
		}

		private Packet<SampleFile> PrepareWaveFilePitchCorrecting(CreateProperties properties)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(Constants.RampCacheVersion).Append(":").Append(Ramp.Options.CoherancyEnabled.ToString())
				.Append(":")
				.Append(Ramp.Options.CoherencyFactor)
				.Append(":")
				.Append(Constants.kDefaultCoherencyHarmonic);
			
			// The key string combines the cache version with the coherency settings. If any of
			// them changes, the hash differs and every cached resampled grain is dropped.
			int currentHash = (int) Obfuscation.HashFromString(builder.ToString());
			
			if(Ramp.CacheVersion != currentHash)
			{
				// Invalidate Cache
				Ramp.MultiChannelCache.Clear();
				Ramp.CacheVersion = currentHash;
			}


			int upperSampleCount = 0;

			var waveDataList = new List<WaveData>();

			Complex[][] complexArray = null;

			foreach(var grain in AdjustedGrains)
			{
				WaveData waveData = null;

				// Example: a 48000 Hz rate and a 120 Hz grain give 400 samples, one period.
				float singleSampleDuration = (float)properties.SamplingRate / grain.Frequency;
				
				var externalSamples = Math.Round(singleSampleDuration, MidpointRounding.AwayFromZero);
				int internalSamples = (int)externalSamples;

				grain.SamplesExported = internalSamples;

                // Cached waves are keyed by original size, target size and start index. A grain
                // repeated with the same key reuses the stored wave.
                if (!Ramp.MultiChannelCache.TryGetValue(new ResampledGrain { OriginalSize = grain.Grain.Size, Size = internalSamples, WavIndex = grain.Grain.StartIndex }, out waveData))
                {
                    if (Ramp.Options.CoherancyEnabled)
                    {
                        var subWaveData = Core.Wave.WaveData.Subset(Ramp.WaveData, grain.Grain.StartIndex, grain.Grain.StartIndex + grain.Grain.Size);

                        // complexArray is passed by ref, so a buffer made for one grain is reused
                        // by the next.
                        SpectralReconstruction.Reconstruct(subWaveData, ref complexArray, properties.WindowSize, Constants.kDefaultCoherencyHarmonic, Ramp.Options.CoherencyFactor, properties.SamplingRate, internalSamples, out waveData);
                    }
                    else
                    {
                        RePitching.WritePitchAdjusted(Ramp.WaveData, grain.Grain.StartIndex, grain.Grain.Size, internalSamples, out waveData);
                    }

                    Ramp.MultiChannelCache.Add(new ResampledGrain { OriginalSize = grain.Grain.Size, Size = internalSamples, WavIndex = grain.Grain.StartIndex }, waveData);
                }

				upperSampleCount += waveData.Length;

				waveDataList.Add(waveData);
			}

			var outputWaveFile = WaveData.Construct(Ramp.Channels, upperSampleCount, properties.SamplingRate);

			int tempIndex = 0;

			foreach(var waveData in waveDataList)
			{
				for(int index = 0; index < waveData.Length; index++)
				{
					for(int channel = 0; channel < Ramp.Channels; channel++)
					{
						// Grains are copied back to back, in list order, across all of the ramp's
						// channels.
						outputWaveFile[channel][tempIndex] = waveData[channel][index];
					}

					tempIndex++;
				}
			}

			SampleSerialization sampleSerialization = new SampleSerialization();
			var sampleFilePacket = sampleSerialization.Format(outputWaveFile, properties);

			return sampleFilePacket;
		}

		public float StartTime
		{
			get
			{
				// The start time in seconds is the first grain's start index divided by the ramp's
				// sample rate.
				return AdjustedGrains.First().Grain.StartIndex / (float)Ramp.SampleingRate;
			}
		}

		public float EndTime
		{
			get
			{
				return (AdjustedGrains.Last().Grain.StartIndex + AdjustedGrains.Last().Grain.Size) / (float)Ramp.SampleingRate;
			}
		}

		public float MaxFrequency
		{
			get
			{
				// Uses this object's IsAccelerating, derived from the grains, not
				// Ramp.IsAccelerating.
				if (IsAccelerating)
				{
					return AdjustedGrains.Last().Frequency;
				}
				else
				{
					return AdjustedGrains.First().Frequency;
				}
			}
		}

		public float MinFrequency
		{
			get
			{
				if (IsAccelerating == false)
				{
					return this.AdjustedGrains.Last().Frequency;
				}
				else
				{
					return this.AdjustedGrains.First().Frequency;
				}
			}
		}

		public float StartFrequency { get { return AdjustedGrains.First().Frequency; } }
		public float EndFrequency { get { return AdjustedGrains.Last().Frequency; } }
		public bool IsAccelerating
		{
			get
			{
				// A ramp counts as accelerating when its first grain's frequency is below its
				// last; equal frequencies count as not accelerating.
				return AdjustedGrains.First().Frequency < AdjustedGrains.Last().Frequency;
			}
		}
	}
}
