/*
 * Drives the live engine simulation for the current model and manages the named presets of engine
 * and vehicle-physics control data. The presets are loaded from an XML file in the working folder,
 * or from an embedded resource, into the shared VehicleControlDataList, and they are saved back in
 * the same layout. A start builds the simulation file on a background worker and creates the
 * Simulator only when that worker completes. Stopping, presenting another model, switching tabs
 * and disposing all go through StopSimulation. This also cancels a pending start by clearing
 * Starting. UI input from the throttle slider, the XY pad and print toggles is forwarded to the
 * running Simulator and ignored when none is running.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using SolvoTra.Core.Data;
using SolvoTra.Core.Secure;
using SolvoTra.Data.Messages;
using SolvoTra.Forms.UserControls;
using SolvoTra.Process;
using SolvoTra.Wrappers;
using Unity;
using NLog;
using EvriTec.Core.Services;
using REV.Interface;
using SolvoTra.Properties;

namespace SolvoTra.Presenter
{
    class SimulationPresenter : ISimulationPresenter, IDisposable
    {
        #region Unity

        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        [Dependency]
        public VehicleControlDataList VehicleControlDataList { get; set; }

        [Dependency]
        public Logger Logger { get; set; }

        #endregion

        #region Constants

        /// <summary>
        /// A relative name, so the file is read and written in the process's current working
        /// directory.
        /// </summary>
        const string engineFile = "EngineControlData.xml";

        #endregion

        #region Instance Variables

        /// <summary>
        /// Assigned in InitializePresenter; StopSimulation uses it, so even PresentModel needs
        /// initialization to have happened first.
        /// </summary>
        ISimulationControl Control;

        Model Model;

        ICentralPresenter CentralPresenter;

        /// <summary>
        /// Non-null only while a simulation runs; the input handlers check it and do nothing when
        /// it is null.
        /// </summary>
        Simulator Simulation;

        /// <summary>
        /// The worker building the simulation file for the pending start; StopSimulation clears
        /// it, so a stopped start creates no simulator when its build completes.
        /// </summary>
        BackgroundWorker Starting;

        #endregion

        /// <summary>
        /// Unity calls this during build-up, so every tab switch stops the running simulation.
        /// </summary>
        [InjectionMethod]
        public void SetupNotificationListeners()
        {
            NotificationManager.RegisterInterest<object, SwitchingTabMenu>(OnTabSwitching);
        }

        #region Implementation of IPresenter
        public void InitializePresenter(ICentralPresenter centralPresenter, ISimulationControl simulationControl)
        {
            CentralPresenter = centralPresenter;
            Control = simulationControl;
            // The control gets its dependencies injected before Initialize, so Initialize can
            // already use them.
            UnityContainer.BuildUp(Control.GetType(), Control);
            Control.Initialize(this);
            // Presets must be loaded before DisplayPresets below reads the keys of
            // VehicleControlDataList.
            LoadEngineControlData();

            UnityContainer.BuildUp(Control.EngineControl.GetType(), Control.EngineControl);
            Control.EngineControl.Initialize(this);
            Control.DisplayPresets(VehicleControlDataList.Keys.ToArray());
        }
        #endregion

        #region Implementation of ISimulationPresenter
        public void PresentModel(Model model)
        {
            // Stops first, so neither a running simulation nor a pending start keeps working on
            // the previous model.
            StopSimulation();
            if (model == null)
            {
                Model = null;
                Control.Present(null);
                return;
            }

            Model = model;
            Control.Present(model);
        }

        #endregion

        #region Implementation of ISimulationPresenter
        public void OnAcceleratorChanged(float throttle, float breaking)
        {
            if (Simulation == null)
                return;

            Simulation.PhysicsUpdateParams.Throttle = throttle;
            Simulation.PhysicsUpdateParams.Break = breaking;
            // Switches the simulator to slider-driven performance, so throttle and brake now come
            // from these values.
            Simulation.Performance = Simulator.PerformanceType.Slider;
        }
        #endregion

        #region Implementation of ISimulationPresenter
        /// <summary>
        /// Writes every preset under an EngineSimControlData root as a ControlData element with a
        /// Name attribute and three children in a fixed order: engine data, vehicle physics data,
        /// and the gear ratio array. LoadEngineControlData reads the children back by position, so
        /// this order must match.
        /// </summary>
        public void SaveEngineControlData()
        {
            Stream xmlStream = null;
            try
            {
                xmlStream = File.OpenWrite(engineFile);
                // OpenWrite does not truncate an existing file, so the length is reset to avoid
                // leftover bytes when the new XML is shorter.
                xmlStream.SetLength(0);

                var xmlDoc = new XmlDocument();
                var admEl = xmlDoc.CreateElement("EngineSimControlData");
                xmlDoc.AppendChild(admEl);

                foreach (var controlDataKey in VehicleControlDataList)
                {
                    var admControlData = xmlDoc.CreateElement("ControlData");
                    var nameAttribute = xmlDoc.CreateAttribute("Name");
                    nameAttribute.InnerText = controlDataKey.Key;
                    admControlData.Attributes.Append(nameAttribute);
                    admEl.AppendChild(admControlData);

                    // Called before SerializedGearRatios is serialized further down, so the gear
                    // array written is the one OnSerializing prepares.
                    controlDataKey.Value.VehiclePhysicsControlData.OnSerializing();
                    var egSimControlSerializer = new XmlSerializer(typeof(EngineSimulationControlData));
                    var egSimControlStringWriter = new StringWriter();
                    var egSimControlWriterSettings = new XmlWriterSettings()
                                             {
                                                 Indent = true,
                                                 OmitXmlDeclaration = true,
                                                 NewLineOnAttributes = true
                                             };
                    var egControlWriter = XmlWriter.Create(egSimControlStringWriter, egSimControlWriterSettings);
                    egSimControlSerializer.Serialize(egControlWriter, controlDataKey.Value.EngineSimulationControlData);
                    var egSimcontrolXmlDoc = new XmlDocument();
                    // Each fragment is serialized without an XML declaration, parsed into its own
                    // document, then imported. ImportNode is required because a node from another
                    // XmlDocument cannot be appended directly.
                    egSimcontrolXmlDoc.LoadXml(egSimControlStringWriter.ToString());
                    var egSimControlDataListNode = xmlDoc.ImportNode(egSimcontrolXmlDoc.DocumentElement, true);
                    admControlData.AppendChild(egSimControlDataListNode);

                    var vPhysicsControlSerializer = new XmlSerializer(typeof(VehiclePhysicsControlData));
                    var vPhysicsControlStringWriter = new StringWriter();
                    var vPhysicsControlWriterSettings = new XmlWriterSettings()
                                             {
                                                 Indent = true,
                                                 OmitXmlDeclaration = true,
                                                 NewLineOnAttributes = true
                                             };
                    var vPhysicsControlWriter = XmlWriter.Create(vPhysicsControlStringWriter,
                        vPhysicsControlWriterSettings);
                    vPhysicsControlSerializer.Serialize(vPhysicsControlWriter,
                        controlDataKey.Value.VehiclePhysicsControlData);
                    var vPhysicsControlXmlDoc = new XmlDocument();
                    vPhysicsControlXmlDoc.LoadXml(vPhysicsControlStringWriter.ToString());
                    var vPhysicsControlDataListNode = xmlDoc.ImportNode(vPhysicsControlXmlDoc.DocumentElement, true);
                    admControlData.AppendChild(vPhysicsControlDataListNode);

                    var vPhysicsGearSerializer = new XmlSerializer(typeof(float[]));
                    var vPhysicsGearStringWriter = new StringWriter();
                    var vPhysicsGearWriterSettings = new XmlWriterSettings()
                                             {
                                                 Indent = true,
                                                 OmitXmlDeclaration = true,
                                                 NewLineOnAttributes = true
                                             };
                    var vPhysicsGearWriter = XmlWriter.Create(vPhysicsGearStringWriter,
                        vPhysicsGearWriterSettings);
                    vPhysicsGearSerializer.Serialize(vPhysicsGearWriter,
                        controlDataKey.Value.VehiclePhysicsControlData.SerializedGearRatios);
                    var vPhysicsGearXmlDoc = new XmlDocument();
                    vPhysicsGearXmlDoc.LoadXml(vPhysicsGearStringWriter.ToString());
                    var vPhysicsGearListNode = xmlDoc.ImportNode(vPhysicsGearXmlDoc.DocumentElement, true);
                    admControlData.AppendChild(vPhysicsGearListNode);
                }

                xmlDoc.Save(xmlStream);
                xmlStream.Close();
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the presets in memory stay unchanged.
                Logger.ErrorException("Failed to save shift patterns.", ex);
            }
            finally
            {
                if (xmlStream != null)
                    xmlStream.Close();
            }
        }

        /// <summary>
        /// Reads the presets into VehicleControlDataList. The file on disk takes priority, and the
        /// embedded resource is used when the file is missing or cannot be read. A preset whose
        /// name appears twice ends up with the later entry's data.
        /// </summary>
        void LoadEngineControlData()
        {
            try
            {
                string xmlString = "";
                bool loadFromResource = true;
                if (File.Exists(engineFile))
                {
                    try
                    {
                        loadFromResource = false;
                        var xmlFile = new StreamReader(engineFile);
                        xmlString = xmlFile.ReadToEnd();
                        xmlFile.Close();
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorException("Failed to read engine file: Loading from resources.", ex);
                        loadFromResource = true;
                    }
                }

                if (loadFromResource)
                {
                    xmlString = Resources.EngineControlData;
                }

                var admXmlDoc = new XmlDocument();
                // With no resolver, external entities or DTDs referenced by the XML are not
                // fetched.
                admXmlDoc.XmlResolver = null;
                admXmlDoc.LoadXml(xmlString);

                // Walks every child of the root. Each child must have a Name attribute and at
                // least three child nodes in the order SaveEngineControlData writes them, or the
                // outer catch stops the load.
                for (XmlNode controlDataNode = admXmlDoc.DocumentElement.FirstChild; controlDataNode != null;
                    controlDataNode = controlDataNode.NextSibling)
                {
                    var name = controlDataNode.Attributes["Name"].InnerText;
                    // A fresh VehicleControlData replaces any preset with the same name before its
                    // three parts are filled in.
                    VehicleControlDataList[name] = new VehicleControlData();

                    var engSimNode = controlDataNode.ChildNodes[0];
                    var engSimOuterXml = engSimNode.OuterXml;
                    var egSimSerializer = new XmlSerializer(typeof(EngineSimulationControlData));
                    var egSimStringReader = new StringReader(engSimOuterXml);
                    var egSim = egSimSerializer.Deserialize(egSimStringReader) as EngineSimulationControlData;
                    VehicleControlDataList[name].EngineSimulationControlData = egSim;


                    var vPhysicsNode = controlDataNode.ChildNodes[1];
                    var vPhysicsOuterXml = vPhysicsNode.OuterXml;
                    var vPhysicsSerializer = new XmlSerializer(typeof(VehiclePhysicsControlData));
                    var vPhysicsStringReader = new StringReader(vPhysicsOuterXml);
                    var vPhysics =
                        vPhysicsSerializer.Deserialize(vPhysicsStringReader) as VehiclePhysicsControlData;
                    VehicleControlDataList[name].VehiclePhysicsControlData = vPhysics;

                    var vPhysicsGearListNode = controlDataNode.ChildNodes[2];
                    var vPhysicsGearListOuterXml = vPhysicsGearListNode.OuterXml;
                    var vPhysicsGearSerializer = new XmlSerializer(typeof(float[]));
                    var vPhysicsGearStringReader = new StringReader(vPhysicsGearListOuterXml);
                    var vPhysicsGears = vPhysicsGearSerializer.Deserialize(vPhysicsGearStringReader) as float[];
                    VehicleControlDataList[name].VehiclePhysicsControlData.SerializedGearRatios = vPhysicsGears;

                    // Called only after the gear array is set, so OnDeserialized sees the loaded
                    // SerializedGearRatios.
                    VehicleControlDataList[name].VehiclePhysicsControlData.OnDeserialized();
                }
            }
            catch (Exception ex)
            {
                // An error stops the loop. Presets loaded before the failing entry stay in the
                // list.
                Logger.ErrorException("Failed to open shift patterns.", ex);
            }
        }

        public void OnScrubberChangePosition(System.Drawing.PointF location)
        {
            if (Simulation == null)
                return;

            // Maps the pad point to the model's accel ramp. Load is 1 minus Y, and frequency is
            // linear in X between the ramp's minimum and maximum. Example: a range of 20 to 220
            // with X 0.5 gives 120, and Y 0.25 gives load 0.75.
            Simulation.Performance = Simulator.PerformanceType.XYPad;
            ((GranularModelUpdateParams)Simulation.UpdateParams).Load = 1f - location.Y;
            ((GranularModelUpdateParams)Simulation.UpdateParams).Frequency = (Model.AccelRamp.MaxFrequency - Model.AccelRamp.MinFrequency) * location.X + Model.AccelRamp.MinFrequency;
            Simulation.UpdateParams.PopsShouldPlay = false;
        }
        #endregion

        #region Implementation of ISimulationPresenter
        void StopSimulation()
        {
            if (Simulation != null)
            {
                Simulation.Dispose();
                Simulation = null;
            }

            // Clearing Starting makes a build that is still running discard its result in
            // RunWorkerCompleted, because the check there no longer matches.
            Starting = null;
            Control.SetSimulationStatus(false);
        }

        public void StartSimulation()
        {
            // A start while the file still builds is the pending start.
            if (Starting != null)
                return;

            if (Simulation != null)
                StopSimulation();

            if (Model == null)
                return;

            if (Model.AccelRamp == null)
            {
                Logger.Debug("Must have at least an Accel ramp.");
                return;
            }

            var progressBar = UnityContainer.Resolve<ProgressBarForm>();
            // The progress form cannot be cancelled and is set to a full bar; it only stays
            // visible while the worker builds the file.
            progressBar.CanCancel = false;
            progressBar.SetProgressText("Starting Simulator...");
            progressBar.SetProgress(100);
            progressBar.Show();

            var worker = new BackgroundWorker();
            Starting = worker;
            // Runs off the UI thread. It serializes the model with its window size into bytes, and
            // wraps them in a file header for the simulator.
            worker.DoWork += (sender, e) =>
            {
                try
                {
                    var serializer = new AccelDecelModelSerialization();
                    var createParams = CreateProperties.Default();
                    createParams.WindowSize = Model.WindowSize;
                    var bytes = serializer.Serialize(Model, createParams);
                    var header = new AccelDecelModelFileHeader(bytes);
                    e.Result = header;
                }
                catch (Exception ex)
                {
                    // On failure e.Result stays null, so the completion handler creates no
                    // simulator.
                    Logger.ErrorException("Failed to to build simulation file", ex);
                }
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                try
                {
                    progressBar.Close();
                    progressBar.Dispose();
                    progressBar = null;

                    // The start is stale if StopSimulation cleared Starting or a newer start
                    // replaced it. Only the progress form is closed in that case.
                    if (Starting != worker)
                        return;
                    Starting = null;
                    if (e.Result == null)
                        return;
                    var header = e.Result as AccelDecelModelFileHeader;
                    // The Simulator is created and initialized on the completion handler, which a
                    // BackgroundWorker started from the UI thread runs back on that thread. It can
                    // therefore safely use Control.Handle.
                    var simulation = UnityContainer.Resolve<Simulator>();
                    simulation.PrintPhysicsOutput = Control.PrintPhysicsOutput;
                    // Model is the one the worker started with: PresentModel stops this start.
                    simulation.Init(Control.Handle, Model, header);
                    // Assigned only after Init succeeds; if Init throws, Simulation stays null and
                    // the status stays off.
                    Simulation = simulation;
                    Control.SetSimulationStatus(true);
                }
                catch (Exception ex)
                {
                    Logger.ErrorException("Failed to init Simulator", ex);
                }

            };
            worker.RunWorkerAsync();
        }

        void OnTabSwitching(object sender, SwitchingTabMenu message)
        {
            StopSimulation();
        }
        #endregion

        public void OverwritePreset(string presetName)
        {
            // Only existing preset names can be overwritten, so new presets cannot be created from
            // the UI.
            if (!VehicleControlDataList.ContainsKey(presetName))
            {
                Logger.Debug("Can't save custom settings. They already save with the model.");
                Logger.Debug("To create new presets, edit <User>\\AppData\\Local\\SolvoTra\\REV\\EngineControlData.xml");
                return;
            }

            if (Model == null)
                return;

            // The preset takes the model's current objects and is then written to the engine file
            // at once.
            VehicleControlDataList[presetName].EngineSimulationControlData = Model.EngineSimulationControlData;
            VehicleControlDataList[presetName].VehiclePhysicsControlData = Model.VehiclePhysicsControlData;
            SaveEngineControlData();
        }

        public void ToggleSimulation()
        {
            // While a start is pending, Simulation is still null, so this goes to StartSimulation,
            // which returns early because Starting is set.
            if (Simulation != null)
            {
                StopSimulation();
                return;
            }
            StartSimulation();
        }

        public void OnPrintPhysicsOutputClicked()
        {
            if (Simulation != null)
                Simulation.PrintPhysicsOutput = Control.PrintPhysicsOutput;
        }

        #region Implementation of IDisposable
        /// <summary>
        /// Releases the Simulator and cancels any pending start.
        /// </summary>
        public void Dispose()
        {
            StopSimulation();
        }
        #endregion

        /// <summary>
        /// Unknown preset names and a missing model are ignored.
        /// </summary>
        public void OnUsePresetEngineControlData(string presetName)
        {
            if (!VehicleControlDataList.ContainsKey(presetName))
                return;

            if (Model == null)
                return;

            var controlData = VehicleControlDataList[presetName];
            if (controlData != null)
            {
                // The model and the editors get the results of Clone rather than the preset's
                // stored objects.
                var newEgSimControlData = controlData.EngineSimulationControlData.Clone() as EngineSimulationControlData;
                Model.EngineSimulationControlData = newEgSimControlData;
                Control.EngineControl.Present(newEgSimControlData);

                var newVPhysicsControlData = controlData.VehiclePhysicsControlData.Clone() as VehiclePhysicsControlData;
                Model.VehiclePhysicsControlData = newVPhysicsControlData;
                Control.PhysicsControl.Present(newVPhysicsControlData);
            }
        }


        /// <summary>
        /// Switches to the model tab first, then starts Save As through the model presenter's
        /// control.
        /// </summary>
        public void OnSave()
        {
            CentralPresenter.ActivateModelTab();
            var modelPresenter = CentralPresenter.ModelPresenter;
            modelPresenter.Control.OnSaveAs();
        }
    }
}
