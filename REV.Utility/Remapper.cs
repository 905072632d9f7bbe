namespace REV.Utility
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using SolvoTra.Core.Data;
    using SolvoTra.Core.Process;

    using Unity;

    using NLog;

    /// <summary>
    /// A command that remaps the ramps of slave partial files to the pitch of a master's ramp, as
    /// the pitch remapper dialog in REV does.
    /// </summary>
    internal class Remapper : ICommandLineApplication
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
                return "remapper : Writes REMAPPED_<ramp name>.wav for a master ramp and its slaves, remapped to the master's pitch.\n"
                       + "REV.Utility.exe remapper master=<file .partial file> slaves=<file .partial files, comma separated> outputfolder=<folder> clipEdges=<true/false (optional)>\n";
            }
        }

        #endregion

        #region Public methods

        /// <summary>Runs the command class.</summary>
        /// <param name="tokens">Command line tokens from the command line.</param>
        /// <returns>0 on completion, 1 on failure </returns>
        public int Run(Dictionary<string, string> tokens)
        {
            if (!tokens.ContainsKey("master") || !tokens.ContainsKey("slaves"))
            {
                this.Logger.Error("No 'master' or 'slaves' token for the input partial files.");
                return 1;
            }

            var fileNames = new List<string> { tokens["master"] };
            fileNames.AddRange(tokens["slaves"].Split(','));

            foreach (var fileName in fileNames)
            {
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
            }

            if (!tokens.ContainsKey("outputfolder"))
            {
                this.Logger.Error("No 'outputfolder' filename token found.");
                return 1;
            }

            var ramps = fileNames.Select(x => PartialDocument.OpenPartialDocument(x).Ramp).ToArray();
            if (ramps.Contains(null))
            {
                this.Logger.Error("Every partial file must hold a ramp.");
                return 1;
            }

            string value;
            bool clipEdges = tokens.TryGetValue("clipEdges", out value) && bool.Parse(value);

            // A backslash is appended so the folder can be used as a path prefix, as in REV.
            var remapper = new MasterSlavePitchRemapper { Logger = this.Logger };
            remapper.ExportRemappedFiles(ramps[0], ramps.Skip(1).ToArray(), tokens["outputfolder"] + "\\", clipEdges);

            return 0;
        }

        #endregion
    }
}
