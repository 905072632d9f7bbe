/*
 * Model view bound to an IModelPresenter. ModelIsActive is write-only, and PopWaveForm exposes the
 * view's waveform display.
 */
using SolvoTra.Core.Data;

namespace REV.Interface
{
    public interface IModelControl
    {
        void Initialize(IModelPresenter modelPresenter);
        void Present(Model model);

        void OnSaveAs();

        bool ModelIsActive { set; }

        IWaveformDisplay PopWaveForm { get; }
        
        void RefreshFocusedPop();
        void IdleStopped();
    }
}
