using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SolvoTra.Core;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using Unity;
using NLog;
using REV.Interface;

namespace SolvoTra.Presenter
{
    /// <summary>
    /// The model tab: opens and saves .model files, assigns the ramps, the idle loop and the pops
    /// of the model, and hands the model to the simulation presenter whenever it is presented.
    /// </summary>
    public class ModelPresenter : IModelPresenter
    {
        #region Unity

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public Logger Logger { get; set; }

        #endregion

        ICentralPresenter CentralPresenter;

        /// <summary>
        /// Plays the idle loop while it is switched on; null otherwise.
        /// </summary>
        PartialDocumentSamplePlayer IdlePlayer;

        /// <summary>
        /// The last trim sensitivity chosen; it also parts the pops of a concatenated file.
        /// </summary>
        float TrimSensitivity = 0.03f;

        public Model Model { get; private set; }

        public IModelControl Control { get; private set; }

        public void InitializePresenter(ICentralPresenter centralPresenter, IModelControl modelControl, string modelFileToOpen = null)
        {
            CentralPresenter = centralPresenter;
            Control = modelControl;
            UnityContainer.BuildUp(Control.GetType(), Control);
            Control.Initialize(this);
            Control.ModelIsActive = false;

            if (modelFileToOpen != null)
            {
                OpenModel(modelFileToOpen);
            }
        }

        public bool OpenModel(string filename)
        {
            StopIdle();
            try
            {
                Logger.Debug("Opening model: " + filename);
                PresentModel(Model.LoadSessionFromFile(filename));
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to open model " + filename, ex);
                return false;
            }
        }

        /// <summary>
        /// Written as CentralPresenter writes a .partial document: the whole object through the
        /// BinaryFormatter, which Model.LoadSessionFromFile reads back.
        /// </summary>
        public void SaveModel(string asFilename)
        {
            if (Model == null)
            {
                return;
            }

            try
            {
                using (FileStream fs = File.OpenWrite(asFilename))
                {
                    fs.SetLength(0);
                    Model.Filename = asFilename;
                    new BinaryFormatter().Serialize(fs, Model);
                }
                Logger.Debug("Saved model: " + asFilename);
                Control.Present(Model);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to save model " + asFilename, ex);
            }
        }

        public void PresentModel(Model model)
        {
            Model = model;
            Control.Present(model);
            Control.ModelIsActive = model != null;
            CentralPresenter.SimulationPresenter.PresentModel(model);
        }

        /// <summary>
        /// Without a model, assigning an accel ramp starts a new one.
        /// </summary>
        public void AssignAccel(string fileName)
        {
            var model = Model ?? new Model();
            if (Change("assign the accel ramp", () => model.AssignAccelFile(fileName)))
            {
                PresentModel(model);
            }
        }

        public void AssignDecel(string fileName)
        {
            if (Model != null && Change("assign the decel ramp", () => Model.AssignDecelFile(fileName)))
            {
                PresentModel(Model);
            }
        }

        /// <summary>
        /// A null file name removes the idle loop.
        /// </summary>
        public void AssignIdle(string fileName)
        {
            StopIdle();
            if (Model != null && Change("assign the idle loop", () => Model.AssignIdleLoop(fileName == null ? null : new WaveFile(fileName))))
            {
                PresentModel(Model);
            }
        }

        public bool PlayIdle()
        {
            StopIdle();
            if (Model == null || Model.IdleLoop == null)
            {
                return false;
            }

            IdlePlayer = UnityContainer.Resolve<PartialDocumentSamplePlayer>();
            IdlePlayer.Init(new PartialDocument { WaveData = Model.IdleLoop });
            IdlePlayer.Play(0);
            return true;
        }

        public void StopIdle()
        {
            if (IdlePlayer == null)
            {
                return;
            }

            IdlePlayer.Dispose();
            IdlePlayer = null;
            Control.IdleStopped();
        }

        public void RemovePopFromSession(WaveData waveData)
        {
            if (Model != null && Model.Pops.Remove(waveData))
            {
                Control.Present(Model);
            }
        }

        public void AddPopFromFile(string fileName)
        {
            if (Model != null && Change("add the pop " + fileName, () => Model.Pops.Add(new WaveData(new WaveFile(fileName)))))
            {
                Control.Present(Model);
            }
        }

