using System;
using System.IO;
using SolvoTra.Core.Data;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// Header of a .grain file (120 bytes): "GRN1", EndianStatus, Version, NumberOfGrains,
    /// RampType, MinFrequency, MaxFrequency, Duration, SamplingRate, pGrainsOffset, MetaDataSize,
    /// SampleFileOffset, then the 72-byte granular control data.
    /// </summary>
    public class GrainFileHeader : ISerialableWrapper
    {
        public const int VERSION = 1;

        public string ID = "GRN1";
        public int EndianStatus;
        public int Version;
        public int NumberOfGrains;
        public ePlayerType RampType;
        public float MinFrequency;
        public float MaxFrequency;
        public float Duration;
        public int SamplingRate;
        public uint pGrainsOffset;
        public uint MetaDataSize;
        public uint SampleFileOffset;
        public GranularModelControlData ControlData;

        public byte[] Serialize()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            HeaderIO.WriteId(w, ID);
            w.Write(EndianStatus);
            w.Write(Version);
            w.Write(NumberOfGrains);
            w.Write((int)RampType);
            w.Write(MinFrequency);
            w.Write(MaxFrequency);
            w.Write(Duration);
            w.Write(SamplingRate);
            w.Write(pGrainsOffset);
            w.Write(MetaDataSize);
            w.Write(SampleFileOffset);
            HeaderIO.WriteBlock(w, ControlData, GranularModelControlData.NativeSize);
            w.Flush();
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Header of a sample block (28 bytes): "SMP1", Version, SampleRate, DataLength (samples per
    /// channel), CompressedDataLength (bytes), Channels (ushort), two bytes of padding,
    /// pCompressedDataOffset.
    /// </summary>
    public class SampleFile : ISerialableWrapper
    {
        public const int VERSION = 1;

        public string ID = "SMP1";
        public int Version;
        public int SampleRate;
        public int DataLength;
        public int CompressedDataLength;
        public ushort Channels;
        public uint pCompressedDataOffset;

        public byte[] Serialize()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            HeaderIO.WriteId(w, ID);
            w.Write(Version);
            w.Write(SampleRate);
            w.Write(DataLength);
            w.Write(CompressedDataLength);
            w.Write(Channels);
            w.Write((ushort)0);
            w.Write(pCompressedDataOffset);
            w.Flush();
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Header of a compiled accel/decel model, .mod (264 bytes): "ADM2", EndianStatus, Version,
    /// Channels, AccelRampOffset, DecelRampOffset, IdleSampleFileOffset, MetaDataSize (0 offsets
    /// mark an absent part), then the native blocks of the model (128 bytes), vehicle physics (36)
    /// and engine simulation (68) control data.
    /// </summary>
    public class AccelDecelModelFileHeader : ISerialableWrapper
    {
        public const int VERSION = 2;

        public string ID = "ADM2";
        public int EndianStatus;
        public int Version;
        public uint Channels;
        public uint AccelRampOffset;
        public uint DecelRampOffset;
        public uint IdleSampleFileOffset;
        public uint MetaDataSize;
        public AccelDecelModelControlData mModelControlData;
        public VehiclePhysicsControlData mVehiclePhysicsControlData;
        public EngineSimulationControlData mEngineSimulationControlData;

        public AccelDecelModelFileHeader()
        {
        }

        /// <summary>
        /// Reads the header back from the start of a compiled model.
        /// </summary>
        public AccelDecelModelFileHeader(byte[] data)
        {
            var r = new BinaryReader(new MemoryStream(data));
            ID = new string(r.ReadChars(4));
            EndianStatus = r.ReadInt32();
            Version = r.ReadInt32();
            Channels = r.ReadUInt32();
            AccelRampOffset = r.ReadUInt32();
            DecelRampOffset = r.ReadUInt32();
            IdleSampleFileOffset = r.ReadUInt32();
            MetaDataSize = r.ReadUInt32();
            mModelControlData = new AccelDecelModelControlData();
            mModelControlData.FromBytes(r.ReadBytes(AccelDecelModelControlData.NativeSize), 0);
            mVehiclePhysicsControlData = new VehiclePhysicsControlData();
            mVehiclePhysicsControlData.FromBytes(r.ReadBytes(VehiclePhysicsControlData.NativeSize), 0);
            mEngineSimulationControlData = new EngineSimulationControlData();
            mEngineSimulationControlData.FromBytes(r.ReadBytes(EngineSimulationControlData.NativeSize), 0);
        }

        public byte[] Serialize()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            HeaderIO.WriteId(w, ID);
            w.Write(EndianStatus);
            w.Write(Version);
            w.Write(Channels);
            w.Write(AccelRampOffset);
            w.Write(DecelRampOffset);
            w.Write(IdleSampleFileOffset);
            w.Write(MetaDataSize);
            HeaderIO.WriteBlock(w, mModelControlData, AccelDecelModelControlData.NativeSize);
            HeaderIO.WriteBlock(w, mVehiclePhysicsControlData, VehiclePhysicsControlData.NativeSize);
            HeaderIO.WriteBlock(w, mEngineSimulationControlData, EngineSimulationControlData.NativeSize);
            w.Flush();
            return ms.ToArray();
        }
    }

    static class HeaderIO
    {
        /// <summary>
        /// The four characters of the id as bytes.
        /// </summary>
        public static void WriteId(BinaryWriter w, string id)
        {
            for (int i = 0; i < 4; i++)
                w.Write((byte)(i < id.Length ? id[i] : 0));
        }

        /// <summary>
        /// The native block, or zeros where there is no control data.
        /// </summary>
        public static void WriteBlock(BinaryWriter w, NativeControlData data, int size)
        {
            w.Write(data != null ? data.ToBytes() : new byte[size]);
        }
    }
}
