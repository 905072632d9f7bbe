/*
 * Declares an export callback receiving a control and entry, and an interface exposing a settable
 * export entry.
 */
using SolvoTra.Core.Data;

namespace SolvoTra.Forms.UserControls
{
    public delegate void ExportHandler(ExportUserControl exportUserControl, ExportEntry exportEntry);

    public interface IExportUserControl
    {
        ExportEntry ExportEntry { get; set; }
    }
}
