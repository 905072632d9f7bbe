using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace REV.UI
{
    /// <summary>
    /// This is an interface for tooltip controls
    /// </summary>
    interface IToolTipControl
    {
        string ToolTip { set; }
        /// <summary>
        /// This editor is registered with ToolTipHelper whether or not it has tooltip text.
        /// </summary>
        BaseControl ToolTipControl { get; }        
    }
}
