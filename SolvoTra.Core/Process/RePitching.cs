/*
 * Provides sample-level helpers for re-pitching grains. They cover copying a slice of a wave and
 * resizing it to a target sample count by linear interpolation, and turning a frequency into a
 * period length in samples. They also do crossfade and gain math on samples.
 * WritePitchAdjustedWithCrossfade combines these to produce a grain body one target period long,
 * plus a resized lead-in segment used for crossfading.
 */
using System;
using System.Collections.Generic;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;

namespace SolvoTra.Core.Process
{
	public static class RePitching
	{
		/// <summary>
		/// Copies count samples from startIndex on every channel and resizes them to
		/// samplesToExport. Equal counts skip resampling. startIndex + count must lie inside the
		/// source data.
		/// </summary>
		public static void WritePitchAdjusted(WaveData inWaveData, int startIndex, int count, int samplesToExport, out WaveData waveData)
		{
			var outFloats = new List<float[]>();

			for (int channel = 0; channel < inWaveData.Channels; channel++)
			{
				var inWaveDataCount = new float[count];
				for (int i = 0; i < count; i++)
				{
					inWaveDataCount[i] = inWaveData[channel][startIndex + i];
				}

				float[] outSamples;
				if (samplesToExport == count)
				{
					outSamples = inWaveDataCount;
				}
				else
				{
					outSamples = Process(inWaveDataCount, samplesToExport);
				}

				outFloats.Add(outSamples);
			}

			waveData = new WaveData(inWaveData.Name, outFloats.ToArray(), inWaveData.SampleRate);
		}

		/// <summary>
		/// Linear-interpolation resampler; output position index maps to (inputLength - 1) * index /
		/// samplesToExport, so index + 1 never reaches past the end.
		/// </summary>
		public static float[] Process(float[] inWaveData, int samplesToExport)
		{
			int inputLength = inWaveData.Length;
			var outSamples = new float[samplesToExport];
			if (samplesToExport == inputLength)
			{
				for (int index = 0; index < inputLength; ++index)
				{
					outSamples[index] = inWaveData[index];
				}
				return outSamples;
			}

			for (int index = 0; index < samplesToExport; ++index)
			{
				// Example: inputLength 5, samplesToExport 8, index 3. Then fraction is 0.375,
				// position is 1.5 and i is 1, so the output lies halfway between samples 1 and 2.
				var fraction = (double)index / samplesToExport;
				var position = (inputLength - 1) * fraction;
				var i = (int)position;
				var before = (double)inWaveData[i];
				var after = (double)inWaveData[i + 1];
				// IEEERemainder returns a value in [-0.5, 0.5]. When it is negative, the
				// fractional part is above 0.5, so the value is recomputed on position - 0.5 and
				// shifted back up. For example, 1.7 gives -0.3, then 0.2 + 0.5 = 0.7.
				var y = Math.IEEERemainder(position, 1.0);
				if (y < 0.0)
				{
					y = Math.IEEERemainder(position - 0.5, 1.0);
					y += 0.5;
				}
				outSamples[index] = (float)((after - before) * y + before);
			}
			return outSamples;
		}

		/// <summary>
		/// Returns one period of the frequency in samples, rounded half away from zero: 48000 / 440
		/// = 109.09, which gives 109.
		/// </summary>
		public static int ConvertSamplesToExport(int sampleRate, float frequency)
		{
			var singleSampleDuration = sampleRate / frequency;
			var externalSamples = Math.Round(singleSampleDuration, MidpointRounding.AwayFromZero);
			var internalSamples = (int)externalSamples;

			return internalSamples;
		}

		/// <summary>
		/// Only scales the two values; the caller adds them afterwards, as AddCrossFade does.
		/// </summary>
		public static void LinearCrossfade(ref float TOut, ref float TIn, float T)
		{
			TOut = TOut * (1 - T);
			TIn = TIn * T;
		}

		/// <summary>
		/// Returns the blended value directly: T = 0 gives TOut and T = 1 gives TIn.
		/// </summary>
		public static float LinearCrossfade(float TOut, float TIn, float T)
		{
			return (TIn - TOut) * T + TOut;
		}


		/// <summary>
		/// Scales the array in place.
		/// </summary>
		public static void Gain(float[] data, float volume)
		{
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = data[i] * volume;
			}
		}

		/// <summary>
		/// Uses cosine and sine gains, whose squares sum to 1, so the summed power stays constant
		/// across the fade.
		/// </summary>
		public static void EqualPowerCrossfade(ref float TOut, ref float TIn, float T)
		{
			var cos = (float)Math.Cos(Math.PI / 2 * T);
			var sin = (float)Math.Sin(Math.PI / 2 * T);

			TOut = TOut * cos;
			TIn = TIn * sin;
		}

		/// <summary>
		/// The body becomes one period at the target frequency: 48000 / (1.2 × 100) = 400 samples.
		/// The crossfade segment is the KCrossfadeSamples samples just before the grain, resized to
		/// pitch × KCrossfadeSamples. The grain's StartIndex must therefore be at least
		/// KCrossfadeSamples.
		/// </summary>
		public static void WritePitchAdjustedWithCrossfade(AdjustedGrain grainResult, float pitch, WaveData inWaveData, out WaveData waveData, out WaveData crossFadeInPortion)
		{
			var samplesToExport = (int)Math.Round(inWaveData.SampleRate / (pitch * grainResult.Frequency), MidpointRounding.AwayFromZero);

			WritePitchAdjusted(inWaveData, grainResult.Grain.StartIndex, grainResult.Grain.Size, samplesToExport, out waveData);

			samplesToExport = (int)Math.Round(pitch * Constants.KCrossfadeSamples, MidpointRounding.AwayFromZero);
			WritePitchAdjusted(inWaveData, grainResult.Grain.StartIndex - Constants.KCrossfadeSamples, Constants.KCrossfadeSamples, samplesToExport, out crossFadeInPortion);
		}
	}
}
