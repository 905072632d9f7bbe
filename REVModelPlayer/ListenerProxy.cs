/*
 * Holds an unmanaged logger pointer and subscribes OnNewMessage to the static Logger event on
 * construction; only Detach unsubscribes.
 */
using System;
using System.Runtime.InteropServices;
using MigrationLib.Logging;

internal partial class ListenerProxy : IDisposable
{
    private unsafe IProjectLoadLogger* m_rLogger;
    public unsafe ListenerProxy(IProjectLoadLogger* in_rLogger) {
        m_rLogger = in_rLogger;

        // The static event keeps this instance reachable until Detach runs.
        Logger.NewMessageEvent += OnNewMessage;
    }

    public void Detach()
    {
        Logger.NewMessageEvent -= OnNewMessage;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