        /// <summary>
        /// The file holds several pops one after another: each stretch of sound in its first
        /// channel that is followed by at least KIntervalMilliseconds of samples within the trim
        /// sensitivity becomes a pop of its own.
        /// </summary>
        public void AddConcatPopsFromFile(string fileName)
        {
            if (Model == null)
            {
                return;
            }

            Change("add the pops of " + fileName, () =>
            {
                var wave = new WaveData(new WaveFile(fileName));
                var samples = wave[0];
                int gap = Math.Max(1, (int)(wave.SampleRate * Constants.KIntervalMilliseconds / 1000f));
                int start = -1, quiet = 0, count = 0;
                for (int i = 0; i <= samples.Length; i++)
                {
                    if (i < samples.Length && Math.Abs(samples[i]) > TrimSensitivity)
                    {
                        if (start < 0) start = i;
                        quiet = 0;
                        continue;
                    }
                    if (start < 0 || (++quiet < gap && i < samples.Length))
                    {
                        continue;
                    }
                    var pop = WaveData.Subset(wave, start, i - quiet + 1);
                    pop.Name = wave.Name + "_" + (++count);
                    Model.Pops.Add(pop);
                    start = -1;
                    quiet = 0;
                }
                Logger.Debug("Added " + count + " pops from " + Path.GetFileName(fileName));
            });
            Control.Present(Model);
        }

        /// <summary>
        /// Hands the model to the simulation and starts it, as sending a document to the simulator
        /// does.
        /// </summary>
        public void SimulateCurrentModel()
        {
            if (Model == null)
            {
                return;
            }

            StopIdle();
            PresentModel(Model);
            CentralPresenter.ActivateSimulationTab();
            CentralPresenter.SimulationPresenter.StartSimulation();
        }

        public void LaunchRemapper()
        {
            var presenter = UnityContainer.Resolve<IReMapperPresenter>();
            presenter.Initialize();
            presenter.Present();
        }

        public void OnExport()
        {
            if (Model == null)
            {
                return;
            }

            var exportPresenter = UnityContainer.Resolve<ModelExportPresenter>();
            exportPresenter.Initialize();
            exportPresenter.Present(Model);
        }

        /// <summary>
        /// Shows the focused pop as trimming at this sensitivity would leave it.
        /// </summary>
        public void ChangeTrimSensitivity(int focusedPop, float value)
        {
            TrimSensitivity = value;
            if (Model == null || focusedPop < 0 || focusedPop >= Model.Pops.Count)
            {
                return;
            }

            var pop = Model.Pops[focusedPop];
            Control.PopWaveForm.DisplayWaveform(WaveData.TrimEnds(pop, value, value) ?? pop);
        }

        public void ApplyTrimToPops(int focusedPop, float floatValue)
        {
            if (Model == null || focusedPop < 0 || focusedPop >= Model.Pops.Count)
            {
                return;
            }

            TrimPop(focusedPop, floatValue);
            Control.RefreshFocusedPop();
        }

        public void ApplyTrimToAllPops(float value)
        {
            if (Model == null)
            {
                return;
            }

            for (int i = 0; i < Model.Pops.Count; i++)
            {
                TrimPop(i, value);
            }
            Control.Present(Model);
        }

        /// <summary>
        /// A pop that would be trimmed away entirely is kept as it is.
        /// </summary>
        void TrimPop(int index, float sensitivity)
        {
            var pop = Model.Pops[index];
            var trimmed = WaveData.TrimEnds(pop, sensitivity, sensitivity);
            if (trimmed == null)
            {
                Logger.Error("Trimming at " + sensitivity + " leaves nothing of the pop " + pop.Name + ".");
                return;
            }
            trimmed.Name = pop.Name;
            Model.Pops[index] = trimmed;
        }

        /// <summary>
        /// Runs a change to the model; the model's own checks (ramp type, channel counts) are
        /// reported in the log and leave the model as it was.
        /// </summary>
        bool Change(string what, Action change)
        {
            try
            {
                change();
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to " + what + ".", ex);
                return false;
            }
        }

        public void Dispose()
        {
            StopIdle();
        }
    }
}
