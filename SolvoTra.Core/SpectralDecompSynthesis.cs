/*
 * Walks up a PartialDocument's grain ramp and turns chosen grains into single-window loops.
 * Starting at the first grain, it jumps each time to the next grain in list order whose
 * SizeFrequency is at least FrequencyHop higher. For each chosen grain it takes the spectrum at
 * the grain's centre and keeps the local peaks with random phases. Those peaks are placed into FFT
 * bins and inverse-transformed into one window of samples. Analyze stores the document and
 * settings in fields that the helpers read, so it must run before them. All loops can then be
 * scaled by one shared peak.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using SolvoTra.Managed;

namespace SolvoTra.Core
{
    /// <summary>
    /// Defaults: the standard window size, a frequency hop of 5 in SizeFrequency units, and
    /// normalization on.
    /// </summary>
    public class SpectralDecompSettings
    {
        public SpectralDecompSettings()
        {
            WindowSize = Constants.KDefaultWindowSize;
            FrequencyHop = 5;
            Normalized = true;
        }

        public int WindowSize { get; set; }
        public float FrequencyHop { get; set; }
        public bool Normalized { get; set; }
    }

    public class SpectralLoop
    {
        public float[] Output;
        public float Frequency;
        public float SampleRate;
        /// <summary>
        /// Reads Output, so it throws while Output is null.
        /// </summary>
        public float Length { get { return Output.Length; } }

        public SpectralLoop()
        {

        }
    }

	public class SpectralDecompResults
	{
        public List<SpectralLoop> Loops;

        public SpectralDecompResults()
        {

        }
	}

    public class SpectralDecomp
    {
        private SpectralDecompSettings Settings { get; set; }
        private PartialDocument PartialDocument { get; set; }
        private readonly System.Random rnd = new System.Random();

        public SpectralDecomp()
        {

        }

        public SpectralDecompResults Analyze(PartialDocument doc, SpectralDecompSettings settings)
        {
            PartialDocument = doc;
            Settings = settings;

            var loops = new List<SpectralLoop>();
            WaveData waveData = PartialDocument.WaveData;

            // First find the bottom grain
            for (var grain = PartialDocument.Ramp.Grains.First(); grain != null; )
            {
                // Do this one
                SpectralLoop loop = FlattenLoop(grain, waveData);
                loops.Add(loop);

                // Select the next one, that is largely different
                float searchFreq = grain.SizeFrequency;
                searchFreq += settings.FrequencyHop;

                // The search starts at the current grain and keeps list order. From SizeFrequency
                // 100 with a hop of 5, it picks the first grain at or after the current one with
                // SizeFrequency of at least 105. The walk ends when no grain qualifies. With a hop
                // of 0 or less the current grain qualifies again and the walk never ends.
                var grainAbove = PartialDocument.Ramp.Grains.SkipWhile(x => x != grain).SkipWhile(x => x.SizeFrequency < searchFreq).FirstOrDefault();
                if (grainAbove != null)
                    grain = grainAbove;
                else
                    grain = grainAbove;
            }

            if (settings.Normalized) NormalizeLoops(loops);

            return new SpectralDecompResults()
            {
                Loops = loops
            };
        }

        void NormalizeLoops(List<SpectralLoop> loops)
        {
            // One shared peak magnitude scales every loop, so their relative levels are kept;
            // loops that are all zero are left as they are.
            float max = 0;
            foreach (var loop in loops)
            {
                // Max throws on a loop with an empty Output.
                var localMax = loop.Output.Max(x => Math.Abs(x));
                if (localMax > max) max = localMax;
            }
            if (max == 0) return;

            foreach (var loop in loops)
            {
                for (int i = 0; i < loop.Output.Length; i++)
                {
                    loop.Output[i] = loop.Output[i] / max;
                }
            }
        }

        private SpectralLoop FlattenLoop(Grain grain, WaveData waveData)
        {
            var allZeros = false;

            var nodes = GeneratePeaks(waveData, grain, allZeros);

            Complex[] complex = new Complex[Settings.WindowSize / 2];
            // Each bin spans half the sample rate divided by half the window size. At 44100 Hz
            // with 8192 samples this is 22050 / 4096 ≈ 5.383 Hz.
            float hertzPerBin = (float)(PartialDocument.WaveData.SampleRate / 2) / (float)(Settings.WindowSize / 2);



            Node lastPeak = new Node();
            int lastBin = -1;

            foreach (var peak in nodes)
            {
                // A peak maps to its nearest bin; 440 Hz / 5.383 = 81.7, which gives bin 82.
                int index = (int)Math.Round(peak.Frequency / hertzPerBin);
                // When two peaks in a row fall into the same bin, the earlier one is kept only if
                // it is louder. Only the immediately previous peak is compared.
                if (index == lastBin && lastPeak.Magnitude > peak.Magnitude)
                    continue;

                complex[index].Imaginary = (float)(peak.Magnitude * Math.Sin(peak.Phase));
                complex[index].Real = (float)(peak.Magnitude * Math.Cos(peak.Phase));
                lastBin = index;
                lastPeak = peak;
            }

            float[] output = null;
            // FFT.Backwards returning false is turned into an exception.
            if (FFT.Backwards(complex, out output, Settings.WindowSize) == false)
                throw new Exception("Failed to perform IFFT");

            return new SpectralLoop()
            {
                SampleRate = grain.SampleingRate,
                Frequency = BinRoundedWeightedAverage(grain, hertzPerBin),
                Output = output,
            };
        }

        /// <summary>
        /// The result is a magnitude-weighted mean of each energy's bin frequency divided by its
        /// harmonic number. With bin 82 at harmonic 1 (magnitude 2) and bin 164 at harmonic 2
        /// (magnitude 1), both terms give 82 × 5.383 ≈ 441.4 Hz. With no energies, or all
        /// magnitudes zero, the result is NaN.
        /// </summary>
        float BinRoundedWeightedAverage(Grain grain, float binToHertz)
        {
            float sum = 0;
            float bottom = 0;
            foreach (var energy in grain.Energies)
            {
                var mag = energy.Node.Magnitude;
                sum += energy.Index * binToHertz / energy.Harmonic * mag;
                bottom += mag;
            }

            return sum / bottom;
        }

        private List<Node> GeneratePeaks(WaveData waveData, Grain grain, bool allZeros)
        {
            // The spectrum is taken at the grain's midpoint, StartIndex + Size / 2.
            var spectrum = Spectrum.GetSpectrum(waveData.MultiChannelData[0], grain.StartIndex + grain.Size / 2, grain.SizeFrequency, grain.SampleingRate, Settings.WindowSize, ref allZeros);

            List<Node> peaks = new List<Node>();
            // Only strict local maxima count, so the first and last bins are never peaks.
            for (int i = 1; i < spectrum.Length - 1; i++)
            {
                if (spectrum[i].GetMagnitude() > spectrum[i - 1].GetMagnitude() &&
                    spectrum[i].GetMagnitude() > spectrum[i + 1].GetMagnitude())
                {
                    // Each peak keeps its interpolated magnitude but gets a fresh random phase in
                    // [0, 2π).
                    var phase = (float)(rnd.NextDouble() * 2 * Math.PI);
                    var peakNode = Spectrum.ParabolicPeakInterpolation(i, spectrum, waveData.SampleRate, Settings.WindowSize);
                    var magnitude = peakNode.Magnitude;
                    peakNode.Peak.Real = (float)(magnitude * Math.Cos(phase));
                    peakNode.Peak.Imaginary = (float)(magnitude * Math.Sin(phase));
                    peaks.Add(peakNode);
                }
            }

            return peaks;
        }
    }
}
