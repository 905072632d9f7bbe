using System;
using System.Runtime.InteropServices;

/// <summary>
/// The plug-in instance the host holds. Its fields are reached by the byte offsets in Module1
/// (interface pointers, handle slots, the embedded media converter and the reset state), so the
/// type itself declares none.
/// </summary>
internal struct REVModelPlayerPlugin { }

/// <summary>
/// The media converter embedded in the plug-in at MediaConverterOffset; its converter handle sits
/// at ConverterHandleOffset.
/// </summary>
internal struct REVModelMediaConverter { }

/// <summary>
/// Playback modes of the sound runtime: plain samples, the model scrubbed by RPM and load, or the
/// model driven by throttle and brake through the physics simulation.
/// </summary>
internal enum ePlaybackMethod
{
    NONE,
    SAMPLETOTRACKRPMLOAD,
    SAMPLETOTRACKACCELDECEL
}

// Slots that keep a managed object alive from the native block: each holds a GCHandle as IntPtr.
internal struct ViewHandle { internal IntPtr Handle; }
internal struct PluginHandle { internal IntPtr Handle; }
internal struct EngineSimHandle { internal IntPtr Handle; }
internal struct AccelDecelHandle { internal IntPtr Handle; }
internal struct ModelHandle { internal IntPtr Handle; }
internal struct DelegateHandleStore { internal IntPtr Handle; }
internal struct MediaConverterHandle { internal IntPtr Handle; }

namespace msclr
{
    internal struct MediaConverterAutoHandle { internal IntPtr Handle; }
}

namespace SolvoTra
{
    // The sound runtime's structs; sizes as the Init*ControlData functions in Module1 write them.
    internal struct PhysicsSimulator { }
    internal struct VehiclePhysicsControlData { }

    [StructLayout(LayoutKind.Sequential, Size = 68)]
    internal struct EngineSimulationControlData { }

    [StructLayout(LayoutKind.Sequential, Size = 72)]
    internal struct GranularModelControlData { }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    internal struct AccelDecelModelControlData { }
}
