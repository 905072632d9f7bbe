/*
 * Moves CurrentFrequency a fifth toward the target, then picks the fundamental and noise grains at
 * random near the matching index. Both are stretched to one period at CurrentFrequency, for
 * example 400 samples at 120 Hz and 48000 Hz, and added sample by sample with no cross-fade.
 */
using NLog;
using Unity;

using SolvoTra.Core.Data;
using SolvoTra.Core;


using SolvoTra.Core.Process;

using SolvoTra.Managed;

namespace REV.Utility
{
  class RuntimeTest5v2 : RuntimeTest5
  {
    const int kNoiseCrossfadeProgressMax = 3;

    protected override float[] PlayGrain()
    {
      CurrentFrequency = GetNextFrequency(CurrentFrequency, TargetFrequency);
      int targetId = IndexOfFrequency(CurrentFrequency);
      fundamentalId = getNextRandom(fundamentalId, targetId, kRange);

      var fundamental = EngineContent[fundamentalId];
      int numSamples = (int)(SampleRate / CurrentFrequency);
      var fundResampled = RePitching.Process(fundamental.Fundamental, numSamples);

      noiseId = getNextRandom(noiseId, targetId, kRange);
      var pickedNoise = EngineContent[noiseId].Noise;
      var resampledNoise = RePitching.Process(pickedNoise, numSamples);

      float[] waveSegment = new float[numSamples];
      for (int i = 0; i < numSamples; i++)
      {
        waveSegment[i] = fundResampled[i] + resampledNoise[i];
      }
      return waveSegment;
    }

  }
}
