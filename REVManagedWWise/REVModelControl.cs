/*
 * Hosts the engine-simulation and granular-data controls on two tabs, "Engine" and "Model", and
 * hands them out through the IWWiseModelControl properties; construction runs the designer setup
 * first, then lets the shared Unity container fill in both child controls.
 */
using SolvoTra.Core.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using Unity;
using EvriTec.Core;
using REV.Interface;
using REV.UI;

namespace REVManagedWWise
{
    using Unity = EvriTec.Core.Unity;

    public partial class REVModelControl : XtraUserControl, IWWiseModelControl
    {
        public REVModelControl()
        {
            this.InitializeComponent();
            // The designer has no container, so injection is skipped at design time, and it is
            // skipped whenever no container has been set.
            if (!this.DesignMode && Unity.UnityContainer != null)
            {
                Unity.UnityContainer.BuildUp(granularDataControl1);
                Unity.UnityContainer.BuildUp(engineSimulationControl1);
            }
        }

        #region IWWiseModelControl Members

        public void Present(Model model)
        {
        }

        public IGranularDataControl GranularDataControl
        {
            get { return granularDataControl1; }
        }

        public IEngineSimulationControl EngineSimulationControl
        {
            get { return engineSimulationControl1; }
        }

        #endregion
    }
}
