/*
 * Opens the .partial file named by the 'file' token and logs its name, wave format, window size,
 * partial count and peaks, its tagged harmonics when there are any, and a summary of its ramp. Run
 * checks for the token, then that the file exists, then its extension, and returns 1 with an error
 * logged at the first check that fails. Otherwise it returns 0, including when the document has no
 * ramp.
 */
namespace REV.Utility
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using SolvoTra.Core.Data;

    using Unity;

    using NLog;

    /// <summary>
    /// A command that opens a partial file and logs what it holds.
    /// </summary>
    internal class PartialTest : ICommandLineApplication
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
                return "partialTest : Opens a partial file and logs what it holds.\n"
                       + "REV.Utility.exe partialTest file=<file .partial file>\n";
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
                this.Logger.Error("No 'file' token for an input partial file.");
                return 1;
            }

            string fileName = tokens["file"];

            if (!File.Exists(fileName))
            {
                this.Logger.Error("file " + fileName + " does not exist");
                return 1;
            }

            // The comparison is exact and case-sensitive, so a file ending in ".PARTIAL" is
            // rejected.
            if (Path.GetExtension(fileName) != ".partial")
            {
                this.Logger.Error("File extension should be '.partial'");
                return 1;
            }

            var document = PartialDocument.OpenPartialDocument(fileName);
            var wave = document.WaveData;

            this.Logger.Info("Name: " + document);
            this.Logger.Info(string.Format(
                "Wave: {0} Hz, {1} channel(s), {2} samples, {3:0.000} s", wave.SampleRate, wave.Channels, wave.Length, wave.Duration));
            this.Logger.Info("Window size: " + document.WindowSize);
            this.Logger.Info(string.Format(
                "Partials: {0}, max frequency {1:0.0} Hz, max amplitude {2:0.000}", document.Partials.Count, document.MaxFrequency, document.MaxAmplitue));

            // Harmonics may be null in a document; the harmonics line is then left out rather than
            // logged as empty.
            if (document.Harmonics != null)
            {
                this.Logger.Info(string.Format(
                    "Harmonics: {0} tagged at {1:0.000} s, fundamental {2:0.00} Hz", document.Harmonics.Harmony.Count, document.Harmonics.Time, document.Harmonics.Fundamental));
            }

            var ramp = document.Ramp;
            // With no ramp there is nothing more to summarize, so this still counts as success and
            // returns 0.
            if (ramp == null)
            {
                this.Logger.Info("Ramp: none");
                return 0;
            }

            // The grain count includes deleted grains; the number in parentheses counts those with
            // Deleted set, so "40 grains (3 deleted)" means 37 are not deleted.
            this.Logger.Info(string.Format(
                "Ramp: {0}, {1}, {2} grains ({3} deleted), {4:0.000} s to {5:0.000} s",
                ramp.Name,
                ramp.PlayerType,
                ramp.Grains.Count,
                ramp.Grains.Count(x => x.Deleted),
                ramp.StartTime,
                ramp.EndTime));
            // Min and Max are taken over every grain, deleted ones included.
            this.Logger.Info(string.Format(
                "Grain frequencies: {0:0.00} Hz to {1:0.00} Hz", ramp.Grains.Min(x => x.SizeFrequency), ramp.Grains.Max(x => x.SizeFrequency)));

            return 0;
        }

        #endregion
    }
}
