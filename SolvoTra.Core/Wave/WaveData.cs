using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using SolvoTra.Managed;

namespace SolvoTra.Core.Wave
{
    /// <summary>
    /// Serialized through GetObjectData and the SerializationInfo constructor, so stored member
    /// names must stay fixed.
    /// </summary>
    [Serializable]
    public class WaveData : ICloneable, ISerializable
    {
        #region properties

        /// <summary>
        /// MultiChannel waveform data
        /// </summary>
        public float[][] MultiChannelData { get; private set; }

        /// <summary>
        /// Name of this wave file. Set by the creator
        /// </summary>
        public string Name { get; set; }

        public int SampleRate { get; private set; }

        /// <summary>
        /// The number of seperate channels of data this object has
        /// </summary>
        public int Channels { get { return MultiChannelData.Length; } }

        /// <summary>
        /// The total number of samples of data
        /// </summary>
        public int Length { get { return MultiChannelData[0].Length; } }

        /// <summary>
        /// The Total Duration of this Data. Automatically calculated from Samplerate
        /// </summary>
        public float Duration { get { return (float)Length / (float)SampleRate; } }

        #endregion

        #region constructors

        /// <summary>
        /// Only reachable through Construct, which fills MultiChannelData and SampleRate before
        /// returning.
        /// </summary>
        private WaveData()
        {
            Name = "=unnamed-";
        }

        /// <summary>
        /// Constructs a WaveData based upon various criteria
        /// </summary>
        /// <param name="numberOfChannels">The number of channels to generate</param>
        /// <param name="numberOfSamples">The number of samples to generate (Length)</param>
        /// <param name="sampleRate">The samplerate</param>
        public static WaveData Construct(int numberOfChannels, int numberOfSamples, int sampleRate)
        {
            // Every channel gets the same sample count, so Length can safely read channel 0 as the
            // length of all channels.
            WaveData wd = new WaveData();
            wd.SampleRate = sampleRate;

            wd.MultiChannelData = new float[numberOfChannels][];

            for (int i = 0; i < numberOfChannels; i++)
            {
                wd.MultiChannelData[i] = new float[numberOfSamples];
            }

            return wd;

        }

        /// <summary>
        /// Wraps the given arrays without copying them, so later edits to either side show in both.
        /// </summary>
        public WaveData(string name, float[][] multiChannel, int sampleRate)
        {
            this.Name = name;
            this.MultiChannelData = multiChannel;
            this.SampleRate = sampleRate;
        }
        /// <summary>
        /// Shares the file's channel arrays; SampleRate is truncated from float to int.
        /// </summary>
        public WaveData(WaveFile waveFile)
        {
            this.MultiChannelData = waveFile.Data;
            this.Name = Path.GetFileNameWithoutExtension(waveFile.Filename);
            this.SampleRate = (int)waveFile.SampleRate;
        }

        #endregion

        #region managers

        public override string ToString()
        {
            return Name;
        }

        #endregion

        /// <summary>
        /// MemberwiseClone alone would share the jagged array, so the outer array and every channel
        /// are copied to make the clone independent.
        /// </summary>
        public object Clone()
        {
            WaveData newClone = MemberwiseClone() as WaveData;
            newClone.MultiChannelData = (float[][])MultiChannelData.Clone();
            for (int i = 0; i < MultiChannelData.Length; i++)
            {
                newClone.MultiChannelData[i] = (float[])MultiChannelData[i].Clone();
            }

            return newClone;

        }
          
        /// <summary>
        /// Returns the live arrays, not a copy; writes through the result change this object.
        /// </summary>
        public static implicit operator float[][](WaveData waveData)
        {
            return waveData.MultiChannelData;
        }
        
        public float[] this[int index]
        {
            get { return MultiChannelData[index]; }
        }

        /// <summary>
        /// Resample this wave data into a new wave data object and return it
        /// </summary>
        /// <param name="newSampleRate">The new samplerate to use</param>
        /// <returns></returns>
        public static WaveData Resample(WaveData inputWave, int newSampleRate)
        {
            // Widening to long before multiplying keeps large inputs from overflowing; 48000
            // samples at 48000 Hz resampled to 44100 Hz gives 44100 samples.
            int numberOfSamples = (int)((long)inputWave.Length * newSampleRate / inputWave.SampleRate);

            WaveData output;
            Process.RePitching.WritePitchAdjusted(inputWave,0, inputWave.Length, numberOfSamples, out output);
            return output;
        }

