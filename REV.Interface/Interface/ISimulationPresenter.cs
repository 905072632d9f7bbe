/*
 * Presenter for the simulation view, wired to the central presenter and an ISimulationControl. It
 * runs the simulation for a Model and handles throttle and braking input, scrubbing, presets and
 * the physics output switch.
 */
using SolvoTra.Core.Data;
using System.Drawing;
using System;

namespace REV.Interface
{
    public interface ISimulationPresenter : IDisposable
    {
        void InitializePresenter(ICentralPresenter centralPresenter, ISimulationControl simulationControl);

        void PresentModel(Model model);

        void ToggleSimulation();

        void OnAcceleratorChanged(float throttle, float breaking);

        void OnScrubberChangePosition(PointF location);


        void OnUsePresetEngineControlData(string presetName);

        void OnSave();

        void StartSimulation();
        void OverwritePreset(string presetName);
        void OnPrintPhysicsOutputClicked();
    }
}
