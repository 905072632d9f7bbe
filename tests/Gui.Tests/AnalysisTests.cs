/*
 * Drives the REV window end to end through its presenter, display and controls. SweepFiles builds
 * a rising harmonic sweep and its analysed .partial once per test class. Rev starts the program
 * the way Program.Main does, inside a fresh data folder, and pumps the WinForms message loop so
 * that posted notifications get handled. The tests open or create documents and act through
 * presenter calls, keystrokes, clicks and control values. They then assert on the document, the
 * settings, the log text and the files written.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using EvriTec.Core.Services;
using NLog;
using REV.Enums;
using REV.Interface;
using SolvoTra;
using SolvoTra.Core.Data;
using SolvoTra.Core.Process;
using SolvoTra.Core.Secure;
using SolvoTra.Core.Wave;
using SolvoTra.Data.Messages;
using SolvoTra.Forms;
using SolvoTra.Forms.UserControls;
using SolvoTra.Wrappers;
using Unity;
using Xunit;
using WaveFile = SolvoTra.Core.WaveFile;
using PartialAnalysis = SolvoTra.Core.Process.PartialAnalysis;

namespace REV.Gui.Tests
{
    /// <summary>
    /// Made once: a 2 s sweep (100 to 150 Hz, 14 harmonics) as a wav, and that sweep analysed,
    /// tagged and decomposed into a ramp, saved as a .partial.
    /// </summary>
    public class SweepFiles
    {
        /// <summary>
        /// The sweep lasts 2 * SampleRate = 44100 samples, and marker and click times below are
        /// seconds within it.
        /// </summary>
        public const int SampleRate = 22050;
        /// <summary>
        /// A new GUID per fixture keeps each fixture's files apart in the temp folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "gui-analysis-" + Guid.NewGuid().ToString("N"));
        public readonly string Wav, Partial;

        public SweepFiles()
        {
            Directory.CreateDirectory(Folder);
            var samples = new float[2 * SampleRate];
            double phase = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                // Fourteen harmonics of 0.06 each add up to at most 0.84, so samples stay inside
                // the ±1 range.
                for (int k = 1; k <= 14; k++) samples[i] += 0.06f * (float)Math.Sin(k * phase);
                // Phase advances by the current frequency, 100 + 25 * i / 22050 Hz: 100 Hz at the
                // start, 125 Hz at 1 s and 150 Hz at 2 s. Summing the steps keeps the waveform
                // continuous while the pitch moves.
                phase += 2 * Math.PI * (100 + 25.0 * i / SampleRate) / SampleRate;
            }
            Wav = Path.Combine(Folder, "sweep.wav");
            WaveFile.CreateWave(new WaveData("sweep", new[] { samples }, SampleRate)).WriteWaveFile(Wav);

            PartialDocument document = null;
            var done = new ManualResetEventSlim();
            // The analysed document arrives through the callback, so the constructor waits up to
            // 60 s on the event before using it. AnalyseWaveFile itself must also return true.
            Assert.True(new PartialAnalysis { Logger = LogManager.GetLogger("Gui.Tests") }.AnalyseWaveFile(Wav, 4096, d => { document = d; done.Set(); }, null));
            Assert.True(done.Wait(60000));
            // Harmonics are tagged at 1 s and the ramp is decomposed from them, so the saved
            // .partial already has both Harmonics and Ramp set.
            document.Harmonics = HarmonicAnalysis.AutoAnalyse(document, 1.0f);
            document.Ramp = new GranularDecomp { Logger = LogManager.GetLogger("Gui.Tests") }.BeginSyncDecomp(document, document.Harmonics, document.WindowSize);
            Partial = Path.Combine(Folder, "sweep.partial");
            using (var fs = File.Create(Partial)) new BinaryFormatter().Serialize(fs, document);
        }

        /// <summary>
        /// A folder of its own for one run of the program (its settings and log).
        /// </summary>
        public string NewDataFolder()
        {
            // Each program run gets a fresh subfolder, so one test's settings and log only reach
            // another run when a test reuses the folder on purpose.
            var folder = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>
    /// REV started as Program.Main starts it (container, registrations, LoadSettings, the
    /// arguments, CentralPresenter.Present) in a data folder of the test's, its window shown.
    /// Disposing closes the window, which saves the settings.
    /// </summary>
    sealed class Rev : IDisposable
    {
        public readonly string Folder;
        public readonly CentralPresenter Central;
        public readonly MainDialog Dialog;

        public Rev(string folder, params string[] arguments)
        {
            Folder = folder;
            // The current directory is set to the data folder, and the same folder is passed to
            // the UI registrations. The tests later find UserSettings.xml and logs/logfile.txt
            // there.
            Directory.SetCurrentDirectory(folder);
            new EvriTec.Core.Unity();
            var container = EvriTec.Core.Unity.UnityContainer;
            EvriTec.UI.Core.Unity.Register(container, folder);
            SolvoTra.Process.Unity.RegisterAll(container);
            // LoadSettings and StartupWithParameters are non-public statics of SolvoTra.Program,
            // invoked by reflection through CallProgram.
            CallProgram("LoadSettings", container);
            Central = (CentralPresenter)container.Resolve<ICentralPresenter>();
            CallProgram("StartupWithParameters", Central, arguments);
            Central.Present();
            Dialog = (MainDialog)Central.MainDialog;
            Dialog.Show();
            // The constructor returns once the log shows the startup line, or after 60 s.
            PumpUntil(() => Log.Contains("Starting REV"));
        }

        static void CallProgram(string method, params object[] arguments)
        {
            // SolvoTra.Program is looked up in the assembly that defines Settings.
            typeof(Settings).Assembly.GetType("SolvoTra.Program")
                .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments);
        }

        public IUnityContainer Container { get { return EvriTec.Core.Unity.UnityContainer; } }
        public Settings Settings { get { return Central.Settings; } }
        public PartialDocument Document { get { return Central.PartialDocument; } }
        public PartialsDisplay Display { get { return (PartialsDisplay)Dialog.PartialDisplay; } }

        public string Log
        {
            get
            {
                // FileShare.ReadWrite lets the log be read while the logger still holds it open.
                // Before the first write there is no file, the text is empty, and Contains checks
                // just fail.
                var file = Path.Combine(Folder, "logs", "logfile.txt");
                if (!File.Exists(file)) return "";
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return new StreamReader(stream).ReadToEnd();
            }
        }

        public T Find<T>(string name) where T : Control
        {
            // Searches all nested controls; First throws if no control has that name.
            return (T)Dialog.Controls.Find(name, true).First();
        }

        /// <summary>
        /// Runs the message loop until the condition holds (notifications are posted to it).
        /// </summary>
        public static bool PumpUntil(Func<bool> condition)
        {
            // The 60 s limit stops a condition that never holds from hanging the test, and the
            // final check lets the caller assert on the outcome.
            var end = DateTime.Now.AddSeconds(60);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        public static void Pump()
        {
            // About half a second of pumping, 50 rounds of 10 ms, for steps that have no condition
            // to poll.
            for (int i = 0; i < 50; i++) { Application.DoEvents(); Thread.Sleep(10); }
        }

        public void Dispose()
        {
            // Close would throw on a form that is already disposed. The DoEvents after it handles
            // what the close posts.
            if (!Dialog.IsDisposed) Dialog.Close();
            Application.DoEvents();
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another. This matters because Rev changes
    /// the process's current directory and the static container. IClassFixture shares one
    /// SweepFiles, built once, across all tests of the class.
    /// </summary>
    [Collection("Gui")]
    public class StartTests : IClassFixture<SweepFiles>
    {
        readonly SweepFiles f;
        public StartTests(SweepFiles files) { f = files; }

        [Fact]
        public void StartBuildsTheWindowWithItsScreensAndTabs()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                var tabs = rev.Find<TabControl>("xtraTabControlModel2");
                Assert.Equal(new[] { "Analysis", "Model", "Simulation" }, tabs.TabPages.Cast<TabPage>().Select(x => x.Text));
                Assert.NotNull(rev.Dialog.SpectrumPhaseView);
                Assert.NotNull(rev.Dialog.ControlPanel);
                Assert.IsType<SimulationControl>(rev.Dialog.SimulationControl);
                Assert.IsType<ModelControl>(rev.Dialog.ModelControl);
                Assert.Same(rev.Central, rev.Display.Presenter);
                // With no document open, the window stays in lockdown.
                Assert.True(rev.Dialog.Lockdown);
                // "rror" matches both "Error" and "error" in the log.
                Assert.DoesNotContain("rror", rev.Log);

                // switching tabs is announced; tooltips go to the status bar
                bool switched = false;
                // The interest is registered before the tab switch, so the SwitchingTabMenu
                // message is caught.
                rev.Container.Resolve<INotificationManager>().RegisterInterest<object, SwitchingTabMenu>((s, m) => switched = true);
                rev.Central.ActivateModelTab();
                Assert.True(switched);
                Assert.Equal(CurrentView.Model, rev.Central.CurrentView);
                var contrast = rev.Find<Control>("trackBarControlContrast");
                // OnMouseHover is protected, so it is invoked by reflection to raise a hover
                // without a mouse; the status bar then shows the trackbar's tip.
                typeof(Control).GetMethod("OnMouseHover", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(contrast, new object[] { EventArgs.Empty });
                Assert.StartsWith("Adjust the contrast", rev.Find<Control>("textEditStatusBar").Text);
            }
        }

        [Fact]
        public void SettingsAreSavedOnCloseAndTheLastDocumentReopens()
        {
            var folder = f.NewDataFolder();
            using (var rev = new Rev(folder))
            {
                rev.Central.OnOpenDocument(f.Partial);
                rev.Settings.TrackGrain = true;
                rev.Settings.TaggingType = "manual";
                rev.Settings.UpdateParams.Load = 0.25f;
            }
            // Disposing the first Rev closed the window, which wrote this settings file in the
            // data folder.
            Assert.Contains("<TaggingType>manual</TaggingType>", File.ReadAllText(Path.Combine(folder, "UserSettings.xml")));

            using (var rev = new Rev(folder))
            {
                Assert.True(rev.Settings.TrackGrain);
                Assert.Equal("manual", rev.Settings.TaggingType);
                Assert.Equal(0.25f, rev.Settings.UpdateParams.Load);
                // The second run reopens the last document named in the saved settings, so the
                // window is no longer locked.
                Assert.Equal(f.Partial, rev.Document.FileName);
                Assert.False(rev.Dialog.Lockdown);
            }

            // a settings file that cannot be read gives the defaults
            File.WriteAllText(Path.Combine(folder, "UserSettings.xml"), "<Settings><TrackGrain>maybe");
            // With truncated XML the third run falls back to defaults, so TrackGrain is false and
            // no last document is reopened.
            using (var rev = new Rev(folder))
            {
                Assert.False(rev.Settings.TrackGrain);
                Assert.Null(rev.Document);
            }
        }

        [Fact]
        public void ModelArgumentOpensTheModelOnTheSimulationTab()
        {
            // The model takes its ramp from the fixture's .partial and is written with
            // BinaryFormatter, to be passed as a file argument.
            var model = new Model { AccelRamp = PartialDocument.OpenPartialDocument(f.Partial).Ramp };
            var path = Path.Combine(f.Folder, "car.model");
            using (var fs = File.Create(path)) new BinaryFormatter().Serialize(fs, model);

            // A single argument, the model path, starts on the Simulation view with that model
            // loaded.
            using (var rev = new Rev(f.NewDataFolder(), path))
            {
                Assert.True(rev.Central.ViewModelOnStartup);
                Assert.Equal(CurrentView.Simulation, rev.Central.CurrentView);
                Assert.Equal(path, ((ModelControl)rev.Dialog.ModelControl).Model.Filename);
            }
            // With a second argument, the model is not viewed on startup and the Partials view
            // stays current.
            using (var rev = new Rev(f.NewDataFolder(), path, "more"))
            {
                Assert.False(rev.Central.ViewModelOnStartup);
                Assert.Equal(CurrentView.Partials, rev.Central.CurrentView);
            }
        }
    }

    [Collection("Gui")]
    public class AnalysisTests : IClassFixture<SweepFiles>
    {
        readonly SweepFiles f;
        public AnalysisTests(SweepFiles files) { f = files; }

        [Fact]
        public void NewDocumentFromAWav()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                // Analyses the wav with a 4096 window and shows the new document, which unlocks
                // the window.
                rev.Central.OnNewDocument(f.Wav, 4096);
                Assert.NotEmpty(rev.Document.Partials);
                Assert.Equal(4096, rev.Document.WindowSize);
                Assert.Equal("sweep", rev.Find<Control>("textEdit1").Text);
                Assert.False(rev.Dialog.Lockdown);

                // cancelled while the progress shows
                var progress = new ProgressBarForm();
                // The container hands the presenter this progress form. A timer started 50 ms
                // after the form shows clicks its first button to cancel.
                var cancel = new System.Windows.Forms.Timer { Interval = 50 };
                cancel.Tick += (s, e) => { cancel.Stop(); progress.Controls.OfType<Button>().First().PerformClick(); };
                progress.Shown += (s, e) => cancel.Start();
                rev.Container.RegisterInstance(progress);
                // Closing first means that a null Document afterwards can only come from the
                // cancelled analysis.
                rev.Central.ClosePartialDocument();
                rev.Central.OnNewDocument(f.Wav, 4096);
                // Pumping lets the cancel timer fire and the form close.
                Rev.Pump();
                Assert.True(progress.IsDisposed);
                Assert.Null(rev.Document);
            }
        }

        /// <summary>
        /// File > Open wav's dialog: a name that does not exist shows the message and the dialog
        /// stays open; an existing wav closes it with OK.
        /// </summary>
        [Fact]
        public void WavDialogStaysOpenUntilTheFileExists()
        {
            using (var dialog = new SolvoTra.Forms.OpenDialog.OpenWavFileDialog())
            using (var click = new System.Windows.Forms.Timer { Interval = 200 })
            using (var dismiss = new System.Windows.Forms.Timer { Interval = 100 })
            {
                string afterWrongName = null;
                int messages = 0;
                // The first tick enters a file name that does not exist and presses OK. The empty
                // string marks that this has happened, and the timer restarts for the second tick.
                click.Tick += (s, e) =>
                {
                    click.Stop();
                    // The second OK comes once the dialog's own loop has run on.
                    if (afterWrongName == null)
                    {
                        afterWrongName = "";
                        dialog.FileDlgFileName = f.Wav + ".missing";
                        dialog.AcceptButton.PerformClick();
                        click.Start();
                        return;
                    }
                    // Recorded before the real OK: "True None" means the dialog was still visible,
                    // with no result, after the wrong name.
                    afterWrongName = dialog.Visible + " " + dialog.DialogResult;
                    dialog.FileDlgFileName = f.Wav;
                    dialog.AcceptButton.PerformClick();
                };
                // Every 100 ms, any other modal form, such as the message about the missing file,
                // is closed and counted; exactly one is expected.
                dismiss.Tick += (s, e) =>
                {
                    // ToArray copies the list first, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (var message in Application.OpenForms.Cast<Form>().Where(x => x != dialog && x.Modal).ToArray())
                    {
                        messages++;
                        message.Close();
                    }
                };
                dialog.Shown += (s, e) => { click.Start(); dismiss.Start(); };
                // ShowDialog runs the modal loop that the timers tick in, and returns OK once the
                // existing wav is accepted.
                Assert.Equal(DialogResult.OK, ((Form)dialog).ShowDialog());
                Assert.Equal("True None", afterWrongName);
                Assert.Equal(1, messages);
            }
        }

        [Fact]
        public void OpenSaveAndCloseAPartial()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                rev.Central.OnOpenDocument(f.Partial);
                Assert.NotNull(rev.Document.Ramp);
                // A zoom set on the display goes into the saved document's properties, as the
                // saved X of 0.25 shows.
                rev.Display.ZoomRectangle = new System.Drawing.RectangleF(0.25f, 0, 0.5f, 0.1f);
                var copy = Path.Combine(rev.Folder, "copy.partial");
                rev.Central.OnSaveDocument(copy);
                // Saving also records the new path as the last opened file.
                Assert.Equal(copy, rev.Settings.LastOpenedPartialsFile);
                var saved = PartialDocument.OpenPartialDocument(copy);
                Assert.Equal(rev.Document.Ramp.Grains.Count, saved.Ramp.Grains.Count);
                Assert.Equal(0.25f, saved.Properties.ZoomRectangle.X);

                rev.Central.ClosePartialDocument();
                Assert.Null(rev.Document);
                Assert.True(rev.Dialog.Lockdown);

                // a document without properties is shown as well
                var bare = PartialDocument.OpenPartialDocument(copy);
                // A document re-read with its Properties set to null is still displayed, and it
                // unlocks the window.
                bare.Properties = null;
                rev.Dialog.DisplayPartialDoc(bare);
                Assert.False(rev.Dialog.Lockdown);
            }
        }

        [Fact]
        public void DisplayOptionsReachTheDocumentAndTheDisplay()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                rev.Central.OnOpenDocument(f.Partial);
                // Trackbar value 8 becomes a contrast of 0.8. The display gets it through the
                // message loop, so it is polled, and the settings hold the same value.
                rev.Find<TrackBar>("trackBarControlContrast").Value = 8;
                Assert.True(Rev.PumpUntil(() => rev.Display.Contrast == 0.8f));
                Assert.Equal(0.8f, rev.Settings.Contrast);
                // The maximum partial trackbar and the window size combo update the document at
                // once, without pumping.
                rev.Find<TrackBar>("trackBarControlMaxPartial").Value = 6;
                Assert.Equal(6, rev.Document.Properties.MaximumPartialTracking);
                rev.Find<ComboBox>("comboBoxEditWindowSize").SelectedItem = 8192;
                Assert.Equal(8192, rev.Document.WindowSize);
                var name = rev.Find<Control>("textEdit1");
                name.Text = "renamed";
                // WriteValue pushes the edited text through the binding now, instead of waiting
                // for validation.
                name.DataBindings[0].WriteValue();
                Assert.Equal("renamed", rev.Document.Properties.Name);
            }
        }

        [Fact]
        public void HarmonicTagging()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                rev.Central.OnOpenDocument(f.Partial);
                // Harmonics are cleared so that the tag button starts a new tagging, and the
                // display then waits in "auto" mode.
                rev.Document.Harmonics = null;
                rev.Find<Button>("dropDownButtonTagHarmonics").PerformClick();
                Assert.True(Rev.PumpUntil(() => rev.Display.TaggingType == "auto"));
                // A click at 1 s, where the sweep's fundamental is 125 Hz, tags a fundamental
                // between 120 and 130 and ends tagging mode.
                rev.Display.ClickAt(1.0f, 0);
                Assert.InRange(rev.Document.Harmonics.Fundamental, 120, 130);
                Assert.Null(rev.Display.TaggingType);

                // PageDown moves the tag to a fundamental below 110 Hz, PageUp moves it back above
                // that, and Escape clears the harmonics.
                rev.Display.ProcessKey(Keys.PageDown);
                var lower = rev.Document.Harmonics.Fundamental;
                Assert.True(lower < 110);
                rev.Display.ProcessKey(Keys.PageUp);
                Assert.True(rev.Document.Harmonics.Fundamental > lower);
                rev.Display.ProcessKey(Keys.Escape);
                Assert.Null(rev.Document.Harmonics);

                // manual: the clicked partial is taken as the chosen harmonic
                rev.Central.ManuallySelectFundamental(1.0f, 3 * 125f, 3);
                // At 1 s the third harmonic sits at 3 * 125 = 375 Hz, and taking it as harmonic 3
                // gives a fundamental near 125 Hz.
                Assert.InRange(rev.Document.Harmonics.Fundamental, 120, 130);
            }
        }

        [Fact]
        public void DecompositionMarkersGrainsPhaseAndCompileOptions()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                rev.Central.OnOpenDocument(f.Partial);
                // Control+Delete clears the ramp; the decomposition button builds it again, and
                // the rising sweep makes it accelerating.
                rev.Display.ProcessKey(Keys.Control | Keys.Delete);
                Assert.Null(rev.Document.Ramp);
                rev.Find<Button>("simpleButtonGranularDecomp").PerformClick();
                Assert.NotEmpty(rev.Document.Ramp.Grains);
                Assert.True(rev.Document.Ramp.IsAccelerating);

                // Marker times are in seconds and are stored as fractions of the 2 s document, so
                // 0.5 s gives 0.25 and 1.5 s gives 0.75. The R key resets the boundaries to 0 and
                // 1.
                rev.Central.DropMarker(true, 0.5f);
                rev.Central.DropMarker(false, 1.5f);
                Assert.Equal(0.25f, rev.Document.Ramp.CullMarkerStart);
                Assert.Equal(0.75f, rev.Document.Boundaries[1]);
                rev.Display.ProcessKey(Keys.R);
                Assert.Equal(new[] { 0f, 1f }, rev.Document.Boundaries);

                // A click at 1 s selects the grain there, and Delete then marks exactly one grain
                // deleted.
                rev.Central.OnClickOnPartialsScreen(1.0f, 0);
                rev.Display.ProcessKey(Keys.Delete);
                Assert.Single(rev.Document.Ramp.Grains, x => x.Deleted);

                // Grain 10's samples are kept to show that a new grain phase rewrites the ramp's
                // wave data. The phase arrives through the message loop, so it is polled.
                var grain = rev.Document.Ramp.Grains[10];
                var before = rev.Document.Ramp.WaveData[0].Skip(grain.StartIndex).Take(grain.Size).ToArray();
                ((REV.UI.FloatTracker)rev.Find<Control>("floatTrackerGrainPhase")).FloatValue = 0.5f;
                Assert.True(Rev.PumpUntil(() => rev.Document.Properties.GrainPhase == 0.5f));
                Assert.NotEqual(before, rev.Document.Ramp.WaveData[0].Skip(grain.StartIndex).Take(grain.Size).ToArray());

                bool changed = false;
                // Checking the first compile option checkbox raises CompileOptionsChanged and sets
                // FitToLine on the document.
                rev.Dialog.CompileOptionsControl.CompileOptionsChanged += (s, e) => changed = true;
                rev.Dialog.CompileOptionsControl.Controls.OfType<CheckBox>().First().Checked = true;
                Assert.True(changed);
                Assert.True(rev.Document.CompileOptions.FitToLine);
            }
        }

        [Fact]
        public void ScrubbingMovesTheLineAndTheSpectrumView()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                rev.Central.OnOpenDocument(f.Partial);
                // Clicking at 0.5 s moves the scrub line, and the spectrum view follows to the
                // same time.
                rev.Display.ClickAt(0.5f, 300);
                Assert.True(Rev.PumpUntil(() => rev.Display.ScrubTime == 0.5f));
                Assert.Equal(0.5f, rev.Dialog.SpectrumPhaseView.Time);

                // With TrackGrain on, scrubbing picks the grain under the line. The display label
                // then starts with that grain's index in the ramp, followed by " id".
                rev.Settings.TrackGrain = true;
                rev.Central.OnChangeScrubPosition(new System.Drawing.PointF(0.5f, 0));
                Assert.True(Rev.PumpUntil(() => rev.Dialog.SpectrumPhaseView.Grain != null));
                Assert.StartsWith(rev.Document.Ramp.Grains.IndexOf(rev.Dialog.SpectrumPhaseView.Grain) + " id", rev.Display.LabelText);
            }
        }

        [Fact]
        public void SynthAndSamplePlayback()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                rev.Central.OnOpenDocument(f.Partial);
                // Space plays the document's samples at full length; a second Space stops playback
                // and drops the player.
                rev.Display.ProcessKey(Keys.Space);
                Assert.Equal(rev.Document.WaveData.Length, rev.Central.SamplePlayer.Playing.Length);
                rev.Display.ProcessKey(Keys.Space);
                Assert.Null(rev.Central.SamplePlayer);

                rev.Central.ToggleSynthPlayback();
                var synth = (GranularSynth)rev.Central.Synth;
                Assert.True(synth.IsRunning);
                Assert.True(rev.Dialog.ControlPanel.SynthPlaying);
                var updates = synth.UpdateCount;
                // Each OnUpdateParamsChanged adds exactly one to the synth's UpdateCount.
                rev.Central.OnUpdateParamsChanged("GrainWidth");
                Assert.Equal(updates + 1, synth.UpdateCount);
                // Scrubbing to x = 1 sets the serializer's end frequency. Stepping down from 0.5
                // keeps the frequency between the start and end frequencies.
                rev.Central.OnChangeScrubPosition(new System.Drawing.PointF(1, 0.5f));
                Assert.Equal(synth.Serializer.EndFrequency, synth.UpdateParams.Frequency);
                rev.Central.OnIncrementScrubPosition(new System.Drawing.PointF(0.5f, 0), IncrementType.Decrease);
                Assert.InRange(synth.UpdateParams.Frequency, synth.Serializer.StartFrequency, synth.Serializer.EndFrequency);

                // Space also stops the synth, clearing Synth and the control panel's playing
                // state.
                rev.Display.ProcessKey(Keys.Space);
                Assert.Null(rev.Central.Synth);
                Assert.False(synth.IsRunning);
                Assert.False(rev.Dialog.ControlPanel.SynthPlaying);
            }
        }

        [Fact]
        public void ExportGrainsWritesOneWavAGrain()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                // A copy in the data folder keeps the exported grains folder inside this run's
                // folder.
                var copy = Path.Combine(rev.Folder, "grains.partial");
                File.Copy(f.Partial, copy);
                rev.Central.OnOpenDocument(copy);
                rev.Central.OnSaveGrains();
                // Sorted by name, the files must line up with grain indices, so the fourth file
                // has grain 3's size.
                var wavs = Directory.GetFiles(Path.Combine(rev.Folder, "grains"), "*.wav").OrderBy(x => x).ToArray();
                Assert.Equal(rev.Document.Ramp.Grains.Count, wavs.Length);
                var grain = rev.Document.Ramp.Grains[3];
                Assert.Equal(grain.Size, new WaveFile(wavs[3]).Data[0].Length);
            }
        }

        [Fact]
        public void RemapperWritesTheSlavesAndRemembersTheFolder()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                var output = Directory.CreateDirectory(Path.Combine(rev.Folder, "remapped")).FullName;
                // Registering the configured control makes the presenter use this instance. Its
                // Shown handler presses OK, so the remap runs without input.
                var dialog = rev.Container.Resolve<ReMapperControl>();
                dialog.MasterFile = f.Partial;
                dialog.AddSlave(f.Partial);
                dialog.Folder = output;
                dialog.ClipEdges = true;
                dialog.Shown += (s, e) => dialog.Controls.OfType<Button>().First(x => x.Text == "OK").PerformClick();
                rev.Container.RegisterInstance(dialog);
                rev.Central.LaunchMasterSlaveRemapper();
                Assert.NotEmpty(Directory.GetFiles(output, "*.wav"));
                // The remapper's output folder and its clip edges choice are kept in the settings.
                Assert.Equal(output, rev.Settings.LastFolderPitchRemapper);
                Assert.True(rev.Settings.ClipEdgesWithRemapper);
            }
        }

        [Fact]
        public void HandlersReportHarmlessMistakesInTheLog()
        {
            using (var rev = new Rev(f.NewDataFolder()))
            {
                // With no document open, decomposition only logs a hint.
                rev.Central.OnGranularDecomp();
                Assert.Contains("Open a wave file ramp and tag its harmonics first.", rev.Log);

                rev.Central.OnOpenDocument(f.Partial);
                // With the ramp and harmonics cleared, there is no start point to decompose from.
                rev.Central.OnClearRamp();
                rev.Central.OnClearHarmonics();
                rev.Central.OnGranularDecomp();
                Assert.Contains("You must tag a point where decomposition should begin.", rev.Log);

                // The tag is at 1 s but the right marker is at 0.5 s (fraction 0.25), so the start
                // point lies outside the markers and no ramp is built.
                rev.Central.AutoSelectFundamental(1.0f);
                rev.Central.DropMarker(false, 0.5f);
                rev.Central.OnGranularDecomp();
                Assert.Contains("Please tag a point in between the markers.", rev.Log);
                Assert.Null(rev.Document.Ramp);

                // A left marker at 1.5 s (0.75) would pass the right one at 0.25 and is refused. A
                // left marker at 0.25 s gives 0.125 and is kept. A right marker at 0.1 s (0.05)
                // falls below it and is refused, which leaves 0.125 and 0.25.
                rev.Central.DropMarker(true, 1.5f);
                Assert.Contains("Left marker cannot be greater than right marker.", rev.Log);
                rev.Central.DropMarker(true, 0.25f);
                rev.Central.DropMarker(false, 0.1f);
                Assert.Contains("Right marker cannot be less than right marker.", rev.Log);
                Assert.Equal(new[] { 0.125f, 0.25f }, rev.Document.Boundaries);
            }
        }
    }
}
