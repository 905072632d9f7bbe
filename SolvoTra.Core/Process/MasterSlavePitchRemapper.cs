/*
 * Aligns the grains of one master ramp and several slave ramps by frequency, then writes one
 * re-pitched wave file per ramp. ExportRemappedFiles builds a grain list per ramp, puts the
 * master's list first, and passes the lists to Process. Process walks a shared index array over
 * all lists and emits rows, each holding one cloned grain per ramp plus a target frequency.
 * WriteOutWaveFile then gives ramp i column i of those rows, re-pitches each grain to its row's
 * frequency and joins the grains with crossfades. Failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using SolvoTra.Process;
using Unity;
using NLog;

namespace SolvoTra.Core.Process
{
	public class MasterSlavePitchRemapper
	{
		/// <summary>
		/// Unity's Dependency attribute fills this property on resolve, so an instance made with
		/// plain new has no logger and its catch blocks would throw.
		/// </summary>
		[Dependency]
		public Logger Logger { get; set; }

		public void ExportRemappedFiles(Ramp rampMaster, Ramp[] rampSlaves, string remapFolder, bool clipEdgesWithRemapper)
		{
			try
			{
				var grains = GrainAdjustment.InitializeAllGrains(rampMaster);
				// Lists of non-accelerating ramps are reversed so every list is walked in the
				// order Process assumes, where its forward searches expect frequency to rise with
				// the index.
				if (rampMaster.IsAccelerating == false)
				{
					grains.Reverse();
				}

				var grainsSlaves = new List<List<AdjustedGrain>>();
				foreach (var ramp in rampSlaves)
				{
					List<AdjustedGrain> grain = GrainAdjustment.InitializeAllGrains(ramp);
					grainsSlaves.Add(grain);

					// Reversing after Add still takes effect, because grainsSlaves holds the same
					// list object.
					if (ramp.IsAccelerating == false)
					{
						grain.Reverse();
					}
				}

				// Process treats list 0 as the master, so the master must come first here and in
				// listRamps, whose order WriteOutWaveFile pairs with the result columns.
				var listGrains = new List<List<AdjustedGrain>> { grains };
				listGrains.AddRange(grainsSlaves);

				var listRamps = new List<Ramp> { rampMaster };
				listRamps.AddRange(rampSlaves);

				var results = Process(listGrains, clipEdgesWithRemapper);

				WriteOutWaveFile(listRamps.ToArray(), results, remapFolder);
			}
			catch (Exception exception)
			{
				// Any exception ends the export here, so ramps after the failing step get no file.
				Logger.LogException(LogLevel.Error, "Failed to export remapped file.", exception);
			}
		}

		private bool FirstIndexNotAtEnd(int[] indecies, List<List<AdjustedGrain>> grains)
		{
			for (int i = 0; i < indecies.Length; i++)
			{
				if (indecies[i] > grains[i].Count)
				{
					return false;
				}
			}

			return true;
		}

		private int CurrentWorkingIndex(int[] indecies, List<List<AdjustedGrain>> grains)
		{
			for (int i = 0; i < indecies.Length; i++)
			{
				if (indecies[i] != grains[i].Count)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Compares the grain at each list's current index; the strict less-than keeps the earlier
		/// list on ties, so the master wins a tie. With no lists it returns (-1, float.MaxValue).
		/// </summary>
		private Tuple<int, float> MinimumFrequencyIndex(int[] indecies, List<List<AdjustedGrain>> grains)
		{
			float min = float.MaxValue;
			int minIndex = -1;
			for (int i = 0; i < indecies.Length; i++)
			{
				float freq = grains[i][indecies[i]].Frequency;
				if (freq < min)
				{
					min = freq;
					minIndex = i;
				}
			}

			return new Tuple<int, float>(minIndex, min);
		}

		/// <summary>
		/// Ignores the current indices and compares each list's last grain; ties again keep the
		/// earlier list.
		/// </summary>
		private Tuple<int, float> MaxFrequencyIndex(int[] indecies, List<List<AdjustedGrain>> grains)
		{
			float max = float.MinValue;
			int maxIndex = -1;
			for (int i = 0; i < indecies.Length; i++)
			{
				float freq = grains[i][grains[i].Count - 1].Frequency;
				if (freq > max)
				{
					max = freq;
					maxIndex = i;
				}
			}

			return new Tuple<int, float>(maxIndex, max);
		}

		/// <summary>
		/// Moves each index forward while its grain is below freq, but never past the last grain.
		/// For example, with frequencies 100, 110, 120 and freq 115, the index stops at 2; with
		/// freq 200 it also stops at 2.
		/// </summary>
		private void IncrementIndeciesToFreq(int[] indecies, List<List<AdjustedGrain>> grains, float freq)
		{
			for (int i = 0; i < indecies.Length; i++)
			{
				while (indecies[i] < grains[i].Count - 1 && grains[i][indecies[i]].Frequency < freq)
				{
					indecies[i]++;
				}
			}
		}

		/// <summary>
		/// Builds rows in three phases. First, leading rows come from the slave that starts lowest.
		/// Then one row is made per master grain. Last, trailing rows come from the list that ends
		/// highest. Each row's grains are clones, so changes in later steps cannot touch the input
		/// lists.
		/// </summary>
		protected virtual List<Tuple<AdjustedGrain[], float>> Process(List<List<AdjustedGrain>> grains, bool clipEdges = false)
		{
			List<Tuple<AdjustedGrain[], float>> results = new List<Tuple<AdjustedGrain[], float>>();

			// All indices start at 0, so the next call compares the first grain of each list.
			int[] indecies = new int[grains.Count];
			var startingFrequency = MinimumFrequencyIndex(indecies, grains);

			/* 
			 * First we need to skip ahead to the point of grain one for every
			 * file.  This is so match starting times of grain one.
			 */
			if (clipEdges)
			{
				// In clip mode every list jumps to the master's first frequency, and the lead-in
				// and tail loops are disabled by their !clipEdges tests.
				IncrementIndeciesToFreq(indecies, grains, grains[0][0].Frequency);
			}


			// Emits rows for the slave with the lowest starting grain until the master's first
			// frequency is reached or the slave is on its last grain.
			while (!clipEdges && startingFrequency.Item1 != 0 && indecies[startingFrequency.Item1] < grains[startingFrequency.Item1].Count - 1 && grains[0][indecies[0]].Frequency > grains[startingFrequency.Item1][indecies[startingFrequency.Item1]].Frequency)
			{
				// The row frequency is the lowest slave's current grain. The master's index stays
				// at 0, because its first grain is above this frequency. Example: master 100, 110
				// and slave 90, 100, 110, 120. This loop emits one row at 90 Hz, and stops once
				// the slave reaches 100.
				var freq = grains[startingFrequency.Item1][indecies[startingFrequency.Item1]].Frequency;
				IncrementIndeciesToFreq(indecies, grains, freq);

				var grainList = new AdjustedGrain[grains.Count];
				for (int i = 0; i < grains.Count; i++)
				{
					grainList[i] = (AdjustedGrain)grains[i][indecies[i]].Clone();
				}

				var tuple = new Tuple<AdjustedGrain[], float>(grainList, freq);
				results.Add(tuple);
				// The lowest slave is advanced by hand, because IncrementIndeciesToFreq only moves
				// lists whose grain is below freq.
				indecies[startingFrequency.Item1]++;
			}

			// The do-while always emits at least one row, reading grains[0][0], so the master list
			// must not be empty. In the example it emits rows at 100 Hz and 110 Hz.
			do
			{
				var freq = grains[0][indecies[0]].Frequency;
				IncrementIndeciesToFreq(indecies, grains, freq);

				var grainList = new AdjustedGrain[grains.Count];
				for (int i = 0; i < grains.Count; i++)
				{
					grainList[i] = (AdjustedGrain)grains[i][indecies[i]].Clone();
				}

				var tuple = new Tuple<AdjustedGrain[], float>(grainList, freq);
				results.Add(tuple);
				indecies[0]++;
			} while (indecies[0] < grains[0].Count);

			// Puts the master's index back on its last grain, so later calls to
			// IncrementIndeciesToFreq and the clone loop read a valid element.
			indecies[0]--;


			Tuple<int, float> largestFrequency = MaxFrequencyIndex(indecies, grains);
			// This loop runs until that list's index passes its end. Other lists stay on their
			// last grain, because IncrementIndeciesToFreq caps them.
			while (!clipEdges && largestFrequency.Item1 != 0 && indecies[largestFrequency.Item1] < grains[largestFrequency.Item1].Count)
			{
				var freq = grains[largestFrequency.Item1][indecies[largestFrequency.Item1]].Frequency;
				IncrementIndeciesToFreq(indecies, grains, freq);

				var grainList = new AdjustedGrain[grains.Count];
				for (int i = 0; i < grains.Count; i++)
				{
					grainList[i] = (AdjustedGrain)grains[i][indecies[i]].Clone();
				}

				var tuple = new Tuple<AdjustedGrain[], float>(grainList, freq);
				results.Add(tuple);
				indecies[largestFrequency.Item1]++;
			}

			return results;
		}

		private Predicate<AdjustedGrain> Predicate(List<AdjustedGrain> grainsMaster)
		{
			// Matches grains above the master's first frequency.
			return x => x.Frequency > grainsMaster[0].Frequency;
		}

		/// <summary>
		/// For each row, it re-pitches the grain to the row frequency and appends every channel.
		/// From the second row on, it first blends that grain's crossfade segment into the tail
		/// already written.
		/// </summary>
		private void GenerateWaveData(List<Tuple<AdjustedGrain, float>> results, WaveData inWaveData, out WaveData outWaveData)
		{
			outWaveData = null;

			var listListOfFloats = new List<float>[inWaveData.Channels];
			for (int i = 0; i < inWaveData.Channels; i++)
			{
				listListOfFloats[i] = new List<float>();
			}

			var first = 0;
			foreach (var resultTuple in results)
			{
				float frequency = resultTuple.Item2;
				// The pitch is the ratio of target to source frequency: a 100 Hz grain placed in a
				// 110 Hz row gets pitch 1.1.
				float pitch = frequency / resultTuple.Item1.Frequency;

				WaveData pitchAdjustedWaveData;
				WaveData crossFadeIn;
				RePitching.WritePitchAdjustedWithCrossfade(resultTuple.Item1, pitch, inWaveData, out pitchAdjustedWaveData, out crossFadeIn);

				// The first grain has nothing before it to fade into.
				if (first != 0)
				{
					AddCrossFade(listListOfFloats, crossFadeIn);
				}

				for (int i = 0; i < inWaveData.Channels; i++)
				{
					listListOfFloats[i].AddRange(pitchAdjustedWaveData.MultiChannelData[i]);
				}

				first++;
			}

			var newFloatArray = new float[listListOfFloats.Length][];
			for (int i = 0; i < inWaveData.Channels; i++)
			{
				newFloatArray[i] = listListOfFloats[i].ToArray();
			}

			outWaveData = new WaveData("resut", newFloatArray, inWaveData.SampleRate);
		}

		/// <summary>
		/// Blends crossFade into the last crossFade.Length samples of each channel. The existing
		/// audio is scaled by 1 - t and the new audio by t, then the two are summed, with t running
		/// from 0 up to (Length - 1) / Length. The tail position comes from channel 0's count,
		/// which assumes all channels have the same length and each holds at least crossFade.Length
		/// samples.
		/// </summary>
		private void AddCrossFade(List<float>[] outWaveData, WaveData crossFade)
		{
			for (int channel = 0; channel < crossFade.Channels; channel++)
			{
				for (int index = 0; index < crossFade.Length; index++)
				{
					float t = index / (float)crossFade.Length;
					float f = outWaveData[channel][outWaveData[0].Count - crossFade.Length + index];
					float i = crossFade.MultiChannelData[channel][index];
					RePitching.LinearCrossfade(ref f, ref i, t);
					outWaveData[channel][outWaveData[0].Count - crossFade.Length + index] = f + i;
				}
			}
		}

		private void WriteOutWaveFile(Ramp[] ramps, List<Tuple<AdjustedGrain[], float>> results, string remapFolder)
		{
			for (int i = 0; i < ramps.Length; i++)
			{
				var ramp = ramps[i];

				// Column i of every row belongs to ramp i; the row's target frequency travels with
				// each grain.
				var grainsConverted = results.ConvertAll(x => new Tuple<AdjustedGrain, float>(x.Item1[i], x.Item2));

				WaveData wave;
				GenerateWaveData(grainsConverted, ramp.WaveData, out wave);

				try
				{
					// The path is built by plain concatenation, so remapFolder must already end
					// with a directory separator.
					var filename = remapFolder + Constants.KPitchRemapperPrefix + ramp.Name + ".wav";
					var waveFile = WaveFile.CreateWave(wave);
					waveFile.WriteWaveFile(filename);
				}
				catch (Exception exception)
				{
					// A failed save is logged and the loop goes on to the next ramp.
					Logger.LogException(LogLevel.Error, "Failed to save.", exception);
				}
			}
		}
	}
}
