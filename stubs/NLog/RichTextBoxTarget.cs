// Stand-in for NLog.Windows.Forms' RichTextBoxTarget, which is not served for NLog 4.x:
// a Target that appends each rendered line to the named RichTextBox of the named open form.
using System;
using System.Linq;
using System.Windows.Forms;

namespace NLog.Targets
{
    public class RichTextBoxTarget : TargetWithLayout
    {
        public string ControlName { get; set; }
        public string FormName { get; set; }
        public bool AutoScroll { get; set; }
        public bool UseDefaultRowColoringRules { get; set; }

        protected override void Write(LogEventInfo logEvent)
        {
            var line = Layout.Render(logEvent);
            var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == FormName);
            var box = form == null ? null : form.Controls.Find(ControlName, true).OfType<RichTextBox>().FirstOrDefault();
            if (box == null || box.IsDisposed) return;
            Action append = () =>
            {
                box.AppendText(line + Environment.NewLine);
                if (AutoScroll) box.ScrollToCaret();
            };
            if (box.InvokeRequired) box.BeginInvoke(append); else append();
        }
    }
}
