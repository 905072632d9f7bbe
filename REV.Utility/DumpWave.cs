/*
 * Converts the .partial document named by the "file" token into a .wav file beside it. Run checks
 * the token, existence and extension in that order; on the first failure it logs and returns 1,
 * and it returns 0 once the wave is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolvoTra.Core;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using Unity;
using NLog;

namespace REV.Utility
{
    public class DumpWave : ICommandLineApplication
    {
        [Dependency] public Logger Logger { get; set; }

        public string Instructions { get { return ""; } }

        public int Run(Dictionary<string, string> tokens)
        {
            if (!tokens.ContainsKey("file"))
            {
                Logger.Error("No 'file' token for an input partial file.");
                return 1;
            }
            string file = tokens["file"];
            if (!System.IO.File.Exists(file))
            {
                Logger.Error("file " + file + " does not exist");
                return 1;
            }

            // The comparison is case-sensitive, so "take.PARTIAL" is rejected.
            if (Path.GetExtension(file) != ".partial")
            {
                Logger.Error("File extension should be '.partial'");
                return 1;
            }

            PartialDocument pd = PartialDocument.OpenPartialDocument(file);

            // For example, "C:\data\take.partial" yields "C:\data\take.wav", so the output sits
            // next to the input.
            String outputPath = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));
            outputPath += ".wav";

            WaveData data = pd.WaveData;

            var wf = WaveFile.CreateWave(data);

            wf.WriteWaveFile(outputPath);

            return 0;
        }
    }
}
