namespace REV.Utility
{
    using System;
    using System.Linq;

    using SolvoTra.Core.Data;
    using SolvoTra.Core.Process;
    using SolvoTra.Managed;

    /// <summary>
    /// The runtime test5v3.
    /// </summary>
    internal class RuntimeTest5v3 : RuntimeTest5
    {
        #region Constants

        /// <summary>
        /// The default noise volume
        /// </summary>
        protected const float kNoiseVolume = 0.0f;

        /// <summary>
        /// The default fundamental volume
        /// </summary>
        protected const float kFundamentalVolume = 1.0f;

        /// <summary>
        /// The default number of fundamentals
        /// </summary>
        protected const int kNumberOfFundamentals = 100;

        /// <summary>
        /// The grain interpolation rate.
        /// </summary>
        protected const float kGrainInterpSlewRate = 0.3f;

        /// <summary>
        /// The phase interpolation rate.
        /// </summary>
        protected const float kPhaseSlewRate = 0.3f;

        #endregion

        #region Methods

        /// <summary>
        /// Overrides the default play grain to perform pitch correction for scaled noise.
        /// </summary>
        /// <returns>
        /// The granularized pitch corrected wave data in a float array.
        /// </returns>
        protected override float[] PlayGrain()
        {
            // Grain length is one period of the current frequency in samples; at 44100 Hz and 100
            // Hz this gives 441 samples.
            var size = (int)(this.SampleRate / this.CurrentFrequency);
            // Both source grains are resampled to that period length, so the loops below can index
            // them with the same position.
            var fundamental = RePitching.Process(
                this.EngineContent[this.fundamentalId].Fundamental, size);
            var noise = RePitching.Process(this.EngineContent[this.noiseId].Noise, size);
            var buffer = new float[size];

            // The last 60 samples are left out here and filled by the crossfade loop below, so a
            // grain must be longer than 60 samples or the crossfade positions go negative.
            for (var index = 0; index < size - kCrossFade; index++)
            {
                var noiseSample = noise[index];
                var fundamentalSample = fundamental[index];
                // The noise term is multiplied by zero, so only the fundamental reaches the output
                // whatever kNoiseVolume holds.
                buffer[index] = (fundamentalSample * kFundamentalVolume)
                                + (0.0f * kNoiseVolume);
            }

            // Frequency and grain ids move on before the tail is filled, so the tail fades into
            // the next grain's content, resampled to this grain's size.
            this.CurrentFrequency = this.GetNextFrequency(this.CurrentFrequency, this.TargetFrequency);
            var currentIndex = this.IndexOfFrequency(this.CurrentFrequency);

            this.fundamentalId = this.getNextRandom(this.fundamentalId, currentIndex, kRange);
            this.noiseId = this.getNextRandom(this.noiseId, currentIndex, kRange);

            var targetFundamental = RePitching.Process(this.EngineContent[this.fundamentalId].Fundamental, size);
            var targetNoise = RePitching.Process(this.EngineContent[this.noiseId].Noise, size);

            for (var index = 0; index < kCrossFade; index++)
            {
                var position = size - kCrossFade + index;

                // The factor rises from 0 to 59/60 and never reaches 1, so the last sample still
                // carries a small share of the current grain.
                var factor = (float)index / kCrossFade;

                var noiseSample = RePitching.LinearCrossfade(noise[position], targetNoise[position], factor);
                var fundamentalSample = RePitching.LinearCrossfade(
                    fundamental[position], targetFundamental[position], factor);

                buffer[position] = (fundamentalSample * kFundamentalVolume)
                                + (0.0f * kNoiseVolume);
            }

            return buffer;
        }


