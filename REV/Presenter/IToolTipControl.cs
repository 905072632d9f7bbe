/*
 * Pairs a write-only tool tip text with a DevExpress base control.
 */
using DevExpress.XtraEditors;

namespace SolvoTra.Presenter
{
    interface IToolTipControl
    {
        string ToolTip { set; }
        BaseControl ToolTipControl { get; }
    }
}
