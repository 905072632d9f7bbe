/*
 * Holds an analysis document: wave data, ramp, partials, harmonic slice, properties, compile
 * options, export entries, zoom boundaries, window size and granular control data.
 * OpenPartialDocument loads it with BinaryFormatter and DocumentBinder. FixupVersion then fills
 * values that are absent, builds the grain cache from the ramp's sampling rate, and rebuilds the
 * control data from its XML string. Frames are not serialized and start empty after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using SolvoTra.Core.Wave;
using SolvoTra.Wrappers;

namespace SolvoTra.Core.Data
{
    [Serializable]
    public class PartialDocument
    {
        /// <summary>
        /// Field initializers do not run during binary loading, so this is null until FixupVersion
        /// recreates it.
        /// </summary>
        [NonSerialized]
        private List<Frame> frames = new List<Frame>();

        public PartialDocument()
        {
            Partials = new List<Partial>();
            Boundaries = new float[2];
            // The default zoom is [0, 1].
            Boundaries[1] = 1.0f;
            Harmonics = null;
            Properties = new Properties();
            CompileOptions = new CompileOptions();

            WindowSize = Constants.KDefaultWindowSize;
        }

        public override string ToString()
        {
            return Properties.Name;
        }

        public float MaxAmplitue { get; set; }

        public float MaxFrequency { get; set; }

        public IEnumerable<Frame> Frames
        {
            get
            {
                return frames;
            }
        }

        /// <summary>
        /// Reads WaveData, so it throws while WaveData is unset.
        /// </summary>
        public float Duration
        {
            get { return WaveData.Duration; }
        }


        public string FileName { get; set; }

        public Properties Properties { get; set; }

        /// <summary>
        /// THe current project' harmonics
        /// </summary>
        public HarmonicSlice Harmonics { get; set; }



        /// <summary>
        /// Time domain wave data representing the un-transformed samples
        /// </summary>
        public WaveData WaveData { get; set; }
        
        /// <summary>
        /// Grain File
        /// </summary>
        public Ramp Ramp { get; set; }

        /// <summary>
        /// Replaced by the granuler wrapper
        /// </summary>
        public CompileOptions CompileOptions { get; set; }

        /// <summary>
        /// Major Partials
        /// </summary>
        public List<Partial> Partials { get; set; }

        /// <summary>
        /// This is the cached and pre-sized grains
        /// Built from the Ramp
        /// </summary>
        public ResampledGrainCache Cache { get; private set; }

        /// <summary>
        /// window size is the size of the fft buffer
        /// </summary>
        public int WindowSize { get; set; }

        /// <summary>
        /// [min,max] dictate zoom region of the current views
        /// </summary>
        public float[] Boundaries { get; set; }

        /// <summary>
        /// Returns the largest node count of any frame, or 0 when there are no frames, which is the
        /// case right after loading.
        /// </summary>
        public int LargestFrame
        {
            get
            {
                var val = 0;
                foreach (Frame frame in Frames)
                {
                    if (frame.Nodes.Length > val)
                        val = frame.Nodes.Length;
                }
                return val;
            }
        }

        /// <summary>
        /// Sets FileName to the path that was read. The stream is disposed in the finally block
        /// whether deserialization succeeds or throws.
        /// </summary>
        public static PartialDocument OpenPartialDocument(string path)
        {
            FileStream fs = null;
            try
            {
                fs = File.OpenRead(path);
                var f = new BinaryFormatter { Binder = new DocumentBinder() };
                var retval = f.Deserialize(fs) as PartialDocument;
                retval.FileName = path;
                return retval;
                
            }
            catch(Exception)
            {
                throw;
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
            
        }

        [OnDeserialized()]
        private void FixupVersion(StreamingContext context)
        {
            if (frames == null)
                frames = new List<Frame>();
            if (WindowSize == 0)
                WindowSize = Constants.KDefaultWindowSize;
            if (CompileOptions == null)
                CompileOptions = new CompileOptions();
            if (ExportEntries == null)
                ExportEntries = new List<ExportEntry>();
            // The cache is created only when a ramp exists, using the ramp's sampling rate.
            // Documents without a ramp keep a null Cache.
            if (Cache == null && Ramp != null)
                Cache = new ResampledGrainCache(Ramp.SampleingRate);
            if (serializedGranularModelControlData != null)
            {
                // Strips a pad element before XML parsing. Because '.' does not match newlines,
                // this removes only a single-line span from the first <pad> to the last </pad> on
                // that line. Replace also removes any identical copies of that text.
                var re = new Regex(@"\<pad\>.*\</pad\>");
                var m = re.Match(serializedGranularModelControlData);
                if(m.Success)
                {
                    serializedGranularModelControlData = serializedGranularModelControlData.Replace(m.Value, "");
                }
                var xs = new XmlSerializer(typeof(GranularModelControlData));
                GranularModelControlData = xs.Deserialize(new StringReader(serializedGranularModelControlData)) as GranularModelControlData;
            }
            else
            {
                // A null string means no control data was stored, so defaults are used.
                GranularModelControlData = new GranularModelControlData();
            }
        }

        [NonSerialized]
        private GranularModelControlData _granularModelControlData = new GranularModelControlData();
        public GranularModelControlData GranularModelControlData
        {
            get { return _granularModelControlData; }
            set { _granularModelControlData = value; }
        }

        private string serializedGranularModelControlData = "";

        /// <summary>
        /// Runs just before the binary write, so the saved XML matches the current control object.
        /// </summary>
        [OnSerializing()]
        private void FixupSerializion(StreamingContext context)
        {
            var xs = new XmlSerializer(typeof(GranularModelControlData));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, _granularModelControlData);
            serializedGranularModelControlData = sw.ToString();
        }
        /// <summary>
        /// Public field; FixupVersion makes sure it is not null after loading.
        /// </summary>
        public List<ExportEntry> ExportEntries = new List<ExportEntry>();
    }
}
