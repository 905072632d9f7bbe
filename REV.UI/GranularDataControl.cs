using System.Windows.Forms;

using DevExpress.XtraEditors;

using EvriTec.Core.Services;

using Unity;

using REV.Interface;

using SolvoTra.Core.Data;
using SolvoTra.Wrappers;
using SolvoTra.Data.Messages;

namespace REV.UI
{
    /// <summary>
    /// Editor of a model's accel/decel control data (with its granular settings): one row per
    /// public property. Every edit is announced with a ModelControlDataChanged naming the property
    /// and its new value.
    /// </summary>
    public class GranularDataControl : XtraUserControl, IGranularDataControl
    {
        private readonly PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };

        public GranularDataControl()
        {
            Controls.Add(propertyGrid);
            propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
        }

        /// <summary>
        /// The NotificationManager for Passing Messages.
        /// </summary>
        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        public AccelDecelModelControlData ControlData
        {
            get { return propertyGrid.SelectedObject as AccelDecelModelControlData; }
            set { propertyGrid.SelectedObject = value; }
        }

        public Model Model { get; private set; }

        public void Present(AccelDecelModelControlData granularControlData, Model model)
        {
            Model = model;
            ControlData = granularControlData;
        }

        public void RefreshUI()
        {
            propertyGrid.Refresh();
        }

        /// <summary>
        /// Detaches the control data and the model, so later edits reach nothing.
        /// </summary>
        public void Close()
        {
            Present(null, null);
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            NotificationManager.Notify(this, new ModelControlDataChanged
            {
                FieldName = e.ChangedItem.PropertyDescriptor.Name,
                Value = e.ChangedItem.Value
            }, false);
        }
    }
}
