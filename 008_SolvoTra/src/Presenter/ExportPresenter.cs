using System.Windows.Forms;
using SolvoTra.Core.Data;
using SolvoTra.Forms;
using Unity;
using NLog;
using EvriTec.Core.Services;

namespace SolvoTra.Presenter
{
    /// <summary>
    /// Presenter for the export dialog over a Model's export entries; the dialog is resolved once
    /// in Initialize and reused by every Present.
    /// </summary>
    public class ModelExportPresenter : IExportPresenter
    {
        Model Model;

        ExportDialog Control;

        #region Unity

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public Logger Logger { get; set; }

        #endregion

        /// <summary>
        /// Must run before Present or OnNewEntry, since both use Control.
        /// </summary>
        public void Initialize()
        {
            Control = UnityContainer.Resolve<ExportDialog>();
            Control.Initialize(this);
        }

        public void Present(Model model)
        {
            Model = model;
            // The dialog gets a copy of the entries as an array, so it is re-presented after each
            // change to the list.
            Control.Present(Model.ExportEntrys.ToArray());

            // ShowDialog blocks, so re-presenting while the dialog is already open only refreshes
            // its list.
            if (!Control.Visible)
                Control.ShowDialog();
        }

        public void OnNewEntry()
        {
            // A blank entry is appended at the end; re-presenting afterwards is what makes it
            // appear in the dialog.
            Model.ExportEntrys.Add(new ExportEntry());
            Control.Present(Model.ExportEntrys.ToArray());
        }

        public void OnExportAll()
        {
        }

        public void ExportSingleEntry(ExportEntry exportEntry)
        {
        }

        /// <summary>
        /// Re-presents the current entries; the given entry is not removed from the list here.
        /// </summary>
        public void OnDeleteEntry(ExportEntry exportEntry)
        {
            Present(Model);
        }
    }

    /// <summary>
    /// Same dialog flow as ModelExportPresenter, but over the entries of a PartialDocument.
    /// </summary>
    class PartialExportPresenter : IExportPresenter
    {
        ExportDialog Control;

        #region Unity

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public Logger Logger { get; set; }

        #endregion

        [Dependency]
        public Settings Settings { get; set; }

        PartialDocument PartialDocument { get; set; }

        /// <summary>
        /// Stores the document so OnNewEntry and OnDeleteEntry act on the same entry list.
        /// </summary>
        public void Present(PartialDocument partialDocument)
        {
            PartialDocument = partialDocument;
            Control.Present(partialDocument.ExportEntries.ToArray());

            if (!Control.Visible)
                Control.ShowDialog();
        }

        public void Initialize()
        {
            Control = UnityContainer.Resolve<ExportDialog>();
            Control.Initialize(this);
        }

        public void OnNewEntry()
        {
            PartialDocument.ExportEntries.Add(new ExportEntry());
            Control.Present(PartialDocument.ExportEntries.ToArray());
        }

        public void OnExportAll()
        {
        }

        public void ExportSingleEntry(ExportEntry exportEntry)
        {
        }

        public void OnDeleteEntry(ExportEntry exportEntry)
        {
            Present(PartialDocument);
        }
    }
}
