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
    /// A command that compiles a model file (accel ramp, optional decel ramp and idle loop) into a .mod file.
    /// </summary>
    internal class AccelDecelModelCompiler : ICommandLineApplication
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
                return "compilemodel : Compiles a model file into a mod file.\n"
                       + "REV.Utility.exe compilemodel file=<file .model file> title=<title (optional)> sampleRate=<rate (optional)> metaDataOnly=<true/false (optional)> output=<output filename .mod>\n";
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
                this.Logger.Error("No 'file' token for an input model file.");
                return 1;
            }

            string fileName = tokens["file"];

            if (!File.Exists(fileName))
            {
                this.Logger.Error("file " + fileName + " does not exist");
                return 1;
            }

            if (Path.GetExtension(fileName) != ".model")
            {
                this.Logger.Error("File extension should be '.model'");
                return 1;
            }

            if (!tokens.ContainsKey("output"))
            {
                this.Logger.Error("No 'output' filename token found.");
                return 1;
            }

            string output = tokens["output"];

            if (Path.GetExtension(output) != Constants.KCompiledModelExtension)
            {
                this.Logger.Error("Output file extension should be '" + Constants.KCompiledModelExtension + "'");
                return 1;
            }

            var model = Model.LoadSessionFromFile(fileName);

            var createProperties = CreateProperties.Default();
            createProperties.WindowSize = model.WindowSize;

            string value;
            if (tokens.TryGetValue("sampleRate", out value))
            {
                createProperties.SamplingRate = int.Parse(value);
            }

            if (tokens.TryGetValue("metaDataOnly", out value))
            {
                createProperties.MetaDataOnly = bool.Parse(value);
            }

            // Nothing in the model format holds a title, so it only names the compilation in the log.
            string title;
            tokens.TryGetValue("title", out title);
            this.Logger.Debug("Compiling " + (title ?? model.ToString()) + " to " + output);

            var bytes = new AccelDecelModelSerialization().Serialize(model, createProperties);

            File.WriteAllBytes(output, bytes);
            this.Logger.Debug("Wrote " + bytes.Length + " bytes.");

            return 0;
        }

        #endregion
    }
}
