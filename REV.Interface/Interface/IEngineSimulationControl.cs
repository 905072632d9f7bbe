/*
 * Engine simulation view: Initialize binds the presenter it reports to, and Present loads
 * EngineSimulationControlData into it.
 */
using SolvoTra.Wrappers;

namespace REV.Interface
{
    public interface IEngineSimulationControl
    {
        void Initialize(ISimulationPresenter presenter);

        void Present(EngineSimulationControlData controlData);
        void RefreshUI();
        void Close();
    }
}
