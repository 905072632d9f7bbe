namespace SolvoTra.Wrappers
{
    /// <summary>
    /// A file header with a fixed binary form (little-endian; EndianStatus, where a header has
    /// it, is written as a 32-bit 1 so a reader can tell the byte order). The length of the form
    /// does not depend on the values, so offsets found in one pass hold in the next.
    /// </summary>
    public interface ISerialableWrapper
    {
        byte[] Serialize();
    }
}
