using System;
using System.Linq;
using SolvoTra.Core.Data;
using SolvoTra.Managed;

namespace SolvoTra.Core
{
    public static class Spectrum
    {
        /// <summary>
        /// Periods of the fundamental taken into one analysis frame.
        /// </summary>
        public const int KPeriodsPerFrame = 8;

        /// <summary>
        /// Samples that one analysis frame takes for the given fundamental; 0 when there is no
        /// fundamental, which takes the whole window.
        /// </summary>
        public static int GetNumberOfSamplesToTake(float fundamental, int sampleRate)
        {
            if (fundamental <= 0) return 0;
            return (int)(KPeriodsPerFrame * sampleRate / fundamental);
        }

        /// <summary>
        /// Spectrum (windowSize / 2 bins) of a Hamming-windowed frame centred on centre, padded
        /// with zeros to the window size. Null when the frame runs past either end of the data.
        /// allZeros tells whether the frame held only silence.
        /// </summary>
        public static Complex[] GetSpectrum(float[] data, int centre, float fundamental, int sampleRate, int windowSize, ref bool allZeros)
        {
            int count = GetNumberOfSamplesToTake(fundamental, sampleRate);
            if (count <= 0 || count > windowSize) count = windowSize;

            int start = centre - count / 2;
            if (start < 0 || start + count > data.Length) return null;

            var frame = new float[windowSize];
            Array.Copy(WindowFunction.Hamming(data, start, count), frame, count);
            allZeros = frame.All(x => x == 0);

            Complex[] spectrum;
            if (FFT.Forward(frame, out spectrum, windowSize) == false) return null;
            return spectrum;
        }

        /// <summary>
        /// The peak around bin refined by a parabola through the log magnitudes of bin and its
        /// neighbours; the node keeps the bin's phase.
        /// </summary>
        public static Node ParabolicPeakInterpolation(int bin, Complex[] spectrum, float sampleRate, int windowSize)
        {
            double offset = 0;
            double magnitude = spectrum[bin].GetMagnitude();
            if (bin > 0 && bin < spectrum.Length - 1)
            {
                double l = Math.Log(spectrum[bin - 1].GetMagnitude() + 1e-20);
                double m = Math.Log(magnitude + 1e-20);
                double r = Math.Log(spectrum[bin + 1].GetMagnitude() + 1e-20);
                double curvature = l - 2 * m + r;
                if (curvature < 0)
                {
                    offset = 0.5 * (l - r) / curvature;
                    magnitude = Math.Exp(m - 0.25 * (l - r) * offset);
                }
            }

            double phase = spectrum[bin].GetPhase();
            return new Node
            {
                Frequency = (float)((bin + offset) * sampleRate / windowSize),
                Peak = new Complex { Real = (float)(magnitude * Math.Cos(phase)), Imaginary = (float)(magnitude * Math.Sin(phase)) }
            };
        }

        /// <summary>
        /// Clears the bins below cutoffHz.
        /// </summary>
        public static void Filter(Complex[] spectrum, float cutoffHz, int sampleRate)
        {
            float hertzPerBin = sampleRate / (2f * spectrum.Length);
            for (int i = 0; i < spectrum.Length && i * hertzPerBin < cutoffHz; i++)
            {
                spectrum[i] = new Complex();
            }
        }
    }
}
