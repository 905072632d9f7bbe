/*
 * Replaces extraction with peak tracking over ramp grains 230 to 279. Each grain is tiled into a
 * window and transformed, and its harmonic peaks are searched near multiples of a running pitch
 * estimate and refined by parabolic interpolation. The peak bins are zeroed in a copy of the
 * spectrum whose inverse becomes the noise, while the peaks themselves are resynthesised as
 * cosines. ConvertHarmonicNodes carries phases from the previous grain's matching harmonics, so
 * grains must be processed in order. Playback is inherited from RuntimeTest1.
 */
using NLog;
using System;
using Unity;

using System.Collections.Generic;
using SolvoTra.Core.Data;
using SolvoTra.Core;
using System.Linq;
using System.IO;


using SolvoTra.Core.Process;

using SolvoTra.Managed;

namespace REV.Utility
{
  class RuntimeTest5 : RuntimeTest1
  {
    /// <summary>
    /// Gain applied to every resynthesised cosine in CreateFundamentalsWave.
    /// </summary>
    protected float VolumeScale = 2;

    protected override List<EngineData> ExtractFundamentals()
    {
      float frequencyResolution = SampleRate / 2 / (WindowSize / 2f);
      var contents = new List<EngineData>();

      // At most 50 grains are taken, fewer if the ramp is shorter, so EngineContent index 0 holds
      // ramp grain 230.
      var testGrains = PartialDoc.Ramp.Grains.Skip(230).Take(50).ToArray();
      List<HarmonicNode> previousHarmonics = null;

      // Ramp index used only to number the debug files, for example "-230".
      int id = 230;
      foreach (var grain in testGrains)
      {
        float[] pattern = PartialDoc.WaveData.MultiChannelData[0].Skip(grain.StartIndex).Take(grain.Size).ToArray();

        var baseFileName = Path.Combine(Path.GetDirectoryName(PartialDoc.FileName), Path.GetFileNameWithoutExtension(PartialDoc.FileName),
          Path.GetFileNameWithoutExtension(PartialDoc.FileName) + string.Format("-{0:D3}", id));

        var grainFrequency = SampleRate / pattern.Length;

        var paddedPattern = new float[WindowSize];
        for (int i = 0; i < WindowSize; i++)
        {
          paddedPattern[i] = pattern[i % pattern.Length];
        }

        float[] signal = paddedPattern.Clone() as float[];

        SaveWaveFile(baseFileName, "Root", pattern);

        Complex[] spectrum;
        if (!FFT.Forward(signal, out spectrum, WindowSize))
        {
          throw new Exception("Failed to analyse spectrum");
        }

        var missedHarmonics = 0;
        var previousPeakIndex = -1;
        Complex[] fundamental = spectrum.Clone() as Complex[];
        var currentGrainFrequency = grainFrequency;
        var harmonics = new List<HarmonicNode>();
        // Number of harmonics below Nyquist, for example 48000 / 2 / 120 = 200, so i runs from 1
        // to 199.
        var peakCount = (int)(SampleRate / 2 / grainFrequency);
        previousPeakIndex = -1;
        for (int i = 1; i < peakCount; i++)
        {
          var currentHarmonicFrequency = currentGrainFrequency * i;
          var estimatedPeakIndex = (int)Math.Round(currentHarmonicFrequency / frequencyResolution, MidpointRounding.AwayFromZero);
          // Stops before the search window or the zeroing below could run past the spectrum's end,
          // and skips harmonics within three bins of DC; together these keep every index used in
          // range.
          if (estimatedPeakIndex + 3 >= spectrum.Length)
          {
            break;
          }

          if (estimatedPeakIndex < 3)
          {
            continue;
          }

          var largestMagnitude = -1f;
          var actualPeakIndex = -1;
          // Takes the bin with the largest magnitude within two bins of the estimate; on a tie,
          // the lower bin is kept.
          for (int j = -2; j <= 2; j++)
          {
            if (largestMagnitude < spectrum[estimatedPeakIndex + j].GetMagnitude())
            {
              actualPeakIndex = estimatedPeakIndex + j;
              largestMagnitude = spectrum[estimatedPeakIndex + j].GetMagnitude();
            }
          }


          // A peak already taken by the previous harmonic counts as a miss; misses are never
          // reset, and the search stops at the sixth.
          if (Math.Abs(actualPeakIndex - estimatedPeakIndex) > 2 || actualPeakIndex == previousPeakIndex)
          {
            missedHarmonics++;
            if (missedHarmonics > 5)
            {
              break;
            }

            continue;
          }

          previousPeakIndex = actualPeakIndex;
          var peakNode = Spectrum.ParabolicPeakInterpolation(actualPeakIndex, spectrum, SampleRate, WindowSize);
          var harmonicNode = new HarmonicNode();
          harmonicNode.Node = peakNode;
          harmonicNode.NodeIndex = i;
          harmonics.Add(harmonicNode);

          // Clears the peak bin and its two neighbours in the noise spectrum.
          for (int j = -1; j <= 1; j++)
          {
            fundamental[actualPeakIndex + j] = new Complex();
          }

          // Re-estimates the pitch as the mean of each found frequency divided by its harmonic
          // number, so later estimates follow the measured peaks.
          currentGrainFrequency = harmonics.Average(x => x.Node.Frequency / x.NodeIndex);
        }
                
        // The out argument replaces previousHarmonics with this grain's result for the next grain.
        var oHarm = ConvertHarmonicNodes(harmonics, previousHarmonics, out previousHarmonics);
        var fundamentalWave = CreateFundamentalsWave(oHarm, pattern.Length);
        float[] noiseWave;
        // The noise is the inverse of the spectrum with the peak bins zeroed.
        FFT.Backwards(fundamental, out noiseWave, spectrum.Length * 2);

        var data = new EngineData();

        data.Fundamental = fundamentalWave.Take(pattern.Length).ToArray();
        data.Noise = noiseWave.Skip(WindowSize / 2).Take(pattern.Length).ToArray();
        data.Grain = grain;
        SaveWaveFile(baseFileName, "Fund", data.Fundamental);
        SaveWaveFile(baseFileName, "Noise", data.Noise);
        contents.Add(data);
        id++;
      }

      return contents;
    }

