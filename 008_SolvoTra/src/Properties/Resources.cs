using System.IO;
using System.Reflection;

namespace SolvoTra.Properties
{
    /// <summary>
    /// The program's built-in resources.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The preset engine and vehicle control data SimulationPresenter falls back to when
        /// EngineControlData.xml is not in the data folder (the embedded
        /// Properties/EngineControlData.xml, in the format SaveEngineControlData writes).
        /// </summary>
        internal static string EngineControlData
        {
            get
            {
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SolvoTra.Properties.EngineControlData.xml"))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
