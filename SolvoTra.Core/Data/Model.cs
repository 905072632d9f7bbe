/*
 * Builds a vehicle sound model from an acceleration ramp, a deceleration ramp, an optional idle
 * loop, pop samples and export entries, plus three control-data objects. Ramps are taken from
 * saved partial documents; each one is checked for its direction and for a channel count that
 * matches the parts already assigned. The control-data objects are never binary-serialized
 * themselves. Before saving they are written to XML strings, and after loading they are rebuilt
 * from those strings. LoadSessionFromFile reads the binary form through DocumentBinder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using SolvoTra.Wrappers;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace SolvoTra.Core.Data
{
    [Serializable]
    public class Model
    {
        /// <summary>
        /// Carried across binary serialization as the XML string in serialVehiclePhysicsData.
        /// </summary>
        [NonSerialized]
        private VehiclePhysicsControlData _vehiclePhysicsData;
        string serialVehiclePhysicsData;

        public override string ToString()
        {
            string retval = Path.GetFileNameWithoutExtension(Filename);
            return retval;
        }

        public Ramp AccelRamp { get; set; }
        public Ramp DecelRamp { get; set; }

        public WaveData IdleLoop { get; private set; }

        public string Filename { get; set; }

        public int WindowSize { get; set; }

        public List<ExportEntry> ExportEntrys { get; private set; }

        public List<WaveData> Pops { get; set; }


        /// <summary>
        /// Carried across binary serialization as the XML string in serializedControlData.
        /// </summary>
        [NonSerialized]
        AccelDecelModelControlData _controlData;
        public AccelDecelModelControlData AccelDecelModelControlData
        {
            get
            {
                return _controlData;
            }
            set
            {
                _controlData = value;
            }
        }

        public VehiclePhysicsControlData VehiclePhysicsControlData
        {
            get { return _vehiclePhysicsData; }
            set { _vehiclePhysicsData = value; }
        }


        [NonSerialized]
        private EngineSimulationControlData _engineSimulationControlData;

        /// <summary>
        /// XML copies of the control objects. FixupSerializion writes them and FixupDeserialized
        /// reads them back.
        /// </summary>
        string serializedControlData;
        string serializedEngineControlData;

        public EngineSimulationControlData EngineSimulationControlData
        {
            get { return _engineSimulationControlData; }
            set { _engineSimulationControlData = value; }
        }

        /// <summary>
        /// Default Constructor, for serialization reasons.   
        /// </summary>
        public Model()
        {
            // BinaryFormatter does not run this constructor when loading, which is why
            // FixupDeserialized supplies these values itself.
            this.AccelDecelModelControlData=AccelDecelModelControlData.DefaultSingleRamp();
            _engineSimulationControlData = new EngineSimulationControlData();
            _vehiclePhysicsData = new VehiclePhysicsControlData();
            
            Pops = new List<WaveData>();
            ExportEntrys = new List<ExportEntry>();
            WindowSize = Constants.KDefaultWindowSize;
        }

        /// <summary>
        /// Loads the document, requires it to hold an accelerating ramp, and requires its channel
        /// count to match any assigned decel ramp and idle loop. Each failure throws and leaves
        /// AccelRamp unchanged; on success the ramp's Clone result is stored.
        /// </summary>
        public void AssignAccelFile(string filename)
        {
            var f = PartialDocument.OpenPartialDocument(filename);
            if (f.Ramp == null)
                throw new Exception ("This file does not contain a ramp.");
            if (!f.Ramp.IsAccelerating)
                throw new Exception("The file " + Path.GetFileNameWithoutExtension(filename) + " is not an acceleration ramp.");
            if (DecelRamp != null && DecelRamp.Channels != f.Ramp.WaveData.Channels)
                throw new Exception("The number of channels do not match the decel. Accel: " + f.Ramp.Channels + " Decel:" + DecelRamp.Channels);
            if (IdleLoop != null && IdleLoop.Channels != f.Ramp.WaveData.Channels)
                throw new Exception(
                    "The number of channels do not match the Idle. Accel: " + f.Ramp.WaveData.Channels + " Idle:" +
                    IdleLoop.Channels);


            if (f.Ramp != null)
            {
                this.AccelRamp = f.Ramp.Clone() as Ramp;
            }
        }

        
        public void AssignDecelFile(string filename)
        {
            // This reset happens before the file is opened or checked, so it takes effect even
            // when the file is then rejected.
            if (DecelRamp == null)
            {
                AccelDecelModelControlData = new AccelDecelModelControlData();
            }

            var f = PartialDocument.OpenPartialDocument(filename);
            if (f.Ramp == null)
                throw new Exception ("This file does not contain a ramp.");
            if (f.Ramp.IsAccelerating)
                throw new Exception("The file " + Path.GetFileNameWithoutExtension(filename) + " is not a deceleration ramp.");
            if (AccelRamp != null && AccelRamp.Channels != f.Ramp.WaveData.Channels)
                throw new Exception("The number of channels do not match the Accel. Decel: " + f.Ramp.Channels + " Accel:" + AccelRamp.Channels);
            if (IdleLoop != null && IdleLoop.Channels != f.Ramp.WaveData.Channels)
                throw new Exception("The number of channels do not match the Idle. Decel: " + f.Ramp.WaveData.Channels + " Idle:" + IdleLoop.Channels);
            
            if (f.Ramp != null)
            {
                this.DecelRamp = f.Ramp.Clone() as Ramp;
            }
        }

        /// <summary>
        /// Passing null clears the idle loop, which turns IdleIsEnabled off. Otherwise the channel
        /// count must match both assigned ramps before the wave is wrapped in WaveData.
        /// </summary>
        public void AssignIdleLoop(WaveFile waveFile)
        {
            if (waveFile == null)
            {
                IdleLoop = null;
                return;
            }

            if (AccelRamp != null && AccelRamp.Channels != waveFile.Channels) 
                throw new Exception("The number of channels do not match the Accel. Idle: " + waveFile.Channels + " Accel:" + AccelRamp.Channels);
            if (DecelRamp != null && DecelRamp.Channels != waveFile.Channels) 
                throw new Exception("The number of channels do not match the Accel. Idle: " + waveFile.Channels + " DecelRamp:" + DecelRamp.Channels);

            IdleLoop = new WaveData(waveFile);
        }

        /// <summary>
        /// A convenient static method to load a model from a file.
        /// </summary>
        /// <param name="filename">the path. "C:\Temp\Model.mod"</param>
        /// <returns></returns>
        public static Model LoadSessionFromFile(string filename)
        {
            Model retval;
            using (var fs = File.OpenRead(filename))
            {
                // DocumentBinder decides which types the stored type names resolve to.
                var f = new BinaryFormatter { Binder = new DocumentBinder() };
                retval = f.Deserialize(fs) as Model;
            }
            // The stored filename is replaced with the path actually read.
            retval.Filename = filename;
            return retval;
        }

        public bool IdleIsEnabled
        {
            get
            {
                return IdleLoop != null;
            }
        }

        // temp method for less coupling with binary format.....
        public uint GetLicenceId()
        {
            // Returns the licence value carried in the binary data; nothing in this class assigns
            // it.
            return licence;
        }

        uint licence {get; set;}

        /// <summary>
        /// Rebuilds the three control objects from their XML strings. StringReader throws on a null
        /// string, so a stored model must carry all three. Export entries and window size then get
        /// defaults where they are missing.
        /// </summary>
        [OnDeserialized()]
        private void FixupDeserialized(StreamingContext context)
        {
            
            // if they change the control structure we won't have to re-write fixup code.
            var xs = new XmlSerializer(typeof(AccelDecelModelControlData));
            _controlData = xs.Deserialize(new StringReader(serializedControlData)) as AccelDecelModelControlData;

            // engine sim controls
            xs = new XmlSerializer(typeof(EngineSimulationControlData));
            _engineSimulationControlData = xs.Deserialize(new StringReader(serializedEngineControlData)) as EngineSimulationControlData;

            // vehicle physics controls
            xs = new XmlSerializer(typeof(VehiclePhysicsControlData));
            _vehiclePhysicsData = xs.Deserialize(new StringReader(serialVehiclePhysicsData)) as VehiclePhysicsControlData;

            if (ExportEntrys == null)
                ExportEntrys = new List<ExportEntry>();
            if (WindowSize == 0)
                WindowSize = Constants.KDefaultWindowSize;
        }

        /// <summary>
        /// Runs just before the binary write, so the strings reflect the current control objects.
        /// </summary>
        [OnSerializing()]
        private void FixupSerializion(StreamingContext context)
        {
            var xs = new XmlSerializer(typeof(AccelDecelModelControlData));
            var sw = new StringWriter();
            xs.Serialize(sw, _controlData);
            serializedControlData = sw.ToString();

            // same for engine sim
            xs = new XmlSerializer(typeof(EngineSimulationControlData));
            sw = new StringWriter();
            xs.Serialize(sw, _engineSimulationControlData);
            serializedEngineControlData = sw.ToString();

            // same for vehicle physics
            xs = new XmlSerializer(typeof(VehiclePhysicsControlData));
            sw = new StringWriter();
            xs.Serialize(sw, _vehiclePhysicsData);
            serialVehiclePhysicsData = sw.ToString();
        
        }
    }
}
