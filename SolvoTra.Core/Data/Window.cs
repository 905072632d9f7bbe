/*
 * Groups partials over a time range and splits their count into tonal and noise partials using two
 * percentages.
 */
using System;
using System.Collections.Generic;

namespace SolvoTra.Core.Data
{
    [Serializable()]
    public class Window
    {
        public Window()
        {
            TonalCutoffPercentage = 0.20f;
            NoiseCutoffPercentage = 1.0f;
            Partials = new List<Partial>();
        }
        public List<Partial> Partials { get; set; }
        public float StartTime { get; set; }
        public float Duration { get; set; }
        public float TonalCutoffPercentage { get; set; }
        public float NoiseCutoffPercentage { get; set; }

        public int NumberOfActiveTones
        {
            get
            {
                // The count is truncated: 12 partials at 0.20 give 2.4, so 2 tones, and with the
                // default noise share of 1.0 the remaining 10 count as noise.
                return (int)(Partials.Count * TonalCutoffPercentage);
            }
        }

        public int NumberOfActiveNoisePartials
        {
            get
            {
                return (int)((Partials.Count - NumberOfActiveTones) * NoiseCutoffPercentage);
            }
        }
    }
}
