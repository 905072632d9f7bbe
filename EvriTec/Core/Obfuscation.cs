/*
 * Turns a long into a 16-character hex string and back by running its 8 bytes through one Triple
 * DES block in ECB mode with no padding. The 24-byte key is built by the static constructor from
 * the hex characters of SEED. Encode and Decode share that static key, so assigning Key affects
 * both, and a string decodes to the original value only under the key that encoded it.
 * HashFromString separately reduces any text to an MD5-derived number that Encode can then take.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace EvriTec.Core
{
    public static class Obfuscation
    {
        static readonly string SEED = "0123456789ABCDEFFEDCBA987654321089ABCDEF01234567";
        static byte[] key = null;

        static Obfuscation()
        {
            // Each pair of SEED characters becomes one byte, so its first 48 characters fill the
            // 24 key bytes.
            var result = new byte[24];
            var array= SEED.ToCharArray();
            for (int i = 0; i < 24; i++)
            {
                var hex = array[i * 2].ToString() + array[(i * 2) + 1].ToString();
                var value = StringToByteArray(hex);
                result[i] = value[0];

            }
            Key = result;
            
           
        }

        public static byte[] Key
        {
            get { return Obfuscation.key; }
            set { Obfuscation.key = value; }
        }

        private static string ToHex(byte[] value)
        {
            var buffer = new StringBuilder();

            // Each byte becomes two lowercase hex digits, so 8 bytes give the 16 characters that
            // Decode reads.
            foreach (var b in value)
                buffer.AppendFormat("{0:x2}", b);

            return buffer.ToString();
        }

        /// <summary>
        /// Parses two hex digits at every even index, so "0aff" gives {0x0A, 0xFF}; an odd-length
        /// string throws when the last Substring runs past the end.
        /// </summary>
        private static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        public static long HashFromString(string lString)
        {
            byte[] raw;
            using (var md5 = MD5.Create())
                raw = md5.ComputeHash(Encoding.UTF8.GetBytes(lString));

            // Only the first four hash bytes are read, in machine byte order, as an unsigned
            // value, so the result lies between 0 and 4294967295 and is never negative.
            return BitConverter.ToUInt32(raw, 0);
        }

        public static unsafe string Encode(long value)
        {
            var data = new byte[8];
            fixed (byte* bptr = data)
            {
                *(long*)bptr = value;
            }

            byte[] encrypted;
            using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
            {
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.None;
                tdes.Key = key;
                using (ICryptoTransform encryptor = tdes.CreateEncryptor())
                    encrypted = encryptor.TransformFinalBlock(data, 0, 8);
                tdes.Clear();

                // We return the hex-ed encrypted bytes
                return ToHex(encrypted);
            }
        }

        public static unsafe long Decode(string value)
        {
            // We store the hex-ed value. Thus to decrypt we have to 'un-hex' it
            byte[] hexed = new byte[8];
            // Only the first 16 hex characters are read: a shorter string throws, and any extra
            // characters are ignored.
            for (int index = 0; index < 8; index++)
                hexed[index] = Convert.ToByte(value.Substring(index * 2, 2), 16);

            byte[] inflated;

            using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
            {
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.None;
                tdes.Key = key;
                using (ICryptoTransform encryptor = tdes.CreateDecryptor())
                    inflated = encryptor.TransformFinalBlock(hexed, 0, 8);
                tdes.Clear();

                // inflated is the decrypted data. We convert it to an int64/long
                fixed (byte* bptr = inflated)
                    return *(long*)bptr;
            }
        }
    }
}
