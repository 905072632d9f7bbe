/*
 * Checks two control data wrappers. The engine wrapper's native block is read back byte by byte
 * after construction, and cloning must give a separate block. Vehicle physics data with one gear
 * ratio set must come back intact from both XML and BinaryFormatter round trips.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using SolvoTra.Wrappers;
using Xunit;

namespace REV.Tests
{
    public class WrappersTests
    {
        [Fact]
        public void EngineControlBlockCarriesTheNativeDefaults()
        {
            var data = new EngineSimulationControlData();
            var block = new byte[68];
            // This points at the native block; its 68 bytes are copied out and read little-endian
            // in order, starting with two shorts, the second equal to the block length.
            Marshal.Copy(data.This, block, 0, 68);
            var r = new BinaryReader(new MemoryStream(block));
            Assert.Equal(1, r.ReadInt16());
            Assert.Equal(68, r.ReadInt16());
            // Module1.InitEngineControlData: floats at 4..64 by offset, a byte 1 at 24.
            float[] expected = { 0.2f, 0.05f, 1.5f, 0.25f, 0.02f, 0f, 8f, 0.2f, 12f, 0f, 0.3f, 0.3f, 0.7f, 0.6f, 0.5f, 0.6f };
            // Sixteen 4-byte slots at offsets 4 to 64 map to expected[offset / 4 - 1]. Offset 24
            // is index 5, so that 0f is never compared; the slot is read as the integer 1 instead.
            for (int offset = 4; offset < 68; offset += 4)
            {
                if (offset == 24)
                    Assert.Equal(1, r.ReadInt32());
                else
                    Assert.Equal(expected[offset / 4 - 1], r.ReadSingle());
            }
            // The clone holds a different native pointer, so setting its ShiftDuration leaves the
            // original's default of 12 in place.
            var clone = (EngineSimulationControlData)data.Clone();
            clone.ShiftDuration = 3f;
            Assert.NotEqual(data.This, clone.This);
            Assert.Equal(12f, data.ShiftDuration);
        }

        [Fact]
        public void VehiclePhysicsKeepsGearRatiosThroughXmlAndBinaryFormatter()
        {
            var data = new VehiclePhysicsControlData { Weight = 850f };
            data.SetGearRatio(2, 1.25f);

            var xs = new XmlSerializer(typeof(VehiclePhysicsControlData));
            var sw = new StringWriter();
            xs.Serialize(sw, data);
            var fromXml = (VehiclePhysicsControlData)xs.Deserialize(new StringReader(sw.ToString()));
            Assert.Equal(850f, fromXml.Weight);
            Assert.Equal(1.25f, fromXml.GetGearRatio(2));
            // The serialized gear ratio values must also match between the original and the XML
            // copy.
            Assert.Equal(data.SerializedGearRatios, fromXml.SerializedGearRatios);

            var ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, data);
            ms.Position = 0;
            var fromBinary = (VehiclePhysicsControlData)new BinaryFormatter().Deserialize(ms);
            Assert.Equal(1.25f, fromBinary.GetGearRatio(2));
            Assert.Equal(850f, fromBinary.Weight);
        }
    }
}
