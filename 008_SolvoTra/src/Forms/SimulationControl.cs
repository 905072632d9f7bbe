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
    /// The simulation tab: engine controls, vehicle physics, the XY pad and the pad input.
    /// (Minimal form: holds its parts; their wiring comes with issue 6.)
    /// </summary>
    public class SimulationControl : UserControl, ISimulationControl
    {
        private readonly EngineSimulationControl engineControl = new EngineSimulationControl { Dock = DockStyle.Left };
        private readonly PhysicsControl physicsControl = new PhysicsControl { Dock = DockStyle.Left };
        private readonly Scrubber scrubber = new Scrubber { Dock = DockStyle.Fill };
        private readonly XboxControl xboxControl = new XboxControl { Dock = DockStyle.Bottom };
        private readonly ListBox listBoxPresets = new ListBox { Dock = DockStyle.Right };

        public SimulationControl()
        {
            Controls.Add(scrubber);
            Controls.Add(listBoxPresets);
            Controls.Add(physicsControl);
            Controls.Add(engineControl);
            Controls.Add(xboxControl);
        }

        [Dependency]
        public INotificationManager NotifcationManager { get; set; }

        [Dependency]
        public PaintCoordinator PaintCoordinator { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        ISimulationPresenter Presenter;

        public void Initialize(ISimulationPresenter presenter)
        {
            Presenter = presenter;
            UnityContainer.BuildUp(physicsControl);
            UnityContainer.BuildUp(scrubber);
        }

        public void Present(Model model)
        {
            Enabled = model != null;
            if (model != null)
            {
                engineControl.Present(model.EngineSimulationControlData);
                physicsControl.Present(model.VehiclePhysicsControlData);
            }
        }

        public void SetSimulationStatus(bool playing) { }

        public IEngineSimulationControl EngineControl { get { return engineControl; } }

        public IPhysicsControl PhysicsControl { get { return physicsControl; } }

        public void DisplayPresets(string[] controlDataSets)
        {
            listBoxPresets.Items.Clear();
            listBoxPresets.Items.AddRange(controlDataSets);
        }

        public bool PrintPhysicsOutput { get { return false; } }
    }
}
