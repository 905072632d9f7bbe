namespace REVManagedWWise.Messages
{
    /// <summary>
    /// Pedal input from the driving panel, each from 0 to 1.
    /// </summary>
    public class AcceleratorChanged
    {
        public float Throttle { get; set; }
        public float Brake { get; set; }
    }

    /// <summary>
    /// The model scrubbed directly by RPM and load, each from 0 to 1.
    /// </summary>
    public class ScrubberChanged
    {
        public float RPM { get; set; }
        public float Load { get; set; }
    }

    /// <summary>
    /// Driving switched on or off.
    /// </summary>
    public class DrivingStatusChanged
    {
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// A slider of the model player was pressed.
    /// </summary>
    public class MouseDownStart
    {
    }

    /// <summary>
    /// The pressed slider was released.
    /// </summary>
    public class MouseDownFinish
    {
    }
}
