using System.IO;

namespace SolvoTra.Properties
{
    /// <summary>
    /// The program's built-in resources. EngineControlData is the preset list SimulationPresenter
    /// reads when there is no EngineControlData.xml in the data folder: the embedded
    /// EngineControlData.xml beside this file, one preset ("Default") in the layout
    /// SaveEngineControlData writes.
    /// </summary>
    internal static class Resources
    {
        internal static string EngineControlData
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("SolvoTra.Properties.EngineControlData.xml"))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