        /// <summary>
        /// Extracts the fundamentals form the grains in the parent.
        /// </summary>
        /// <returns>
        /// A list of extracted fundamental  harmonics and noise wave data.
        /// </returns>
        protected override System.Collections.Generic.List<RuntimeTest1.EngineData> ExtractFundamentals()
        {
            var grains = new System.Collections.Generic.List<RuntimeTest1.EngineData>();
            // The first kNumberOfFundamentals grains of the ramp are skipped, and the counter that
            // numbers the saved files starts at that same value.
            int grainId = kNumberOfFundamentals;
            var indexedGrains = this.PartialDoc.Ramp.Grains.Skip(grainId).ToArray();

            SolvoTra.Managed.Complex[] previousHarmonics = null;

            foreach (var grain in indexedGrains)
            {
                var data = this.PartialDoc.WaveData.MultiChannelData[0].Skip(grain.StartIndex).Take(grain.Size).ToArray();
                
                // The files go into a subfolder named after the partial file; with 100 skipped
                // grains the first root is "<name>\<name>-100".
                string fileRoot = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.PartialDoc.FileName),
                                  System.IO.Path.GetFileNameWithoutExtension(this.PartialDoc.FileName),
                                  System.IO.Path.GetFileNameWithoutExtension(this.PartialDoc.FileName) +
                                  string.Format("-{0:D3}", grainId));
                this.SaveWaveFile(fileRoot, "Root", data);

                // downsample to window size
                var slice = RePitching.Process(data, this.WindowSize);
                // This ratio is computed but not used after this point.
                float ratio = (float)this.WindowSize / data.Length;

                Complex[] spectrum;
                if (!FFT.Forward(slice, out spectrum, this.WindowSize))
                {
                    throw new System.Exception("Failed to analyse spectrum");
                }

                // The spectral interval uses the original grain length while the start frequency
                // uses the window size; both describe bin spacing at different resolutions.
                float spectralInterval = this.SampleRate / data.Length;
                float startFrequency = this.SampleRate / this.WindowSize;

                var solePartial = spectrum.Clone() as SolvoTra.Managed.Complex[];
                var leftoverHarmonics = spectrum.Clone() as SolvoTra.Managed.Complex[];

                // The bins below kNumberOfFundamentals are cleared from the sole partial copy, so
                // it keeps only the content above them.
                for (var bin = 0; bin < kNumberOfFundamentals; bin++)
                {
                    solePartial[bin].Imaginary = 0.0F;
                    solePartial[bin].Real = 0.0F;
                }

                // The leftover copy keeps only those low bins, up to half the window; bins above
                // WindowSize/2 are not cleared in either copy.
                for (var bin = kNumberOfFundamentals; bin < this.WindowSize / 2; bin++)
                {
                    leftoverHarmonics[bin].Imaginary = 0.0F;
                    leftoverHarmonics[bin].Real = 0.0F;
                }

                // The low bins are smoothed against the previous grain's output, not its raw
                // spectrum, so the smoothing carries forward over every grain.
                var outputHarmonics = this.ConvertHarmonicNodes(leftoverHarmonics, previousHarmonics);

                float[] outputWaveData;
                float[] solePartialWaveData;

                FFT.Backwards(outputHarmonics, out outputWaveData, this.WindowSize);

                // interpolate back to original data size.
                outputWaveData = RePitching.Process(outputWaveData, data.Length);

                FFT.Backwards(solePartial, out solePartialWaveData, this.WindowSize);
                // The high band is cut to rising zero crossings before it is stretched back to the
                // grain length, so its ends line up at a rising edge near zero.
                solePartialWaveData = this.TrimToPositiveZeroCrossing(solePartialWaveData);
                solePartialWaveData = RePitching.Process(solePartialWaveData, data.Length);

                // Fundamental is saved as the sum of the smoothed low band and the high band,
                // while Noise holds the high band alone.
                for (int j = 0; j < outputWaveData.Length; j++)
                {
                    outputWaveData[j] = outputWaveData[j] + solePartialWaveData[j];
                }

                var engineData = new RuntimeTest1.EngineData();
                engineData.Fundamental = outputWaveData;
                engineData.Noise = solePartialWaveData;
                engineData.Grain = grain;

                this.SaveWaveFile(fileRoot, "Fund", engineData.Fundamental);
                this.SaveWaveFile(fileRoot, "Noise", engineData.Noise);

                grains.Add(engineData);

                grainId++;

                previousHarmonics = outputHarmonics;
            }

