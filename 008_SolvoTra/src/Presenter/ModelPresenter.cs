using System;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using Unity;
using NLog;
using REV.Interface;

namespace SolvoTra.Presenter
{
    /// <summary>
    /// Presents a Model on the model tab and hands it to the simulation presenter.
    /// (Minimal form: opening and presenting a model; the model tab's jobs come with issue 6.)
    /// </summary>
    public class ModelPresenter : IModelPresenter
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public Logger Logger { get; set; }

        ICentralPresenter CentralPresenter;

        public Model Model { get; private set; }

        public IModelControl Control { get; private set; }

        public void InitializePresenter(ICentralPresenter centralPresenter, IModelControl modelControl, string modelFileToOpen = null)
        {
            CentralPresenter = centralPresenter;
            Control = modelControl;
            UnityContainer.BuildUp(Control);
            Control.Initialize(this);

            if (modelFileToOpen != null)
            {
                OpenModel(modelFileToOpen);
            }
        }

        public bool OpenModel(string filename)
        {
            try
            {
                PresentModel(Model.LoadSessionFromFile(filename));
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to open model " + filename, ex);
                return false;
            }
        }

        public void PresentModel(Model model)
        {
            Model = model;
            Control.Present(model);
            Control.ModelIsActive = model != null;
            CentralPresenter.SimulationPresenter.PresentModel(model);
        }

        public void SaveModel(string asFilename) { }
        public void AssignAccel(string fileName) { }
        public void AssignDecel(string fileName) { }
        public bool PlayIdle() { return false; }
        public void StopIdle() { }
        public void AssignIdle(string fileName) { }
        public void RemovePopFromSession(WaveData waveData) { }
        public void AddPopFromFile(string fileName) { }
        public void AddConcatPopsFromFile(string fileName) { }
        public void SimulateCurrentModel() { }
        public void LaunchRemapper() { }
        public void OnExport() { }
        public void ChangeTrimSensitivity(int focusedPop, float value) { }
        public void ApplyTrimToPops(int focusedPop, float floatValue) { }
        public void ApplyTrimToAllPops(float value) { }

        public void Dispose()
        {
            StopIdle();
        }
    }
}
