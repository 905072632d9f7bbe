using System.Collections.Generic;
using System.Linq;
using SolvoTra.Core.Data;

namespace SolvoTra.Process
{
    public static class GrainAdjustment
    {
        /// <summary>
        /// One adjusted grain per grain of the ramp that is not deleted and starts inside the cull
        /// markers, in recorded order. Each takes the frequency of its own size, or with FitToLine
        /// the value of the least-squares line through those frequencies over time.
        /// </summary>
        public static List<AdjustedGrain> InitializeAllGrains(Ramp ramp)
        {
            float duration = ramp.WaveData.Duration;
            var adjustedGrains = ramp.Grains
                .Where(x => !x.Deleted && x.StartTime >= ramp.CullMarkerStart * duration && x.StartTime <= ramp.CullMarkerFinish * duration)
                .Select(x => new AdjustedGrain { Grain = x, Frequency = x.SizeFrequency })
                .ToList();

            if (ramp.Options != null && ramp.Options.FitToLine && adjustedGrains.Count > 1)
            {
                double meanTime = adjustedGrains.Average(x => (double)x.Grain.StartTime);
                double meanFrequency = adjustedGrains.Average(x => (double)x.Frequency);
                double covariance = adjustedGrains.Sum(x => (x.Grain.StartTime - meanTime) * (x.Frequency - meanFrequency));
                double variance = adjustedGrains.Sum(x => (x.Grain.StartTime - meanTime) * (x.Grain.StartTime - meanTime));
                double slope = variance == 0 ? 0 : covariance / variance;
                foreach (var grain in adjustedGrains)
                {
                    grain.Frequency = (float)(meanFrequency + slope * (grain.Grain.StartTime - meanTime));
                }
            }

            return adjustedGrains;
        }
    }
}
