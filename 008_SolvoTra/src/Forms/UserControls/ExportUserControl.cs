using System.Windows.Forms;
using SolvoTra.Core.Data;

namespace SolvoTra.Forms.UserControls
{
    /// <summary>
    /// One export entry of the export dialog. (Minimal form; it comes with issue 6.)
    /// </summary>
    public class ExportUserControl : UserControl, IExportUserControl
    {
        public ExportEntry ExportEntry { get; set; }
    }
}