    /// <summary>
    /// Sums four cosines with 1, 4, 8 and 18 cycles over the buffer, each at phase 0 and amplitude
    /// 0.1.
    /// </summary>
    protected float[] GenerateSineData(int size)
    {
      var wave = new float[size];

      var nodes = new List<Tuple<int, float, float>>()
        {
          new Tuple<int, float, float>(1, 0, 0.1f),
          new Tuple<int, float, float>(4, 0, 0.1f),
          new Tuple<int, float, float>(8, 0, 0.1f),
          new Tuple<int, float, float>(18, 0, 0.1f)
        };

      foreach (var node in nodes)
      {
        var phase = node.Item2;

        for (int i = 0; i < wave.Length; i++)
        {
          var progress = i / (double)wave.Length;
          wave[i] = wave[i] + node.Item3 * (float)Math.Cos(phase + progress * (Math.PI * 2) * node.Item1);
        }
      }

      return wave;
    }


    /// <summary>
    /// Each node is rounded to whole cycles over the grain so the wave starts and ends in phase;
    /// with a 120 Hz grain, a 241 Hz node gives 2 cycles. The amplitude is VolumeScale * Magnitude
    /// / WindowSize.
    /// </summary>
    protected float[] CreateFundamentalsWave(List<Node> nodes, int size)
    {
      var wave = new float[size];

      var grainFrequency = SampleRate / size;

      foreach (var node in nodes)
      {
        var cycles = Math.Round(node.Frequency / grainFrequency);
        for (int i = 0; i < size; i++)
        {
          var progress = i / (double)size;
          wave[i] = wave[i] + VolumeScale * (node.Magnitude / WindowSize) * (float)Math.Cos(node.Phase + progress * (Math.PI * 2) * cycles - Math.PI / 4);
        }
      }

      return wave;
    }

    /// <summary>
    /// Walks both lists in rising NodeIndex order, which is the order extraction builds them in. A
    /// harmonic present in both keeps its own magnitude but takes the previous grain's phase; an
    /// unmatched harmonic is used as it is.
    /// </summary>
    protected List<Node> ConvertHarmonicNodes(List<HarmonicNode> currentHarmonics, List<HarmonicNode> previousHarmonics, out List<HarmonicNode> nextHarmonicNodes)
    {
      // For the first grain, the list passed on is a copy of the current harmonics.
      nextHarmonicNodes = new List<HarmonicNode>(currentHarmonics);

      if (previousHarmonics == null)
      {
        return currentHarmonics.ConvertAll(x => x.Node);
      }

      //constructed node
      var modifiedNodes = new List<Node>();
      nextHarmonicNodes = new List<HarmonicNode>();

      var index = 0;
      foreach (var currentNode in currentHarmonics)
      {
        while (index < previousHarmonics.Count)
        {
          var prev = previousHarmonics[index];
          if (prev.NodeIndex >= currentNode.NodeIndex)
          {
            break;
          }

          index++;
        }

        // No previous harmonic with the same number exists, so the current node passes through
        // unchanged.
        if (index >= previousHarmonics.Count || previousHarmonics[index].NodeIndex > currentNode.NodeIndex)
        {
          modifiedNodes.Add(currentNode.Node);
          nextHarmonicNodes.Add(currentNode);
          continue;
        }

        var previousNode = previousHarmonics[index];
        var magnitude = currentNode.Node.Magnitude;
        var newNode = currentNode.Node;
        newNode.Peak.Real = magnitude * (float)Math.Cos(previousNode.Node.Phase);
        newNode.Peak.Imaginary = magnitude * (float)Math.Sin(previousNode.Node.Phase);

        modifiedNodes.Add(newNode);
        nextHarmonicNodes.Add(new HarmonicNode() { Node = newNode, NodeIndex = currentNode.NodeIndex });
      }


      return modifiedNodes;
    }
  }
}
