/*
 * Holds compile settings that can be binary-serialized and cloned. The coherency factor defaults
 * to 0.3, both when constructed and after loading data that stored zero.
 */
using System;

namespace SolvoTra.Core.Data
{
    [Serializable]
    public class CompileOptions : ICloneable
    {
        public CompileOptions()
        {
            CoherencyFactor = 0.3f;
        }

        public bool FitToLine { get; set; }
        public bool CoherancyEnabled { get; set; }
        public float CoherencyFactor { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        [System.Runtime.Serialization.OnDeserialized()]
        private void SetValuesOnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // A stored zero is treated as missing and replaced, so an explicit factor of zero
            // never survives a save and load.
            if (CoherencyFactor == 0)
                CoherencyFactor = 0.3f;
        }
    }
}
