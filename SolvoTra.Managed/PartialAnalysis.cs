using System;
using System.Collections.Generic;
using System.Linq;

namespace SolvoTra.Managed
{
    public delegate void AnalysisUpdateHandler(int currentIndex, int maxNumber);

    /// <summary>
    /// One spectral peak: frequency in Hz, magnitude of the (unscaled) spectrum, and the time in
    /// seconds of the centre of the frame it was found in.
    /// </summary>
    public class FastNode
    {
        public float Frequency;
        public float Magnitude;
        public float Time;
    }

    /// <summary>
    /// Parameters of a partial analysis; OnUpdate reports frames done of frames in all, and
    /// setting CancelPending stops the analysis after the current frame.
    /// </summary>
    public class AnalysisDetails
    {
        public float[] WaveData;
        public int SampleRate;
        public int WindowSize;
        public int HopSize;
        public float CutoffFrequency;
        public float MagnitudeThreshold;
        public float MaxFreqChange;
        public volatile bool CancelPending;

        public event AnalysisUpdateHandler OnUpdate;

        internal void RaiseUpdate(int currentIndex, int maxNumber)
        {
            var handler = OnUpdate;
            if (handler != null) handler(currentIndex, maxNumber);
        }
    }

    /// <summary>
    /// Short-time FFT peak picking: each hop a Hann-windowed frame is transformed, the local
    /// maxima above the magnitude threshold and below the cutoff are refined by parabolic
    /// interpolation, and each peak continues the partial of the previous frame closest to it in
    /// frequency (within MaxFreqChange Hz) or starts a new partial. One list per partial.
    /// </summary>
    public class PartialAnalysis
    {
        public void Analyse(AnalysisDetails details, out List<List<FastNode>> partials)
        {
            partials = new List<List<FastNode>>();
            int windowSize = details.WindowSize;
            var wave = details.WaveData;

            var window = new float[windowSize];
            for (int i = 0; i < windowSize; i++)
                window[i] = (float)(0.5 - 0.5 * Math.Cos(2 * Math.PI * i / windowSize));

            // Frames that fit in the wave; a wave shorter than one window gives one zero-padded frame.
            int frames = Math.Max(1, (wave.Length - windowSize) / details.HopSize + 1);
            float hertzPerBin = (float)details.SampleRate / windowSize;
            var active = new List<List<FastNode>>();
            var frame = new float[windowSize];

            for (int f = 0; f < frames && !details.CancelPending; f++)
            {
                int start = f * details.HopSize;
                for (int i = 0; i < windowSize; i++)
                    frame[i] = start + i < wave.Length ? wave[start + i] * window[i] : 0f;

                Complex[] spectrum;
                if (!FFT.Forward(frame, out spectrum, windowSize)) return;

                float time = (start + windowSize / 2) / (float)details.SampleRate;
                var peaks = FindPeaks(spectrum, hertzPerBin, details, time);

                // Louder peaks claim their partial first.
                var continued = new List<List<FastNode>>();
                foreach (var peak in peaks.OrderByDescending(x => x.Magnitude))
                {
                    List<FastNode> best = null;
                    float bestChange = details.MaxFreqChange;
                    foreach (var partial in active)
                    {
                        float change = Math.Abs(partial[partial.Count - 1].Frequency - peak.Frequency);
                        if (change <= bestChange)
                        {
                            best = partial;
                            bestChange = change;
                        }
                    }

                    if (best != null)
                        active.Remove(best);
                    else
                    {
                        best = new List<FastNode>();
                        partials.Add(best);
                    }
                    best.Add(peak);
                    continued.Add(best);
                }
                // A partial with no peak in this frame ends.
                active = continued;

                details.RaiseUpdate(f + 1, frames);
            }
        }

        private static List<FastNode> FindPeaks(Complex[] spectrum, float hertzPerBin, AnalysisDetails details, float time)
        {
            var peaks = new List<FastNode>();
            for (int k = 1; k < spectrum.Length - 1; k++)
            {
                if (k * hertzPerBin >= details.CutoffFrequency) break;

                float m = spectrum[k].GetMagnitude();
                if (m < details.MagnitudeThreshold) continue;
                float l = spectrum[k - 1].GetMagnitude();
                float r = spectrum[k + 1].GetMagnitude();
                if (m <= l || m < r) continue;

                // Vertex of the parabola through the three magnitudes.
                float denominator = l - 2 * m + r;
                float offset = denominator == 0 ? 0 : 0.5f * (l - r) / denominator;
                peaks.Add(new FastNode
                {
                    Frequency = (k + offset) * hertzPerBin,
                    Magnitude = m - 0.25f * (l - r) * offset,
                    Time = time
                });
            }
            return peaks;
        }
    }
}
