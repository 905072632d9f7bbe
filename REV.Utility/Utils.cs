namespace REV.Utility
{
    using SolvoTra.Core.Data;
    using SolvoTra.Managed;

    /// <summary>
    /// Utility helpers.
    /// </summary>
    internal class Utils
    {
    }
}
