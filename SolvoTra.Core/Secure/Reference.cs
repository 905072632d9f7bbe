namespace SolvoTra.Core.Secure
{
    internal enum AccelDecelFileContents
    { 
        Decel = 0,
        Idle = 1,
    }

    /// <summary>
    /// Read order among dependent references: metadata first, then boundaries, excluded last.
    /// </summary>
    public enum BinaryDataPriority
    {
        MetaData = 0,
        Boundary = 1,
        Excluded = 2
    }

    public struct Reference
    {
        /// <summary>
        /// Function which will read the reference
        /// </summary>
        public ReferenceHandler Handler;
        /// <summary>
        /// Priority controls order of reads amount depedent reads
        /// </summary>
        public BinaryDataPriority MetaDataPriority;
    }

    /// <summary>
    /// Given a position, returns the bytes stored there.
    /// </summary>
    public delegate byte[] ReferenceHandler(uint position);
}
