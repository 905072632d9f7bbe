/*
 * Rebuilds each channel of a wave from one FFT window, smoothing its low bins against the bins of
 * the previous call. The channel is passed through RePitching.Process with the window size and
 * then transformed. Bins below coherencyHarmonic are blended with the previous call's bins by
 * coherencyFactor. The bins from coherencyHarmonic up to half the window are kept as they are,
 * inverse-transformed and trimmed to zero crossings. Both parts are resized to samplesToExport and
 * summed. The blended bins are returned through the ref array, so the caller passes that array
 * back on the next call; null there means no smoothing.
 */
using System;
using System.Linq;
using SolvoTra.Core.Wave;
using SolvoTra.Managed;
using SolvoTra.Core.Process;

namespace SolvoTra.Core
{
    static class SpectralReconstruction
    {
        public static void Reconstruct(WaveData inWaveData, ref Complex[][] inPreviousHarmonicNodes, int windowSize, int coherencyHarmonic, float coherencyFactor, int outSampleRate, int samplesToExport, out WaveData outWavData)
        {
            // The split point is clamped to half the window; for example, 10000 with a window of
            // 8192 becomes 4096.
            if (coherencyHarmonic > (windowSize / 2))
                coherencyHarmonic = windowSize / 2;

            Complex[][] harmonicNodes = new Complex[inWaveData.Channels][];
            float[][] outWavDatas = new float[inWaveData.Channels][];
            var sampleRate = inWaveData.SampleRate;

            for (int i = 0; i < inWaveData.Channels; i++)
            {
                float[] waveMono = inWaveData.MultiChannelData[i];
                Complex[] lastHarmonicNodes = null;
                if (inPreviousHarmonicNodes != null)
                    lastHarmonicNodes = inPreviousHarmonicNodes[i];

                float[] resampled = RePitching.Process(waveMono, windowSize);

                Complex[] complex;
                if (FFT.Forward(resampled, out complex, windowSize) == false)
                    throw new Exception("Failed to analyse spectrum");

                var phaseOnly = complex.Clone() as Complex[];
                var backup = complex.Clone() as Complex[];

                // Set phase top
                for (int c = 0; c < coherencyHarmonic; c++)
                {
                    phaseOnly[c].Imaginary = 0;
                    phaseOnly[c].Real = 0;
                }

                // Set harmonics not below
                for (int c = coherencyHarmonic; c < windowSize / 2; c++)
                {
                    backup[c].Imaginary = 0;
                    backup[c].Real = 0;
                }

                Complex[] currentHarmonic = ConvertHarmonicNodes(backup, lastHarmonicNodes, coherencyFactor);

                float[] reconstructedHarmonics;
                FFT.Backwards(currentHarmonic, out reconstructedHarmonics, windowSize);

                var exportedHarmonicWave = RePitching.Process(reconstructedHarmonics, samplesToExport);

                float[] reconstructedPhase;
                FFT.Backwards(phaseOnly, out reconstructedPhase, windowSize);

                reconstructedPhase = TrimToPositiveZeroCrossing(reconstructedPhase);
                reconstructedPhase = RePitching.Process(reconstructedPhase, samplesToExport);

                // WAV Data and analysis exporting
                for (int c = 0; c < exportedHarmonicWave.Length; c++)
                {
                    exportedHarmonicWave[c] = exportedHarmonicWave[c] + reconstructedPhase[c];
                }

                harmonicNodes[i] = currentHarmonic;
                outWavDatas[i] = exportedHarmonicWave;
            }

            // The caller's array is replaced by this call's blended bins, ready for the next call.
            inPreviousHarmonicNodes = harmonicNodes;
            outWavData = new WaveData(inWaveData.Name, outWavDatas, outSampleRate);
        }

        /// <summary>
        /// Keeps the samples from the first non-positive-to-non-negative step to the last such
        /// step. For [0.5, -0.2, 0.3, -0.1, 0.4], the first step is at 1 and the last ends at 4,
        /// giving [-0.2, 0.3, -0.1]. With no such step, both indices stay -1 and the result is
        /// empty.
        /// </summary>
        private static float[] TrimToPositiveZeroCrossing(float[] waveData)
        {
            int firstPositive = -1;
            int lastNegative = -1;
            for (int i = 0; i < waveData.Length - 1; i++)
            {
                if (waveData[i] <= 0 && waveData[i + 1] >= 0)
                {
                    firstPositive = i;
                    break;
                }
            }

            for (int i = waveData.Length - 2; i > 0; i--)
            {
                if (waveData[i] <= 0 && waveData[i + 1] >= 0)
                {
                    lastNegative = i + 1;
                    break;
                }
            }

            return waveData.Skip(firstPositive).Take(lastNegative - firstPositive).ToArray();
        }

        /// <summary>
        /// Both phases are shifted into [0, 2π) and their difference is wrapped into [-π, π]. For A
        /// = -3.0 (which becomes 3.283) and B = 3.0, the result is 0.283 rather than -6.0.
        /// </summary>
        static float GetPhaseDelta(float phaseA, float phaseB)
        {
            phaseA = phaseA < 0 ? (float)(phaseA + 2 * Math.PI) : phaseA;
            phaseB = phaseB < 0 ? (float)(phaseB + 2 * Math.PI) : phaseB;
            float difference = phaseA - phaseB;
            if (difference > Math.PI) difference = (float)(difference - 2 * Math.PI);
            if (difference < -Math.PI) difference = (float)(difference + 2 * Math.PI);
            return difference;
        }

        /// <summary>
        /// Without previous bins, the current bins are returned as a copy. Otherwise magnitude and
        /// phase move from the previous value toward the current one by coherencyFactor: 0 keeps
        /// the previous bin and 1 takes the current one. A magnitude of 2 after 1 with a factor of
        /// 0.5 gives 1.5. previousHarmonics must be at least as long as currentHarmonics.
        /// </summary>
        static Complex[] ConvertHarmonicNodes(Complex[] currentHarmonics, Complex[] previousHarmonics, float coherencyFactor)
        {
            Complex[] interpolatedHarmonics = new Complex[currentHarmonics.Length];

            if (previousHarmonics == null)
                return currentHarmonics.Clone() as Complex[];

            for (int i = 0; i < currentHarmonics.Length; i++)
            {
                var mag = currentHarmonics[i].GetMagnitude();
                var phase = currentHarmonics[i].GetPhase();

                var magLast = previousHarmonics[i].GetMagnitude();
                var phaseLast = previousHarmonics[i].GetPhase();

                var phaseDelta = GetPhaseDelta(phase, phaseLast);
                var magDelta = (mag - magLast);
                var magFinal = magDelta * coherencyFactor + magLast;

                var adjusted = phaseLast + phaseDelta * coherencyFactor;

                interpolatedHarmonics[i].Real = magFinal * (float)Math.Cos(adjusted);
                interpolatedHarmonics[i].Imaginary = magFinal * (float)Math.Sin(adjusted);
            }

            return interpolatedHarmonics;
        }
    }
}
