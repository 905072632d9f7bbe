/*
 * Edits one ExportEntry in place. Assigning ExportEntry rebuilds the row's controls from the
 * entry, and each field writes back into that entry on every change, so there is no separate save
 * step. Export and Delete raise their events with the entry currently assigned.
 */
using System;
using System.Windows.Forms;
using SolvoTra.Core.Data;

namespace SolvoTra.Forms.UserControls
{
    /// <summary>
    /// One row of the export dialog: the entry's title, relative path, sample rate, window size,
    /// quality factor and byte order, edited in place, with buttons to export or delete it.
    /// </summary>
    public class ExportUserControl : UserControl, IExportUserControl
    {
        readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };

        public ExportUserControl()
        {
            // The fixed height together with WrapContents false keeps all fields on one row.
            Height = 32;
            Controls.Add(panel);
        }

        public event ExportHandler OnExport;
        public event ExportHandler OnDelete;

        ExportEntry exportEntry;

        public ExportEntry ExportEntry
        {
            get { return exportEntry; }
            set
            {
                exportEntry = value;
                // Each assignment rebuilds the row. The handlers of the removed controls closed
                // over the previous entry and leave with them.
                panel.Controls.Clear();
                if (value == null)
                {
                    return;
                }
                AddField("Title", 90, value.Title, v => value.Title = v);
                AddField("Path", 160, value.RelativePath, v => value.RelativePath = v);
                // Unparsable text is ignored, and the entry keeps its last valid value. Typing
                // "44a" sets the rate to 4, then 44, and then leaves it at 44.
                AddField("Rate", 50, value.SampleRate.ToString(), v => { int i; if (int.TryParse(v, out i)) value.SampleRate = i; });
                AddField("Window", 50, value.WindowSize.ToString(), v => { int i; if (int.TryParse(v, out i)) value.WindowSize = i; });
                // float.TryParse uses the current culture, so the decimal separator follows the
                // user's locale.
                AddField("Quality", 35, value.QualityFactor.ToString(), v => { float f; if (float.TryParse(v, out f)) value.QualityFactor = f; });
                var bigEndian = new CheckBox { Text = "Big endian", Checked = value.BigEndian, AutoSize = true };
                bigEndian.CheckedChanged += (s, e) => value.BigEndian = bigEndian.Checked;
                panel.Controls.Add(bigEndian);
                // The Func reads the event's delegate when the button is clicked, so handlers
                // subscribed after the row was built still run.
                AddButton("Export", "buttonExport", () => OnExport);
                AddButton("Delete", "buttonDelete", () => OnDelete);
            }
        }

        void AddField(string caption, int width, string text, Action<string> set)
        {
            panel.Controls.Add(new Label { Text = caption, AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            var textBox = new TextBox { Text = text, Width = width };
            // The setter runs on every keystroke, not only when the box loses focus.
            textBox.TextChanged += (s, e) => set(textBox.Text);
            panel.Controls.Add(textBox);
        }

        void AddButton(string text, string name, Func<ExportHandler> handler)
        {
            var button = new Button { Text = text, Name = name, AutoSize = true };
            button.Click += (s, e) =>
            {
                var h = handler();
                if (h != null)
                    h(this, exportEntry);
            };
            panel.Controls.Add(button);
        }
    }
}
