using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// Managed wrapper over a native control-data struct: the struct lives in an unmanaged block of
    /// its native size, each property reads or writes it at a fixed byte offset, and This hands the
    /// block to native code. Every struct starts with a version short at 0 and its size at 2.
    /// </summary>
    [Serializable]
    public abstract class NativeControlData : ICloneable
    {
        [NonSerialized]
        private IntPtr block;

        private int size;

        // BinaryFormatter keeps the block as bytes between [OnSerializing] and [OnDeserialized].
        private byte[] image;

        protected NativeControlData(int size)
        {
            this.size = size;
            Allocate();
        }

        ~NativeControlData()
        {
            Marshal.FreeHGlobal(block);
        }

        /// <summary>
        /// The native struct.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public IntPtr This
        {
            get { return block; }
        }

        private unsafe void Allocate()
        {
            block = Marshal.AllocHGlobal(size);
            byte* p = (byte*)block;
            for (int i = 0; i < size; i++) p[i] = 0;
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[size];
            Marshal.Copy(block, bytes, 0, size);
            return bytes;
        }

        public void FromBytes(byte[] bytes, int offset)
        {
            Marshal.Copy(bytes, offset, block, size);
        }

        public object Clone()
        {
            var clone = (NativeControlData)MemberwiseClone();
            clone.Allocate();
            clone.FromBytes(ToBytes(), 0);
            return clone;
        }

        [OnSerializing]
        private void SaveBlock(StreamingContext context)
        {
            image = ToBytes();
        }

        [OnDeserialized]
        private void LoadBlock(StreamingContext context)
        {
            Allocate();
            FromBytes(image, 0);
            image = null;
        }


        protected unsafe float GetFloat(int offset) { return *(float*)((byte*)block + offset); }
        protected unsafe void SetFloat(int offset, float value) { *(float*)((byte*)block + offset) = value; }
        protected unsafe int GetInt(int offset) { return *(int*)((byte*)block + offset); }
        protected unsafe void SetInt(int offset, int value) { *(int*)((byte*)block + offset) = value; }
        protected unsafe short GetShort(int offset) { return *(short*)((byte*)block + offset); }
        protected unsafe void SetShort(int offset, short value) { *(short*)((byte*)block + offset) = value; }
        protected unsafe bool GetBool(int offset) { return *((byte*)block + offset) != 0; }
        protected unsafe void SetBool(int offset, bool value) { *((byte*)block + offset) = (byte)(value ? 1 : 0); }
    }
}
