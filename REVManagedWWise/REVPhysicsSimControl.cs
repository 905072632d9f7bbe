using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Unity;
using EvriTec.Core.Services;
using REVManagedWWise.Messages;

namespace REVManagedWWise
{
    /// <summary>
    /// The model player's driving panel: throttle and brake drive the model through the physics
    /// simulation, RPM and load scrub it directly, and the switch turns driving on and off. Every
    /// change goes out through the NotificationManager to the plug-in's DelegateHandler.
    /// </summary>
    public class REVPhysicsSimControl : XtraUserControl
    {
        /// <summary>
        /// The NotificationManager for Passing Messages.
        /// </summary>
        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        public readonly TrackBarControl Throttle = new TrackBarControl { Name = "Throttle" };
        public readonly TrackBarControl Brake = new TrackBarControl { Name = "Brake" };
        public readonly TrackBarControl Rpm = new TrackBarControl { Name = "RPM" };
        public readonly TrackBarControl Load = new TrackBarControl { Name = "Load" };
        public readonly CheckBox Driving = new CheckBox { Name = "Driving", Text = "Driving", Checked = true };

        public REVPhysicsSimControl()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            foreach (TrackBarControl slider in new[] { Throttle, Brake, Rpm, Load })
            {
                slider.Minimum = 0;
                slider.Maximum = 100;
                panel.Controls.Add(new Label { Text = slider.Name });
                panel.Controls.Add(slider);
            }
            panel.Controls.Add(Driving);
            Controls.Add(panel);

            Throttle.ValueChanged += OnPedalChanged;
            Brake.ValueChanged += OnPedalChanged;
            Rpm.ValueChanged += OnScrubberChanged;
            Load.ValueChanged += OnScrubberChanged;
            Driving.CheckedChanged += (sender, e) =>
                NotificationManager.Notify(this, new DrivingStatusChanged { Enabled = Driving.Checked }, true);
        }

        private void OnPedalChanged(object sender, EventArgs e)
        {
            NotificationManager.Notify(this, new AcceleratorChanged { Throttle = Throttle.Value / 100f, Brake = Brake.Value / 100f }, true);
        }

        private void OnScrubberChanged(object sender, EventArgs e)
        {
            NotificationManager.Notify(this, new ScrubberChanged { RPM = Rpm.Value / 100f, Load = Load.Value / 100f }, true);
        }
    }
}
