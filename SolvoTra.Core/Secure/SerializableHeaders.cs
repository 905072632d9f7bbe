/*
 * Turns models and samples into Packet objects: a header object (MetaData) plus a list of
 * Reference entries. Each entry's Handler receives a position, records it in a header field such
 * as an offset or a size, and returns the bytes that belong there. AccelDecelModelSerialization
 * nests the packets of the grain ramps and the idle sample. It moves their references into its own
 * list and clears them from the sub-packets, then adds entries that serialize each sub-packet and
 * store its offset. SampleSerialization resamples and ADPCM-encodes the audio.
 * SampleBankSerialization writes a small bank header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvoTra.Wrappers;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using SolvoTra.Managed;
using SolvoTra.Process;
using System.IO;

namespace SolvoTra.Core.Secure
{
    /// <summary>
    /// With MetaDataOnly set, SampleSerialization stores an offset of 0 and writes no compressed
    /// bytes. QualityFactor defaults to 10 but is not read in these files.
    /// </summary>
    public struct CreateProperties
    {
        public bool MetaDataOnly;
        public int SamplingRate;
        public int WindowSize;
        public float QualityFactor;

        public static CreateProperties Default()
        {
            return new CreateProperties
            {
                MetaDataOnly = false,
                SamplingRate = Constants.KDefaultSamplingRate,
                WindowSize = Constants.KDefaultWindowSize,
                QualityFactor = 10f,
            };
        }
    }

    public class AccelDecelModelSerialization : SerializableHeader
    {
        public Packet<AccelDecelModelFileHeader> Format(Model model, CreateProperties properties)
        {
            var packet = new Packet<AccelDecelModelFileHeader>();

            // An accel ramp is required, and any decel ramp or idle loop must have the same
            // channel count as the accel ramp; otherwise an exception is thrown.
            if (model.AccelRamp == null) throw new Exception("You must have an accel ramp assigned");
            if (model.DecelRamp != null && (model.DecelRamp.Channels != model.AccelRamp.Channels)) throw new Exception("Channels of decel don't match accel.");
            if (model.IdleLoop != null && (model.IdleLoop.Channels != model.AccelRamp.Channels)) throw new Exception("Channels of idle don't match accel.");

            int flags = 0;
            if (model.DecelRamp != null) flags = 1;
            if (model.IdleLoop != null) flags |= 2;

            var meta = new AccelDecelModelFileHeader()
            {
                ID = "ADM2",
                mModelControlData = model.AccelDecelModelControlData,
                mVehiclePhysicsControlData = model.VehiclePhysicsControlData,
                mEngineSimulationControlData = model.EngineSimulationControlData,
                EndianStatus = 1,
                Version = AccelDecelModelFileHeader.VERSION,
                Channels = (uint)model.AccelRamp.Channels
            };

            var accelData = (new GranularBinarySerialization()).Format(model.AccelRamp, properties);
            // The nested references are moved into this packet's list and then cleared, so each
            // one appears once, in this list only.
            packet.References.AddRange(accelData.References); accelData.References.Clear();
            Packet<GrainFileHeader> decelData = null;
            if (model.DecelRamp != null)
            {
                decelData = (new GranularBinarySerialization()).Format(model.DecelRamp, properties);
                packet.References.AddRange(decelData.References); decelData.References.Clear();
                // The handler captures decelData and meta. When it runs, it stores its position as
                // DecelRampOffset and returns the serialized decel packet.
                packet.References.Add(new Reference
                                          {
                                              MetaDataPriority = BinaryDataPriority.MetaData,
                                              Handler =
                                                  (position) =>
                                                      {
                                                          meta.DecelRampOffset = position;
                                                          return Serialize(decelData, properties);
                                                      }
                                          });
            }

            if (model.IdleLoop != null)
            {
                var idleData = (new SampleSerialization()).Format(model.IdleLoop, properties);
                packet.References.AddRange(idleData.References); idleData.References.Clear();
                packet.References.Add(new Reference
                                          {
                                              MetaDataPriority = BinaryDataPriority.MetaData,
                                              Handler =
                                                  (position) =>
                                                      {
                                                          meta.IdleSampleFileOffset = position;
                                                          return Serialize(idleData, properties);
                                                      }
                                          });
            }

            // This Boundary entry writes no bytes. It only records its position as MetaDataSize.
            // It is added after the decel and idle entries and before the accel entry.
            packet.References.Add(new Reference
                                      {
                                          MetaDataPriority = BinaryDataPriority.Boundary,
                                          Handler =
                                              (position) =>
                                                  {
                                                      meta.MetaDataSize = position;
                                                      return new byte[0];
                                                  }
                                      });
            // The accel ramp's entry is the last one added, and it records AccelRampOffset.
            packet.References.Add(new Reference
                                      {
                                          MetaDataPriority = BinaryDataPriority.MetaData,
                                          Handler =
                                              (position) =>
                                                  {
                                                      meta.AccelRampOffset = position;
                                                      return Serialize(accelData, properties);
                                                  }
                                      });

            packet.MetaData = meta;

            return packet;
        }

        /// <summary>
        /// Builds the packet with Format and returns its serialized bytes.
        /// </summary>
        public byte[] Serialize(Model model, CreateProperties properties)
        {
            var packet = Format(model, properties);
            Serialize(packet, properties);
            return Serialize(packet, properties);
        }
    }

    /// <summary>
    /// Writes the "BNK1" tag, the number of waves, a zero, and then one zero for each wave. With 3
    /// waves this gives 4 + 4 + 4 + 12 = 24 bytes.
    /// </summary>
    public class SampleBankSerialization
    {
        public byte[] Serialize(WaveData[] waveData, CreateProperties properties)
        {
            MemoryStream ms = new MemoryStream();
            var writer = new EndianBinaryWriter(ms, false);

            // Yes, this serialization isn't very smart for wierd use cases, but hey, for now it limits us
            writer.WriteBytes("BNK1".ToCharArray().Select(x => (byte)x).ToArray());
            writer.WriteInt32(waveData.Length);
            writer.WriteInt32(0);
            foreach (var wd in waveData) writer.WriteInt32(0);
            foreach (var wd in waveData)
            {
                var ss = new SampleSerialization();
            }

            // The bytes are copied out with ToArray before the stream and writer are closed.
            var result = ms.ToArray();
            ms.Dispose();
            writer.Close();
            return result;
        }
    }

    public class SampleSerialization
    {
        /// <summary>
        /// Audio whose rate differs from properties.SamplingRate is resampled first, so SampleRate
        /// and DataLength in the header describe the resampled data. All channels are ADPCM-encoded
        /// even when MetaDataOnly is set.
        /// </summary>
        public Packet<SampleFile> Format(WaveData waveData, CreateProperties properties)
        {
            if (waveData.SampleRate != properties.SamplingRate)
                waveData = WaveData.Resample(waveData, properties.SamplingRate);

            byte[] compressedData;
            ADPCMEncoder.EncodeMultiChannel(waveData.MultiChannelData, out compressedData);

            var meta = new SampleFile()
            {
                ID = "SMP1",
                SampleRate = properties.SamplingRate,
                CompressedDataLength = compressedData.Length,
                DataLength = waveData.Length,
                Version = SampleFile.VERSION,
                Channels = (ushort)waveData.Channels,
            };

            var packet = new Packet<SampleFile>();
            packet.MetaData = meta;

            if (properties.MetaDataOnly == false)
            {
                // The handler records where the compressed block lands as pCompressedDataOffset
                // and returns the compressed bytes.
                packet.References.Add(new Reference
                {
                    MetaDataPriority = BinaryDataPriority.Excluded,
                    Handler = (position) =>
                    {
                        meta.pCompressedDataOffset = position;
                        return compressedData;
                    }
                });
            }
            else
            {
                packet.References.Add(new Reference
                {
                    MetaDataPriority = BinaryDataPriority.Excluded,
                    Handler = (position) =>
                    {
                        // In metadata-only mode there is always exactly one reference, but it
                        // returns no bytes and sets the offset to 0.
                        meta.pCompressedDataOffset = 0;
                        return new byte[0];
                    }
                });
            }


            return packet;
        }
    }

}
