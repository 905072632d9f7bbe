using System;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// What a running model is driven by from moment to moment; the simulator holds it under this
    /// base type.
    /// </summary>
    [Serializable]
    public class ModelUpdateParams
    {
        public ModelUpdateParams()
        {
            PopsShouldPlay = true;
        }

        public bool PopsShouldPlay { get; set; }
    }

    /// <summary>
    /// Drives the granular model: the firing frequency to play and the engine load.
    /// </summary>
    [Serializable]
    public class GranularModelUpdateParams : ModelUpdateParams
    {
        public float Frequency { get; set; }
        public float Load { get; set; }
    }
}
