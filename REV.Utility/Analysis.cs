namespace REV.Utility
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Threading;

    using SolvoTra.Core.Data;
    using SolvoTra.Core.Process;
    using SolvoTra.Core.Secure;

    using Unity;

    using NLog;

    /// <summary>
    /// A command that analyses a wave file into a partial file, as opening a wave file in REV
    /// does; given a time it also tags the harmonics there and decomposes the ramp, as the
    /// harmonic tagging and the granular decomposition in REV do.
    /// </summary>
    internal class Analysis : ICommandLineApplication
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
                return "analysis : Analyses a wave file into a partial file.\n"
                       + "REV.Utility.exe analysis file=<file .wav file> output=<output filename .partial> windowSize=<window size (optional)> time=<seconds to tag the harmonics at and decompose the ramp from (optional)>\n";
            }
        }

        #endregion

        #region Public methods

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

            if (!tokens.ContainsKey("output"))
            {
                this.Logger.Error("No 'output' filename token found.");
                return 1;
            }

            string output = tokens["output"];

            if (Path.GetExtension(output) != ".partial")
            {
                this.Logger.Error("Output file extension should be '.partial'");
                return 1;
            }

            string value;
            int windowSize = 0;
            if (tokens.TryGetValue("windowSize", out value))
            {
                windowSize = int.Parse(value);
            }

            // The analysis runs on a background worker; its result arrives through the callback.
            PartialDocument document = null;
            var finished = new ManualResetEvent(false);
            var analysis = new PartialAnalysis { Logger = this.Logger };
            if (!analysis.AnalyseWaveFile(
                fileName, windowSize, doc => { document = doc; finished.Set(); }, null))
            {
                return 1;
            }

            finished.WaitOne();
            this.Logger.Debug("Found " + document.Partials.Count + " partials.");

            if (tokens.TryGetValue("time", out value))
            {
                float time = float.Parse(value, CultureInfo.InvariantCulture);
                document.Harmonics = HarmonicAnalysis.AutoAnalyse(document, time);
                if (document.Harmonics == null)
                {
                    this.Logger.Error("No harmonics found at " + time + " s.");
                    return 1;
                }

                var ramp = new GranularDecomp { Logger = this.Logger }.BeginSyncDecomp(
                    document, document.Harmonics, document.WindowSize);
                if (ramp == null)
                {
                    this.Logger.Error("The decomposition found no ramp.");
                    return 1;
                }

                document.Ramp = ramp;
                document.Boundaries[0] = ramp.StartTime / document.Duration;
                document.Boundaries[1] = ramp.EndTime / document.Duration;
                this.Logger.Debug("Found a ramp of " + ramp.Grains.Count + " grains.");
            }

            // Saved as REV saves a partial document.
            var stream = File.OpenWrite(output);
            stream.SetLength(0);
            document.FileName = output;
            new BinaryFormatter().Serialize(stream, document);
            stream.Close();

            return 0;
        }

        #endregion
    }
}
