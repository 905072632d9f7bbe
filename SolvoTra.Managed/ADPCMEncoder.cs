using System;

namespace SolvoTra.Managed
{
    /// <summary>
    /// IMA ADPCM encoding, 4 bits per sample. The output is a run of blocks of BlockSamples
    /// samples per channel; in a block each channel in turn has a 4-byte header (the predictor
    /// before the block as Int16, the step index, a zero byte) followed by BlockSamples / 2 bytes
    /// of codes, the earlier sample in the low nibble. The last block is padded with silence.
    /// </summary>
    public static class ADPCMEncoder
    {
        public const int BlockSamples = 512;

        private static readonly int[] IndexTable = { -1, -1, -1, -1, 2, 4, 6, 8 };

        private static readonly int[] StepTable =
        {
            7, 8, 9, 10, 11, 12, 13, 14, 16, 17, 19, 21, 23, 25, 28, 31, 34, 37, 41, 45,
            50, 55, 60, 66, 73, 80, 88, 97, 107, 118, 130, 143, 157, 173, 190, 209, 230, 253, 279, 307,
            337, 371, 408, 449, 494, 544, 598, 658, 724, 796, 876, 963, 1060, 1166, 1282, 1411, 1552, 1707, 1878, 2066,
            2272, 2499, 2749, 3024, 3327, 3660, 4026, 4428, 4871, 5358, 5894, 6484, 7132, 7845, 8630, 9493, 10442, 11487, 12635, 13899,
            15289, 16818, 18500, 20350, 22385, 24623, 27086, 29794, 32767
        };

        public static void EncodeMultiChannel(float[][] data, out byte[] encoded)
        {
            int channels = data.Length;
            int length = 0;
            foreach (var channel in data) length = Math.Max(length, channel.Length);

            int blocks = (length + BlockSamples - 1) / BlockSamples;
            int channelBlockBytes = 4 + BlockSamples / 2;
            encoded = new byte[blocks * channels * channelBlockBytes];

            var predictor = new int[channels];
            var index = new int[channels];
            int p = 0;
            for (int b = 0; b < blocks; b++)
            {
                for (int c = 0; c < channels; c++)
                {
                    encoded[p++] = (byte)predictor[c];
                    encoded[p++] = (byte)(predictor[c] >> 8);
                    encoded[p++] = (byte)index[c];
                    encoded[p++] = 0;

                    for (int i = 0; i < BlockSamples; i++)
                    {
                        int s = b * BlockSamples + i;
                        float value = s < data[c].Length ? data[c][s] : 0f;
                        int sample = (int)Math.Max(-32768, Math.Min(32767, Math.Round(value * 32768.0)));
                        int code = EncodeSample(sample, ref predictor[c], ref index[c]);
                        if ((i & 1) == 0) encoded[p] = (byte)code;
                        else encoded[p++] |= (byte)(code << 4);
                    }
                }
            }
        }

        private static int EncodeSample(int sample, ref int predictor, ref int index)
        {
            int step = StepTable[index];
            int diff = sample - predictor;
            int code = 0;
            if (diff < 0)
            {
                code = 8;
                diff = -diff;
            }

            // The decoder's reconstruction of the difference, built alongside the code bits.
            int delta = step >> 3;
            if (diff >= step) { code |= 4; diff -= step; delta += step; }
            step >>= 1;
            if (diff >= step) { code |= 2; diff -= step; delta += step; }
            step >>= 1;
            if (diff >= step) { code |= 1; delta += step; }

            predictor += (code & 8) != 0 ? -delta : delta;
            predictor = Math.Max(-32768, Math.Min(32767, predictor));
            index = Math.Max(0, Math.Min(88, index + IndexTable[code & 7]));
            return code;
        }
    }
}
