using System.Drawing;

namespace REV.UI.Properties
{
    /// <summary>
    /// The resources REV.UI's controls use. The Xbox 360 icon is a blank placeholder drawn in code.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap Icon_xbox360
        {
            get { return new Bitmap(27, 24); }
        }
    }
}
