// Stand-in for the audio output device (the DirectX sound driver REV opens on its main window).
// There is no sound device here: Init keeps the window handle and sets Core, so the program
// runs on as if a device were open; nothing is ever played.
using System;

namespace SolvoTra.Drivers
{
    public class DirectXDriver
    {
        /// <summary>
        /// The opened device; null until Init has run (CentralPresenter logs an error then).
        /// </summary>
        public object Core { get; private set; }

        public string ErrorMessage { get; private set; }

        public IntPtr WindowHandle { get; private set; }

        public void Init(IntPtr windowHandle)
        {
            WindowHandle = windowHandle;
            Core = this;
            ErrorMessage = null;
        }
    }
}
