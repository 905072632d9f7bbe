/*
 * Polls an Xbox controller on a timer, shows its connection state through the background colour,
 * and reports trigger readings through StateChanged. Each tick moves Disconnected to Idle on
 * connect and any state to Disconnected on loss, while clicking toggles Idle and Active. Polling
 * runs every second while disconnected and every 30 ms otherwise.
 */
using System;
using System.Windows.Forms;
using SolvoTra.Managed;

namespace REV.UI
{
    public class XboxControl : UserControl
    {
        public delegate void XboxControllerEventHandler(object sender, XboxControllerState e);

        public enum ControllerState
        {
            Disconnected,
            Idle,
            Active
        }

        public class XboxControllerState : EventArgs
        {
            public ControllerState State { get; set; }
            public float Throttle { get; set; }
            public float Brake { get; set; }
        }

        private readonly XboxController xboxController = new XboxController();
        private readonly Timer mTimer = new Timer();
        private ControllerState _state;
        /// <summary>
        /// Captured after InitializeComponent, so it holds the designer's white; Disconnected
        /// restores it.
        /// </summary>
        private readonly System.Drawing.Color defaultBackColor;
        private System.ComponentModel.IContainer components;

        public XboxControl()
        {
            InitializeComponent();
            mTimer.Interval = 1000;
            mTimer.Tick += onTimerTick;
            mTimer.Start();

            // Assigned to the field, not the property, so the setter's switch is skipped; the
            // interval set above already matches Disconnected.
            _state = ControllerState.Disconnected;
            defaultBackColor = BackColor;
        }

        protected override void Dispose(bool disposing)
        {
            mTimer.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = REV.UI.Properties.Resources.Icon_xbox360;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.DoubleBuffered = true;
            this.Name = "XboxControl";
            this.Size = new System.Drawing.Size(27, 24);
            this.Click += new EventHandler(this.XboxControl_Click);
            this.ResumeLayout(false);
        }

        public ControllerState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Returning early keeps repeated ticks from resetting the colour and interval.
                if (_state == value)
                {
                    //No change
                    return;
                }

                _state = value;
                switch (_state)
                {
                    case ControllerState.Disconnected:
                        BackColor = defaultBackColor;
                        mTimer.Interval = 1000;
                        break;
                    case ControllerState.Idle:
                        BackColor = System.Drawing.Color.LightSeaGreen;
                        mTimer.Interval = 30;
                        break;
                    case ControllerState.Active:
                        BackColor = System.Drawing.Color.Green;
                        mTimer.Interval = 30;
                        break;
                    default:
                        break;
                }
                
            }
        }

        private void onTimerTick(Object sender, EventArgs e)
        {
            // The timer starts in the constructor, so this skips hardware polling in the designer.
            if (DesignMode)
            {
                return;
            }

            if (xboxController.IsConnected())
            {
                // A connected controller only leaves Disconnected; an Active state chosen by click
                // is kept.
                if (State == ControllerState.Disconnected)
                {
                    State = ControllerState.Idle;
                }
            }
            else
            {
                State = ControllerState.Disconnected;
            }

            // The event fires on every tick, changed or not, so subscribers get readings at the
            // timer rate.
            if (StateChanged != null)
            {
                float brake = 0;
                float throttle = 0;
                // While disconnected the controller is not queried and both values stay zero.
                if (_state != ControllerState.Disconnected)
                {
                    XboxState state = xboxController.GetState();
                    // Dividing by 255 maps a trigger reading of 0–255 to 0–1; for example, 51
                    // gives 0.2.
                    brake = state.bLeftTrigger / 255.0f;
                    throttle = state.bRightTrigger / 255.0f;
                }
                StateChanged(this,
                             new XboxControllerState { State = State, Brake = brake, Throttle = throttle });
            }
        }

        private void XboxControl_Click(object sender, EventArgs e)
        {
            // While disconnected a click only shows this message, since neither branch below
            // matches.
            if (State == ControllerState.Disconnected)
            {
                MessageBox.Show("This icon will turn blue when a valid PC version Xbox controller is detected. The controller can be used to drive the simulator.", "Xbox Controller", MessageBoxButtons.OK);
            }

            // Toggling between Idle and Active changes only the colour, because both poll every 30
            // ms.
            if (State == ControllerState.Idle)
            {
                State = ControllerState.Active;
            }
            else if (State == ControllerState.Active)
            {
                State = ControllerState.Idle;
            }
        }

        public event XboxControllerEventHandler StateChanged;
    }
}
