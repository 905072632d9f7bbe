namespace LormeVex
{
    using System.Collections.Generic;

    /// <summary>
    /// Data Header: 8 bytes: 4 byte identifier "data" plus 4 byte size value (32 bit integer)
    /// </summary>
    public class dataChunk
    {
        /// <summary>
        /// public members are 'public to the module' making calls here more a readable style 
        /// when passing around local objects
        /// </summary>
        public string sChunkID; // Identifier of Data Chunk 'data'

        /// <summary>
        /// Byte count of the data payload as read from the chunk header, excluding the 8 header
        /// bytes themselves.
        /// </summary>
        public uint dwChunkSize;

        // move to the data in the file - seek on the input stream
        public long lFilePosition;

        public uint dwMinLength;

        public double dSecLength;

        public uint dwNumSamples; // same as dwDataCount

        /// <summary>
        /// One float array per channel, matching the layout used by WaveData.MultiChannelData.
        /// </summary>
        public List<float[]> DataArray;
    }
}
