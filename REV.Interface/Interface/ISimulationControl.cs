/*
 * Simulation view contract. Because it extends IWin32Window, every implementation supplies a
 * window handle, so it can serve as the owner of dialogs.
 */
using SolvoTra.Core.Data;
using System.Windows.Forms;


namespace REV.Interface
{
    public interface ISimulationControl : IWin32Window
    {
        void Initialize(ISimulationPresenter presenter);

        void Present(Model model);

        void SetSimulationStatus(bool playing);

        IEngineSimulationControl EngineControl { get; }


        IPhysicsControl PhysicsControl { get; }

        void DisplayPresets(string[] controlDataSets);

        bool PrintPhysicsOutput { get; }
    }
}
