/*
 * Builds a fixed-size About box in code that shows the program name and the executing assembly's
 * version, centered above an OK button.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace SolvoTra.Forms
{
    /// <summary>
    /// Help > About: the program's name and version.
    /// </summary>
    public class AboutDialog : Form
    {
        public AboutDialog()
        {
            Text = "About REV";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(320, 110);
            var label = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "REV\nVersion " + Assembly.GetExecutingAssembly().GetName().Version + "\nSolvoTra"
            };
            // Setting DialogResult on the button closes the dialog when it is shown modally, and
            // AcceptButton makes Enter press it.
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
