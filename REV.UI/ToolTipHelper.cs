/*
 * Keeps a list of registered DevExpress controls and gives each one the current tooltip
 * controller, whether the control is added before or after the controller is set.
 */
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace REV.UI
{
    public class ToolTipHelper
    {
        public void AddBaseControl(BaseControl baseControl)
        {
            ToolTipControls.Add(baseControl);
            if (_toolTipController != null)
            {
                baseControl.ToolTipController = _toolTipController;
            }
        }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set
            {
                _toolTipController = value;
                // Every registered control is reassigned, so earlier additions pick up the new
                // controller, including null.
                foreach (BaseControl baseControl in ToolTipControls)
                {
                    baseControl.ToolTipController = _toolTipController;
                }
            }
        }

        private List<BaseControl> ToolTipControls = new List<BaseControl>();
        private ToolTipController _toolTipController = null;
    }
}
