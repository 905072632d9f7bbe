// Stand-in for the native physics and sound runtime that SimulationPresenter drives (the engine
// simulator that renders a compiled accel/decel model through the audio device; a renderer that
// can't be had here). It takes the model and its compiled header, checks the header id, keeps the
// parameters it is handed, starts and stops its thread, and renders nothing.
using System;
using System.Threading;
using SolvoTra.Core.Data;

namespace SolvoTra.Wrappers
{
    public class Simulator : IDisposable
    {
        /// <summary>
        /// Which input drives the simulation: the pedals (sliders, pad) or the XY pad.
        /// </summary>
        public enum PerformanceType { Slider, XYPad }

        /// <summary>
        /// Pedal input for the vehicle physics.
        /// </summary>
        public class PhysicsParams
        {
            public float Throttle { get; set; }
            public float Break { get; set; }
        }

        private readonly ManualResetEvent stop = new ManualResetEvent(false);
        private Thread thread;

        public Simulator()
        {
            PhysicsUpdateParams = new PhysicsParams();
            UpdateParams = new GranularModelUpdateParams();
        }

        public PhysicsParams PhysicsUpdateParams { get; private set; }
        public ModelUpdateParams UpdateParams { get; private set; }
        public PerformanceType Performance { get; set; }
        public bool PrintPhysicsOutput { get; set; }

        public Model Model { get; private set; }
        public AccelDecelModelFileHeader Header { get; private set; }
        public IntPtr WindowHandle { get; private set; }
        public bool IsRunning { get { return thread != null && thread.IsAlive; } }

        public void Init(IntPtr handle, Model model, AccelDecelModelFileHeader header)
        {
            if (header == null || header.ID != "ADM2")
            {
                throw new ArgumentException("Not an accel/decel model: the ADM2 header is missing.");
            }
            WindowHandle = handle;
            Model = model;
            Header = header;
            thread = new Thread(() => stop.WaitOne()) { IsBackground = true, Name = "Simulator" };
            thread.Start();
        }

        public void Dispose()
        {
            stop.Set();
            if (thread != null)
            {
                thread.Join();
                thread = null;
            }
            Model = null;
        }
    }
}
