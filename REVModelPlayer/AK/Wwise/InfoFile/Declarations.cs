/*
 * Holds a schema version string as a single compile-time constant.
 */
namespace AK.Wwise.InfoFile
{
    public struct Declarations
    {
        /// <summary>
        /// Callers compile this const value into their code, so changing it requires rebuilding
        /// them.
        /// </summary>
        public const string SchemaVersion = "";
    }
}
