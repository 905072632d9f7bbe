/*
 * Defines the main window contract: it can be shown as a dialog, is wired to a central presenter,
 * displays partial documents, and exposes its panels for partials, spectrum phase, simulation,
 * model and compile options, plus tab switching, save, refresh and a lockdown flag.
 */
using REV.Interface;
using System.Windows.Forms;
using SolvoTra.Core.Data;
using SolvoTra.Forms;

namespace SolvoTra
{
    /// <summary>
    /// Extending IWin32Window lets the dialog be passed as the owner window of other WinForms
    /// dialogs.
    /// </summary>
    public interface IMainDialog : IWin32Window
    {
        DialogResult ShowDialog();
        bool Focus();

        void Initialize(ICentralPresenter centralPresenter); 
        void DisplayPartialDoc(PartialDocument document);
        IPartialsDisplay PartialDisplay { get; }
        SpectrumPhaseView SpectrumPhaseView { get; set; }
        ControlPanel ControlPanel { get; }
        ISimulationControl SimulationControl { get; }
        IModelControl ModelControl { get; }
        CompileOptionsControl CompileOptionsControl { get; }
        void RefreshDataSource();
        void ForceClickSave();

        void ActivateSimulationTab();
        void ActivateModelTab();

        bool Lockdown { get; set; }

        CurrentView CurrentView { get; }
        void Close();
    }
}
