using System.Windows.Forms;
using SolvoTra.Core.Data;
using SolvoTra.Presenter;

namespace SolvoTra.Forms
{
    /// <summary>
    /// The export dialog. (Minimal form, so ExportPresenter builds; it comes with issue 6.)
    /// </summary>
    public class ExportDialog : Form
    {
        IExportPresenter Presenter;

        public ExportEntry[] Entries { get; private set; }

        public void Initialize(IExportPresenter presenter)
        {
            Presenter = presenter;
        }

        public void Present(ExportEntry[] entries)
        {
            Entries = entries;
        }
    }
}
