/*
 * Edits a VehiclePhysicsControlData through a binding source for the sliders and a gear-ratio grid
 * whose cells read and write the data object directly. Present must run before the grid events
 * fire, because the grid handlers dereference ControlData. Every change to the bound item clamps
 * the weight to at least 100 and broadcasts a PhysicsControlDataChanged notification through the
 * injected NotificationManager.
 */
using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using EvriTec.Core.Services;

using Unity;

using REV.Interface;

using SolvoTra.Wrappers;
using SolvoTra.Data.Messages;

namespace REV.UI
{
    public partial class PhysicsControl : XtraUserControl, IPhysicsControl
    {
        public PhysicsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the same object given to the binding source; the grid handlers read and write
        /// gear ratios through it.
        /// </summary>
        VehiclePhysicsControlData ControlData;

        /// <summary>
        /// The NotificationManager for Passing Messages.
        /// </summary>
        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        /// <summary>
        /// Method to load the source data from a IPCManager
        /// </summary>
        public void Present(VehiclePhysicsControlData controlData)
        {
            bindingSourcePhyicsControlData.DataSource = controlData;
            ControlData = controlData;

            // The array only gives the grid five rows. Its zeros are never shown, because
            // CustomColumnDisplayText replaces each cell's text with the ratio taken from
            // ControlData.
            float[] gearRatio = new float[5];

            this.gridControlGearRatios.DataSource = gearRatio;
            this.gridControlGearRatios.RefreshDataSource();
        }

        private void gridViewGearRatios_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            // Row i shows GetGearRatio(i), so row 0 shows the first ratio.
            e.DisplayText = ControlData.GetGearRatio(e.ListSourceRowIndex).ToString();
        }

        private void gridViewGearRatios_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {

        }

        private void gridViewGearRatios_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            float ratio = 0;
            // Text that does not parse as a float is ignored, and the stored ratio stays
            // unchanged.
            if (float.TryParse(e.Value.ToString(), out ratio))
            {
                ControlData.SetGearRatio(e.RowHandle, ratio);
            }

        }

        private void gridViewGearRatios_CustomDrawRowIndicator(object sender, DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs e)
        {
            // Shows 1-based gear numbers in the indicator column, so row handle 0 is labelled "1".
            if (e.Info.IsRowIndicator)
                e.Info.DisplayText = (e.RowHandle + 1).ToString();
        }

        private void bindingSourcePhyicsControlData_CurrentItemChanged(object sender, EventArgs e)
        {
            if (ControlData != null)
            {
                // Keeps the weight at the slider's minimum of 100. The slider is set as well so
                // that it shows the clamped value.
                if (ControlData.Weight < 100)
                {
                    ControlData.Weight = 100;
                    sliderTexteditWeight.FloatValue = 100;
                }
            }
            // This runs even when ControlData is null, so NotificationManager must be injected
            // before any binding change.
            NotificationManager.Notify<PhysicsControlDataChanged>(this, new PhysicsControlDataChanged(), false);
        }
    }
}
