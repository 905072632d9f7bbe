/*
 * Collects a master .partial file, any number of slave .partial files and an output folder for
 * remapping. The form is meant to be built by Unity: Settings and Logger are property-injected,
 * then OnSetup loads the saved folder and clip choice. Both must be in place before OK is pressed.
 * OK runs Accept, which checks the folder, opens every document and closes the form with OK only
 * when all yield ramps. It also stores the folder and clip choice in Settings, but only on
 * success. Callers then read MasterRamp and SlaveRamps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SolvoTra.Core.Data;
using NLog;
using Unity;

namespace SolvoTra.Forms
{
    /// <summary>
    /// Tools > Master/Slave remapper: choose the master .partial, the slave .partial files and the
    /// output folder (kept in Settings with the clip-edges choice). On OK the documents are read
    /// and their ramps offered as MasterRamp and SlaveRamps.
    /// </summary>
    public class ReMapperControl : Form
    {
        private readonly TextBox textBoxMaster = new TextBox { Left = 100, Top = 10, Width = 300 };
        private readonly ListBox listBoxSlaves = new ListBox { Left = 100, Top = 40, Width = 300, Height = 90 };
        private readonly TextBox textBoxFolder = new TextBox { Left = 100, Top = 140, Width = 300 };
        private readonly CheckBox checkBoxClip = new CheckBox { Left = 100, Top = 170, Width = 200, Text = "Clip edges" };
        private readonly Button buttonOk = new Button { Left = 244, Top = 200, Width = 75, Text = "OK" };
        private readonly Button buttonCancel = new Button { Left = 325, Top = 200, Width = 75, Text = "Cancel", DialogResult = DialogResult.Cancel };

        public ReMapperControl()
        {
            Text = "Master/Slave remapper";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(500, 235);
            var browseMaster = new Button { Left = 408, Top = 8, Width = 80, Text = "Master..." };
            var addSlaves = new Button { Left = 408, Top = 40, Width = 80, Text = "Add..." };
            var removeSlave = new Button { Left = 408, Top = 70, Width = 80, Text = "Remove" };
            var browseFolder = new Button { Left = 408, Top = 138, Width = 80, Text = "Folder..." };
            Controls.AddRange(new Control[]
            {
                new Label { Left = 10, Top = 13, Width = 85, Text = "Master" }, textBoxMaster, browseMaster,
                new Label { Left = 10, Top = 43, Width = 85, Text = "Slaves" }, listBoxSlaves, addSlaves, removeSlave,
                new Label { Left = 10, Top = 143, Width = 85, Text = "Output folder" }, textBoxFolder, browseFolder,
                checkBoxClip, buttonOk, buttonCancel
            });
            CancelButton = buttonCancel;

            browseMaster.Click += (sender, e) =>
            {
                // ChoosePartials returns an empty array on cancel, so the current master is kept.
                // In single-select mode it holds at most one name.
                var files = ChoosePartials(false);
                if (files.Length == 1) MasterFile = files[0];
            };
            // Added names are not checked for duplicates. A file added twice is read twice and
            // gives two entries in SlaveRamps.
            addSlaves.Click += (sender, e) => listBoxSlaves.Items.AddRange(ChoosePartials(true));
            removeSlave.Click += (sender, e) =>
            {
                // Only the selected item is removed, and nothing happens when no slave is
                // selected.
                if (listBoxSlaves.SelectedIndex >= 0) listBoxSlaves.Items.RemoveAt(listBoxSlaves.SelectedIndex);
            };
            browseFolder.Click += (sender, e) =>
            {
                // The folder browser starts at the current folder text, and a cancelled browser
                // keeps that text.
                using (var dialog = new FolderBrowserDialog { SelectedPath = Folder })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK) Folder = dialog.SelectedPath;
                }
            };
            buttonOk.Click += (sender, e) =>
            {
                // When Accept fails the dialog stays open. The reason goes to Logger, not to a
                // message box.
                if (Accept()) DialogResult = DialogResult.OK;
            };
        }

        /// <summary>
        /// OnSetup and Accept dereference Settings and Logger, so both must be injected first.
        /// </summary>
        [Dependency]
        public Settings Settings { get; set; }

        [Dependency]
        public Logger Logger { get; set; }

        /// <summary>
        /// Unity runs injection methods after property injection, so Settings is already set here.
        /// </summary>
        [InjectionMethod]
        public void OnSetup()
        {
            Folder = Settings.LastFolderPitchRemapper;
            checkBoxClip.Checked = Settings.ClipEdgesWithRemapper;
        }

        public string MasterFile
        {
            get { return textBoxMaster.Text; }
            set { textBoxMaster.Text = value; }
        }

        public List<string> SlaveFiles
        {
            // Builds a new list on every read. The cast holds because the list box only ever
            // receives strings from ChoosePartials and AddSlave.
            get { return listBoxSlaves.Items.Cast<string>().ToList(); }
        }

        public string Folder
        {
            get { return textBoxFolder.Text; }
            set { textBoxFolder.Text = value; }
        }

        public bool ClipEdges
        {
            get { return checkBoxClip.Checked; }
            set { checkBoxClip.Checked = value; }
        }

        public Ramp MasterRamp { get; private set; }

        public List<Ramp> SlaveRamps { get; private set; }

        /// <summary>
        /// The name is not checked here. An unreadable file only shows up when Accept runs and
        /// catches the failure.
        /// </summary>
        public void AddSlave(string fileName)
        {
            listBoxSlaves.Items.Add(fileName);
        }

        /// <summary>
        /// Reads the chosen documents and keeps the folder and clip choice in Settings; false (with
        /// the reason logged) when something is missing.
        /// </summary>
        public bool Accept()
        {
            try
            {
                // The folder is checked before any document is opened. Directory.Exists is false
                // for empty text.
                if (!Directory.Exists(Folder))
                {
                    Logger.Error("Choose an existing output folder.");
                    return false;
                }
                // The ramps are assigned before they are validated, so MasterRamp and SlaveRamps
                // can be set even when Accept returns false.
                MasterRamp = ReadRamp(MasterFile);
                SlaveRamps = SlaveFiles.Select(ReadRamp).ToList();
                // An empty slave list fails here. So does any document whose Ramp is null, whether
                // it is the master or any slave.
                if (MasterRamp == null || SlaveRamps.Count == 0 || SlaveRamps.Contains(null))
                {
                    Logger.Error("The master and at least one slave must be tracked .partial documents.");
                    return false;
                }
                // Settings are written only after every document was read and checked.
                Settings.LastFolderPitchRemapper = Folder;
                Settings.ClipEdgesWithRemapper = ClipEdges;
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to read the remapper's documents.", ex);
                return false;
            }
        }

        private static Ramp ReadRamp(string fileName)
        {
            // Any exception from opening the file propagates to Accept's catch. A null Ramp is
            // returned as is and rejected by Accept.
            return PartialDocument.OpenPartialDocument(fileName).Ramp;
        }

        private string[] ChoosePartials(bool multiple)
        {
            using (var dialog = new OpenFileDialog { Filter = "Partial File|*.partial", Multiselect = multiple })
            {
                // FileNames has a single entry when Multiselect is false. Cancel gives an empty
                // array, never null.
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileNames : new string[0];
            }
        }
    }
}