            return grains;
        }

        /// <summary>
        /// Returns an array that must begin and end on a positive slope after first removing any
        /// direct current component from the data.
        /// </summary>
        /// <param name="waveData">An array containing the wave data as a sequence of points.</param>
        /// <returns>An array with data that begins and ends with a postive slope.</returns>
        private float[] TrimToPositiveZeroCrossing(float[] waveData)
        {
            // If no rising crossing is found, both indexes stay -1; Skip(-1) acts as Skip(0) and
            // Take(0) returns an empty array.
            int startSample = -1;
            int stopSample = -1;

            for (int i = 0; i < waveData.Length - 1; i++)
            {
                if (waveData[i] <= 0 && waveData[i + 1] >= 0)
                {
                    startSample = i;
                    break;
                }
            }

            // The backward scan stops before index 0, so a crossing that starts at the first
            // sample is never taken as the end.
            for (int i = waveData.Length - 2; i > 0; i--)
            {
                if (waveData[i] <= 0 && waveData[i + 1] >= 0)
                {
                    stopSample = i + 1;
                    break;
                }
            }

            var output = waveData.Skip(startSample).Take(stopSample - startSample).ToArray();
            return output;
        }

        /// <summary>
        /// Returns shortest difference between two phase values.
        /// </summary>
        /// <param name="phaseA">Phase value [0, 2pi].</param>
        /// <param name="phaseB">Phase value [0, 2pi].</param>
        /// <returns>The phase delta [-pi, pi].</returns>
        private float GetPhaseDelta(float phaseA, float phaseB)
        {
            // remap phases [0, 2*Pi]
            phaseA = (float)((phaseA < 0.0f) ? phaseA + (2.0 * System.Math.PI) : phaseA);
            // A negative phase is lifted by 2π, so inputs in [-π, π] are mapped into [0, 2π]
            // before the difference is taken.
            phaseB = (float)((phaseB < 0.0f) ? phaseB + (2.0 * System.Math.PI) : phaseB);

            var phaseDelta = phaseA - phaseB;

            // remap to [-Pi, Pi]
            if (phaseDelta > System.Math.PI)
            {
                phaseDelta = (float)(phaseDelta - (2.0 * System.Math.PI));
            }

            // One wrap in each direction is enough, because both inputs lie in [0, 2π] after
            // remapping.
            if (phaseDelta < -System.Math.PI)
            {
                phaseDelta = (float)(phaseDelta + (2.0 * System.Math.PI));
            }

            return phaseDelta;
        }

        /// <summary>
        /// Converts the Harmonic nodes using interpolation of magnitude and phase between grains.
        /// </summary>
        /// <param name="currentHarmonics"> The current Harmonic nodes. </param>
        /// <param name="previousHarmonics"> A previous set of harmonic nodes, if null no use the current harmonics as the previous ones. </param>
        /// <returns> The converted harmonic nodes using interpolation of magnitude and phase between grains.</returns>
        protected SolvoTra.Managed.Complex[] ConvertHarmonicNodes(
            SolvoTra.Managed.Complex[] currentHarmonics, SolvoTra.Managed.Complex[] previousHarmonics)
        {
            var outputHarmonics = new SolvoTra.Managed.Complex[currentHarmonics.Length];

            // With no previous grain, the current bins are returned as a copy, so the caller may
            // change the result freely.
            if (previousHarmonics == null)
            {
                return currentHarmonics.Clone() as SolvoTra.Managed.Complex[];
            }

            // The previous array must be at least as long as the current one.
            for (int i = 0; i < currentHarmonics.Length; i++)
            {
                float currentMagnitude = currentHarmonics[i].GetMagnitude();
                float currentPhase = currentHarmonics[i].GetPhase();
                float previousMagnitude = previousHarmonics[i].GetMagnitude();
                float previousPhase = previousHarmonics[i].GetPhase();
                float phaseDelta = this.GetPhaseDelta(currentPhase, previousPhase);

                // Magnitude moves 30% of the way toward the current value; from 1.0 toward 2.0 it
                // gives 1.3.
                float magnitude = ((currentMagnitude - previousMagnitude) * kGrainInterpSlewRate) + previousMagnitude;
                // Phase steps 30% along the shortest arc, so a move from 0.1 to 6.2 goes backward
                // by about 0.055 rather than forward by 1.83.
                float phase = previousPhase + (phaseDelta * kPhaseSlewRate);

                outputHarmonics[i].Real = magnitude * (float)System.Math.Cos(phase);
                outputHarmonics[i].Imaginary = magnitude * (float)System.Math.Sin(phase);
            }

            return outputHarmonics;
        }

        #endregion
    }
}
