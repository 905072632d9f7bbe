using System.IO;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// One entry of a .grain file's grain table (12 bytes): Index, SizeOfGrain (samples),
    /// Frequency, OffsetIntoWav (samples into the grain audio).
    /// </summary>
    public class GrainHeader
    {
        public ushort Index;
        public ushort SizeOfGrain;
        public float Frequency;
        public int OffsetIntoWav;

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Index);
            writer.Write(SizeOfGrain);
            writer.Write(Frequency);
            writer.Write(OffsetIntoWav);
        }
    }
}
