/*
 * Shows the export entries as a vertical, scrollable list of rows, with New entry, Export all and
 * Close buttons below. Initialize must be called with the presenter before any button is clicked,
 * since every handler except Close goes through it. Present rebuilds the whole list each time it
 * is given entries.
 */
using System.Windows.Forms;
using SolvoTra.Core.Data;
using SolvoTra.Forms.UserControls;
using SolvoTra.Presenter;

namespace SolvoTra.Forms
{
    /// <summary>
    /// The export dialog: one row per export entry of a document or model, and buttons to add an
    /// entry and to export them all. Every action goes to the export presenter, which presents
    /// the entries again after a change.
    /// </summary>
    public class ExportDialog : Form
    {
        readonly FlowLayoutPanel panelEntries = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        /// <summary>
        /// RightToLeft flow puts the first button added, Close, at the right edge.
        /// </summary>
        readonly FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };

        IExportPresenter Presenter;

        public ExportDialog()
        {
            Text = "Export";
            Width = 960;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;
            AddButton("Close", "buttonClose").Click += (s, e) => Close();
            AddButton("Export all", "buttonExportAll").Click += (s, e) => Presenter.OnExportAll();
            AddButton("New entry", "buttonNewEntry").Click += (s, e) => Presenter.OnNewEntry();
            Controls.Add(panelEntries);
            Controls.Add(panelButtons);
        }

        public ExportEntry[] Entries { get; private set; }

        public void Initialize(IExportPresenter presenter)
        {
            Presenter = presenter;
        }

        public void Present(ExportEntry[] entries)
        {
            Entries = entries;
            // Rows are rebuilt rather than updated, so each call to Present replaces the whole
            // displayed list.
            panelEntries.Controls.Clear();
            foreach (var entry in entries)
            {
                // Each row's width is set once from the panel's width at this moment, minus 25,
                // and does not follow later resizes of the dialog.
                var row = new ExportUserControl { ExportEntry = entry, Width = panelEntries.ClientSize.Width - 25 };
                // Rows pass back their own entry, so the presenter needs no index into Entries.
                row.OnExport += (control, exportEntry) => Presenter.ExportSingleEntry(exportEntry);
                row.OnDelete += (control, exportEntry) => Presenter.OnDeleteEntry(exportEntry);
                panelEntries.Controls.Add(row);
            }
        }

        Button AddButton(string text, string name)
        {
            var button = new Button { Text = text, Name = name, AutoSize = true };
            panelButtons.Controls.Add(button);
            return button;
        }
    }
}
