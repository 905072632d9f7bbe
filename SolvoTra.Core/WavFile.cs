using System;
using System.Linq;
using System.Text;
using System.IO;
using SolvoTra.Managed;
using SolvoTra.Core.Wave;

namespace SolvoTra.Core
{
    public class WaveFile
    {
        /// <summary>
        /// Length of the file in seconds
        /// </summary>
        public float Duration { get; private set; }
        
        /// <summary>
        /// Samples per second in hz (original)
        /// </summary>
        public float SampleRate { get; private set; }
        
        /// <summary>
        /// Number of channels of data
        /// </summary>
        public int Channels { get; private set; }
        
        /// <summary>
        /// Filename and path of the original wav file
        /// </summary>
        public string Filename { get; private set; }

        /// <summary>
        /// Array of pointer of floats to the data in each channel
        /// </summary>
        public float[][] Data { get; private set; }

        public WaveFile(string fileName)
        {
            try
            {
                this.Filename = fileName;

                if(!File.Exists(fileName))
                    return ;

                WavInfo info;
                
                // The managed loader outputs one float array per channel and fills info with the
                // format.
                this.Data = SolvoTra.Managed.WaveFile.OpenWaveFile(fileName, out info);

                this.SampleRate = info.SampleRate;

                // Uses channel 0's length; the result is stored as float seconds.
                this.Duration = this.Data[0].Length / this.SampleRate;
                this.Channels = this.Data.Length;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static WaveFile CreateWave(WaveData waveData)
        {
            // The empty filename makes the constructor return early before loading, leaving the
            // properties for the initializer to set.
            return new WaveFile("") { Data = waveData.MultiChannelData, SampleRate = waveData.SampleRate, Channels = waveData.Channels, Duration = waveData.Duration };
        }


        /// <summary>
        /// Creating a silent wave is not supported; always returns null
        /// </summary>
        /// <param name="length">Duration of Silence (sec)</param>
        /// <returns></returns>
        public static WaveFile CreateSilentWave(float length)
        {
            return null;
        }


        /// <summary>
        /// Write the wave data to a file using this object's samplerate and channel count
        /// </summary>
        /// <param name="fileName"></param>
        public void WriteWaveFile(string fileName)
        {

            // SampleRate is truncated to int for the writer.
            WavInfo wavInfo = new WavInfo() { SampleRate = (int)this.SampleRate, Channels = this.Channels };

            SolvoTra.Managed.WaveFile.SaveWaveFile(fileName, this.Data, wavInfo);
        }
        

        public float[] GetDataAsFloat()
        {
            // Only the first channel is returned; the other channels are ignored.
            return this.Data[0];
        }

        public static byte[] ConvertFloatToPCM(float[] data)
        {
            MemoryStream ms = new MemoryStream();


            BinaryWriter b = new BinaryWriter(ms);

            foreach (float f in data)
            {
                // Scales -1..1 to 16-bit range; values beyond that range are clipped. Output is 2
                // bytes per sample, little-endian.
                short ss = (short)(Math.Max(-1f, Math.Min(1f, f)) * short.MaxValue);
                b.Write(ss);
            }

            byte[] bytes = ms.ToArray();
            b.Dispose();
            ms.Dispose();
            return bytes;
        }

    }
    public static class StreamExtensions
    {
        public static Int32 ReadInt24(this BinaryReader reader)
        {
            byte lsb = reader.ReadByte();
            byte middle = reader.ReadByte();
            byte msb = reader.ReadByte();
            // The three bytes fill the top 24 bits, so the sign bit lands in bit 31 and the value
            // comes out multiplied by 256.
            UInt32 unsignedVersion = (UInt32)(lsb << 8 | middle << 16 | msb << 24);
            Int32 signedVersion = BitConverter.ToInt32(BitConverter.GetBytes(unsignedVersion), 0);
            return signedVersion;
        }
    }
}
