namespace REV.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using SolvoTra.Core;
    using SolvoTra.Managed;

    using Unity;

    using NLog;

    /// <summary>
    /// A command that logs the chirp-Z spectrum of each frame of a wave file over a band.
    /// </summary>
    internal class ChirpZTest : ICommandLineApplication
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        [Dependency]
        public Logger Logger { get; set; }

        /// <summary>Gets the instructions to execute the commands.</summary>
        public string Instructions
        {
            get
            {
                return "chirpZTest : Logs the chirp-Z spectrum of each frame of a wave file over a band.\n"
                       + "REV.Utility.exe chirpZTest file=<file .wav file> start=<band start Hz (optional, 20)> end=<band end Hz (optional, 2000)> bins=<points in the band (optional, 64)> windowSize=<frame size (optional)>\n";
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Evaluates the z-transform of the data at bins points on the unit circle, from start Hz
        /// in steps of step Hz (the chirp-Z transform with A = e^(j2pi start/fs), W = e^(-j2pi step/fs)).
        /// </summary>
        /// <param name="data">The samples.</param>
        /// <param name="start">The first frequency in Hz.</param>
        /// <param name="step">The frequency step in Hz.</param>
        /// <param name="bins">The number of points.</param>
        /// <param name="sampleRate">The sample rate of the data.</param>
        /// <returns>One value per point.</returns>
        public static Complex[] ChirpZ(float[] data, float start, float step, int bins, int sampleRate)
        {
            var spectrum = new Complex[bins];
            for (int k = 0; k < bins; k++)
            {
                double omega = 2.0 * Math.PI * (start + (k * step)) / sampleRate;
                double cos = Math.Cos(omega), sin = -Math.Sin(omega);
                double re = 0, im = 0, pr = 1, pi = 0;
                for (int n = 0; n < data.Length; n++)
                {
                    re += data[n] * pr;
                    im += data[n] * pi;
                    double next = (pr * cos) - (pi * sin);
                    pi = (pr * sin) + (pi * cos);
                    pr = next;
                }

                spectrum[k] = new Complex { Real = (float)re, Imaginary = (float)im };
            }

            return spectrum;
        }

        /// <summary>Runs the command class.</summary>
        /// <param name="tokens">Command line tokens from the command line.</param>
        /// <returns>0 on completion, 1 on failure </returns>
        public int Run(Dictionary<string, string> tokens)
        {
            if (!tokens.ContainsKey("file"))
            {
                this.Logger.Error("No 'file' token for an input wave file.");
                return 1;
            }

            string fileName = tokens["file"];

            if (!File.Exists(fileName))
            {
                this.Logger.Error("file " + fileName + " does not exist");
                return 1;
            }

            if (Path.GetExtension(fileName) != ".wav")
            {
                this.Logger.Error("File extension should be '.wav'");
                return 1;
            }

            var waveFile = new SolvoTra.Core.WaveFile(fileName);
            int sampleRate = (int)waveFile.SampleRate;

            string value;
            float start = tokens.TryGetValue("start", out value) ? float.Parse(value, CultureInfo.InvariantCulture) : 20f;
            float end = tokens.TryGetValue("end", out value) ? float.Parse(value, CultureInfo.InvariantCulture) : 2000f;
            int bins = tokens.TryGetValue("bins", out value) ? int.Parse(value) : 64;
            int windowSize = tokens.TryGetValue("windowSize", out value)
                                 ? int.Parse(value)
                                 : WindowFunction.WindowSizeForSampleRate(sampleRate);
            float step = (end - start) / Math.Max(1, bins - 1);

            this.Logger.Info(string.Format(
                "Band {0:0.0} Hz to {1:0.0} Hz in {2} points of {3:0.00} Hz, frames of {4} samples", start, end, bins, step, windowSize));

            var data = waveFile.GetDataAsFloat();
            for (int frame = 0; frame + windowSize <= data.Length; frame += windowSize)
            {
                var spectrum = ChirpZ(WindowFunction.Hamming(data, frame, windowSize), start, step, bins, sampleRate);

                // Scaled so that a sine of amplitude 1 shows about 0.54, the Hamming window's gain.
                var magnitudes = spectrum.Select(x => x.GetMagnitude() * 2 / windowSize).ToArray();
                int peak = Array.IndexOf(magnitudes, magnitudes.Max());
                this.Logger.Info(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0:0.000} s: peak {1:0.00} Hz ({2:0.0000}): {3}",
                    (float)frame / sampleRate,
                    start + (peak * step),
                    magnitudes[peak],
                    string.Join(" ", magnitudes.Select(x => x.ToString("0.0000", CultureInfo.InvariantCulture)))));
            }

            return 0;
        }

        #endregion
    }
}
