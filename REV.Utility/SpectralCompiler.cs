namespace REV.Utility
{
    using System.Collections.Generic;
    using System.IO;

    using SolvoTra.Core;
    using SolvoTra.Core.Data;
    using SolvoTra.Core.Wave;

    using Unity;

    using NLog;
    
    /// <summary>
    /// A command to massage partial files into integration of engine loops.
    /// </summary>
    internal class SpectralCompiler : ICommandLineApplication
    {
        #region Public Properties
        
        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        [Dependency]
        public Logger Logger { get; set; }

        /// <summary>
        /// Gets or sets the unity dependency injection container service locator.
        /// </summary>
        [Dependency]
        public UnityContainer UnityContainer { get; set; }

        /// <summary>Gets the instructions to execute the commands.</summary>
        public string Instructions
        {
            get
            {
                // No usage text is given; Program prints its own help only when no arguments are
                // passed.
                return string.Empty;
            }
        }

        #endregion

        #region Public methods

        /// <summary>Runs the command class.</summary>
        /// <param name="tokens">Command line tokens from the command line.</param>
        /// <returns>0 on completion, 1 on failure </returns>
        public int Run(Dictionary<string, string> tokens)
        {
            // Every check below logs the problem and returns 1 before any file is opened.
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

            // The extension check is case sensitive, so "x.PARTIAL" is refused.
            if (Path.GetExtension(fileName) != ".partial")
            {
                this.Logger.Error("File extension should be '.partial'");
                return 1;
            }

            if (!tokens.ContainsKey("outputfolder"))
            {
                this.Logger.Error("No 'outputfolder' filename token found.");
                return 1;
            }

            string outputFolder = tokens["outputfolder"];

            var partialData = PartialDocument.OpenPartialDocument(fileName);

            var analyser = new SpectralDecomp();
            var settings = new SpectralDecompSettings();
            var results = analyser.Analyze(partialData, settings);

            foreach (var grain in results.Loops)
            {
                // The name takes the document's ToString and the loop frequency with three
                // decimals, for example "doc-55.125.wav"; two loops with the same rounded
                // frequency write the same file.
                string outputWaveFilename = string.Format("{0}\\{1}-{2:00.000}.wav", outputFolder, partialData.ToString(), grain.Frequency);

                // An existing file of the same name is deleted first, so each run replaces earlier
                // output.
                if (File.Exists(outputWaveFilename))
                {
                    File.Delete(outputWaveFilename);
                }

                // The output is mono and always marked as 44100 Hz, whatever the sample rate of
                // the source.
                var waveFile = WaveFile.CreateWave(new WaveData(string.Empty, new[] { grain.Output }, Constants.KDefaultSamplingRate));
                waveFile.WriteWaveFile(outputWaveFilename);
            }

            return 0;
        }

        #endregion
    }
}
