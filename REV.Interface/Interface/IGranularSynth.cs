using System;
using SolvoTra.Wrappers;
using SolvoTra.Core.Secure;



namespace REV.Interface
{
    /// <summary>
    /// Live synth; Update must be called again after audio data is loaded and after ancillary data
    /// changes.
    /// </summary>
    public interface IGranularSynth : IDisposable
    {
        GranularModelControlData ControlData { get; set; } // has range and idle values for RPM, throttle_cvalue, breaking_cvalue
        GranularBinarySerialization Serializer { get; set; }
        GranularModelUpdateParams UpdateParams { get; set; }

        void Update(); // have to call this after audio data init and ancillery data change
        /// <summary>
        /// Takes a window handle and raw model bytes, which must be present before StartThread.
        /// </summary>
        void Init(IntPtr handle, byte[] data);
        void StartThread();
    }
}
