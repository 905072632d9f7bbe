/*
 * Holds a document's display and tracking settings: name, a tracked partial range from 1 to
 * KMaxHarmonicToTrack, grain phase and a zoom rectangle.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace SolvoTra.Core.Data
{
    [Serializable]
    public class Properties : ICloneable
    {
        public Properties()
        {
            MinimumPartialTracking = 1;
            MaximumPartialTracking = Constants.KMaxHarmonicToTrack;
            // Covers x from 0 to 1 and y from 0 to 0.2.
            ZoomRectangle = new RectangleF(0.0F, 0.0F, 1.0F, 0.2F);
            GrainPhase = 0.0f;
        }
        public string Name { get; set; }
        public int MinimumPartialTracking { get; set; }
        public int MaximumPartialTracking { get; set; }
        public float GrainPhase { get; set; }
        public RectangleF ZoomRectangle { get; set; }

        /// <summary>
        /// A shallow copy is enough, because every member is a string or a value type.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
