// Stand-in for the DevExpress controls: DefaultLookAndFeel, a component that accepts a skin name and changes nothing.
using System.ComponentModel;

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel()
        {
            LookAndFeel = new UserLookAndFeel();
        }

        public DefaultLookAndFeel(IContainer container) : this()
        {
            container.Add(this);
        }

        public UserLookAndFeel LookAndFeel { get; private set; }
    }
}
