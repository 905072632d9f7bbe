using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace SolvoTra.Presenter
{
    /// <summary>
    /// Keeps a set of DevExpress controls sharing one ToolTipController, including controls added
    /// before the controller is set.
    /// </summary>
    public class ToolTipHelper
    {
        /// <summary>
        /// Adds a toopltip for the base control. When the
        /// tool tip controller is set, the base controls
        /// tool tip will be updated.
        /// </summary>
        /// <param name="baseControl"></param>
        public void AddBaseControl(BaseControl baseControl)
        {
            // Duplicates are not checked, so adding the same control twice registers it twice.
            ToolTipControls.Add(baseControl);
            if (_toolTipController != null)
            {
                baseControl.ToolTipController = _toolTipController;
            }
        }

        /// <summary>
        /// The tooltip to be shown in all the the tooltip controls
        /// </summary>
        public ToolTipController ToolTipController
        {
            // Setting the controller, null included, pushes it to every registered control.
            set
            {
                _toolTipController = value;
                foreach (BaseControl bc in ToolTipControls)
                {
                    bc.ToolTipController = _toolTipController;
                }
            }
            get { return _toolTipController; }
        }

        private ToolTipController _toolTipController; 
        private readonly List<BaseControl> ToolTipControls = new List<BaseControl>();
    }
}
