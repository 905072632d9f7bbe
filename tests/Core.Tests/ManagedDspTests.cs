/*
 * Runs the managed FFT and the partial tracker on sine mixtures built by Tone. The FFT test checks
 * where the peak bin falls, its unscaled magnitude, output lengths and a near-lossless inverse.
 * The analysis test counts frames through OnUpdate and averages the partials that last every
 * frame. It then runs the same details again with a cancelling handler added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvoTra.Managed;
using Xunit;

namespace REV.Tests
{
    public class ManagedDspTests
    {
        static float[] Tone(int length, int sampleRate, params float[] hz)
        {
            // Each sample sums one sine of amplitude 0.4 per frequency in hz, so three tones can
            // reach 1.2.
            return Enumerable.Range(0, length)
                .Select(i => hz.Sum(f => 0.4f * (float)Math.Sin(2 * Math.PI * f * i / sampleRate))).ToArray();
        }

        [Fact]
        public void FftRoundTripsAndPeaksAtToneBinWithUnscaledMagnitude()
        {
            const int n = 1024, rate = 1024;
            var signal = Tone(n, rate, 37, 100.5f);
            Complex[] spectrum;
            Assert.True(FFT.Forward(signal, out spectrum, n));
            Assert.Equal(n / 2, spectrum.Length);

            // Bin k is k * rate / n Hz; a unit sine of amplitude a gives a * n / 2.
            Assert.Equal(37, Array.IndexOf(spectrum, spectrum.OrderByDescending(x => x.GetMagnitude()).First()));
            // With n = 1024, the 37 Hz tone of amplitude 0.4 gives 0.4 * 512 = 204.8, checked to
            // one decimal place. The 100.5 Hz tone falls between bins 100 and 101 and spreads
            // across them, so bin 37 stays the highest.
            Assert.Equal(0.4f * n / 2, spectrum[37].GetMagnitude(), 1);

            float[] back;
            Assert.True(FFT.Backwards(spectrum, out back, n));
            Assert.Equal(n, back.Length);
            // Only the leakage at Nyquist, a bin the half spectrum does not hold, is lost.
            for (int i = 0; i < n; i++)
                Assert.True(Math.Abs(signal[i] - back[i]) < 3e-4, i.ToString());

            // A size of 1000, which is neither the signal length nor a power of two, makes Forward
            // return false.
            Assert.False(FFT.Forward(signal, out spectrum, 1000));
        }

        [Fact]
        public void PartialAnalysisTracksTonesAndStopsOnCancel()
        {
            var details = new AnalysisDetails
            {
                WaveData = Tone(22050, 22050, 440, 1000, 3000),
                SampleRate = 22050, WindowSize = 4096, HopSize = 512,
                CutoffFrequency = 2500f, MagnitudeThreshold = 1f, MaxFreqChange = 10f,
            };
            int updates = 0;
            details.OnUpdate += (i, max) => updates = i;
            List<List<FastNode>> partials;
            new PartialAnalysis().Analyse(details, out partials);

            // (22050 - 4096) / 512 + 1 gives 35 + 1 = 36 windows, and the last index passed to
            // OnUpdate must equal that count.
            int frames = (22050 - 4096) / 512 + 1;
            Assert.Equal(frames, updates);
            // Only partials present in all 36 frames count as tracks, and each is reduced to its
            // mean frequency.
            var tracks = partials.Where(p => p.Count == frames).Select(p => p.Average(x => x.Frequency)).OrderBy(f => f).ToList();
            Assert.Equal(2, tracks.Count); // 3000 Hz is above the cutoff
            Assert.Equal(440, tracks[0], 0);
            Assert.Equal(1000, tracks[1], 0);
            // The first node is stamped half a window in, 2048 samples, which is about 0.0929 s.
            Assert.Equal(2048 / 22050f, partials[0][0].Time, 4);

            // The first handler still runs and sets updates to 1, then this one cancels, so
            // analysis stops after one frame and each partial holds one node.
            details.OnUpdate += (i, max) => details.CancelPending = true;
            new PartialAnalysis().Analyse(details, out partials);
            Assert.Equal(1, updates);
            Assert.All(partials, p => Assert.Single(p));
        }
    }
}
