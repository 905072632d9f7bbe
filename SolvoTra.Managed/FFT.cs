using System;

namespace SolvoTra.Managed
{
    /// <summary>
    /// Radix-2 FFT of real signals. Forward is the plain (unscaled) DFT sum and keeps the bins
    /// 0 .. windowSize/2 - 1, bin k being k * sampleRate / windowSize Hz; Backwards rebuilds the
    /// conjugate-symmetric half, divides by windowSize and so returns Forward's input (less any
    /// energy at Nyquist, which the half spectrum does not hold).
    /// </summary>
    public static class FFT
    {
        /// <summary>
        /// Callers call this once at start-up (it bound the native library); the managed
        /// transform needs no set-up.
        /// </summary>
        public static void Init()
        {
        }

        public static bool Forward(float[] data, out Complex[] spectrum, int windowSize)
        {
            spectrum = null;
            if (data == null || !IsPowerOfTwo(windowSize)) return false;

            var re = new double[windowSize];
            var im = new double[windowSize];
            // A shorter input is zero-padded to the window, a longer one cut to it.
            for (int i = 0; i < Math.Min(windowSize, data.Length); i++)
                re[i] = data[i];

            Transform(re, im, false);

            spectrum = new Complex[windowSize / 2];
            for (int k = 0; k < spectrum.Length; k++)
                spectrum[k] = new Complex { Real = (float)re[k], Imaginary = (float)im[k] };
            return true;
        }

        public static bool Backwards(Complex[] spectrum, out float[] data, int windowSize)
        {
            data = null;
            if (spectrum == null || !IsPowerOfTwo(windowSize)) return false;

            var re = new double[windowSize];
            var im = new double[windowSize];
            int bins = Math.Min(spectrum.Length, windowSize / 2);
            if (bins > 0) re[0] = spectrum[0].Real;
            for (int k = 1; k < bins; k++)
            {
                re[k] = spectrum[k].Real;
                im[k] = spectrum[k].Imaginary;
                re[windowSize - k] = spectrum[k].Real;
                im[windowSize - k] = -spectrum[k].Imaginary;
            }

            Transform(re, im, true);

            data = new float[windowSize];
            for (int i = 0; i < windowSize; i++)
                data[i] = (float)(re[i] / windowSize);
            return true;
        }

        private static bool IsPowerOfTwo(int n)
        {
            return n >= 2 && (n & (n - 1)) == 0;
        }

        /// <summary>
        /// In-place iterative radix-2 transform; inverse uses the positive exponent, unscaled.
        /// </summary>
        private static void Transform(double[] re, double[] im, bool inverse)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j |= bit;
                if (i < j)
                {
                    double t = re[i]; re[i] = re[j]; re[j] = t;
                    t = im[i]; im[i] = im[j]; im[j] = t;
                }
            }

            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = (inverse ? 2 : -2) * Math.PI / len;
                for (int k = 0; k < len / 2; k++)
                {
                    double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                    for (int i = k; i < n; i += len)
                    {
                        int j = i + len / 2;
                        double xr = re[j] * wr - im[j] * wi;
                        double xi = re[j] * wi + im[j] * wr;
                        re[j] = re[i] - xr; im[j] = im[i] - xi;
                        re[i] += xr; im[i] += xi;
                    }
                }
            }
        }
    }
}
