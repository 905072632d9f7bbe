using System.Windows.Forms;

using DevExpress.XtraEditors;

using EvriTec.Core.Services;

using Unity;

using REV.Interface;

using SolvoTra.Wrappers;
using SolvoTra.Data.Messages;

namespace REV.UI
{
    /// <summary>
    /// Editor of the engine simulation control data: one row per public property. Every edit is
    /// announced with an EngineSimulationControlDataChanged naming the property and its new value.
    /// </summary>
    public class EngineSimulationControl : XtraUserControl, IEngineSimulationControl
    {
        private readonly PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };

        public EngineSimulationControl()
        {
            Controls.Add(propertyGrid);
            propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
        }

        /// <summary>
        /// The NotificationManager for Passing Messages.
        /// </summary>
        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        public ISimulationPresenter Presenter { get; set; }

        public EngineSimulationControlData ControlData { get; private set; }

        public void Initialize(ISimulationPresenter presenter)
        {
            Presenter = presenter;
        }

        public void Present(EngineSimulationControlData controlData)
        {
            ControlData = controlData;
            propertyGrid.SelectedObject = controlData;
        }

        public void RefreshUI()
        {
            propertyGrid.Refresh();
        }

        /// <summary>
        /// Detaches the control data, so later edits reach nothing.
        /// </summary>
        public void Close()
        {
            Present(null);
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            NotificationManager.Notify(this, new EngineSimulationControlDataChanged
            {
                FieldName = e.ChangedItem.PropertyDescriptor.Name,
                Value = e.ChangedItem.Value
            }, false);
        }
    }
}
