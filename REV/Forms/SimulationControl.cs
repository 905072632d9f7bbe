/*
 * The simulation tab's passive view: the constructor only lays out controls, and nothing reacts
 * until Initialize runs. Initialize stores the presenter, builds up the physics control and
 * scrubber through the injected Unity container, and attaches every handler, so UnityContainer
 * must be injected before it. User actions become presenter calls, and the presenter pushes state
 * back through Present, SetSimulationStatus and DisplayPresets. The Xbox pad only moves the pedal
 * sliders. Its input reaches the presenter through the same ValueChanged path as mouse input.
 */
using System;
using System.Windows.Forms;
using SolvoTra.Core.Data;
using REV;
using REV.Interface;
using REV.UI;
using EvriTec.Core.Services;
using Unity;

namespace SolvoTra.Forms
{
    /// <summary>
    /// The simulation tab: start and stop, the engine and vehicle physics controls of the model,
    /// the presets, the throttle and brake sliders (which the Xbox pad moves when it is active)
    /// and the XY pad that drives frequency and load directly.
    /// </summary>
    public class SimulationControl : UserControl, ISimulationControl
    {
        readonly FlowLayoutPanel panelTop = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        readonly Button buttonStart = new Button { Text = "Start", Name = "buttonStart", AutoSize = true };
        readonly Label labelStatus = new Label { Text = "Stopped", AutoSize = true, Padding = new Padding(0, 6, 20, 0) };
        readonly CheckBox checkBoxPrintPhysics = new CheckBox { Text = "Print physics output", Name = "checkBoxPrintPhysics", AutoSize = true };
        readonly Button buttonSave = new Button { Text = "Save model...", Name = "buttonSave", AutoSize = true };
        readonly XboxControl xboxControl = new XboxControl();
        readonly EngineSimulationControl engineControl = new EngineSimulationControl { Dock = DockStyle.Left, Width = 320 };
        readonly PhysicsControl physicsControl = new PhysicsControl { Dock = DockStyle.Left, Width = 200 };
        readonly GroupBox groupPresets = new GroupBox { Text = "Presets", Dock = DockStyle.Right, Width = 200 };
        readonly ListBox listBoxPresets = new ListBox { Dock = DockStyle.Fill, Name = "listBoxPresets" };
        readonly FlowLayoutPanel panelPresetButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        readonly Button buttonUsePreset = new Button { Text = "Use", Name = "buttonUsePreset", AutoSize = true };
        readonly Button buttonOverwritePreset = new Button { Text = "Overwrite", Name = "buttonOverwritePreset", AutoSize = true };
        readonly FlowLayoutPanel panelPedals = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 130, FlowDirection = FlowDirection.LeftToRight };
        readonly TrackBar trackBarThrottle = new TrackBar { Orientation = Orientation.Vertical, Maximum = 100, TickFrequency = 10, Height = 240, Name = "trackBarThrottle" };
        readonly TrackBar trackBarBrake = new TrackBar { Orientation = Orientation.Vertical, Maximum = 100, TickFrequency = 10, Height = 240, Name = "trackBarBrake" };
        readonly Scrubber scrubber = new Scrubber { Dock = DockStyle.Fill };

        public SimulationControl()
        {
            panelTop.Controls.AddRange(new Control[] { buttonStart, labelStatus, checkBoxPrintPhysics, buttonSave, xboxControl });
            panelPresetButtons.Controls.AddRange(new Control[] { buttonUsePreset, buttonOverwritePreset });
            groupPresets.Controls.Add(listBoxPresets);
            groupPresets.Controls.Add(panelPresetButtons);
            // In the 130-pixel left-to-right flow the two 55-wide labels share the first row, and
            // the two vertical sliders wrap beneath them.
            panelPedals.Controls.AddRange(new Control[]
            {
                new Label { Text = "Throttle", Width = 55 }, new Label { Text = "Brake", Width = 55 },
                trackBarThrottle, trackBarBrake
            });

            // WinForms docks controls in reverse order of addition. panelTop, added last, takes
            // the full-width top strip first, then the left and right panels are placed, and the
            // Fill scrubber added first gets whatever remains.
            Controls.Add(scrubber);
            Controls.Add(panelPedals);
            Controls.Add(groupPresets);
            Controls.Add(physicsControl);
            Controls.Add(engineControl);
            Controls.Add(panelTop);
        }

        #region Unity

        [Dependency]
        public INotificationManager NotifcationManager { get; set; }

