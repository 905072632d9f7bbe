/*
 * Lays out the synth panel: a row with play, step buttons, the scrubber and a load slider, above a
 * property grid for the control data. User actions go to the injected ICentralPresenter, and the
 * panel keeps only the current update parameters, the selected control data and the playing flag.
 * Presenter must be injected before any control is used. OnSetup, run after injection, builds up
 * the scrubber and subscribes to SetScrubLocation notifications.
 */
using System.Drawing;
using System.Windows.Forms;
using EvriTec.Core.Services;
using REV.Enums;
using REV.Interface;
using REV.UI;
using SolvoTra.Data.Messages;
using SolvoTra.Wrappers;
using Unity;

namespace SolvoTra.Forms
{
    /// <summary>
    /// The synth's panel under the partials display: play/stop, the scrubber (x: position or
    /// frequency, y: crossfade), step buttons, the load and the synth's control data.
    /// </summary>
    public class ControlPanel : UserControl
    {
        private readonly Button buttonPlay = new Button { Text = "Play", Dock = DockStyle.Left, Width = 70 };
        private readonly Button buttonDecrement = new Button { Text = "<", Dock = DockStyle.Left, Width = 30 };
        private readonly Button buttonIncrement = new Button { Text = ">", Dock = DockStyle.Left, Width = 30 };
        private readonly Scrubber scrubber = new Scrubber { Dock = DockStyle.Fill };
        private readonly TrackBar trackBarLoad = new TrackBar { Dock = DockStyle.Right, Width = 120, Minimum = 0, Maximum = 100, TickFrequency = 10 };
        private readonly PropertyGrid propertyGridControlData = new PropertyGrid { Dock = DockStyle.Right, Width = 260, ToolbarVisible = false, HelpVisible = false };
        private GranularModelUpdateParams updateParams;

        public ControlPanel()
        {
            // Docked controls are laid out from the last added to the first, so play ends up
            // leftmost, then decrement and increment, the load bar takes the right, and the
            // scrubber fills what remains.
            var row = new Panel { Dock = DockStyle.Top, Height = 56 };
            row.Controls.Add(scrubber);
            row.Controls.Add(trackBarLoad);
            row.Controls.Add(buttonIncrement);
            row.Controls.Add(buttonDecrement);
            row.Controls.Add(buttonPlay);
            Controls.Add(propertyGridControlData);
            Controls.Add(row);

            buttonPlay.Click += (sender, e) => Presenter.ToggleSynthPlayback();
            buttonIncrement.Click += (sender, e) => Presenter.OnIncrementScrubPosition(scrubber.ScrubLocation, IncrementType.Increase);
            buttonDecrement.Click += (sender, e) => Presenter.OnIncrementScrubPosition(scrubber.ScrubLocation, IncrementType.Decrease);
            scrubber.OnChangePosition += (sender, location) => Presenter.OnChangeScrubPosition(location);
            scrubber.OnClickIncrement += (sender, incrementType) => Presenter.OnIncrementScrubPosition(scrubber.ScrubLocation, incrementType);
            // Load is stored as 0..1 while the slider runs 0..100, so a slider value of 75 stores
            // 0.75; slider moves before UpdateParams is set are ignored.
            trackBarLoad.ValueChanged += (sender, e) =>
            {
                if (updateParams != null)
                {
                    updateParams.Load = trackBarLoad.Value / 100f;
                    Presenter.OnUpdateParamsChanged("Load");
                }
            };
            // The grid's label for the changed item is passed as the name of the changed
            // parameter, as the load slider passes "Load".
            propertyGridControlData.PropertyValueChanged += (sender, e) => Presenter.OnUpdateParamsChanged(e.ChangedItem.Label);
        }

        [Dependency]
        public ICentralPresenter Presenter { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        [InjectionMethod]
        public void OnSetup()
        {
            // The scrubber is created by this control rather than by the container, so BuildUp is
            // needed to inject its dependencies.
            UnityContainer.BuildUp(scrubber);
            NotificationManager.RegisterInterest<object, SetScrubLocation>(OnSetScrubLocation);
        }

        public GranularModelUpdateParams UpdateParams
        {
            get { return updateParams; }
            set
            {
                updateParams = value;
                if (value != null)
                {
                    // Load is clamped to 0..1 because TrackBar.Value throws outside
                    // Minimum..Maximum. If the slider position changes, ValueChanged fires,
                    // writing the rounded value back and notifying the presenter; e.g. a Load of
                    // 0.756 sets 75 and stores 0.75.
                    trackBarLoad.Value = (int)(System.Math.Max(0f, System.Math.Min(1f, value.Load)) * 100);
                }
            }
        }

        public GranularModelControlData ControlData
        {
            get { return propertyGridControlData.SelectedObject as GranularModelControlData; }
            set { propertyGridControlData.SelectedObject = value; }
        }

        public bool SynthPlaying { get; private set; }

        /// <summary>
        /// The play button only asks the presenter to toggle, so its caption and this flag change
        /// only when this method is called.
        /// </summary>
        public void SetSynthPlaybackStatus(bool playing)
        {
            SynthPlaying = playing;
            buttonPlay.Text = playing ? "Stop" : "Play";
        }

        private void OnSetScrubLocation(object sender, SetScrubLocation message)
        {
            // Only the x position comes from the message; the crossfade (y) is kept as it is.
            scrubber.SetScrubLocation(message.Percentage, scrubber.ScrubLocation.Y);
        }
    }
}
