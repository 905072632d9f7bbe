/*
 * Command that loads a partial document and a wave file, maps the partial's grain ramp onto the
 * wave with SolvoTra.Core.Process.MapGrainRamp.Map, and saves the resulting document to a .partial
 * file. Unlike the other commands, missing or bad arguments throw exceptions instead of logging
 * and returning 1.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SolvoTra.Core;
using SolvoTra.Core.Data;
using SolvoTra.Core.Process;
using SolvoTra.Core.Wave;
using Unity;
using REV.Core.Diagnostics;
using NLog;
#endregion

namespace REV.Utility
{
    internal class MapGrainRamp : ICommandLineApplication
    {
        /// <summary>
        /// Implemented explicitly, so the usage text is reachable only through an
        /// ICommandLineApplication reference.
        /// </summary>
        string ICommandLineApplication.Instructions
        {
            get
            {
                return
                    "mapgrainramp : Maps partial grain onto a identical wave file.\nREV.Utility.exe mapgrainramp inputpartial=<filename.partial> inputwav=<filename.wav> output=<output.partial>\n";
            }
        }

        [Dependency]
        public Logger Logger { get; set; }

        public int Run(Dictionary<string, string> tokens)
        {
            string file;
            // TryGetValue leaves file null when the token is absent, which the following check
            // turns into an exception.
            tokens.TryGetValue("inputpartial", out file);

            if (file == null)
            {
                throw new Exception("must specify inputpartial");
            }
            if (!File.Exists(file))
            {
                throw new Exception("File does not exist:" + file);
            }

            string inputwav;
            tokens.TryGetValue("inputwav", out inputwav);
            if (inputwav == null)
            {
                throw new Exception("Must specify inputwav");
            }
            if (!File.Exists(inputwav))
            {
                throw new Exception("Filename does not exist:" + inputwav);
            }

            string outputpartial;
            tokens.TryGetValue("output", out outputpartial);
            if (outputpartial == null)
            {
                throw new Exception("Must specify output partial output");
            }

            if (Path.GetExtension(outputpartial) != ".partial")
            {
                throw new Exception("Output file must be a partial");
            }

            PartialDocument pd = PartialDocument.OpenPartialDocument(file);
            WaveFile receivingfile = new WaveFile(inputwav);

            Logger.Debug("Mapping Source:" + Path.GetFileNameWithoutExtension(file) + " to target:" +
                             Path.GetFileName(inputwav));

            // The namespace is spelled out because, inside this class, the simple name
            // MapGrainRamp refers to this command rather than to the mapping class.
            PartialDocument result = SolvoTra.Core.Process.MapGrainRamp.Map(pd, receivingfile);

            var stream = File.OpenWrite(outputpartial);
            // OpenWrite does not truncate an existing file, so the length is reset to leave no
            // trailing bytes from a longer earlier file.
            stream.SetLength(0);
            // Set before serializing so the saved document carries its new output path.
            result.FileName = outputpartial;
            var fmt = new BinaryFormatter();
            fmt.Serialize(stream, result);
            stream.Close();

            return 0;
        }
    }
}
