// Stand-in for the DevExpress controls: DevExpress.Utils (ToolTipController, AppearanceObject) on WinForms.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// Plain property bag: the values are accepted and kept, not drawn.
    /// </summary>
    public class AppearanceObject
    {
        public AppearanceObject()
        {
            Options = new AppearanceOptions();
        }

        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public AppearanceOptions Options { get; private set; }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
    }

    public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);

    public class ToolTipControllerShowEventArgs : System.EventArgs
    {
        public ToolTipControllerShowEventArgs(string toolTip)
        {
            ToolTip = toolTip;
            Show = true;
        }

        public string ToolTip { get; set; }
        public bool Show { get; set; }
    }

    /// <summary>
    /// When the mouse rests on a control that uses this controller and has tooltip text,
    /// BeforeShow is raised; unless a handler clears Show, the text pops up next to the control.
    /// Controls without a controller of their own use Default.
    /// </summary>
    public class ToolTipController : Component
    {
        internal static readonly ToolTipController Default = new ToolTipController();

        private readonly ToolTip _toolTip = new ToolTip();

        public ToolTipController()
        {
        }

        public ToolTipController(IContainer container)
        {
            container.Add(this);
        }

        public int InitialDelay { get; set; }

        public event ToolTipControllerBeforeShowEventHandler BeforeShow;

        /// <summary>
        /// Moves the control from the controller in field to value (null meaning Default).
        /// </summary>
        internal static void Assign(Control control, ref ToolTipController field, ToolTipController value)
        {
            ToolTipController old = field ?? Default;
            control.MouseHover -= old.OnMouseHover;
            control.MouseLeave -= old.OnMouseLeave;
            field = value;
            control.MouseHover += (value ?? Default).OnMouseHover;
            control.MouseLeave += (value ?? Default).OnMouseLeave;
        }

        private void OnMouseHover(object sender, System.EventArgs e)
        {
            var control = (Control) sender;
            string text = ((XtraEditors.BaseControl) sender).ToolTip;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var args = new ToolTipControllerShowEventArgs(text);
            if (BeforeShow != null)
            {
                BeforeShow(this, args);
            }
            if (args.Show)
            {
                _toolTip.Show(args.ToolTip, control, 0, control.Height + 2);
            }
        }

        private void OnMouseLeave(object sender, System.EventArgs e)
        {
            _toolTip.Hide((Control) sender);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
