namespace LormeVex
{
    public class riffChunk
    {
        public string FileName;
        public string sGroupID;   // RIFF
        /// <summary>
        /// This is the size of the whole file, minus the 8 bytes taken by the ID and this field.
        /// </summary>
        public uint dwFileLength;  // total file length minus 8, which is taken up by RIFF
        public string sRiffType;   // always WAVE
    }

    public class fmtChunk
    {
        public string sChunkID;      // 4
        public uint dwChunkSize;     // length of header in bytes
        public ushort wFormatTag;        // 0x01=PCM, 0x55=MP3
        public ushort wChannels;         // number of channels in the recording
        public uint dwSamplesPerSec;  // sample rate
        /// <summary>
        /// This equals sample rate × block align; for example 44100 Hz × 4 gives 176400.
        /// </summary>
        public uint dwAvgBytesPerSec; // for estimating RAM allocation
        /// <summary>
        /// This equals channels × bytes per sample; for example stereo 16-bit gives 4.
        /// </summary>
        public ushort wBlockAlign;       // sample frame size, in bytes
        public uint dwBitsPerSample;  // bits per sample
    }

    public class factChunk
    {
        public string sChunkID;      // "fact"
        public uint dwChunkSize;     // length of header in bytes, always 4
        public uint dwNumSamples;
    }  
}
