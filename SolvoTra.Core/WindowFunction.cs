/*
 * Chooses an FFT window size for a sample rate and cuts windows out of sample arrays, either with
 * a Hamming taper or unchanged.
 */
using System;
using System.Linq;

namespace SolvoTra.Core
{
    public static class WindowFunction
    {
        public static int WindowSizeForSampleRate(float sampleRate)
        {
            // The rate is truncated to int, so only an exact 96000 selects 16384; every other rate
            // gets 8192.
            switch ((int)sampleRate)
            {
                case 44100:
                case 48000:
                    return 8192; 
                case 96000:
                    return 16384; 
                default:
                    return 8192; 
                   
            }
        }
        
        /// <summary>
        /// Applies 0.54 − 0.46·cos(2πx/(N−1)). Past the end of the data the output stays zero, so a
        /// window near the end is zero-padded.
        /// </summary>
        public static float[] Hamming(float[] data, int startpoint, int windowSize)
        {
            var output = new float[windowSize];

            float windowSize_f = windowSize;

            int windowLimits = Math.Min(windowSize, data.Length - startpoint);
            for (int x = 0; x < windowLimits; x++)
            {
                float windowMultiplier = (float)(0.54 - 0.46 * Math.Cos((2.0 * Math.PI * x) / (windowSize_f - 1)));
                output[x] = data[startpoint + x] * windowMultiplier;
            }

            return output;
        }

        /// <summary>
        /// Copies windowSize samples unchanged with no bounds clipping; it throws if startpoint +
        /// windowSize exceeds the data length.
        /// </summary>
        public static float[] Rectangle(float[] Data, int startpoint, int windowSize)
        {
            float[] dataNew = new float[windowSize];

            for (int i = 0; i < windowSize; i++)
            {
                dataNew[i] = Data[startpoint + i];
            }

            return dataNew;
        }
    }
}
