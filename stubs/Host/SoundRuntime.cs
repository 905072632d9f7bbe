// Stand-in for the native sound runtime linked into the plug-in: its operator new/delete and the
// engine's playback inputs (playback method, RPM/load, throttle/brake, the physics simulator).
// It renders nothing; it keeps what it is handed so the host can read it back.
using System;
using System.Runtime.InteropServices;

internal static partial class Module1
{
    /// <summary>
    /// While set, AllocateMemory returns null, as the runtime's allocator does when it is out of
    /// memory.
    /// </summary>
    internal static bool OutOfMemory;

    internal static ePlaybackMethod PlaybackMethod;
    internal static float Rpm, Load, Throttle, Brake;

    internal static unsafe partial void* AllocateMemory(uint size)
    {
        return OutOfMemory ? null : (void*)Marshal.AllocHGlobal((int)size);
    }

    internal static unsafe partial void DeleteMemory(void* memory)
    {
        Marshal.FreeHGlobal((IntPtr)memory);
    }

    internal static unsafe partial SolvoTra.PhysicsSimulator* InitPhysicsSimulator(SolvoTra.PhysicsSimulator* simulator)
    {
        return simulator;
    }

    internal static unsafe partial void ApplyPhysicsControl(SolvoTra.PhysicsSimulator* simulator, SolvoTra.VehiclePhysicsControlData* controlData)
    {
    }

    internal static partial float GetPhysicsValue()
    {
        return 0f;
    }

    internal static partial void SetThrottleLoad(float throttle, float brake)
    {
        Throttle = throttle;
        Brake = brake;
    }

    internal static partial void SetPlaybackMethod(ePlaybackMethod method)
    {
        PlaybackMethod = method;
    }

    internal static partial void SetRpmLoad(float rpm, float load)
    {
        Rpm = rpm;
        Load = load;
    }
}
