/*
 * Builds the model tab in code: a file row, a table of accel, decel and idle parts, and a pops
 * group with a list, a waveform view and trim controls. Buttons either open a file dialog or act
 * directly, and each choice goes to the IModelPresenter set through Initialize. Present fills the
 * labels and the pop list from a model, and ModelIsActive enables or disables the model buttons as
 * a group. The constructor presents no model, and double-clicking a pop plays it through the
 * injected sample player.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using REV.Interface;
using Unity;

namespace SolvoTra.Forms
{
    /// <summary>
    /// The model tab: the model's file, its accel, decel and idle parts and its pops, each with
    /// the buttons that hand the user's choice to the model presenter. Export is only enabled
    /// when ReleaseConfig.UnlockExport is set, as File > Export is on the main dialog.
    /// </summary>
    public class ModelControl : UserControl, IModelControl
    {
        const string ModelFilter = "Model files (*.model)|*.model";
        const string PartialFilter = "Partial files (*.partial)|*.partial";
        const string WaveFilter = "Wave files (*.wav)|*.wav";

        readonly FlowLayoutPanel panelFile = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        readonly TableLayoutPanel panelParts = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 4 };
        readonly GroupBox groupPops = new GroupBox { Dock = DockStyle.Fill, Text = "Pops" };
        readonly FlowLayoutPanel panelPops = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        readonly ListBox listBoxPops = new ListBox { Dock = DockStyle.Left, Width = 240, Name = "listBoxPops" };
        readonly WaveformDisplay waveformDisplay = new WaveformDisplay { Dock = DockStyle.Fill };
        readonly TrackBar trackBarTrim = new TrackBar { Minimum = 0, Maximum = 100, Value = 30, TickFrequency = 10, Width = 200, Name = "trackBarTrim" };
        readonly Label labelModel = new Label { AutoSize = true, Text = "No model", Padding = new Padding(0, 6, 20, 0) };
        readonly Label labelAccel = new Label { AutoSize = true };
        readonly Label labelDecel = new Label { AutoSize = true };
        readonly Label labelIdle = new Label { AutoSize = true };
        readonly Button buttonPlayIdle;
        readonly Button buttonExport;
        readonly Control[] modelButtons;

        public ModelControl()
        {
            // Open, Remapper and Export are not in modelButtons, so ModelIsActive never disables
            // Open or Remapper, and Export follows its own rule there.
            Button open = AddButton(panelFile, "Open...", "buttonOpen", (s, e) => AskFile(new OpenFileDialog(), ModelFilter, f => Presenter.OpenModel(f)));
            Button save = AddButton(panelFile, "Save", "buttonSave", (s, e) => OnSave());
            Button saveAs = AddButton(panelFile, "Save As...", "buttonSaveAs", (s, e) => OnSaveAs());
            Button simulate = AddButton(panelFile, "Simulate", "buttonSimulate", (s, e) => Presenter.SimulateCurrentModel());
            AddButton(panelFile, "Remapper...", "buttonRemapper", (s, e) => Presenter.LaunchRemapper());
            buttonExport = AddButton(panelFile, "Export...", "buttonExport", (s, e) => Presenter.OnExport());
            panelFile.Controls.Add(labelModel);

            // The accel button is not kept, so it is not in modelButtons and ModelIsActive leaves
            // it enabled.
            AddPart("Accel ramp:", labelAccel, "buttonAccel", PartialFilter, f => Presenter.AssignAccel(f));
            Button decel = AddPart("Decel ramp:", labelDecel, "buttonDecel", PartialFilter, f => Presenter.AssignDecel(f));
            Button idle = AddPart("Idle loop:", labelIdle, "buttonIdle", WaveFilter, f => Presenter.AssignIdle(f));
            buttonPlayIdle = new Button { Text = "Play idle", Name = "buttonPlayIdle", AutoSize = true };
            buttonPlayIdle.Click += buttonPlayIdle_Click;
            // Placed in column 3 of row 2, the idle row that the third AddPart call created.
            panelParts.Controls.Add(buttonPlayIdle, 3, 2);

            Button add = AddButton(panelPops, "Add...", "buttonAddPop", (s, e) => AskFile(new OpenFileDialog(), WaveFilter, f => Presenter.AddPopFromFile(f)));
            Button concat = AddButton(panelPops, "Add concatenated...", "buttonAddConcatPops", (s, e) => AskFile(new OpenFileDialog(), WaveFilter, f => Presenter.AddConcatPopsFromFile(f)));
            // Remove does nothing when no pop is selected.
            Button remove = AddButton(panelPops, "Remove", "buttonRemovePop", (s, e) => { if (listBoxPops.SelectedItem != null) Presenter.RemovePopFromSession((WaveData)listBoxPops.SelectedItem); });
            panelPops.Controls.Add(new Label { Text = "Trim sensitivity", AutoSize = true, Padding = new Padding(10, 6, 0, 0) });
            panelPops.Controls.Add(trackBarTrim);
            // SelectedIndex is -1 when no pop is selected and is passed on as it is.
            Button trim = AddButton(panelPops, "Trim", "buttonTrim", (s, e) => Presenter.ApplyTrimToPops(listBoxPops.SelectedIndex, TrimValue));
            Button trimAll = AddButton(panelPops, "Trim all", "buttonTrimAll", (s, e) => Presenter.ApplyTrimToAllPops(TrimValue));
            trackBarTrim.ValueChanged += (s, e) => Presenter.ChangeTrimSensitivity(listBoxPops.SelectedIndex, TrimValue);
            listBoxPops.SelectedIndexChanged += (s, e) => waveformDisplay.DisplayWaveform(listBoxPops.SelectedItem as WaveData);
            listBoxPops.DoubleClick += listBoxPops_DoubleClick;

            groupPops.Controls.Add(waveformDisplay);
            groupPops.Controls.Add(listBoxPops);
            groupPops.Controls.Add(panelPops);
            Controls.Add(groupPops);
            Controls.Add(panelParts);
            Controls.Add(panelFile);

            // The controls that ModelIsActive enables and disables together.
            modelButtons = new Control[] { save, saveAs, simulate, decel, idle, buttonPlayIdle, add, concat, remove, trim, trimAll };
            // Presenting null sets the labels to their empty text and leaves the pop list empty
            // with nothing selected.
            Present(null);
        }

        #region Unity

        /// <summary>
        /// Unlike the properties below, this carries no Dependency attribute; Initialize sets it.
        /// </summary>
        public IModelPresenter Presenter { get; set; }

        [Dependency]
        public ReleaseConfig ReleaseConfig { get; set; }

        /// <summary>
        /// Plays a pop when it is double-clicked.
        /// </summary>
        [Dependency]
        public PartialDocumentSamplePlayer SamplePlayer { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        #endregion

        public Model Model { get; private set; }

        /// <summary>
        /// The trim slider's value as an amplitude: 0 to 0.1.
        /// </summary>
        float TrimValue
        {
            // The start value of 30 gives 0.03.
            get { return trackBarTrim.Value / 1000f; }
        }

        #region IModelControl

        public void Initialize(IModelPresenter modelPresenter)
        {
            Presenter = modelPresenter;
        }

        public void Present(Model model)
        {
            Model = model;
            labelModel.Text = model == null ? "No model" : "Model: " + (model.Filename == null ? "(not saved)" : model.Filename);
            labelAccel.Text = model == null || model.AccelRamp == null ? "none" : Describe(model.AccelRamp.Name, model.AccelRamp.Channels);
            labelDecel.Text = model == null || model.DecelRamp == null ? "none" : Describe(model.DecelRamp.Name, model.DecelRamp.Channels);
            labelIdle.Text = model == null || model.IdleLoop == null ? "none" : Describe(model.IdleLoop.Name, model.IdleLoop.Channels);

            // The selection is saved by index because clearing the items below resets it.
            int selected = listBoxPops.SelectedIndex;
            listBoxPops.Items.Clear();
            if (model != null)
            {
                listBoxPops.Items.AddRange(model.Pops.ToArray());
            }
            // The old index is kept while in range and otherwise drops to the last pop; with no
            // prior selection the first pop is chosen, and with no pops Min yields -1, which
            // selects nothing. E.g. index 4 with 3 pops becomes 2.
            listBoxPops.SelectedIndex = Math.Min(selected < 0 ? 0 : selected, listBoxPops.Items.Count - 1);
            waveformDisplay.DisplayWaveform(listBoxPops.SelectedItem as WaveData);
        }

        /// <summary>
        /// Asks for a file name and saves the model under it.
        /// </summary>
        public void OnSaveAs()
        {
            if (Model != null)
            {
                // The dialog starts from the model's current file name, which is null for an
                // unsaved model.
                AskFile(new SaveFileDialog { DefaultExt = "model", FileName = Model.Filename }, ModelFilter, f => Presenter.SaveModel(f));
            }
        }

        public bool ModelIsActive
        {
            set
            {
                foreach (var control in modelButtons)
                {
                    control.Enabled = value;
                }
                // Export needs an active model and ReleaseConfig.UnlockExport; if no ReleaseConfig
                // was injected it stays disabled.
                buttonExport.Enabled = value && ReleaseConfig != null && ReleaseConfig.UnlockExport;
            }
        }

        public IWaveformDisplay PopWaveForm
        {
            get { return waveformDisplay; }
        }

        public void RefreshFocusedPop()
        {
            int index = listBoxPops.SelectedIndex;
            // The index must be valid for both the list and Model.Pops; replacing the item in
            // Items makes the list show the pop's current text.
            if (Model != null && index >= 0 && index < Model.Pops.Count)
            {
                listBoxPops.Items[index] = Model.Pops[index];
                waveformDisplay.DisplayWaveform(Model.Pops[index]);
            }
        }

        /// <summary>
        /// Only resets the caption, which buttonPlayIdle_Click reads to choose between play and
        /// stop.
        /// </summary>
        public void IdleStopped()
        {
            buttonPlayIdle.Text = "Play idle";
        }

        #endregion

        void OnSave()
        {
            if (Model == null || Model.Filename == null)
            {
                OnSaveAs();
                return;
            }
            Presenter.SaveModel(Model.Filename);
        }

        void buttonPlayIdle_Click(object sender, EventArgs e)
        {
            // The caption holds the play state: any text other than "Play idle" means idle is
            // playing, so this click stops it; the caption returns to "Play idle" only through
            // IdleStopped.
            if (buttonPlayIdle.Text != "Play idle")
            {
                Presenter.StopIdle();
                return;
            }
            // The caption changes only when PlayIdle reports that playback started.
            if (Presenter.PlayIdle())
            {
                buttonPlayIdle.Text = "Stop idle";
            }
        }

        void listBoxPops_DoubleClick(object sender, EventArgs e)
        {
            var pop = listBoxPops.SelectedItem as WaveData;
            if (pop != null && SamplePlayer != null)
            {
                // The pop is wrapped in a new PartialDocument holding only its wave, so the sample
                // player can play it from position 0.
                SamplePlayer.Init(new PartialDocument { WaveData = pop });
                SamplePlayer.Play(0);
            }
        }

        static string Describe(string name, int channels)
        {
            // E.g. ("idle", 1) gives "idle (1 channel)" and ("idle", 2) gives "idle (2 channels)".
            return name + " (" + channels + (channels == 1 ? " channel)" : " channels)");
        }

        static Button AddButton(Control parent, string text, string name, EventHandler click)
        {
            var button = new Button { Text = text, Name = name, AutoSize = true };
            button.Click += click;
            parent.Controls.Add(button);
            return button;
        }

        Button AddPart(string caption, Label label, string name, string filter, Action<string> assign)
        {
            // Each part adds three controls, so the accel, decel and idle calls get rows 0, 1 and
            // 2; the play idle button is added after the last call and does not affect the count.
            int row = panelParts.Controls.Count / 3;
            panelParts.Controls.Add(new Label { Text = caption, AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, 0, row);
            panelParts.Controls.Add(label, 1, row);
            var button = AddButton(panelParts, "Assign...", name, (s, e) => AskFile(new OpenFileDialog(), filter, assign));
            // AddButton has already placed the button in the next free cell, so it is moved to
            // column 2 of this row.
            panelParts.SetCellPosition(button, new TableLayoutPanelCellPosition(2, row));
            return button;
        }

        static void AskFile(FileDialog dialog, string filter, Action<string> use)
        {
            // The dialog is disposed after use, including those that callers create inline.
            using (dialog)
            {
                dialog.Filter = filter;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The callback runs only when the user confirms; cancelling does nothing.
                    use(dialog.FileName);
                }
            }
        }
    }
}