        [Dependency]
        public PaintCoordinator PaintCoordinator { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        /// <summary>
        /// Child controls are created with new, so they receive their own dependencies only through
        /// BuildUp on this container.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        #endregion

        /// <summary>
        /// This is null until Initialize. No handler that uses it is attached before then.
        /// </summary>
        ISimulationPresenter Presenter;

        public bool Playing { get; private set; }

        #region ISimulationControl

        public void Initialize(ISimulationPresenter presenter)
        {
            Presenter = presenter;
            // Only the physics control and scrubber are built up. The engine control and Xbox
            // control get no injection here.
            UnityContainer.BuildUp(physicsControl);
            UnityContainer.BuildUp(scrubber);

            // The button text does not change on click; it follows the presenter's later
            // SetSimulationStatus call.
            buttonStart.Click += (s, e) => Presenter.ToggleSimulation();
            buttonSave.Click += (s, e) => Presenter.OnSave();
            // CheckedChanged fires for every change, including programmatic ones. The presenter
            // reads the state back through PrintPhysicsOutput.
            checkBoxPrintPhysics.CheckedChanged += (s, e) => Presenter.OnPrintPhysicsOutputClicked();
            buttonUsePreset.Click += (s, e) => UsePreset();
            listBoxPresets.DoubleClick += (s, e) => UsePreset();
            // The preset is overwritten by its displayed name, and nothing happens without a
            // selection.
            buttonOverwritePreset.Click += (s, e) =>
            {
                if (listBoxPresets.SelectedItem != null)
                    Presenter.OverwritePreset(listBoxPresets.SelectedItem.ToString());
            };
            // Both sliders call the same handler, which always sends both values, so the presenter
            // receives the full pedal state on each change.
            trackBarThrottle.ValueChanged += (s, e) => OnPedalsChanged();
            trackBarBrake.ValueChanged += (s, e) => OnPedalsChanged();
            scrubber.OnChangePosition += (s, location) => Presenter.OnScrubberChangePosition(location);
            // Subscribing here, after Presenter is set, keeps pad events from reaching
            // OnPedalsChanged with a null presenter.
            xboxControl.StateChanged += xboxControl_StateChanged;
        }

        public void Present(Model model)
        {
            // A null model disables the whole tab, start button included. The child controls keep
            // their last presented data.
            Enabled = model != null;
            if (model != null)
            {
                engineControl.Present(model.EngineSimulationControlData);
                physicsControl.Present(model.VehiclePhysicsControlData);
            }
        }

        public void SetSimulationStatus(bool playing)
        {
            Playing = playing;
            buttonStart.Text = playing ? "Stop" : "Start";
            labelStatus.Text = playing ? "Running" : "Stopped";
        }

        public IEngineSimulationControl EngineControl
        {
            get { return engineControl; }
        }

        public IPhysicsControl PhysicsControl
        {
            get { return physicsControl; }
        }

        public void DisplayPresets(string[] controlDataSets)
        {
            // Replacing the items also drops the current selection, so Use and Overwrite do
            // nothing until the user selects again.
            listBoxPresets.Items.Clear();
            listBoxPresets.Items.AddRange(controlDataSets);
        }

        public bool PrintPhysicsOutput
        {
            get { return checkBoxPrintPhysics.Checked; }
        }

        #endregion

        void UsePreset()
        {
            if (listBoxPresets.SelectedItem != null)
            {
                Presenter.OnUsePresetEngineControlData(listBoxPresets.SelectedItem.ToString());
            }
        }

        void OnPedalsChanged()
        {
            // Slider positions of 0..100 become 0..1, so throttle 35 and brake 0 send 0.35f and
            // 0f.
            Presenter.OnAcceleratorChanged(trackBarThrottle.Value / 100f, trackBarBrake.Value / 100f);
        }

        /// <summary>
        /// An active pad moves the sliders, which pass its triggers on.
        /// </summary>
        void xboxControl_StateChanged(object sender, XboxControl.XboxControllerState e)
        {
            // Inactive pad states are ignored, and the sliders keep their last values rather than
            // returning to zero.
            if (e.State != XboxControl.ControllerState.Active)
            {
                return;
            }
            // The cast truncates, so a trigger at 0.999 gives 99. Each assignment raises
            // ValueChanged only if the value changes, so one pad state can reach the presenter up
            // to twice: once after the throttle, once after the brake.
            trackBarThrottle.Value = (int)(e.Throttle * 100);
            trackBarBrake.Value = (int)(e.Brake * 100);
        }
    }
}
