/*
 * Contract for the hub presenter that owns the open PartialDocument and exposes the granular
 * synth, the model and simulation presenters and the partials display. Its On... methods take user
 * actions such as scrub moves, clicks on the partials screen, marker drops, key presses and tab
 * switches. CurrentView records which of the three views (partials, model or simulation) is
 * active. Dispose releases whatever the implementation holds.
 */
using System;
using SolvoTra.Core.Data;
using System.Drawing;
using REV.Enums;


namespace REV.Interface
{
    public enum CurrentView { Partials, Model, Simulation }

    public interface ICentralPresenter : IDisposable
    {
        void Present();
        void AutoSelectFundamental(float absoluteTime);
        void ManuallySelectFundamental(float absoluteTime, float freq, int harmonicIndex);          //  0 for auto-select, and 1..n for a specific harmonic for fund freq
        void OnNewDocument(string waveFileName, int windowSize);
        void DisplayPartialDocument(PartialDocument doc);
        void OnSaveDocument(string fileName);
        void OnOpenDocument(string fileName);

        // properties
        PartialDocument PartialDocument { get; }
    
        IGranularSynth Synth { get; }
        ISimulationPresenter SimulationPresenter { get; }

        IModelPresenter ModelPresenter { get; }

        IPartialsDisplay PartialDisplay { get; }
        float AbsoluteTime { get; }

        void OnChangeScrubPosition(PointF scrubLocation);

        /// <summary>
        /// Takes the same location as OnChangeScrubPosition, plus an IncrementType whose +1 or -1
        /// value gives the step direction.
        /// </summary>
        void OnIncrementScrubPosition(PointF scrubLocation, IncrementType incrementType);

        /// <summary>
        /// When leftMarker is true the left marker is placed; when it is false the other marker is.
        /// </summary>
        void DropMarker(bool leftMarker, float absoluteTime);

        void OnGranularDecomp();

        void ToggleSynthPlayback();
        /// <summary>
        /// Because sProperty defaults to null, callers can omit it and name no specific property.
        /// </summary>
        void OnUpdateParamsChanged(string sProperty = null);

        void ResetMarkers();
        void OnClickOnPartialsScreen(float time, float freq);
        void OnSendToSimulator();
        void OnPressSpaceBar();
        void OnClearHarmonics();

        void DeleteGrain(Grain grain);

        void RunTestButton();

        void ActivateSimulationTab();
        void ActivateModelTab();

        CurrentView CurrentView { get; }

        void OnSaveGrains();

        void ClosePartialDocument();

        void LaunchMasterSlaveRemapper();

        void ShiftFundamental(int direction);

        void OnClickExport();

        void OnMainDialogShown();
        void OpenModelOnStartup(string modelToOpen);

        bool ViewModelOnStartup { get; }


        void OnClearRamp();
    }
}