        /// <summary>
        /// Returns a WaveDataSubset which consists of the original Data trimmed up to the amplitude threshold specified
        /// </summary>
        /// <param name="endSensitivity">Clipping Margin of Error</param>
        /// <returns></returns>
        public static WaveData TrimEnds(WaveData inputWave, float endSensitivity=0.03f,float startSensitivity=0.01f)
        {
            // Only channel 0 decides the cut points; the same range is then copied from every
            // channel.
            int startCutoff = 0;
            int endCutoff = 0;
            for (; startCutoff < inputWave.Length && 
                (inputWave.MultiChannelData[0][startCutoff]<=startSensitivity && inputWave.MultiChannelData[0][startCutoff]>=-startSensitivity); startCutoff++) ;
            // Start and end use separate thresholds, so a sample of 0.02 ends leading silence but
            // still counts as a quiet tail.
            endCutoff = inputWave.Length - 1;
            for (; endCutoff > 0 && 
                (inputWave.MultiChannelData[0][endCutoff] <= endSensitivity && inputWave.MultiChannelData[0][endCutoff] >= -endSensitivity); endCutoff--) ;

            // Returns null when everything is within the thresholds or only one sample survives,
            // so callers must check for null.
            if (endCutoff <= startCutoff)
                return null; // No Data

            // Construct a new Wave Object to represent this data
            WaveData output = WaveData.Construct(
                inputWave.Channels,
                endCutoff - startCutoff + 1,
                inputWave.SampleRate);

            int j = 0;
            for (int cha = 0; cha < inputWave.Channels; cha++)
            {
                j = 0;
                for (int i = startCutoff; i <= endCutoff; i++)
                {
                    output.MultiChannelData[cha][j++] = inputWave.MultiChannelData[cha][i];
                }
            }

            return output;

        }

        /// <summary>
        /// Take a subset of a waveData object into a new waveData object
        /// </summary>
        /// <param name="inputWave"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        public static WaveData Subset(WaveData inputWave, int startIndex, int endIndex)
        {
            // endIndex is exclusive: Subset(w, 100, 150) yields 50 samples per channel.
            WaveData wd = WaveData.Construct(inputWave.Channels, endIndex - startIndex, inputWave.SampleRate);

            int j;
            for (int i = 0; i < inputWave.Channels; i++)
            {
                j = 0;
                for (int s = startIndex; s < endIndex; s++)
                {
                    wd[i][j++] = inputWave.MultiChannelData[i][s];
                }
            }

            // Rewraps the same arrays to carry over the input's Name, which Construct would leave
            // as the default.
            return new WaveData(inputWave.Name, wd, inputWave.SampleRate);
        }




        #region ISerialisable

        /// <summary>
        /// Accepts both the older single-channel layout stored under a Data field and the current
        /// multichannel layout.
        /// </summary>
        public WaveData(SerializationInfo info, StreamingContext context)
        {
            var t = typeof(SerializationInfo);
            // MemberNames is read via reflection on a non-public property to learn which fields
            // the stream holds.
            PropertyInfo pi = t.GetProperty("MemberNames", BindingFlags.Instance | BindingFlags.NonPublic);
            List<string> members = ((string[])pi.GetValue(info, null) ).ToList();

            if (members.Contains("<Data>k__BackingField"))
            {
                var oldData = ((float[])info.GetValue("<Data>k__BackingField", typeof(float[])));
                if (oldData != null)
                    if (this.MultiChannelData == null)
                    {
                        // An old single-channel stream is promoted to one channel, so Channels
                        // becomes 1.
                        this.MultiChannelData = new float[1][];
                        this.MultiChannelData[0] = oldData;
                    }
            }
            else
            {
                var newData = ((float[][])info.GetValue("<MultiChannelData>k__BackingField", typeof(float[][])));
                if(newData !=null)
                    
                this.MultiChannelData = newData;
                
            }

            // These keys must match the ones written in GetObjectData.
            Name = (string)info.GetValue("<Name>k__BackingField", typeof(string));
            SampleRate = (int)info.GetValue("<SampleRate>k__BackingField", typeof(int));
        }

        [OnDeserializing()]
        internal void OnDeserializingMethod(StreamingContext context)
        {

        }
        [OnDeserialized()]
        internal void OnDeserializedMethod(StreamingContext context)
        {

        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Keys mimic compiler backing-field names so streams stay compatible with the default
            // field-based format.
            info.AddValue("<MultiChannelData>k__BackingField", MultiChannelData);
            info.AddValue("<Name>k__BackingField", Name);
            info.AddValue("<SampleRate>k__BackingField", SampleRate);
        }

        #endregion
    }
}
