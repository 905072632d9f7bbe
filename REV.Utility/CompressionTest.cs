namespace REV.Utility
{
    using System.Collections.Generic;
    using System.IO;

    using SolvoTra.Managed;

    using Unity;

    using NLog;

    /// <summary>
    /// A command that ADPCM-encodes a wave file and logs the sizes before and after.
    /// </summary>
    internal class CompressionTest : ICommandLineApplication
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
                return "compressionTest : ADPCM-encodes a wave file and logs the sizes.\n"
                       + "REV.Utility.exe compressionTest file=<file .wav file>\n";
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

            var waveFile = new SolvoTra.Core.WaveFile(fileName);

            byte[] compressed;
            ADPCMEncoder.EncodeMultiChannel(waveFile.Data, out compressed);

            // The uncompressed size is taken as 16 bit PCM, as the wave is written out.
            int pcmSize = waveFile.Data[0].Length * waveFile.Channels * 2;
            this.Logger.Info(string.Format(
                "{0}: {1} channel(s), {2} samples, PCM {3} bytes, ADPCM {4} bytes, ratio {5:0.00}",
                Path.GetFileName(fileName),
                waveFile.Channels,
                waveFile.Data[0].Length,
                pcmSize,
                compressed.Length,
                (float)pcmSize / compressed.Length));

            return 0;
        }

        #endregion
    }
}
