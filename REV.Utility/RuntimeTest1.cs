/*
 * Reads the partial document named by the "file" token and splits each grain of its ramp into a
 * harmonic part and a residual noise part. It does this with a forward FFT, a copy of the bins
 * around multiples of the grain's pitch, and two inverse FFTs. It then builds one wave from the
 * grains and writes it as WaveFileResult.wav next to the input. Run sets SampleRate and WindowSize
 * before ExtractFundamentals fills EngineContent, and GenerateLoop and PlayGrain read all three,
 * so that order must hold. GenerateLoop follows the TimeLapse curve: each PlayGrain call returns
 * one segment, and that segment's duration becomes the next time step. Subclasses replace
 * extraction or generation.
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
  class RuntimeTest1 : ICommandLineApplication
  {
    /// <summary>
    /// Number of samples at the end of each PlayGrain segment that are blended into the next
    /// grain's noise.
    /// </summary>
    protected const int kCrossFade = 60;
    /// <summary>
    /// Half-width of the neighbourhood getNextRandom draws from; with 1 it picks among three
    /// indices around the centre.
    /// </summary>
    protected const int kRange = 1;

    /// <summary>
    /// EngineContent index of the grain PlayGrain plays next; GenerateLoop overwrites this start
    /// value before the first segment.
    /// </summary>
    protected int fundamentalId = 3;    
    protected int fundamentalNextId = 3;
    /// <summary>
    /// EngineContent index whose noise fills the next segment; because it starts at 3,
    /// EngineContent needs at least four entries before the first PlayGrain.
    /// </summary>
    protected int noiseId = 3;
    protected int noiseIdNext = 3;

    protected int noiseIdCrossfadeProgress;

    /// <summary>
    /// Fixed seed, so the random grain choices repeat from run to run.
    /// </summary>
    protected System.Random random = new System.Random(100);

    [Dependency]
    public Logger Logger { get; set; }

    [Dependency]
    public UnityContainer UnityContainer { get; set; }


    public string Instructions
    {
      get { return ""; }
    }

    /// <summary>
    /// Returns 1 when the token or the file is missing, and 0 after the result wave is written.
    /// </summary>
    public int Run(Dictionary<string, string> tokens)
    {
      if (!tokens.ContainsKey("file"))
      {
        Logger.Error("No 'file' token for an input partial file.");
        return 1;
      }

      string filename = tokens["file"];
      if (!File.Exists(filename))
      {
        Logger.Error("file " + filename + " does not exist");
        return 1;
      }

      PartialDoc = SolvoTra.Core.Data.PartialDocument.OpenPartialDocument(filename);
      // The debug waves are written into a folder named after the partial file, made here.
      Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(PartialDoc.FileName), Path.GetFileNameWithoutExtension(PartialDoc.FileName)));
      // Everything derived later (bin spacing, grain pitch, segment durations) uses this ramp
      // rate.
      SampleRate = PartialDoc.Ramp.SampleingRate;
      WindowSize = Constants.KDefaultWindowSize;

      // Extraction must finish before GenerateLoop, which indexes EngineContent.
      EngineContent = ExtractFundamentals();
      float[] wave = GenerateLoop();

      var directory = Path.GetDirectoryName(PartialDoc.FileName);
      // The result is written as a single channel at the sample rate truncated to an integer.
      var outputWaveFile = SolvoTra.Core.WaveFile.CreateWave(new SolvoTra.Core.Wave.WaveData("", new float[][] { wave }, (int)SampleRate));
      var outputWaveFilename = Path.Combine(directory, "WaveFileResult.wav");
      // Any earlier result is deleted before the new one is written.
      if (File.Exists(outputWaveFilename))
      {
        File.Delete(outputWaveFilename);
      }
      outputWaveFile.WriteWaveFile(outputWaveFilename);

      return 0;
    }

    protected PartialDocument PartialDoc { get; set; }

    /// <summary>
    /// Per-grain result of extraction; Fundamental and Noise are each cut to the grain's length.
    /// </summary>
    public struct EngineData
    {
      public Grain Grain;
      public float[] Noise;
      public float[] Fundamental;
    }

    protected virtual List<EngineData> ExtractFundamentals()
    {
      // This equals SampleRate / WindowSize, the spacing between FFT bins; for 48000 Hz and a 4096
      // window it is 11.72 Hz per bin.
      float frequencyResolution = SampleRate / 2 / (WindowSize / 2f);
      var contents = new List<EngineData>();
      foreach (var grain in PartialDoc.Ramp.Grains)
      {
        // Reads Size samples from channel 0 starting at the grain's StartIndex; Take returns fewer
        // if the data ends first.
        float[] pattern = PartialDoc.WaveData.MultiChannelData[0].Skip(grain.StartIndex).Take(grain.Size).ToArray();

        var baseFileName = Path.Combine(Path.GetDirectoryName(PartialDoc.FileName), Path.GetFileNameWithoutExtension(PartialDoc.FileName),
          Path.GetFileNameWithoutExtension(PartialDoc.FileName));

        // Pitch of one grain period taken as a whole cycle, for example 48000 / 400 samples = 120
        // Hz.
        var grainFrequency = SampleRate / pattern.Length;

        // Tiles the grain over the whole window so the FFT sees a periodic signal; an empty grain
        // throws DivideByZeroException at the modulo.
        var paddedPattern = new float[WindowSize];
        for (int i = 0; i < WindowSize; i++)
        {
          paddedPattern[i] = pattern[i % pattern.Length];
        }

        float[] signal = paddedPattern.Clone() as float[];


        // The tiled window is saved as a "-Wind" debug wave.
        SaveWaveFile(baseFileName, "Wind", signal);

        Complex[] spectrum;
        if (!FFT.Forward(signal, out spectrum, WindowSize)) {
          throw new Exception("Failed to analyse spectrum");
        }

        Complex[] fundamental = new Complex[spectrum.Length];
        // Harmonics 1 to 23: at 120 Hz and 11.72 Hz per bin, harmonic 1 rounds to bin 10 (10.24),
        // so bins 8 to 12 are copied; the loop stops once a harmonic lies above half the window.
        for (int i = 1; i < 24; i++)
        {
          var currentGrainFrequency = grainFrequency * i;
          var index = (int)Math.Round(currentGrainFrequency / frequencyResolution, MidpointRounding.AwayFromZero);
          if (index > WindowSize / 2)
          {
            break;
          }

          // Next to bin 0 and to Nyquist only the bins that the spectrum holds are taken.
          for (int j = Math.Max(-2, -index); j <= 2 && index + j < spectrum.Length; j++)
          {
            fundamental[index + j] = spectrum[index + j];
          }
        }

        float[] fundamentalWave;
        // The inverse transform of the harmonic-only spectrum is taken at twice the spectrum
        // length.
        FFT.Backwards(fundamental, out fundamentalWave, spectrum.Length * 2);

        Complex[] noise = new Complex[spectrum.Length];
        // Noise is the full spectrum minus the copied harmonic bins, so it holds every bin that
        // was not copied.
        for (int i = 0; i < spectrum.Length; i++)
        {
          noise[i] = spectrum[i] - fundamental[i];
        }

        float[] noiseWave;
        FFT.Backwards(noise, out noiseWave, spectrum.Length * 2);

        var data = new EngineData();

        data.Fundamental = fundamentalWave.Take(pattern.Length).ToArray();
        // The noise slice starts half a window in, while the fundamental slice starts at sample 0.
        data.Noise = noiseWave.Skip(WindowSize / 2).Take(pattern.Length).ToArray();
        data.Grain = grain;
        SaveWaveFile(baseFileName, "Fund", data.Fundamental);
        SaveWaveFile(baseFileName, "Noise", data.Noise);
        contents.Add(data);
      }

      return contents;
    }


    protected float SampleRate { get; set; }
    protected int WindowSize { get; set; }

    protected float TargetFrequency { get; set; }
    protected float CurrentFrequency { get; set; }

    protected List<EngineData> EngineContent { get; set; }

    /// <summary>
    /// Breakpoints of time in seconds and target frequency in Hz; GetNextFrequency interpolates
    /// linearly between neighbouring pairs.
    /// </summary>
    protected List<Tuple<float, float>> TimeLapse =
      new List<Tuple<float, float>>
        {
          new Tuple<float, float>(0.1f,20),
          new Tuple<float, float>(0.2f,30),
          new Tuple<float, float>(5.2f,30),
          new Tuple<float, float>(10.3f,40),
          new Tuple<float, float>(10.4f,50),
          new Tuple<float, float>(15.4f,50),
        };
    /// <summary>
    /// Index of the TimeLapse pair currently interpolated; it only grows.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Total elapsed seconds for GetNextFrequency; the local of the same name in GenerateLoop is a
    /// separate variable.
    /// </summary>
    protected float currentTime;


    protected int getNextRandom(int previous, int centre, int range)
    {
      // Picks uniformly from centre-range..centre+range but never repeats previous; a result
      // outside the grains is clamped to the first or last, so it can still equal previous.
      int next = random.Next() % (range * 2 + 1) + centre - range;
      while (next == previous)
      {
        next = random.Next() % (range * 2 + 1) + centre - range;
      }

      if (next < 0) next = 0;
      if (next >= EngineContent.Count) next = EngineContent.Count - 1;
      return next;
    }

    /// <summary>
    /// Advances time by delta and returns false once time passes the last breakpoint; at 0.15 s
    /// between (0.1, 20) and (0.2, 30), progress is 0.5 and the frequency is 25.
    /// </summary>
    bool GetNextFrequency(float delta, out float frequency)
    {
      frequency = 0;
      if (currentIndex >= TimeLapse.Count - 1)
      {
        return false;
      }

      currentTime += delta;
      var previous = TimeLapse[currentIndex];
      var next = TimeLapse[currentIndex + 1];
      // Skips every breakpoint already passed; before the first breakpoint, progress is negative
      // and the frequency extrapolates below 20, for example 15 at 0.05 s.
      while (next.Item1 < currentTime)
      {
        currentIndex++;
        if (currentIndex >= TimeLapse.Count - 1)
        {
          return false;
        }

        previous = TimeLapse[currentIndex];
        next = TimeLapse[currentIndex + 1];
      }

      var progress = (currentTime - previous.Item1) / (next.Item1 - previous.Item1);
      frequency = (next.Item2 - previous.Item2) * progress + previous.Item2;
      return true;
    }

    /// <summary>
    /// Starts at the first breakpoint's frequency, then keeps appending PlayGrain segments while
    /// GetNextFrequency still yields a frequency.
    /// </summary>
    protected virtual float[] GenerateLoop()
    {
      var pattern = new List<float>();

      var first = TimeLapse[0];
      TargetFrequency = first.Item2;


      int sampleCount = 0;


      // The first grain comes from IndexOfFrequency, with no random choice.
      fundamentalId = IndexOfFrequency(TargetFrequency);
      CurrentFrequency = TargetFrequency;
      var firstFundamental = PlayGrain();
      pattern.AddRange(firstFundamental);
      sampleCount = firstFundamental.Length;

      // Holds the duration of the last segment, not the total; GetNextFrequency adds it to the
      // running time.
      float currentTime = sampleCount / SampleRate;

      float frequency;
      while (GetNextFrequency(currentTime, out frequency))
      {
        TargetFrequency = frequency;

        var currentFundamental = PlayGrain();
        pattern.AddRange(currentFundamental);
        sampleCount = currentFundamental.Length;

        currentTime = sampleCount / SampleRate;
      }

      return pattern.ToArray();
    }

    /// <summary>
    /// Moves a fifth of the way toward the target, for example from 20 to 22 when the target is 30;
    /// this overload is separate from the time-based one above.
    /// </summary>
    protected float GetNextFrequency(float current, float target)
    {
      var dif = target - current;

      return current + dif / 5;
    }

    /// <summary>
    /// Builds one segment as long as the current fundamental grain from resampled noise, and blends
    /// its last kCrossFade samples (all of a shorter grain) into the next grain's noise.
    /// </summary>
    protected virtual float[] PlayGrain()
    {
      var fundamental = EngineContent[fundamentalId];
      var resampledNoise = RePitching.Process(EngineContent[noiseId].Noise, fundamental.Fundamental.Length);
      var waveSegment = new float[fundamental.Fundamental.Length];

      // Copies the segment's samples before the cross-fade zone from the noise alone; the grain's
      // fundamental wave is not added.
      for (int i = 0; i < fundamental.Fundamental.Length - kCrossFade; i++)
      {
        waveSegment[i] = resampledNoise[i];
      }

      // The next grain is chosen by stepping this grain's pitch a fifth toward TargetFrequency and
      // looking it up by frequency.
      var fundamentalFrequency = fundamental.Grain.SizeFrequency;
      var nextFundamentalFrequency = GetNextFrequency(fundamentalFrequency, TargetFrequency);
      var nextFundamentalId = IndexOfFrequency(nextFundamentalFrequency);
      // The next noise grain lies within kRange of the next fundamental index and differs from the
      // current noise index.
      var nextNoiseId = getNextRandom(noiseId, nextFundamentalId, kRange);

      var nextFundamental = EngineContent[nextFundamentalId].Fundamental;
      var nextNoise = EngineContent[nextNoiseId].Noise;

      nextFundamental = RePitching.Process(nextFundamental, fundamental.Fundamental.Length);
      // The next noise is brought to the current grain's length so that its samples line up index
      // by index in the blend.
      nextNoise = RePitching.Process(nextNoise, fundamental.Fundamental.Length);

      // A grain shorter than kCrossFade samples is blended over its whole length.
      var crossFade = Math.Min(kCrossFade, fundamental.Fundamental.Length);
      var startIndex = fundamental.Fundamental.Length - crossFade;
      for (int i = 0; i < crossFade; i++)
      {
        // Progress runs from 0 up to (crossFade - 1) / crossFade; with 60 samples, i = 30 mixes
        // both noises at 0.5.
        var progress = (float)i / crossFade;
        var invProgress = 1 - progress;


        var noisePart = resampledNoise[startIndex + i] * invProgress;
        var nextNoisePart = nextNoise[startIndex + i] * progress;

        waveSegment[startIndex + i] = noisePart + nextNoisePart;
      }

      // Stores the choices so the next call continues from the grains just chosen.
      fundamentalId = nextFundamentalId;
      noiseId = nextNoiseId;

      return waveSegment;
    }



    /// <summary>
    /// Returns the first grain whose pitch (SampleRate / length) is above frequency, or the last
    /// when none is, so grains are taken to be in rising pitch order.
    /// </summary>
    protected int IndexOfFrequency(float frequency)
    {
      int i = 0;
      foreach (var data in EngineContent)
      {
        // For example, a 400-sample grain at 48000 Hz has a pitch of 120 Hz.
        var currentFreq = SampleRate / data.Fundamental.Length;
        if (currentFreq > frequency)
        {
          return i;
        }

        i++;
      }
      return EngineContent.Count - 1;
    }

    /// <summary>
    /// Writes a single-channel wave named base + "-" + append + ".wav"; callers pass a base inside
    /// the folder Run creates.
    /// </summary>
    protected void SaveWaveFile(string fileNameWithoutExtension, string append, float[] data)
    {
      var file = SolvoTra.Core.WaveFile.CreateWave(new SolvoTra.Core.Wave.WaveData(fileNameWithoutExtension, new float[][] { data }, (int)SampleRate));
      file.WriteWaveFile(fileNameWithoutExtension + "-" + append + ".wav");
    }
  }

  /// <summary>
  /// Concatenates every grain's fundamental in ramp order and ignores TimeLapse and PlayGrain.
  /// </summary>
  class RuntimeTest2 : RuntimeTest1
  {
    protected override float[] GenerateLoop()
    {
      var pattern = new List<float>();
      foreach (var data in EngineContent)
      {
        pattern.AddRange(data.Fundamental);
      }

      return pattern.ToArray();
    }
  }

  /// <summary>
  /// Runs peak interpolation on a synthetic 100 Hz cosine, then extracts the grains as RuntimeTest1
  /// does; GenerateLoop plays grain 300 a hundred times.
  /// </summary>
  class RuntimeTest3 : RuntimeTest1
  {
    protected override List<EngineData> ExtractFundamentals()
    {
      var signal = new float[WindowSize];

      var phase = random.NextDouble() * Math.PI * 2;
      // The random draw is replaced by pi but still advances the random sequence.
      phase = Math.PI;
      Console.WriteLine("Phase: " + phase);

      var frequency = 100f;
      // Number of cosine cycles that fit in the window, for example 4096 / (48000 / 100) = 8.53.
      var normalisedFrequency = WindowSize / (SampleRate / frequency);
      for (int i = 0; i < WindowSize; i++)
      {
        var progress = i / (double)WindowSize;
        signal[i] = (float)Math.Cos(phase + progress * (Math.PI * 2) * normalisedFrequency - Math.PI / 4);
      }

      Complex[] spectrum;
      FFT.Forward(signal, out spectrum, WindowSize);

      // Here this value is bins per Hz, so index becomes round(WindowSize * 100 / SampleRate).
      float grainFrequency = WindowSize / SampleRate;
      var index = (int)Math.Round(grainFrequency * frequency);

      Spectrum.ParabolicPeakInterpolation(index, spectrum, SampleRate, WindowSize);

      return base.ExtractFundamentals();
    }

    protected override float[] GenerateLoop()
    {
      var pattern = new List<float>();
      // Needs at least 301 extracted grains.
      var testGrain = EngineContent[300];
      for (int i = 0; i < 100; i++)
      {
        pattern.AddRange(testGrain.Fundamental);
      }

      return pattern.ToArray();
    }
  }

  /// <summary>
  /// Like RuntimeTest3, but with an 800 Hz cosine generated at Constants.KDefaultSamplingRate and a
  /// fixed peak bin of 297; it also plays grain 300 a hundred times.
  /// </summary>
  class RuntimeTest4 : RuntimeTest1
  {
    protected override List<EngineData> ExtractFundamentals()
    {
      var signal = new float[WindowSize];

      var phase = random.NextDouble() * Math.PI * 2;
      phase = Math.PI;
      Console.WriteLine("Phase: " + phase);

      var frequency = 800f;
      var normalisedFrequency = WindowSize / (Constants.KDefaultSamplingRate / frequency);
      for (int i = 0; i < WindowSize; i++)
      {
        var progress = i / (double)WindowSize;
        signal[i] = (float)Math.Cos(phase + progress * (Math.PI * 2) * normalisedFrequency - Math.PI / 4);
      }

      Complex[] spectrum;
      FFT.Forward(signal, out spectrum, WindowSize);

      Spectrum.ParabolicPeakInterpolation(297, spectrum, SampleRate, WindowSize);

      return base.ExtractFundamentals();
    }

    protected override float[] GenerateLoop()
    {
      var pattern = new List<float>();
      var testGrain = EngineContent[300];
      for (int i = 0; i < 100; i++)
      {
        pattern.AddRange(testGrain.Fundamental);
      }

      return pattern.ToArray();
    }
  }
}
