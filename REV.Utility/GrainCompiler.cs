namespace REV.Utility
{
    using System.Collections.Generic;
    using System.IO;

    using SolvoTra.Core;
    using SolvoTra.Core.Data;
    using SolvoTra.Core.Secure;

    using Unity;

    using NLog;

    /// <summary>
    /// A command that compiles the ramp of a partial file into a .grain file.
    /// </summary>
    internal class GrainCompiler : ICommandLineApplication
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
                return "compilegrain : Compiles the ramp of a partial file into a grain file.\n"
                       + "REV.Utility.exe compilegrain file=<file .partial file> title=<title> output=<output filename .grain>\n";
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

            if (Path.GetExtension(fileName) != ".partial")
            {
                this.Logger.Error("File extension should be '.partial'");
                return 1;
            }

            if (!tokens.ContainsKey("output"))
            {
                this.Logger.Error("No 'output' filename token found.");
                return 1;
            }

            string output = tokens["output"];

            if (Path.GetExtension(output) != Constants.kCompiledGrainExtension)
            {
                this.Logger.Error("Output file extension should be '" + Constants.kCompiledGrainExtension + "'");
                return 1;
            }

            var partialDocument = PartialDocument.OpenPartialDocument(fileName);

            if (partialDocument.Ramp == null)
            {
                this.Logger.Error("file " + fileName + " holds no ramp.");
                return 1;
            }

            // Nothing in the grain format holds a title, so it only names the compilation in the log.
            string title;
            tokens.TryGetValue("title", out title);
            this.Logger.Debug("Compiling " + (title ?? partialDocument.ToString()) + " to " + output);

            // Built as the synth's data is built when playback starts in REV.
            var serializer = new GranularBinarySerialization();
            var createProperties = CreateProperties.Default();
            createProperties.WindowSize = partialDocument.WindowSize;
            var bytes = serializer.Serialize(partialDocument.Ramp, createProperties, null);

            File.WriteAllBytes(output, bytes);
            this.Logger.Debug("Wrote " + bytes.Length + " bytes.");

            return 0;
        }

        #endregion
    }
}
