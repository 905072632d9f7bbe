/*
 * Reads a RIFF WAVE file by walking its chunks until the first data chunk, then decodes the
 * interleaved frames into one float array per channel. Samples are read using the format tag and
 * bit depth taken from the fmt chunk, so that chunk must come before data. Saving writes a fixed
 * 44-byte header and 16-bit samples. Both directions use the same 32768 scale, so a 16-bit file
 * read and saved again keeps its sample values.
 */
using System;
using System.IO;
using System.Text;

namespace SolvoTra.Managed
{
    /// <summary>
    /// Format of a wave file as read or to be written.
    /// </summary>
    public struct WavInfo
    {
        /// <summary>
        /// Channels stays 0 when no fmt chunk has been read; OpenWaveFile relies on this to detect
        /// a data chunk that arrives first.
        /// </summary>
        public int SampleRate;
        public int Channels;
    }

    /// <summary>
    /// RIFF WAVE reading (PCM 8/16/24/32-bit and IEEE float) into one float array per channel
    /// in -1..1, and writing as 16-bit PCM.
    /// </summary>
    public static class WaveFile
    {
        /// <summary>
        /// Returns data[channel][frame]. It throws InvalidDataException for a bad RIFF or WAVE id,
        /// for a data chunk before fmt, or when there is no data chunk, and NotSupportedException
        /// (from ReadSamples) for sample formats it cannot decode.
        /// </summary>
        public static float[][] OpenWaveFile(string fileName, out WavInfo info)
        {
            info = new WavInfo();
            using (var br = new BinaryReader(File.OpenRead(fileName)))
            {
                if (ReadId(br) != "RIFF") throw new InvalidDataException("Not a RIFF file: " + fileName);
                // The RIFF size field is skipped; the loop below is bounded by the real stream
                // length instead.
                br.ReadInt32();
                if (ReadId(br) != "WAVE") throw new InvalidDataException("Not a WAVE file: " + fileName);

                int format = 0, bits = 0;
                // A chunk header takes 8 bytes (id and size), so a shorter tail ends the walk.
                while (br.BaseStream.Position + 8 <= br.BaseStream.Length)
                {
                    string id = ReadId(br);
                    int size = br.ReadInt32();
                    // RIFF chunks are padded to an even length, so an odd size skips one extra
                    // byte: a size of 17 moves on 18 bytes.
                    long next = br.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        format = br.ReadUInt16();
                        info.Channels = br.ReadUInt16();
                        info.SampleRate = br.ReadInt32();
                        // The byte rate and block align fields are skipped; the frame size is
                        // later derived from bits and channels.
                        br.ReadInt32();
                        br.ReadUInt16();
                        bits = br.ReadUInt16();
                        // WAVE_FORMAT_EXTENSIBLE carries the real format in its sub-format GUID.
                        if (format == 0xFFFE && size >= 26)
                        {
                            // Skips cbSize, valid bits and channel mask (2 + 2 + 4 bytes); the
                            // first two bytes of the sub-format GUID then hold the plain format
                            // code. The size >= 26 check ensures these bytes lie inside the chunk.
                            br.ReadBytes(8);
                            format = br.ReadUInt16();
                        }
                    }
                    else if (id == "data")
                    {
                        // Without this check, ReadSamples would divide by zero when computing
                        // frames.
                        if (info.Channels == 0) throw new InvalidDataException("No fmt chunk before data: " + fileName);
                        // A truncated file whose data size runs past the end is read only up to
                        // the bytes actually present.
                        size = (int)Math.Min(size, br.BaseStream.Length - br.BaseStream.Position);
                        // Returns at the first data chunk; any chunks after it are never read.
                        return ReadSamples(br.ReadBytes(size), format, bits, info.Channels);
                    }
                    br.BaseStream.Position = next;
                }
            }
            throw new InvalidDataException("No data chunk: " + fileName);
        }

        /// <summary>
        /// Accepts only format 1 (integer PCM, 1 to 4 bytes per sample) and format 3 (float, 4
        /// bytes only).
        /// </summary>
        private static float[][] ReadSamples(byte[] bytes, int format, int bits, int channels)
        {
            int width = bits / 8;
            if ((format != 1 && format != 3) || width < 1 || width > 4 || (format == 3 && width != 4))
                throw new NotSupportedException("Unsupported wave format " + format + ", " + bits + " bits");

            // A trailing partial frame is dropped: 10 bytes of 16-bit stereo give 10 / 4 = 2
            // frames, and 2 bytes are ignored.
            int frames = bytes.Length / (width * channels);
            var data = new float[channels][];
            for (int c = 0; c < channels; c++) data[c] = new float[frames];

            int p = 0;
            for (int i = 0; i < frames; i++)
            {
                // Samples are interleaved, so p advances one sample width per channel and ends
                // each frame at the start of the next.
                for (int c = 0; c < channels; c++, p += width)
                {
                    float value;
                    // 8-bit data is unsigned around 128, so byte 0 gives -1 and 255 gives 127/128.
                    // For 24-bit data, the three bytes are placed in the top of an int and shifted
                    // right by 8, which sign-extends them: bytes FF FF FF give -1, then
                    // -1/8388608.
                    if (format == 3) value = BitConverter.ToSingle(bytes, p);
                    else if (width == 1) value = (bytes[p] - 128) / 128f;
                    else if (width == 2) value = BitConverter.ToInt16(bytes, p) / 32768f;
                    else if (width == 3) value = ((bytes[p] << 8 | bytes[p + 1] << 16 | bytes[p + 2] << 24) >> 8) / 8388608f;
                    else value = BitConverter.ToInt32(bytes, p) / 2147483648f;
                    data[c][i] = value;
                }
            }
            return data;
        }

        /// <summary>
        /// The frame count comes from data[0], and the channel count from info.Channels. Every
        /// array up to that count must hold at least that many samples.
        /// </summary>
        public static void SaveWaveFile(string fileName, float[][] data, WavInfo info)
        {
            int channels = info.Channels;
            int frames = data[0].Length;
            int dataSize = frames * channels * 2;

            using (var bw = new BinaryWriter(File.Create(fileName)))
            {
                bw.Write(Encoding.ASCII.GetBytes("RIFF"));
                // 36 counts the bytes after this field up to the samples: "WAVE" (4), the fmt
                // chunk header (8) and body (16), and the data chunk header (8).
                bw.Write(36 + dataSize);
                // Writes the WAVE form type and the fmt chunk id as one 8-byte string.
                bw.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                bw.Write(16);
                bw.Write((ushort)1);
                bw.Write((ushort)channels);
                bw.Write(info.SampleRate);
                // Byte rate for 2-byte samples: 44100 Hz stereo gives 44100 * 2 * 2 = 176400.
                bw.Write(info.SampleRate * channels * 2);
                bw.Write((ushort)(channels * 2));
                bw.Write((ushort)16);
                bw.Write(Encoding.ASCII.GetBytes("data"));
                bw.Write(dataSize);
                for (int i = 0; i < frames; i++)
                {
                    for (int c = 0; c < channels; c++)
                    {
                        // Scaled as the reader scales back; values outside -1..1 are clipped.
                        bw.Write((short)Math.Max(-32768, Math.Min(32767, Math.Round(data[c][i] * 32768.0))));
                    }
                }
            }
        }

        /// <summary>
        /// BinaryReader.ReadBytes returns fewer bytes at the end of the stream, so a short read
        /// gives a string shorter than 4 characters, which matches none of the ids.
        /// </summary>
        private static string ReadId(BinaryReader br)
        {
            return Encoding.ASCII.GetString(br.ReadBytes(4));
        }
    }
}
