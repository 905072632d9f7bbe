/*
 * Manages a 20-byte block of unmanaged memory for the controller: the constructor allocates it,
 * and the dispose pattern frees it.
 */
using System;
using System.Runtime.InteropServices;

namespace SolvoTra.Managed
{
    // XBOX 360 Controller Class
    public partial class XboxController : IDisposable
    {
        private IntPtr controller;
        
        public XboxController()
        {
            controller = Marshal.AllocHGlobal(20);
            // AllocHGlobal does not clear memory, so only the final four-byte integer, at offset
            // 16, starts at zero.
            Marshal.WriteInt32(controller, 16, 0);
        }
        
        private void ReleaseController()
        {
            Marshal.FreeHGlobal(this.controller);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                    Marshal.FreeHGlobal(this.controller);
                    // Resetting to IntPtr.Zero means later frees receive zero rather than the
                    // released address.
                    this.controller = IntPtr.Zero;
            }
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
