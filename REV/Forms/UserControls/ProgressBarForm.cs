using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolvoTra.Forms.UserControls
{
    /// <summary>
    /// A small modal progress window: a caption, a bar (0..100) and, when CanCancel is set, a
    /// Cancel button that raises OnCancel. The owner closes it by disposing it.
    /// </summary>
    public class ProgressBarForm : Form
    {
        private readonly Label labelText = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top, Minimum = 0, Maximum = 100 };
        private readonly Button buttonCancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, Visible = false };

        public event EventHandler OnCancel;

        public ProgressBarForm()
        {
            Text = "REV";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 80);
            Controls.Add(buttonCancel);
            Controls.Add(progressBar);
            Controls.Add(labelText);
            buttonCancel.Click += (sender, e) =>
            {
                if (OnCancel != null)
                {
                    OnCancel(this, EventArgs.Empty);
                }
            };
        }

        public bool CanCancel
        {
            get { return buttonCancel.Visible; }
            set { buttonCancel.Visible = value; }
        }

        public string ProgressText { get { return labelText.Text; } }

        public int Progress { get { return progressBar.Value; } }

        public void SetProgressText(string text)
        {
            labelText.Text = text;
        }

        public void SetProgress(int percent)
        {
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, percent));
        }

        /// <summary>
        /// Disposing also ends ShowDialog, which is how the callers close the modal form when their
        /// work finishes or is cancelled.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Modal && Visible)
            {
                Close();
            }
            base.Dispose(disposing);
        }
    }
}
