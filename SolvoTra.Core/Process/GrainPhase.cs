using SolvoTra.Core.Data;

namespace SolvoTra.Core.Process
{
    public static class GrainPhase
    {
        /// <summary>
        /// Moves every grain of the ramp from the old phase to the new one; a phase is the
        /// fraction (0 to 1) of a grain's own length by which its start is shifted.
        /// </summary>
        public static void AdjustGrainPhase(Ramp ramp, float oldPhase, float newPhase)
        {
            if (ramp == null) return;
            int length = ramp.WaveData.Length;
            foreach (var grain in ramp.Grains)
            {
                int start = grain.StartIndex + (int)System.Math.Round((newPhase - oldPhase) * grain.Size);
                grain.StartIndex = System.Math.Max(0, System.Math.Min(start, length - grain.Size));
            }
        }
    }
}
