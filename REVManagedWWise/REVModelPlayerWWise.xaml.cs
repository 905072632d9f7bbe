using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Utils;
using Unity;
using EvriTec.Core;
using EvriTec.Core.Services;
using EvriTec.UI.Core;
using REV.Interface;
using System.Windows.Forms;

namespace REVManagedWWise
{
    using Unity = EvriTec.Core.Unity;

    /// <summary>
    /// Interaction logic for REVModelPlayerWWise.xaml
    /// </summary>
    public partial class REVModelPlayerWWise : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// One controller is shared by every slider in both controls, so all hints land in the same
        /// text line.
        /// </summary>
        DevExpress.Utils.ToolTipController toolTipController = new DevExpress.Utils.ToolTipController();
        public REVModelPlayerWWise()
        {
            InitializeComponent();
            // Without a container, the child controls get no injected dependencies, and no slider
            // gets press/release callbacks or the shared tooltip controller. Only the BeforeShow
            // hook below is still attached.
            if (Unity.UnityContainer != null)
            {
                Unity.UnityContainer.BuildUp(simControl);
                Unity.UnityContainer.BuildUp(modelControl);
                InitializeMouseCallbacks(simControl);
                InitializeMouseCallbacks(modelControl);
            }
            toolTipController.BeforeShow += new DevExpress.Utils.ToolTipControllerBeforeShowEventHandler(toolTipController_BeforeShow);
        }

        // In order to prevent tooltips from being displayed, just set e.Show to false
        void toolTipController_BeforeShow(object sender, DevExpress.Utils.ToolTipControllerShowEventArgs e)
        {
            //// in order for tooltips to be supported by the components it is necessary for a tooltip to be
            //   ... but we only want the text to show up when the mouse is released so we set Show to false
            e.Show = false;

            // update displayed text unconditionally just in case
            this.toolTipLabel.Text = e.ToolTip;
        }

        // We need to attach the Mouse Down and Up callbacks on all trackbar controls
        private void InitializeMouseCallbacks(System.Windows.Forms.Control control)
        {

            // Sliders are collected once, at construction; a slider added to either control later
            // gets no callbacks.
            foreach (DevExpress.XtraEditors.TrackBarControl trackbar in GetTrackbarControls(control))
            {
                trackbar.MouseDown += new System.Windows.Forms.MouseEventHandler(trackBarControl_MouseDown);
                trackbar.MouseUp += new System.Windows.Forms.MouseEventHandler(trackBarControl_MouseUp);
                // Test with tooltip
                trackbar.ToolTipController = toolTipController;
            }
        }

        // Callback when mouse down happens on a trackbar
        private void trackBarControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Resolved on every press rather than cached; this handler is only attached when the
            // constructor found a container.
            INotificationManager manager = Unity.UnityContainer.Resolve<INotificationManager>();
            manager.Notify(this, new REVManagedWWise.Messages.MouseDownStart(), true);
        }

        // Callback when mouse up happens on a trackbar
        private void trackBarControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            INotificationManager manager = Unity.UnityContainer.Resolve<INotificationManager>();
            manager.Notify(this, new REVManagedWWise.Messages.MouseDownFinish(), true);
        }

        // This is a recursive traversal looking for subset of controls that are TrackbarControls
        private static IEnumerable<System.Windows.Forms.Control> GetTrackbarControls(System.Windows.Forms.Control control)
        {
            // Pre-order walk: a slider is yielded before its own children, and a slider's children
            // are still searched.
            if (control is DevExpress.XtraEditors.TrackBarControl)
                yield return control;
            foreach (System.Windows.Forms.Control child in control.Controls)
                foreach (System.Windows.Forms.Control trackbar in GetTrackbarControls(child))
                    yield return trackbar;
        }

        /// <summary>
        /// A convenience property for clients
        /// </summary>
        public REVPhysicsSimControl PhysicsSimControl
        {
            get
            {
                return this.simControl;
            }
        }

        public IWWiseModelControl GetModelControl()
        {
            return this.modelControl;
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // A Canvas does not size its children, so each host copies its canvas's size once on
            // load. Later resizes of the panel are not followed.
            this.physicsSimHost.Height = this.physicsSimCanvas.ActualHeight;
            this.physicsSimHost.Width = this.physicsSimCanvas.ActualWidth;

            this.modelHost.Height = this.modelCanvas.ActualHeight;
            this.modelHost.Width = this.modelCanvas.ActualWidth;
        }

        private void OnControlsClick(object sender, RoutedEventArgs e)
        {
            // Hidden, not Collapsed, so the logo keeps its layout space; nothing in this class
            // shows the logo again.
            this.logoCanvas.Visibility = Visibility.Hidden;
            this.modelHost.Visibility = Visibility.Visible;
        }
    }
}
