// Stand-in for the native granular renderer (the synth that plays a compiled grain file through
// the audio device). It takes the compiled grain bytes, checks their "GRN1" header, keeps the
// update parameters and control data it is handed, starts and stops its thread, and renders
// nothing.
using System;
using System.Text;
using System.Threading;
using REV.Interface;
using SolvoTra.Core.Secure;

namespace SolvoTra.Wrappers
{
    public class GranularSynth : IGranularSynth
    {
        private readonly ManualResetEvent stop = new ManualResetEvent(false);
        private Thread thread;

        public GranularModelControlData ControlData { get; set; }
        public GranularBinarySerialization Serializer { get; set; }
        public GranularModelUpdateParams UpdateParams { get; set; }

        public byte[] Data { get; private set; }
        public int UpdateCount { get; private set; }
        public bool IsRunning { get { return thread != null && thread.IsAlive; } }

        public void Init(IntPtr handle, byte[] data)
        {
            if (data == null || data.Length < 4 || Encoding.ASCII.GetString(data, 0, 4) != "GRN1")
            {
                throw new ArgumentException("Not a grain file: the GRN1 header is missing.");
            }
            Data = data;
        }

        public void Update()
        {
            UpdateCount++;
        }

        public void StartThread()
        {
            if (Data == null)
            {
                throw new InvalidOperationException("Init must be called before StartThread.");
            }
            thread = new Thread(() => stop.WaitOne()) { IsBackground = true, Name = "GranularSynth" };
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
        }
    }
}
