// Stand-in for the XInput Xbox 360 pad (a device that can't be had here): IsConnected reports
// no pad, GetState an empty state. Only the members XboxControl (REV.UI) calls.
namespace SolvoTra.Managed
{
    public struct XboxState
    {
        public byte bLeftTrigger;
        public byte bRightTrigger;
    }

    public partial class XboxController
    {
        public bool IsConnected()
        {
            return false;
        }

        public XboxState GetState()
        {
            return new XboxState();
        }
    }
}
