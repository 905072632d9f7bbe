/*
 * Models a grain as a run of Size samples starting at StartIndex, at a given sampling rate, with
 * the harmonic energy nodes found in it. Start time, duration and size frequency are all derived
 * from those integers and the rate. WeightedFrequency combines the energy nodes into one
 * fundamental estimate. AdjustedGrain wraps a grain with an exported sample count and a frequency.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SolvoTra.Managed;

namespace SolvoTra.Core.Data
{
    [Serializable]
    public class Grain : ICloneable
    {
        /// <summary>
        /// Leaves Energies null and the rate at zero; the deserialization fixup restores a default
        /// rate.
        /// </summary>
        protected Grain()
        {

        }

        public Grain(int samplingRate)
        {
            Energies = new List<EnergyNode>();
            SampleingRate = samplingRate;
        }
        public override string ToString()
        {
                return string.Format("{0}sz {1}Hz {2}hzW {3}idx", Size, SizeFrequency, WeightedFrequency, StartIndex);
        }

        #region ICloneable Members
        public object Clone()
        {
            var retval = (Grain)this.MemberwiseClone();
            // Copies the energy array so the clone's list can change without touching the
            // original; EnergyNode is a struct, so elements are copied by value. The Spectrum
            // reference is shared by MemberwiseClone.
            retval.Energies = new List<EnergyNode>(this.Energies.ToArray().Clone() as EnergyNode[]);
            return retval;
        }
        #endregion

        public List<EnergyNode> Energies { get; set; }

        /// <summary>
        /// Excluded from serialization, so Spectrum is null after loading.
        /// </summary>
        [NonSerialized]
        private Complex[] _spectrum;
        public Complex[] Spectrum { get { return _spectrum; } set { _spectrum = value; } }

        public int SampleingRate { get; private set; }

        /// <summary>
        /// Magnitude-weighted mean of each node's frequency divided by its harmonic number.
        /// Example: 200 Hz as harmonic 2 with magnitude 1, and 310 Hz as harmonic 3 with magnitude
        /// 3, gives (100*1 + 103.33*3) / 4 = 102.5. An empty list yields 0/0, which is NaN.
        /// </summary>
        public float WeightedFrequency
        {
            get
            {
                var totalMag = 0.0f;
                var relativeHarmonic = 0.0f;
                foreach (var node in this.Energies)
                {
                    totalMag += node.Node.Magnitude;
                    relativeHarmonic += node.Node.Magnitude * node.Node.Frequency / node.Harmonic;
                }
                return relativeHarmonic / totalMag;
            }

        }

        public int StartIndex { get; set; }
        public float StartTime
        {
            get
            {
                // Example: StartIndex 22050 at 44100 Hz gives 0.5 s.
                return (float)StartIndex / (float)SampleingRate;
            }
        }
        public float Duration
        {
            get
            {
                return (float)Size / (float)SampleingRate;
            }
        }
        public int Size { get; set; }

        public float SizeFrequency
        {
            get
            {
                // Example: a 441-sample grain at 44100 Hz gives 100 Hz. A Size of zero yields
                // infinity, because this is float division.
                return (float)SampleingRate / (float)Size;
            }
        }

        public bool Deleted { get; set; }

        [OnDeserialized()]
        private void FixupVersion(StreamingContext context)
        {
            // Binary loading skips the constructor, so a zero rate is replaced with the default to
            // keep the time conversions finite.
            if (SampleingRate == 0)
                SampleingRate = Constants.KDefaultSamplingRate;
        }
    }

    /// <summary>
    /// Represents an Adjusted Grain.   For modeling we will want to adjust the amount of data
    /// that is written out, with the same adjustment of level as real hood data
    /// </summary>
    public class AdjustedGrain : ICloneable
    {
        public Grain Grain {get;set;}
        public int SamplesExported { get; set; }

        public float Frequency { get; set; }
        #region ICloneable Members

        /// <summary>
        /// Shallow copy, so the clone refers to the same Grain instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        public override string ToString()
        {
            return String.Format("{0} : {1}", Frequency, Grain.ToString());
        }
    }
}
