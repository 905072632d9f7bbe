/*
 * Lets the user pick an existing wave file and an FFT window size. ShowDialog opens the file
 * chooser before the form itself appears, and shows the form only if that leaves a file name. On
 * the form the user can browse again or edit the path, and OK closes it only when the file exists.
 * The FileDlg properties are copied into every chooser that Browse creates, so callers set them
 * before calling ShowDialog. WindowSize is read back from the combo selection afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SolvoTra.Core;

namespace SolvoTra.Forms.OpenDialog
{
    /// <summary>
    /// Chooses the wave file of a new partials document and the FFT window size its analysis uses
    /// (Constants.KWindowSizes; "Auto" gives 0, which the analysis turns into the size for the
    /// file's sample rate).
    /// </summary>
    public class OpenWavFileDialog : Form
    {
        private readonly TextBox textBoxFile = new TextBox { Left = 10, Top = 12, Width = 300 };
        private readonly Button buttonBrowse = new Button { Left = 318, Top = 10, Width = 80, Text = "Browse..." };
        private readonly Label labelWindow = new Label { Left = 10, Top = 46, Width = 100, Text = "Window size" };
        private readonly ComboBox comboWindowSize = new ComboBox { Left = 118, Top = 42, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button buttonOk = new Button { Left = 238, Top = 80, Width = 75, Text = "OK" };
        /// <summary>
        /// Cancel closes the form through its DialogResult alone. OK has none, so its click handler
        /// can refuse to close.
        /// </summary>
        private readonly Button buttonCancel = new Button { Left = 322, Top = 80, Width = 75, Text = "Cancel", DialogResult = DialogResult.Cancel };

        public OpenWavFileDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(410, 115);
            MaximizeBox = MinimizeBox = false;
            Controls.AddRange(new Control[] { textBoxFile, buttonBrowse, labelWindow, comboWindowSize, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;

            // "Auto" is a string item while the sizes are boxed ints, and WindowSize tells them
            // apart by that type difference.
            comboWindowSize.Items.Add("Auto");
            foreach (int size in Constants.KWindowSizes)
            {
                comboWindowSize.Items.Add(size);
            }
            // The boxed default is matched to a list entry by value equality with the int items.
            comboWindowSize.SelectedItem = Constants.KDefaultWindowSize;

            buttonBrowse.Click += (sender, e) => Browse();
            buttonOk.Click += (sender, e) =>
            {
                // File.Exists is false for an empty or null path, so a blank text box also gets
                // the message and the form stays open.
                if (!File.Exists(FileDlgFileName))
                {
                    MessageBox.Show(this, "Choose an existing wave file.", Text);
                    return;
                }
                // Setting DialogResult on the modal form closes it with OK.
                DialogResult = DialogResult.OK;
            };
        }

        public string FileDlgInitialDirectory { get; set; }
        public string FileDlgFilter { get; set; }
        public bool FileDlgRestoreDirectory { get; set; }

        public string FileDlgCaption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string FileDlgFileName
        {
            get { return textBoxFile.Text; }
            set { textBoxFile.Text = value; }
        }

        public int WindowSize
        {
            // Both "Auto" (a string) and no selection (null) fail the int test and give 0.
            get { return comboWindowSize.SelectedItem is int ? (int)comboWindowSize.SelectedItem : 0; }
            set { comboWindowSize.SelectedItem = value; }
        }

        private void Browse()
        {
            using (var dialog = new OpenFileDialog())
            {
                // A fresh chooser is built from the current property values on each browse. A
                // cancelled chooser leaves FileDlgFileName unchanged.
                dialog.InitialDirectory = FileDlgInitialDirectory;
                dialog.Filter = FileDlgFilter;
                dialog.RestoreDirectory = FileDlgRestoreDirectory;
                dialog.Title = FileDlgCaption;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    FileDlgFileName = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// The file chooser opens first, as a file dialog would; the window size is then confirmed.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            Browse();
            // The form is skipped only when no name exists after the chooser. A name set
            // beforehand survives a cancelled chooser, and the form still shows.
            if (string.IsNullOrEmpty(FileDlgFileName))
            {
                return DialogResult.Cancel;
            }
            // This ShowDialog hides the base method rather than overriding it. A caller holding
            // the form as a plain Form reference gets the base behaviour without the opening
            // chooser.
            return base.ShowDialog();
        }
    }
}
