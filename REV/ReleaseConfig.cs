/*
 * Holds three serializable boolean switches, for phase display, export unlocking and passing a
 * security test, each false until set.
 */
using System;

namespace SolvoTra
{
    [Serializable]
    public class ReleaseConfig
    {
        private bool _displayPhase;
        private bool _unlockExport;
        private bool _passSecurityTest;

        /// <summary>
        /// Sets all three switches to false explicitly, which matches the default a bool field gets
        /// anyway.
        /// </summary>
        public ReleaseConfig()
        {
            _displayPhase = false;
            _unlockExport = false;
            _passSecurityTest = false;
        }

        public bool DisplayPhase
        {
            get { return _displayPhase; }
            set { _displayPhase = value; }
        }

        public bool UnlockExport
        {
            get { return _unlockExport; }
            set { _unlockExport = value; }
        }

        public bool PassSecurityTest
        {
            get { return _passSecurityTest; }
            set { _passSecurityTest = value; }
        }
    }
}
