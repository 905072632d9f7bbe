using System.Windows.Forms;
using SolvoTra.Core.Data;
using REV.Interface;
using Unity;

namespace SolvoTra.Forms
{
    /// <summary>
    /// The model tab. (Minimal form: shows the model's name; its controls come with issue 6.)
    /// </summary>
    public class ModelControl : UserControl, IModelControl
    {
        private readonly Label labelModel = new Label { Dock = DockStyle.Top, Text = "No model" };

        public ModelControl()
        {
            Controls.Add(labelModel);
        }

        public IModelPresenter Presenter { get; set; }

        [Dependency]
        public ReleaseConfig ReleaseConfig { get; set; }

        public PatrialDocumentSamplePlayer SamplePlayer { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        public Model Model { get; private set; }

        public void Initialize(IModelPresenter modelPresenter)
        {
            Presenter = modelPresenter;
        }

        public void Present(Model model)
        {
            Model = model;
            labelModel.Text = model == null ? "No model" : "Model: " + model;
        }

        public void OnSaveAs() { }

        public bool ModelIsActive { set { Enabled = value; } }

        public IWaveformDisplay PopWaveForm { get { return null; } }

        public void RefreshFocusedPop() { }

        public void IdleStopped() { }
    }
}
