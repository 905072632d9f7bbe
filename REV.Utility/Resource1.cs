namespace REV.Utility
{
    using System.IO;

    /// <summary>
    /// The program's resources, embedded in the assembly.
    /// </summary>
    internal static class Resource1
    {
        /// <summary>
        /// Gets an engine speed trace: a header line, then one "time, rpm, frequency" row per 45 ms.
        /// </summary>
        internal static string granular_model_streamdata
        {
            get
            {
                using (var stream = typeof(Resource1).Assembly.GetManifestResourceStream("REV.Utility.granular_model_streamdata.csv"))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
