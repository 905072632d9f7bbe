/*
 * Acts as the application context that ties the main window, the partial-analysis document, the
 * granular synth and the model and simulation presenters together. Unity builds it, calls OnSetup
 * and SetupNotificationListeners, and then Present wires the dialog. OnMainDialogShown then
 * reopens the last document. User actions flow in through public handlers: loading a wave file,
 * tagging a fundamental, running granular decomposition, scrubbing, placing markers and starting
 * playback. These handlers update the shared PartialDocument, AbsoluteTime and Percentage, repaint
 * display layers and broadcast notifications. One progress bar field and one Synth instance are
 * shared by the long-running operations, which run one at a time behind modal dialogs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using SolvoTra.Core.Secure;
using System.Drawing;
using SolvoTra.Forms.UserControls;
using System.ComponentModel;
using System.Xml.Serialization;
using REV.Interface;
using System.Runtime.Serialization.Formatters.Binary;
using SolvoTra.Core.Data;
using SolvoTra.Core;
using SolvoTra.Core.Process;
using SolvoTra.Data.Messages;
using SolvoTra.Presenter;
using EvriTec.Core.Services;
using REV.Enums;
using SolvoTra.Core.Wave;
using SolvoTra.Process;
using SolvoTra.Wrappers;
using SolvoTra.Drivers;
using Unity;
using Unity.Lifetime;

using EvriTec.Core;

using NLog;
using SolvoTra.Managed;
using EvriTec.Core.Data;

namespace SolvoTra
{
    /// <summary>
    /// Derives from ApplicationContext, so assigning MainForm in Present ties the message loop's
    /// lifetime to the main dialog and routes its closing into OnMainFormClosed.
    /// </summary>
    public class CentralPresenter : ApplicationContext, ICentralPresenter
    {
        /// <summary>
        /// Shared by wave analysis, decomposition and synth start-up; each operation resolves a
        /// fresh form here and its completion callback disposes it.
        /// </summary>
        private ProgressBarForm mProgressBar;
        private SolvoTra.Core.Process.PartialAnalysis mAnalysis;
        /// <summary>
        /// Normalised playback position, usually 0 to 1: either time over duration, or a grain's
        /// place between the first and last grain frequencies when grain tracking is on.
        /// </summary>
        private float Percentage = 0;
        /// <summary>
        /// Last vertical scrub coordinate; it is reused as the synth filter depth whenever the
        /// synth frequency is updated.
        /// </summary>
        private float CrossFade = 0;
        /// <summary>
        /// Non-null only after OpenModelOnStartup; Present hands it to the model presenter, and
        /// ViewModelOnStartup tests it.
        /// </summary>
        private string openModelOnStartup = null;
        private DirectXDriver DXCore = new DirectXDriver();

        [InjectionMethod] //This is here just to beinvoked once after injection at the very beginning.
        public void OnSetup()
        {
            // Registering this instance and the driver lets later resolves in the container
            // receive these same objects instead of new ones.
            UnityContainer.RegisterInstance<CentralPresenter>(this);
            UnityContainer.RegisterInstance<DirectXDriver>(DXCore, new ContainerControlledLifetimeManager());
        }

        #region Injects

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public Logger Logger { get; set; }

        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        [Dependency]
        public IModelPresenter ModelPresenter { get; set; }

        [Dependency]
        public ISimulationPresenter SimulationPresenter { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        [Dependency]
        public VehicleControlDataList VehicleControlDataList { get; set; }

        [Dependency]
        public ReleaseConfig ReleaseConfig { get; set; }

        /// <summary>
        /// As an injection method this runs after the dependency properties are set, so
        /// NotificationManager is available here.
        /// </summary>
        [InjectionMethod]
        public void SetupNotificationListeners()
        {
            NotificationManager.RegisterInterest<object, GrainPlayersPositionChanged>(OnGrainPlayerPositionChanged);
            NotificationManager.RegisterInterest<object, SwitchingTabMenu>(OnTabSwitching);
            NotificationManager.RegisterInterest<object, StartTagging>(OnStartTagging);
            NotificationManager.RegisterInterest<object, ChangeGrainPhase>(OnChangeGrainPhase);
        }
        #endregion
        
        public IMainDialog MainDialog { get; private set; }

        public IPartialsDisplay PartialDisplay { get; private set; }

        public IGranularSynth Synth { get; private set; }

        public PartialDocumentSamplePlayer SamplePlayer { get; private set; }

        /// <summary>
        /// Must run before OnMainDialogShown and before any document is shown, because it sets
        /// MainDialog and PartialDisplay, which nearly every other method dereferences.
        /// </summary>
        public void Present()
        {
            MainDialog = UnityContainer.Resolve<IMainDialog>();
            MainDialog.Initialize(this);

            // Setting MainForm makes closing this dialog end the application context.
            MainForm = (Form)MainDialog;

            // The audio driver needs the window handle, so it can only start once the dialog
            // exists.
            DXCore.Init(MainDialog.Handle);
            FFT.Init(); //Bind the dll.
            MainDialog.ControlPanel.UpdateParams = Settings.UpdateParams;
            MainDialog.ControlPanel.ControlData = Settings.ControlData;
            MainDialog.CompileOptionsControl.CompileOptionsChanged += onCompileOptionsChanged;
            
            SimulationPresenter.InitializePresenter(this, MainDialog.SimulationControl);
            // openModelOnStartup is read here, so OpenModelOnStartup has to be called before
            // Present for it to take effect.
            ModelPresenter.InitializePresenter(this, MainDialog.ModelControl, openModelOnStartup);
            
            PartialDisplay = MainDialog.PartialDisplay;
        }

        /// <summary>
        /// Lets the harmonic analysis pick the slice at the given time. If it finds none, the
        /// harmonics are cleared and only repainted, without the pretracking popup.
        /// </summary>
        public void AutoSelectFundamental(float absoluteTime)
        {
            HarmonicSlice newSlice = HarmonicAnalysis.AutoAnalyse(PartialDocument, absoluteTime);

            if (newSlice == null)
            {
                PartialDocument.Harmonics = null;
                PartialDisplay.RePaint(eUpdateLayer.HarmonicSelection);
                return;
            }
            PartialDocument.Harmonics = newSlice;
            PartialDisplay.DisplayPretrackingPopup();
            PartialDisplay.RePaint(eUpdateLayer.HarmonicSelection);
        }
        
        public void ManuallySelectFundamental(float absoluteTime, float freq, int harmonicIndex)
        {
            // Routed through the click handler first so the scrub position, or the synth frequency
            // while playing, follows the same click before the slice is analysed.
            OnClickOnPartialsScreen(absoluteTime, freq);

            HarmonicSlice newSlice = HarmonicAnalysis.Analyse(PartialDocument, absoluteTime, freq, harmonicIndex);

            PartialDocument.Harmonics = newSlice;

            PartialDisplay.DisplayPretrackingPopup();

            PartialDisplay.RePaint(eUpdateLayer.HarmonicSelection);
        }

        /// <summary>
        /// Moves the tagged fundamental one octave: direction 1 doubles it, -1 halves it, and any
        /// other value re-analyses at the same pitch. For example, a 100 Hz fundamental with
        /// direction 1 becomes 200 Hz. The analysis is then given 200 Hz times the default tracking
        /// harmonic number, together with that harmonic index, at the original slice time. Requires
        /// existing Harmonics.
        /// </summary>
        public void ShiftFundamental(int direction)
        {
            float freq = PartialDocument.Harmonics.Fundamental;
            if (direction == 1)
            {
                freq *= 2;
            }
            else if (direction == -1)
            {
                freq /= 2;
            }
            HarmonicSlice newSlice = HarmonicAnalysis.Analyse(PartialDocument, PartialDocument.Harmonics.Time, freq * Constants.KDefaultTrackingHarmonic, Constants.KDefaultTrackingHarmonic);
            PartialDocument.Harmonics = newSlice;
            PartialDisplay.RePaint(eUpdateLayer.HarmonicSelection);
            PartialDisplay.DisplayPretrackingPopup();
        }

        public void OnClickExport()
        {
            var exportPresenter = UnityContainer.Resolve<PartialExportPresenter>();
            exportPresenter.Initialize();
            exportPresenter.Present(PartialDocument);
        }

        /// <summary>
        /// Stops any playback, then starts a fresh analysis. The modal progress bar is shown only
        /// if AnalyseWaveFile accepted the file; OnFinished or cancel disposes it, which ends
        /// ShowDialog.
        /// </summary>
        public void OnNewDocument(string waveFileName, int windowSize)
        {
            StopSynth();
            mAnalysis = UnityContainer.Resolve<SolvoTra.Core.Process.PartialAnalysis>();
            mProgressBar = UnityContainer.Resolve<ProgressBarForm>();
            mProgressBar.OnCancel += mProgressBar_OnCancel;
            mProgressBar.CanCancel = true;
            mProgressBar.SetProgressText("Procressing " + Path.GetFileName(waveFileName));

            if (mAnalysis.AnalyseWaveFile(waveFileName, windowSize, OnFinished, OnProgressChanged))
            {
                mProgressBar.ShowDialog(MainDialog);
            }
        }

        /// <summary>
        /// Cancels the running analysis and closes the progress form; the analysis callbacks may
        /// still fire afterwards, so they also null-check the form.
        /// </summary>
        private void mProgressBar_OnCancel(object sender, EventArgs e)
        {
            if (mAnalysis != null)
            {
                mAnalysis.Cancel();
            }
            if (mProgressBar != null)
            {
                mProgressBar.Dispose();
            }
        }

        /// <summary>
        /// Completion path of the wave analysis: close the progress dialog, then show the resulting
        /// document.
        /// </summary>
        private void OnFinished(PartialDocument partialDocument)
        {
            if (mProgressBar != null)
            {
                mProgressBar.Dispose();
            }

            DisplayPartialDocument(partialDocument);
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (mProgressBar != null)
            {
                mProgressBar.SetProgress(e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Passing null resets the position and shows an empty view with the global control data. A
        /// real document is registered in the container as a single shared instance, so later
        /// resolves of PartialDocument get it. Its own granular control data is bound to the
        /// control panel, and StartSynth later passes that same object to the synth.
        /// </summary>
        public void DisplayPartialDocument(PartialDocument doc)
        {
            if (doc == null)
            {
                AbsoluteTime = 0;
                Percentage = 0;
                PartialDocument = null; 
                PartialDisplay.DisplayPartialsDocument(null);
                MainDialog.DisplayPartialDoc(null);
                MainDialog.ControlPanel.ControlData = Settings.ControlData;
                return;
            }

            AbsoluteTime = 0;
            Percentage = 0;
            PartialDocument = doc;

            UnityContainer.RegisterInstance<PartialDocument>(PartialDocument, new ContainerControlledLifetimeManager());

            PartialDisplay.DisplayPartialsDocument(doc);

            MainDialog.DisplayPartialDoc(doc);
            MainDialog.ControlPanel.ControlData = doc.GranularModelControlData;
        }

        /// <summary>
        /// Stores the file name and current zoom rectangle into the document before it is
        /// binary-serialised, so both are restored on open, and records it as the last opened file.
        /// </summary>
        public void OnSaveDocument(string fileName)
        {
            FileStream fs = null;
            try
            {
                fs = File.OpenWrite(fileName);
                // File.OpenWrite does not truncate an existing file, so the length is reset to
                // avoid trailing bytes from a longer earlier save.
                fs.SetLength(0);

                PartialDocument.FileName = fileName;
                PartialDocument.Properties.ZoomRectangle = MainDialog.PartialDisplay.ZoomRectangle;

                var formatter = new BinaryFormatter();
                formatter.Serialize(fs, PartialDocument);
                fs.Close();

                Settings.LastOpenedPartialsFile = fileName;
                SaveSettings();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Restores the full 0 to 1 range on both the document boundaries and, when present, the
        /// ramp cull markers, then repaints the marker layer.
        /// </summary>
        public void ResetMarkers()
        {
            if (PartialDocument != null)
            {
                PartialDocument.Boundaries[0] = 0f;
                PartialDocument.Boundaries[1] = 1f;
                if (PartialDocument.Ramp != null)
                {
                    PartialDocument.Ramp.CullMarkerStart = 0;
                    PartialDocument.Ramp.CullMarkerFinish = 1f;
                }

                NotificationManager.Notify(this, new SetMarkerLocation
                {
                    Percentage = Percentage,
                    AbsoluteTime = AbsoluteTime,
                    LeftMarker = true
                });
                PartialDisplay.RePaint(eUpdateLayer.Markers);
            }
        }

        /// <summary>
        /// Disposes and forgets the synth and turns the playback indicator off; it does nothing
        /// when no synth is running.
        /// </summary>
        private void StopSynth()
        {
            if (Synth != null)
            {
                Synth.Dispose();
                Synth = null;
                MainDialog.ControlPanel.SetSynthPlaybackStatus(false);
            }
        }

        /// <summary>
        /// Stops playback first, then loads the file. On any load failure the view is reset to an
        /// empty document, and the last opened file setting keeps its previous value, because it is
        /// only assigned after a successful load.
        /// </summary>
        public void OnOpenDocument(string fileName)
        {
            StopSynth();
            try
            {
                Logger.Debug(string.Format("Opening partial document: {0}", fileName));
                PartialDocument = PartialDocument.OpenPartialDocument(fileName);
                
                Settings.LastOpenedPartialsFile = fileName;

                DisplayPartialDocument(PartialDocument);

                SaveSettings();
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to deserialize.", ex);
                PartialDocument = null;
                DisplayPartialDocument(null);
                SaveSettings();
            }
        }

        public PartialDocument PartialDocument { get; private set; }

        /// <summary>
        /// Writes the settings as XML to UserSettings.xml, relative to the process working
        /// directory.
        /// </summary>
        public void SaveSettings()
        {
            using (FileStream fs = File.OpenWrite(@"UserSettings.xml"))
            {
                // OpenWrite keeps old content, so truncating prevents leftover XML after a shorter
                // write.
                fs.SetLength(0);
                var serializer = new XmlSerializer(typeof(Settings));
                serializer.Serialize(fs, Settings);
                fs.Close();
            }
        }

        public float AbsoluteTime
        {
            get;
            set;
        }

        /// <summary>
        /// The click time is in seconds. While the synth plays, it sets the synth pitch by
        /// interpolating between the two adjusted grains around the click. Otherwise it either
        /// snaps to the next grain, when grain tracking is on and a ramp exists, or it moves the
        /// scrub cursor.
        /// </summary>
        public void OnClickOnPartialsScreen(float time, float freq)
        {
            if (Synth != null)
            {
                var sampleTimeInSeconds = time;

                var sampleRate = PartialDocument.WaveData.SampleRate;

                var grains = Synth.Serializer.AdjustedGrains;                

                // FindIndex gives the first grain that starts after the click. Index 0, meaning
                // before the first grain, and -1, meaning after the last grain, both fall outside
                // the interpolation.
                var index = grains.FindIndex(x => x.Grain.StartTime > sampleTimeInSeconds);

                if (index >= 1)
                {   
                    var grain = grains[index-1];
                    var nextGrain = grains[index];
                    // Linear position between the two grain starts. For example, grains at 1.0 s
                    // with 100 Hz and at 1.5 s with 120 Hz, with a click at 1.2 s, give fraction
                    // 0.4 and a target frequency of 108 Hz.
                    var fraction = (sampleTimeInSeconds - grain.Grain.StartTime) / ((nextGrain.Grain.StartTime - grain.Grain.StartTime));

                    var targetFreq = (nextGrain.Frequency - grain.Frequency) * fraction + grain.Frequency;

                    Synth.UpdateParams.Frequency = targetFreq;
                    Synth.ControlData.FilterDepth = CrossFade;
                    Synth.Update();
                }
             
                // While the synth plays, a click never moves the scrub or grain position.
                return;
            }

            if (PartialDocument != null)
            {
                if (Settings.TrackGrain && PartialDocument != null && PartialDocument.Ramp != null)
                {
                    // Snaps to the first grain that starts after the click; a click past the last
                    // grain start does nothing.
                    var grain = PartialDocument.Ramp.Grains.FirstOrDefault(x => x.StartTime > time);

                    if (grain == null)
                    {
                        return;
                    }

                    var index = PartialDocument.Ramp.Grains.IndexOf(grain);
                    time = grain.StartTime;
                    // Percentage here is the grain's place on the frequency sweep, not on the time
                    // axis. For example, with first and last grain frequencies of 20 and 60 Hz, a
                    // grain at 30 Hz gives 0.25.
                    var fraction = (grain.SizeFrequency - PartialDocument.Ramp.Grains.First().SizeFrequency) / (PartialDocument.Ramp.Grains.Last().SizeFrequency - PartialDocument.Ramp.Grains.First().SizeFrequency);
                    Percentage = fraction;
                    AbsoluteTime = time;

                    NotificationManager.Notify(this, new GrainPlayersPositionChanged()
                    {
                        AbsoluteTime = time,
                        Grain = grain,
                        Percentage = fraction,
                        Index = index
                    });
                    return;
                }

                // Time is converted to a fraction and back, so AbsoluteTime ends up equal to the
                // clicked time.
                Percentage = time / PartialDocument.Duration;
                AbsoluteTime = PartialDocument.Duration * Percentage;
                UpdateScrubPosition(AbsoluteTime);
                NotificationManager.Notify(this, new SetScrubLocation()
                {
                    Percentage = Percentage,
                    AbsoluteTime = AbsoluteTime
                });
            }
        }

        /// <summary>
        /// Scrub coordinates are normalised. While the synth plays, X selects a frequency along the
        /// ramp's sweep and Y is kept as the crossfade. For example, with start 50 Hz, end 150 Hz
        /// and X 0.25, the target is 75 Hz.
        /// </summary>
        public void OnChangeScrubPosition(PointF scrubLocation)
        {
            if (Synth != null)
            {
                CrossFade = scrubLocation.Y;

                var f = scrubLocation.X;

                var targetFreq = (Synth.Serializer.EndFrequency - Synth.Serializer.StartFrequency) * f + Synth.Serializer.StartFrequency;



                Synth.UpdateParams.Frequency = targetFreq;
                Synth.ControlData.FilterDepth = CrossFade;
                Synth.Update();
                return;
            }
             
            if (Settings.TrackGrain && PartialDocument != null && PartialDocument.Ramp != null)
            {
                //Find a grain closest to X. 
                var scrubX = scrubLocation.X;
                var absoluteTime = PartialDocument.Duration * scrubX;
                // The first grain starting after the scrub time is taken, falling back to the last
                // grain when the scrub is past every start, so this path always lands on a grain.
                var grain = PartialDocument.Ramp.Grains.FirstOrDefault(x => x.StartTime > absoluteTime);

                if (grain == null)
                {
                    grain = PartialDocument.Ramp.Grains.Last();
                }

                var index = PartialDocument.Ramp.Grains.IndexOf(grain);

                // Unlike the click path, the time comes from the grain's sample index divided by
                // the sample rate.
                var newTime = (float)grain.StartIndex / PartialDocument.WaveData.SampleRate;

                var fraction = (grain.SizeFrequency - PartialDocument.Ramp.Grains.First().SizeFrequency) / (PartialDocument.Ramp.Grains.Last().SizeFrequency - PartialDocument.Ramp.Grains.First().SizeFrequency);
                Percentage = fraction;
                AbsoluteTime = newTime;

                NotificationManager.Notify(this, new GrainPlayersPositionChanged()
                {
                    AbsoluteTime = newTime,
                    Grain = grain,
                    Percentage = fraction,
                    Index = index
                });
                return;
            }

            // Plain scrubbing: X is already the fraction of the document duration.
            Percentage = scrubLocation.X;
            AbsoluteTime = PartialDocument.Duration * Percentage;
            UpdateScrubPosition(AbsoluteTime);
            NotificationManager.Notify(this, new SetScrubLocation()
            {
                Percentage = Percentage,
                AbsoluteTime = AbsoluteTime
            });
        }

        private void UpdateScrubPosition(float absoluteTime)
        {
            MainDialog.SpectrumPhaseView.Display(absoluteTime);
        }

        /// <summary>
        /// Pushes the grain's frequency, scaled by a fixed factor just above one, into the synth
        /// together with the current crossfade.
        /// </summary>
        private void UpdateGrainPlaying(AdjustedGrain grainPlaying, int grainIndex)
        {
            Synth.UpdateParams.Frequency = grainPlaying.Frequency * 1.000001f;
            Synth.ControlData.FilterDepth = CrossFade;
            Synth.Update();
        }

        /// <summary>
        /// Shows the grain's waveform and a label with its index, frequency, size in samples, start
        /// index, and the frequency multiplied by 120 labelled RPM.
        /// </summary>
        private void OnGrainPlayerPositionChanged(object sender, GrainPlayersPositionChanged message)
        {
            MainDialog.SpectrumPhaseView.Display(message.Grain);
            MainDialog.PartialDisplay.SetLabelText(string.Format("{0} id  {1:00.0000}hz {2}smpls  {3}wavIdx {4}RPM", message.Index, message.Grain.SizeFrequency,  message.Grain.Size, message.Grain.StartIndex,  message.Grain.SizeFrequency*120));
        }

        /// <summary>
        /// Steps playback one grain up or down from the grain matching the scrub X; it acts only
        /// while the synth exists. The number of leading grains whose frequency is at or below the
        /// target, minus one, gives the current grain. That index is clamped to keep GrainWidth
        /// grains on each side. For example, with 20 grains, GrainWidth 2 and one matching grain,
        /// index 0 clamps to 2, and Increase plays grain 3.
        /// </summary>
        public void OnIncrementScrubPosition(PointF scrubLocation, IncrementType incrementType)
        {   if (Synth != null)
            {
                var f = scrubLocation.X;

                var targetFreq = (Synth.Serializer.EndFrequency - Synth.Serializer.StartFrequency) * f + Synth.Serializer.StartFrequency;

                // TakeWhile stops at the first grain above the target, so this counts only the
                // leading run; it assumes grains are ordered by rising frequency.
                var takeWhile = Synth.Serializer.AdjustedGrains.TakeWhile(x => x.Frequency <= targetFreq);

                if (takeWhile.Count() != 0) //dont' know why it could be 0. 
                {
                    var index = takeWhile.Count() - 1;

                    if (index < Synth.ControlData.GrainWidth)
                    {
                        index = Synth.ControlData.GrainWidth;
                    }

                    // The upper clamp runs after the lower one, so it wins when the list is too
                    // short to leave GrainWidth grains on both sides.
                    if (index > Synth.Serializer.AdjustedGrains.Count - 1 - Synth.ControlData.GrainWidth)
                    {
                        index = Synth.Serializer.AdjustedGrains.Count - 1 - Synth.ControlData.GrainWidth;
                    }

                    int nextIndex = incrementType == IncrementType.Increase ? index + 1 : index - 1;

                    if (Synth.Serializer.AdjustedGrains.Count <= nextIndex)
                    {
                        return;
                    }
                    if (nextIndex < 0)
                    {
                        return;
                    }
                    var grain = Synth.Serializer.AdjustedGrains[nextIndex];

                    UpdateGrainPlaying(grain, nextIndex);
                }
            }
        }

        /// <summary>
        /// Converts the time to a fraction of the duration and stores it as boundary 0 (left) or 1
        /// (right), mirrored into the ramp cull markers. A marker that would cross the other one is
        /// logged and ignored. For example, on a 10 s document, dropping the left marker at 9 s
        /// gives 0.9 and is rejected if the right boundary is 0.8.
        /// </summary>
        public void DropMarker(bool leftMarker, float absoluteTime)
        {
            var offset = leftMarker ? 0 : 1;
            var percent = absoluteTime / PartialDocument.Duration;
            
            if (leftMarker)
            {
                if (percent > PartialDocument.Boundaries[1])
                {
                    Logger.Error("Left marker cannot be greater than right marker.");
                    return;
                }

                PartialDocument.Boundaries[offset] = percent;
                if(PartialDocument.Ramp!=null)
                {
                    PartialDocument.Ramp.CullMarkerStart = percent;
                }
            }
            else
            {
                if (percent < PartialDocument.Boundaries[0])
                {
                    Logger.Error("Right marker cannot be less than right marker.");
                    return;
                }

                PartialDocument.Boundaries[offset] = percent;
                if(PartialDocument.Ramp!=null)
                {
                    PartialDocument.Ramp.CullMarkerFinish = percent;
                }
            }

            // The message carries the presenter's current scrub Percentage and AbsoluteTime, not
            // the new marker fraction.
            NotificationManager.Notify(this, new SetMarkerLocation
            {
                Percentage = Percentage,
                AbsoluteTime = AbsoluteTime,
                LeftMarker = leftMarker
            });
            PartialDisplay.RePaint(eUpdateLayer.Markers);
            PartialDisplay.RePaint(eUpdateLayer.GranularTrack); //idk why but we need to call this so we get the ramp markers. 
        }
        
        /// <summary>
        /// Start-up sequence after the window appears: log the environment, report a missing audio
        /// device, and close if SecurityTest fails. It then reopens the last partials file or shows
        /// an empty document, and switches to the simulation tab when a model was requested at
        /// start-up.
        /// </summary>
        public void OnMainDialogShown()
        {
            Logger.Debug("Starting REV");
            Logger.Debug("Logging to folder:" + EvriTec.Core.Logging.CurrentLoggingDirectory);

            // A missing audio core is only logged; the application keeps running without audio.
            if (DXCore.Core == null)
            {
                Logger.Error("Failed to initialize Audio Driver. Likely none available. Erro Message:" + DXCore.ErrorMessage);
            }

            if (!SecurityTest())
            {
                MainDialog.Close();
                return;
            }

            if (!string.IsNullOrWhiteSpace(Settings.LastOpenedPartialsFile))
            {
                OnOpenDocument(Settings.LastOpenedPartialsFile);
            }
            else
            {
                DisplayPartialDocument(null);
            }

            if (ViewModelOnStartup)
            {
                ActivateSimulationTab();
            }
        }

        public void OpenModelOnStartup(string modelToOpen)
        {
            openModelOnStartup = modelToOpen;
        }

        public bool ViewModelOnStartup
        {
            get
            {
                return (openModelOnStartup != null);
            }
        }
        
        /// <summary>
        /// Playback is stopped before the ramp it reads is removed.
        /// </summary>
        public void OnClearRamp()
        {
            if (Synth != null)
            {//It's possible that we play it while clearning. 
                StopSynth();
            }

            if (PartialDocument == null)
            {
                return;
            }

            PartialDocument.Ramp = null;
            PartialDisplay.RePaint(eUpdateLayer.GranularTrack);
        }

        /// <summary>
        /// Runs granular decomposition after three checks: a document exists, a fundamental has
        /// been tagged, and the tag time lies between the markers. For example, with a 10 s
        /// duration and boundaries 0.2 and 0.8, the tag must fall between 2 s and 8 s. The work
        /// runs asynchronously behind a modal, cancellable progress bar.
        /// </summary>
        public void OnGranularDecomp()
        {
            if (Synth != null)
            {//It's possible that we play it while clearning. 
                StopSynth();
            }

            try
            {
                if (PartialDocument == null)
                {
                    Logger.Debug("Open a wave file ramp and tag its harmonics first.");
                    return;
                }

                if (PartialDocument.Harmonics == null)
                {
                    Logger.Error("You must tag a point where decomposition should begin.");
                    return;
                }

                //Harmonics outside of markers. 
                if (PartialDocument.Boundaries[0] * PartialDocument.Duration > PartialDocument.Harmonics.Time || PartialDocument.Boundaries[1] * PartialDocument.Duration < PartialDocument.Harmonics.Time)
                {
                    Logger.Error("Please tag a point in between the markers.");
                    return;
                }

                mProgressBar = UnityContainer.Resolve<ProgressBarForm>();
                mProgressBar.OnCancel += OnDecompCancel;
                mProgressBar.CanCancel = true;
                // A new service per run, kept in a field so OnDecompCancel can reach the running
                // instance.
                this.GranularDecompService = new GranularDecomp();
                this.GranularDecompService.Logger = Logger;

                this.GranularDecompService.BeginAsynDecomp(PartialDocument, PartialDocument.Harmonics, PartialDocument.WindowSize, OnFinishedDecomp, OnUpdateDecomp, OnDecompCanceled);

                mProgressBar.ShowDialog(MainDialog);
            }
            catch (Exception e)
            {
                // A failure while starting decomposition leaves the document without a ramp.
                Logger.ErrorException("Failed to process Decomp file.", e);
                PartialDocument.Ramp = null;
                return;

            }
        }

        private void onCompileOptionsChanged(object sender, EventArgs e)
        {
        }

        private void OnDecompCancel(object sender, EventArgs e)
        {
            if (this.GranularDecompService != null)
            {
                this.GranularDecompService.Cancel();
            }
        }

        /// <summary>
        /// Called by the service once cancellation completes; closing the form ends the modal
        /// ShowDialog.
        /// </summary>
        private void OnDecompCanceled(object sender, EventArgs e)
        {
            if (mProgressBar != null)
            {
                mProgressBar.Dispose();
            }
        }

        /// <summary>
        /// The bar is pinned at 100 percent and only the text changes, showing the stage title and
        /// its count.
        /// </summary>
        private void OnUpdateDecomp(GranularDecomp.ProgressChangedUserState state)
        {
            if (mProgressBar != null)
            {
                mProgressBar.SetProgress(100);
                mProgressBar.SetProgressText(string.Concat(state.Title, ":", state.Count));
            }
        }

        private void OnStartTagging(object sender, StartTagging message)
        {
        }

        private GranularDecomp GranularDecompService = null;

        /// <summary>
        /// Closes the progress dialog and, when a ramp was produced, attaches it and moves the
        /// markers to its time span. For example, a ramp from 1.5 s to 7.5 s on a 10 s document
        /// sets the boundaries to 0.15 and 0.75. A null ramp leaves the document unchanged.
        /// </summary>
        private void OnFinishedDecomp(Ramp ramp)
        {
            if (mProgressBar != null)
            {
                mProgressBar.Dispose();
            }

            if (ramp == null)
            {
                return;
            }

            PartialDocument.Ramp = ramp;
            PartialDocument.Boundaries[0] = ramp.StartTime / PartialDocument.Duration;
            PartialDocument.Boundaries[1] = ramp.EndTime / PartialDocument.Duration;

            PartialDisplay.RePaint(eUpdateLayer.GranularTrack);

            if (Settings.AutostartSynthAfterDecomp)
            {
                StartSynth();
            }
        }

        /// <summary>
        /// A running sample player takes priority: the first toggle only stops it. Otherwise the
        /// synth is started or stopped, and the indicator reflects whether a synth now exists.
        /// </summary>
        public void ToggleSynthPlayback()
        {
            if (SamplePlayer != null)
            {
                SamplePlayer.Dispose();
                SamplePlayer = null;
                return;
            }
            if (Synth == null)
            {
                StartSynth();

                if (Synth != null)
                {
                    MainDialog.ControlPanel.SetSynthPlaybackStatus(true);
                }
                else
                {
                    MainDialog.ControlPanel.SetSynthPlaybackStatus(false);
                }
            }
            else
            {
                StopSynth();
                MainDialog.ControlPanel.SetSynthPlaybackStatus(false);
            }
        }

        /// <summary>
        /// Randomisation types 1 and 2 force a grain width of 2 before the change is pushed into a
        /// running synth; without a synth it does nothing.
        /// </summary>
        public void OnUpdateParamsChanged(string sProperty = null)
        {
            if (Synth == null)
            {
                return;
            }

            if (Synth.ControlData.RandomizationType == 1 || Synth.ControlData.RandomizationType == 2)
            {
                Synth.ControlData.GrainWidth = 2;
            }

            Synth.Update();
        }

        /// <summary>
        /// Builds the synth in two stages. The ramp is serialised to a byte stream on a
        /// BackgroundWorker. The completion handler, raised on the UI thread because the worker is
        /// started from it, then initialises and starts the synth. The main form is disabled and a
        /// non-cancellable progress dialog is shown modally until completion closes it. Synth is
        /// assigned only after Init and StartThread succeed, so it is either running or null when
        /// this method returns.
        /// </summary>
        private void StartSynth()
        {
            if (PartialDocument == null)
            {
                return;
            }
            if (PartialDocument.Ramp == null)
            {
                Logger.Error("There is no ramp yet");
                return;
            }

            if (Synth != null)
            {
                Logger.Error("Synth should be null");
                return;
            }

            try
            {
                var localSynth = UnityContainer.Resolve<GranularSynth>();
                localSynth.UpdateParams = Settings.UpdateParams;
                localSynth.ControlData = PartialDocument.GranularModelControlData; ;


                MainForm.Enabled = false;
                // The handle is read here on the UI thread, so the worker callbacks do not have to
                // touch the form.
                var hWnd = MainDialog.Handle;
                Logger.Debug("Starting synth...");
                mProgressBar = UnityContainer.Resolve<ProgressBarForm>();
                mProgressBar.CanCancel = false;
                mProgressBar.SetProgressText("Starting Synth...");
                mProgressBar.SetProgress(100);
                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (sender, e) =>
                {
                    var serializer = new GranularBinarySerialization();
                    var createProperties = CreateProperties.Default();
                    createProperties.WindowSize = PartialDocument.WindowSize;
                    var stream = serializer.Serialize(PartialDocument.Ramp, createProperties, null);
                    // The serializer is kept on the synth because scrubbing later reads its
                    // adjusted grains and its start and end frequencies.
                    localSynth.Serializer = serializer;
                    e.Result = stream;
                };
                backgroundWorker.RunWorkerCompleted += (sender, e) =>
                {
                    if (mProgressBar != null)
                    {
                        mProgressBar.Close();
                        mProgressBar.Dispose();
                        mProgressBar = null;
                    }
                    try
                    {
                        // If DoWork threw, reading e.Result throws here too, which lands in the
                        // catch and leaves Synth null.
                        localSynth.Init(hWnd, e.Result as byte[]);
                        localSynth.Update();
                        localSynth.StartThread();
                        Synth = localSynth;
                        MainDialog.ControlPanel.SetSynthPlaybackStatus(true);
                    }
                    catch (Exception ex)
                    {
                        Synth = null;
                        Logger.ErrorException("Failed to start synth", ex);
                    }
                    // Re-enabled on both outcomes so the window never stays locked.
                    MainForm.Enabled = true;
                };
                backgroundWorker.RunWorkerAsync();
                
            }
            catch (Exception e)
            {
                Synth = null;
                Logger.LogException(LogLevel.Error, "Failed to start Synth.", e);
                MainForm.Enabled = true;
                return;
            }
            PartialDisplay.RePaint(eUpdateLayer.HighlightedGrain);
            // Blocks with the message loop running until RunWorkerCompleted closes this form.
            mProgressBar.ShowDialog(MainDialog);
        }

        /// <summary>
        /// A ramp can go to the simulator only when three conditions hold: the document has been
        /// saved, so it has a file name; it has a ramp; and the ramp is accelerating. An unsaved
        /// document triggers the save dialog instead.
        /// </summary>
        public void OnSendToSimulator()
        {   
            if (PartialDocument == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(PartialDocument.FileName))
            {
                MessageBox.Show("You must save the partial document first");
                MainDialog.ForceClickSave();
                return;
            }

            if (PartialDocument.Ramp == null)
            {
                return;
            }

            if (!PartialDocument.Ramp.IsAccelerating)
            {
                MessageBox.Show("You can only simulate accelerating ramps.");
                return;
            }

            CreateNewModelFromDoc(PartialDocument);
        }

        /// <summary>
        /// The space bar stops whatever is playing: the synth first, then the sample player. When
        /// nothing is playing, it starts the raw sample player at the current AbsoluteTime.
        /// </summary>
        public void OnPressSpaceBar()
        {
            if (Synth != null)
            {
                ToggleSynthPlayback();
                return;
            }
            if (SamplePlayer != null)
            {
                SamplePlayer.Dispose();
                SamplePlayer = null;
                return;
            }

            SamplePlayer = UnityContainer.Resolve<PartialDocumentSamplePlayer>();
            SamplePlayer.Init(PartialDocument);
            SamplePlayer.Play(AbsoluteTime);
        }
        
        public void OnClearHarmonics()
        {
            if (PartialDocument != null)
            {
                PartialDocument.Harmonics = null;
                PartialDisplay.RePaint(eUpdateLayer.HarmonicSelection);
            }
        }

        /// <summary>
        /// The grain is only flagged, not removed, so grain indices and list order stay unchanged.
        /// </summary>
        public void DeleteGrain(Grain grain)
        {
            grain.Deleted = true;
            MainDialog.PartialDisplay.RePaint(eUpdateLayer.GranularTrack); //So we can update with new 0 audio.
        }

        /// <summary>
        /// Ignores repeats of the current phase. Otherwise it shifts the ramp's grains from the
        /// stored phase to the new one and then stores the new phase, so the next change is applied
        /// relative to this one.
        /// </summary>
        private void OnChangeGrainPhase(object sender, ChangeGrainPhase message)
        {
            if (PartialDocument == null) {return;}

            if (PartialDocument.Properties.GrainPhase == message.Phase)
            {
                return;
            }
            GrainPhase.AdjustGrainPhase(PartialDocument.Ramp, PartialDocument.Properties.GrainPhase, message.Phase);
            PartialDocument.Properties.GrainPhase = message.Phase;
            MainDialog.PartialDisplay.RePaint(eUpdateLayer.GranularTrack);
            MainDialog.SpectrumPhaseView.RedrawWaveForm();
        }

        public void RunTestButton()
        {
        }

        public void ActivateSimulationTab()
        {
            MainDialog.ActivateSimulationTab();
        }

        public void ActivateModelTab()
        {
            MainDialog.ActivateModelTab();
        }

        public CurrentView CurrentView
        {
            get
            {
                return MainDialog.CurrentView;
            }
        }        

        /// <summary>
        /// Writes each ramp grain from channel 0 as its own wave file, in a folder named after the
        /// document beside it. For example, grain 7 of a document named ramp goes to
        /// ramp\ramp_007.wav.
        /// </summary>
        public void OnSaveGrains()
        {//Save individual Grains to  Directory.
            if (PartialDocument.FileName != null)
            {
                var directory = Path.GetDirectoryName(PartialDocument.FileName);
                var fileName = Path.GetFileNameWithoutExtension(PartialDocument.FileName);

                var newDirectory = directory + "\\" + fileName;
                if (!Directory.Exists(newDirectory))
                {
                    Directory.CreateDirectory(newDirectory);
                }
                var all = PartialDocument.Ramp.WaveData[0].ToList();
                var i = 0;
                foreach (var grain in PartialDocument.Ramp.Grains)
                {
                    var grainFileName = newDirectory + "\\" + fileName + "_" + i.ToString("D3") + ".wav";
                    if (File.Exists(grainFileName))
                    {
                        try
                        {
                            File.Delete(grainFileName);
                        }
                        catch (Exception)
                        {
                            Logger.Error("Failed to delete file:" + grainFileName);
                            // The counter still advances on a failed delete, so file numbers keep
                            // matching grain positions.
                            i++;
                            continue;
                        }
                    }
                    // Each grain is cut from the ramp's sample data by its start index and size in
                    // samples.
                    var skip = all.Skip(grain.StartIndex);
                    var take = skip.Take(grain.Size);
                    var array = take.ToArray();
                    var wavFile = SolvoTra.Core.WaveFile.CreateWave(new WaveData("", new float[][] { array }, PartialDocument.Ramp.SampleingRate));
                    wavFile.WriteWaveFile(grainFileName);
                    i++;
                }
            }
        }

        public void ClosePartialDocument()
        {
            DisplayPartialDocument(null);
        }

        public void LaunchMasterSlaveRemapper()
        {
            var presenter = UnityContainer.Resolve<IReMapperPresenter>();
            presenter.Initialize();
            presenter.Present();
        }

        /// <summary>
        /// Builds a model from a copy of the ramp and its compile options, so edits in the model do
        /// not change the document. Vehicle data comes from the first entry of the vehicle list:
        /// the engine control data is taken as is, while the physics data is cloned. It then shows
        /// the model, switches to the simulation tab and starts simulating.
        /// </summary>
        public void CreateNewModelFromDoc(PartialDocument partialDocument)
        {
            var model = new Model();
            model.AccelRamp = partialDocument.Ramp.Clone() as Ramp;
            model.AccelRamp.Options = model.AccelRamp.Options.Clone() as CompileOptions;

            //We are fixing the vehicle control data association. 
            model.EngineSimulationControlData = VehicleControlDataList.Values.ToArray()[0].EngineSimulationControlData;
            model.VehiclePhysicsControlData = VehicleControlDataList.Values.ToArray()[0].VehiclePhysicsControlData.Clone() as VehiclePhysicsControlData;

            ModelPresenter.PresentModel(model);
            ActivateSimulationTab();
            SimulationPresenter.StartSimulation();
        }

        private bool SecurityTest()
        {
            return true;
        }

        /// <summary>
        /// Leaving the current tab stops playback.
        /// </summary>
        private void OnTabSwitching(object sender, SwitchingTabMenu message)
        {
            StopSynth();
        }

        /// <summary>
        /// On shutdown it disposes the synth, both sub-presenters and the partial display, then
        /// persists settings.
        /// </summary>
        protected override void OnMainFormClosed(object sender, EventArgs e)
        {
            base.OnMainFormClosed(sender, e);

            if (Synth != null)
            {
                Synth.Dispose();
            }
            ModelPresenter.Dispose();
            SimulationPresenter.Dispose();

            PartialDisplay.Close();
            SaveSettings();
        }       
    }
}
