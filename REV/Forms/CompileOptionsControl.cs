/*
 * Edits a CompileOptions object in place through two check boxes and a factor spinner.
 * SetCompileOptions loads the object into the controls. Each later edit by the user is written
 * straight back to that same object and announced through CompileOptionsChanged, so listeners read
 * the new values from CompileOptions.
 */
using System;
using System.Windows.Forms;
using SolvoTra.Core.Data;

namespace SolvoTra.Forms
{
    /// <summary>
    /// Edits the document's CompileOptions (fit to line, coherency and its factor) in place and
    /// raises CompileOptionsChanged after each edit.
    /// </summary>
    public class CompileOptionsControl : UserControl
    {
        private readonly CheckBox checkFitToLine = new CheckBox { Left = 3, Top = 3, Width = 150, Text = "Fit to line" };
        private readonly CheckBox checkCoherancy = new CheckBox { Left = 3, Top = 28, Width = 150, Text = "Coherency" };
        private readonly Label labelFactor = new Label { Left = 3, Top = 56, Width = 90, Text = "Coherency factor" };
        private readonly NumericUpDown numericFactor = new NumericUpDown { Left = 96, Top = 53, Width = 60, DecimalPlaces = 2, Increment = 0.05m, Minimum = 0, Maximum = 1 };
        /// <summary>
        /// Set while SetCompileOptions fills the controls, so the change events that filling raises
        /// neither write half-loaded values back nor raise CompileOptionsChanged.
        /// </summary>
        private bool presenting;

        public event EventHandler CompileOptionsChanged;

        public CompileOptionsControl()
        {
            Controls.AddRange(new Control[] { checkFitToLine, checkCoherancy, labelFactor, numericFactor });
            checkFitToLine.CheckedChanged += OnEdited;
            checkCoherancy.CheckedChanged += OnEdited;
            numericFactor.ValueChanged += OnEdited;
        }

        public CompileOptions CompileOptions { get; private set; }

        public void SetCompileOptions(CompileOptions compileOptions)
        {
            CompileOptions = compileOptions;
            presenting = true;
            checkFitToLine.Checked = compileOptions.FitToLine;
            checkCoherancy.Checked = compileOptions.CoherancyEnabled;
            // The factor is clamped to 0..1 first because NumericUpDown throws when Value lies
            // outside Minimum..Maximum; 1.3 shows as 1.00, and the stored value stays 1.3 until
            // the user edits.
            numericFactor.Value = (decimal)Math.Max(0f, Math.Min(1f, compileOptions.CoherencyFactor));
            numericFactor.Enabled = compileOptions.CoherancyEnabled;
            presenting = false;
        }

        private void OnEdited(object sender, EventArgs e)
        {
            if (presenting || CompileOptions == null)
            {
                return;
            }
            CompileOptions.FitToLine = checkFitToLine.Checked;
            CompileOptions.CoherancyEnabled = checkCoherancy.Checked;
            // All three values are copied on every edit, so changing either check box also writes
            // the shown, possibly clamped, factor back to the object.
            CompileOptions.CoherencyFactor = (float)numericFactor.Value;
            numericFactor.Enabled = checkCoherancy.Checked;
            if (CompileOptionsChanged != null)
            {
                CompileOptionsChanged(this, EventArgs.Empty);
            }
        }
    }
}
