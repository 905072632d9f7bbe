/*
 * Wraps a single BinaryWriter chosen at construction: the standard little-endian one, or a
 * subclass that reverses the bytes of the overloads it overrides. The wrapper methods and the
 * exposed BinaryWriter share that one instance, so mixed calls land in the same stream in order.
 */
using System;
using System.IO;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// Writes to a stream little-endian, or big-endian when asked to; BinaryWriter gives the same
    /// writer to code that takes a System.IO.BinaryWriter.
    /// </summary>
    public class EndianBinaryWriter
    {
        public EndianBinaryWriter(Stream stream, bool bigEndian)
        {
            // The writer owns the stream, so Close also closes the stream passed in here.
            BinaryWriter = bigEndian ? new BigEndianWriter(stream) : new BinaryWriter(stream);
        }

        public BinaryWriter BinaryWriter { get; private set; }

        public void WriteBytes(byte[] bytes)
        {
            BinaryWriter.Write(bytes);
        }

        public void WriteInt32(int value)
        {
            BinaryWriter.Write(value);
        }

        public void Close()
        {
            BinaryWriter.Close();
        }

        class BigEndianWriter : BinaryWriter
        {
            public BigEndianWriter(Stream stream) : base(stream)
            {
            }

            /// <summary>
            /// Writes the byte array through base.Write(byte[]), which is not overridden, so the
            /// reversed bytes go out as they are.
            /// </summary>
            void Reversed(byte[] bytes)
            {
                Array.Reverse(bytes);
                base.Write(bytes);
            }

            /// <summary>
            /// Only the 16- and 32-bit integer and float overloads are reversed; long, double, char
            /// and byte-array writes pass through unchanged.
            /// </summary>
            public override void Write(short value) { Reversed(BitConverter.GetBytes(value)); }
            public override void Write(ushort value) { Reversed(BitConverter.GetBytes(value)); }
            public override void Write(int value) { Reversed(BitConverter.GetBytes(value)); }
            public override void Write(uint value) { Reversed(BitConverter.GetBytes(value)); }
            public override void Write(float value) { Reversed(BitConverter.GetBytes(value)); }
        }
    }
}
