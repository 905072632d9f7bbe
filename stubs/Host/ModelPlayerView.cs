// Stand-in for the model player's WPF view, 012 REVModelPlayerWWise.xaml(.cs), and for WPF's
// HwndSource that hosts it in the authoring tool's dialog: WPF does not build or run here, so the
// view stays out of the build. Only what Module1 uses: its handle slots hold them and
// FreeManagedHandles/DisposePlugin ask the view for its model control. Nothing here creates them.

namespace System.Windows.Interop
{
    public class HwndSource { }
}

namespace REVManagedWWise
{
    public class REVModelPlayerWWise
    {
        REVModelControl modelControl = new REVModelControl();

        public REV.Interface.IWWiseModelControl GetModelControl()
        {
            return this.modelControl;
        }
    }
}
