/*
 * Holds a time slice's partial nodes keyed by harmonic number. It derives a magnitude-weighted
 * fundamental from them and can re-key the harmonics when the fundamental moves by an octave.
 */
using System;
using System.Collections.Generic;
using SolvoTra.Core.Data;

namespace SolvoTra.Core.Data
{
    [Serializable()]
    public struct HarmonicNode
    {
        public Node Node { get; set; }
        public int NodeIndex { get; set; }
        public int PartialIndex { get; set; }
    }

    /// <summary>
    /// A simple class to represent the time slice data compatible with hsh
    /// </summary>
    [Serializable]
    public class HarmonicSlice
    {
        public HarmonicSlice()
        {

        }
        public float Time { get; set; }
        public Dictionary<int, HarmonicNode> Harmony = new Dictionary<int, HarmonicNode>();

        /// <summary>
        /// Uses the same weighting as Grain.WeightedFrequency: each frequency is divided by its key
        /// and weighted by magnitude. An empty map yields NaN.
        /// </summary>
        public float Fundamental
        {
            get
            {
                var totalMag = 0.0f;
                var relativeFundamental = 0.0f;

                foreach (var harmonic in Harmony)
                {
                    var partial = harmonic.Value;
                    var mag = partial.Node.Magnitude;
                    relativeFundamental += mag * harmonic.Value.Node.Frequency / harmonic.Key;
                    totalMag += mag;
                }
                return relativeFundamental / totalMag;
            }
        }

        /// <summary>
        /// A direction of -1 doubles every key, so each partial becomes a harmonic of a fundamental
        /// an octave lower. A direction of 1 halves the even keys and drops the odd ones, so keys
        /// {2,3,4} become {1,2}. Any other value leaves the map empty. A new dictionary is built
        /// because the old one is being enumerated.
        /// </summary>
        public void ShiftFundamental(int direction)
        {
            var newMap = new Dictionary<int, HarmonicNode>();
            foreach (var harmonic in Harmony)
            {
                if (direction == -1)
                {
                    newMap[harmonic.Key * 2] = harmonic.Value;
                }
                else if (direction == 1 && harmonic.Key % 2 == 0)
                    newMap[harmonic.Key / 2] = harmonic.Value;
            }
            Harmony = newMap;
        }
    }
}
