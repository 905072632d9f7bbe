using SolvoTra.Core.Data;

namespace SolvoTra.Data.Messages
{
    /// <summary>
    /// Sent (synchronously) just before the main dialog changes tab.
    /// </summary>
    public class SwitchingTabMenu
    {
    }

    /// <summary>
    /// The display contrast changed; Contrast is the slider position over its maximum (0..1).
    /// </summary>
    public class ChangeContrast
    {
        public float Contrast { get; set; }
    }

    /// <summary>
    /// Asks the partials display to start harmonic tagging in the given mode ("auto" or "manual").
    /// </summary>
    public class StartTagging
    {
        public StartTagging(string taggingType)
        {
            TaggingType = taggingType;
        }

        public string TaggingType { get; set; }
    }

    public class ChangeGrainPhase
    {
        public float Phase { get; set; }
    }

    /// <summary>
    /// The scrub position snapped to a grain of the ramp; Index is the grain's index in the ramp.
    /// </summary>
    public class GrainPlayersPositionChanged
    {
        public float AbsoluteTime { get; set; }
        public Grain Grain { get; set; }
        public float Percentage { get; set; }
        public int Index { get; set; }
    }

    public class SetMarkerLocation
    {
        public float Percentage { get; set; }
        public float AbsoluteTime { get; set; }
        public bool LeftMarker { get; set; }
    }

    public class SetScrubLocation
    {
        public float Percentage { get; set; }
        public float AbsoluteTime { get; set; }
    }

    public class PhysicsControlDataChanged
    {
    }

    /// <summary>
    /// One field of a control data object changed; FieldName is the member's name.
    /// </summary>
    public class ControlDataChanged
    {
        public string FieldName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// A field of the EngineSimulationControlData changed.
    /// </summary>
    public class EngineSimulationControlDataChanged : ControlDataChanged
    {
    }

    /// <summary>
    /// A field of the model's AccelDecelModelControlData changed.
    /// </summary>
    public class ModelControlDataChanged : ControlDataChanged
    {
    }
}
