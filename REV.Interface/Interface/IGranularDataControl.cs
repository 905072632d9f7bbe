/*
 * Shows AccelDecelModelControlData with its Model. Present supplies both at once, while
 * ControlData stays settable afterwards.
 */
using SolvoTra.Wrappers;
using SolvoTra.Core.Data;

namespace REV.Interface
{
    public interface IGranularDataControl
    {
        AccelDecelModelControlData ControlData { get; set; }

        Model Model { get; }

        void Present(AccelDecelModelControlData granularControlData, Model model);
        void RefreshUI();
        void Close();
    }
}
