namespace NORNERIO.Wwise.InfoFile
{
    public struct Declarations
    {
        public const string SchemaVersion = "";
    }
}
