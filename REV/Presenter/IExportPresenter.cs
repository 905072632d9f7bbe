/*
 * Declares presenter actions for export entries: setup, adding an entry, exporting one or all, and
 * deleting one.
 */
using SolvoTra.Core.Data;
using SolvoTra.Forms;

namespace SolvoTra.Presenter
{
    public interface IExportPresenter
    {
        void Initialize();
        void OnNewEntry();
        void OnExportAll();
        void ExportSingleEntry(ExportEntry exportEntry);
        void OnDeleteEntry(ExportEntry exportEntry);
    }
}
