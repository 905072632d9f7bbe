/*
 * Lets the user keep a list of export entries for a document and compile each one to a file. Two
 * presenters share this pattern. ModelExportPresenter works on a full model, and
 * PartialExportPresenter works on a partial document's ramp. Each one resolves an ExportDialog in
 * Initialize, which must run before Present. Each one hands the dialog a snapshot array of its
 * entry list, and re-presents after every add or remove. Both delegate to ExportPaths.Write, which
 * builds the compile settings, resolves the output path, writes the bytes and logs the result.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SolvoTra.Core.Data;
using SolvoTra.Core.Secure;
using SolvoTra.Forms;
using Unity;
using NLog;
using EvriTec.Core.Services;

namespace SolvoTra.Presenter
{
    public class ModelExportPresenter : IExportPresenter
    {
        /// <summary>
        /// The document whose ExportEntrys list is edited and exported; set by Present, so the
        /// entry handlers need Present to have run first.
        /// </summary>
        Model Model;

        /// <summary>
        /// Resolved in Initialize; every other method uses it, so Initialize must come first.
        /// </summary>
        ExportDialog Control;

        #region Unity

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public Logger Logger { get; set; }

        #endregion

        public void Initialize()
        {
            Control = UnityContainer.Resolve<ExportDialog>();
            Control.Initialize(this);
        }

        public void Present(Model model)
        {
            Model = model;
            // The dialog gets a copy of the list as an array, so entries added or removed later
            // only show after Control.Present is called again.
            Control.Present(Model.ExportEntrys.ToArray());

            // ShowDialog is modal and returns only when the dialog closes, so a re-present from
            // inside the open dialog only refreshes the entries.
            if (!Control.Visible)
                Control.ShowDialog();
        }

        public void OnNewEntry()
        {
            Model.ExportEntrys.Add(new ExportEntry());
            Control.Present(Model.ExportEntrys.ToArray());
        }

        public void OnExportAll()
        {
            // ExportPaths.Write catches and logs its own failures, so one failed entry does not
            // stop the rest from exporting.
            foreach (var exportEntry in Model.ExportEntrys)
                ExportSingleEntry(exportEntry);
        }

        /// <summary>
        /// Compiles the model with the entry's settings to the entry's path, relative to the
        /// model's folder.
        /// </summary>
        public void ExportSingleEntry(ExportEntry exportEntry)
        {
            // The document's window size is only a fallback for entries whose own WindowSize is 0.
            ExportPaths.Write(Logger, Model.Filename, exportEntry, Model.WindowSize,
                properties => new AccelDecelModelSerialization().Serialize(Model, properties));
        }

        /// <summary>
        /// Removes the entry and re-presents the rest.
        /// </summary>
        public void OnDeleteEntry(ExportEntry exportEntry)
        {
            Model.ExportEntrys.Remove(exportEntry);
            // Re-presents the whole model so the dialog's array no longer holds the removed entry.
            Present(Model);
        }
    }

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

        /// <summary>
        /// Set by Present, and read by the entry handlers, which therefore need a prior Present
        /// call.
        /// </summary>
        PartialDocument PartialDocument { get; set; }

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
            foreach (var exportEntry in PartialDocument.ExportEntries)
                ExportSingleEntry(exportEntry);
        }

        /// <summary>
        /// Compiles the document's ramp, with its control data, to a grain file.
        /// </summary>
        public void ExportSingleEntry(ExportEntry exportEntry)
        {
            ExportPaths.Write(Logger, PartialDocument.FileName, exportEntry, PartialDocument.WindowSize,
                properties => new GranularBinarySerialization().Serialize(PartialDocument.Ramp, properties, PartialDocument.GranularModelControlData));
        }

        public void OnDeleteEntry(ExportEntry exportEntry)
        {
            PartialDocument.ExportEntries.Remove(exportEntry);
            // Refreshes the open dialog with the shortened list rather than opening a second one.
            Present(PartialDocument);
        }
    }

    static class ExportPaths
    {
        /// <summary>
        /// Compiles with the entry's sample rate, window size (the source's when the entry has
        /// none) and quality factor, and writes the bytes to the entry's relative path beside the
        /// source file. Failures are logged.
        /// </summary>
        public static void Write(Logger logger, string sourceFile, ExportEntry exportEntry, int windowSize, Func<CreateProperties, byte[]> compile)
        {
            // Any exception, from path building, directory creation, compiling or writing, is
            // caught below and only logged, so callers never see a failure.
            try
            {
                var properties = CreateProperties.Default();
                properties.SamplingRate = exportEntry.SampleRate;
                // Example: an entry WindowSize of 0 with a source window size of 1024 compiles
                // with 1024, while an entry value of 512 compiles with 512.
                properties.WindowSize = exportEntry.WindowSize != 0 ? exportEntry.WindowSize : windowSize;
                properties.QualityFactor = exportEntry.QualityFactor;
                // The relative path is resolved against the folder of the source file's full path.
                // For example, a source in folder F with RelativePath "out\a.bin" is written to
                // F\out\a.bin.
                var fileName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sourceFile)), exportEntry.RelativePath);
                // Creates any missing folders on the way to the output file, so nested relative
                // paths work on the first export.
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                // Compiling runs only after the folder exists, and the file is written only when
                // compile returns without throwing.
                var bytes = compile(properties);
                File.WriteAllBytes(fileName, bytes);
                logger.Debug("Exported " + exportEntry.Title + " to " + fileName + " (" + bytes.Length + " bytes).");
            }
            catch (Exception ex)
            {
                logger.ErrorException("Failed to export " + exportEntry.Title, ex);
            }
        }
    }
}
