using System.Collections.Generic;
using SolvoTra.Core.Data;

namespace SolvoTra.Dynamo
{
    /// <summary>
    /// Thin forwarder so Dynamo callers reach the grain adjustment in SolvoTra.Process without
    /// referencing that namespace directly.
    /// </summary>
    public static class GrainAdjustment
    {
        public static List<AdjustedGrain> InitializeAllGrains(Ramp ramp)
        {
            return SolvoTra.Process.GrainAdjustment.InitializeAllGrains(ramp);
        }
    }
}
