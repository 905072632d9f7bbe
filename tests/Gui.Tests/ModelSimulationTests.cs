/*
 * Builds test audio once in a shared fixture, then starts the whole GUI program for each test and
 * drives its presenters, buttons and dialogs directly, checking models, written files and the
 * registered Simulator. ModelFiles writes wav files and a serialized partial document into a
 * temporary folder. App makes that folder the current directory, registers services in the static
 * Unity container, shows the main form and pumps messages. PumpUntil waits for work that finishes
 * on a worker thread, and Dismissing closes modal windows that would otherwise block a test. All
 * tests in the class use the same folder, so files such as x.model and the out folder stay there
 * for later tests until the fixture is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NLog;
using REV.Interface;
using SolvoTra;
using SolvoTra.Core.Data;
using SolvoTra.Core.Process;
using SolvoTra.Core.Secure;
using SolvoTra.Core.Wave;
using SolvoTra.Forms;
using SolvoTra.Forms.UserControls;
using SolvoTra.Presenter;
using SolvoTra.Wrappers;
using Unity;
using Unity.Lifetime;
using Xunit;
using WaveFile = SolvoTra.Core.WaveFile;
using PartialAnalysis = SolvoTra.Core.Process.PartialAnalysis;

namespace REV.Gui.Tests
{
    /// <summary>
    /// Made once: a 100 to 150 Hz sweep, a 100 Hz idle tone, three pops in one file and a stereo
    /// wav; the sweep analysed and decomposed into a ramp and saved as a .partial, as REV does.
    /// </summary>
    public class ModelFiles : IDisposable
    {
        /// <summary>
        /// Used for every generated file and to turn seconds into sample counts; for example the
        /// 0.5 s idle tone has 11025 samples.
        /// </summary>
        public const int SampleRate = 22050;
        /// <summary>
        /// A GUID without dashes gives each fixture its own folder, so separate runs do not share
        /// files; Dispose removes it with all contents.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "gui-model-" + Guid.NewGuid().ToString("N"));
        public readonly string Partial, Idle, Pops, Stereo;

        public ModelFiles()
        {
            Directory.CreateDirectory(Folder);
            // The frequency rises linearly from 100 Hz at t=0 to 150 Hz at t=2 s. The sweep wav
            // only feeds the analysis below and is not kept in a field.
            var sweep = Write("sweep", Tone(t => 100 + 25 * t, 2.0));
            Idle = Write("idle", Tone(t => 100, 0.5));
            // 0.6 s gives a buffer of 13230 samples.
            var pops = new float[(int)(0.6 * SampleRate)];
            // Pop n starts at (0.1 + 0.15n) s, which is sample 2205, 5512 or 8820. Each pop is a
            // 1000-sample sine that decays with a time constant of 300 samples. The last pop ends
            // at 9820, inside the buffer, and silence separates the pops.
            for (int n = 0; n < 3; n++)
                for (int i = 0; i < 1000; i++)
                    pops[(int)((0.1 + 0.15 * n) * SampleRate) + i] = 0.8f * (float)(Math.Exp(-i / 300.0) * Math.Sin(i * 0.3));
            Pops = Write("pops", new[] { pops });
            // Two silent channels of 500 samples each. Later tests use this file to provoke
            // refusals: a stereo idle does not match the mono accel, and the trim leaves a
            // 500-sample pop untouched.
            Stereo = Write("stereo", new[] { new float[500], new float[500] });

            // The analysis hands back its result through the callback. The event lets the
            // constructor block until the result arrives, for up to 60 s.
            PartialDocument document = null;
            var done = new ManualResetEventSlim();
            Assert.True(new PartialAnalysis { Logger = LogManager.GetLogger("Gui.Tests") }.AnalyseWaveFile(sweep, 4096, d => { document = d; done.Set(); }, null));
            Assert.True(done.Wait(60000));
            // The harmonics must be computed before the decomposition, because the ramp is built
            // from them and from the document's window size.
            document.Harmonics = HarmonicAnalysis.AutoAnalyse(document, 1.0f);
            document.Ramp = new GranularDecomp { Logger = LogManager.GetLogger("Gui.Tests") }.BeginSyncDecomp(document, document.Harmonics, document.WindowSize);
            Partial = Path.Combine(Folder, "sweep.partial");
            // The file name is set before serializing, so the saved document carries its own path.
            document.FileName = Partial;
            using (var fs = File.Create(Partial)) new BinaryFormatter().Serialize(fs, document);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Sums harmonics 1 to 14 of one running phase, each with amplitude 0.06, so the peak
        /// cannot exceed 0.84. The phase grows per sample by 2π·f/SampleRate, so the frequency can
        /// change without jumps; 100 Hz advances about 0.0285 rad per sample. Returns a single mono
        /// channel.
        /// </summary>
        static float[][] Tone(Func<double, double> frequencyAt, double seconds)
        {
            var samples = new float[(int)(seconds * SampleRate)];
            double phase = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                for (int k = 1; k <= 14; k++) samples[i] += 0.06f * (float)Math.Sin(k * phase);
                phase += 2 * Math.PI * frequencyAt(i / (double)SampleRate) / SampleRate;
            }
            return new[] { samples };
        }

        /// <summary>
        /// Writes the channels as a wav file named after the given name in Folder and returns its
        /// full path.
        /// </summary>
        string Write(string name, float[][] channels)
        {
            var path = Path.Combine(Folder, name + ".wav");
            WaveFile.CreateWave(new WaveData(name, channels, SampleRate)).WriteWaveFile(path);
            return path;
        }
    }

    /// <summary>
    /// The program as Program.Main joins it (container, registrations, CentralPresenter.Present),
    /// in the test's own data folder, with the test's own ReleaseConfig; the Simulator the
    /// simulation presenter resolves is registered so that the test sees what it is handed.
    /// </summary>
    sealed class App : IDisposable
    {
        /// <summary>
        /// Registered as one instance. Tests change its flags after construction, for example
        /// UnlockExport, and the presenters resolve this same object.
        /// </summary>
        public readonly ReleaseConfig ReleaseConfig = new ReleaseConfig();
        /// <summary>
        /// Registered as an instance so the test can inspect the simulator that the simulation
        /// presenter is given; one test replaces this registration with a counting factory.
        /// </summary>
        public readonly Simulator Simulator = new Simulator();
        public readonly CentralPresenter Central;

        public App(string folder)
        {
            // Set before anything is resolved; the preset test expects EngineControlData.xml to be
            // written to this folder.
            Directory.SetCurrentDirectory(folder);
            new EvriTec.Core.Unity();
            var container = EvriTec.Core.Unity.UnityContainer;
            EvriTec.UI.Core.Unity.Register(container, folder);
            SolvoTra.Process.Unity.RegisterAll(container);
            container.RegisterInstance(new Settings(), new ContainerControlledLifetimeManager());
            container.RegisterInstance(ReleaseConfig, new ContainerControlledLifetimeManager());
            container.RegisterInstance(Simulator);
            // The result is cast to the concrete presenter because the tests use members beyond
            // the interface. Present, Show and DoEvents run before any control is clicked, so the
            // form and its controls are on screen first.
            Central = (CentralPresenter)container.Resolve<ICentralPresenter>();
            Central.Present();
            ((Form)Central.MainDialog).Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Casts to the concrete presenter and control types, whose members the tests use.
        /// </summary>
        public ModelPresenter Models { get { return (ModelPresenter)Central.ModelPresenter; } }
        public ModelControl ModelTab { get { return (ModelControl)Central.MainDialog.ModelControl; } }
        public SimulationControl SimulationTab { get { return (SimulationControl)Central.MainDialog.SimulationControl; } }

        /// <summary>
        /// Searches all descendants and takes the first control with the name; First throws if no
        /// control matches.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        /// <summary>
        /// Runs the message loop until the condition holds (the simulator starts on a worker).
        /// </summary>
        public static bool PumpUntil(Func<bool> condition)
        {
            // The deadline uses wall-clock time. The condition is checked once more after the
            // loop, so the method returns false only if the condition still fails when time runs
            // out.
            var end = DateTime.Now.AddSeconds(60);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Closes every modal window (message boxes, file dialogs) that the action opens; returns
        /// how many there were.
        /// </summary>
        public static int Dismissing(Action action)
        {
            // A Windows Forms timer ticks on the UI thread, so it also fires while a modal window
            // runs its own message loop inside the action. Every 200 ms it closes each open modal
            // form and counts it. The count stays 0 if no modal window opens, and the timer is
            // disposed once the action returns.
            int closed = 0;
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToArray())
                    {
                        closed++;
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return closed;
        }

        /// <summary>
        /// The presenters are disposed before the main form they work with.
        /// </summary>
        public void Dispose()
        {
            Central.SimulationPresenter.Dispose();
            Central.ModelPresenter.Dispose();
            ((Form)Central.MainDialog).Dispose();
        }
    }

    /// <summary>
    /// xUnit does not run tests of one collection in parallel. This matters because App changes the
    /// process's current directory and the static container.
    /// </summary>
    [Collection("Gui")]
    public class ModelSimulationTests : IClassFixture<ModelFiles>
    {
        readonly ModelFiles f;
        public ModelSimulationTests(ModelFiles files) { f = files; }

        /// <summary>
        /// Reads a four-character ASCII tag at a byte offset; the tests use it to check chunk tags
        /// inside saved files.
        /// </summary>
        static string Id(byte[] data, uint at) { return Encoding.ASCII.GetString(data, (int)at, 4); }

        [Fact]
        public void ModelTabAssemblesSavesAndReopensAModel()
        {
            using (var app = new App(f.Folder))
            {
                app.Models.AssignAccel(f.Partial);
                app.Models.AssignIdle(f.Idle);
                // The test expects the concatenated file to yield three pops and the idle file a
                // fourth, and the first pop to be close to its 1000-sample burst.
                app.Models.AddConcatPopsFromFile(f.Pops);
                app.Models.AddPopFromFile(f.Idle);
                Assert.Equal(4, app.Models.Model.Pops.Count);
                Assert.InRange(app.Models.Model.Pops[0].Length, 900, 1000);

                // The idle pop's length is recorded before trimming, so the test can check that
                // Trim All shortened it.
                var padded = app.Models.Model.Pops[3].Length;
                app.Central.ActivateModelTab();
                App.Find<Button>(app.ModelTab, "buttonTrimAll").PerformClick();
                Assert.True(app.Models.Model.Pops[3].Length < padded);
                Assert.True(app.Models.PlayIdle());
                app.Models.StopIdle();

                var path = Path.Combine(f.Folder, "x.model");
                // Saves the model, then reopens it. The reopened model must keep its path, the
                // accelerating ramp, all four pops and the idle loop.
                app.Models.SaveModel(path);
                Assert.True(app.Models.OpenModel(path));
                var model = app.Models.Model;
                Assert.Equal(path, model.Filename);
                Assert.True(model.AccelRamp.IsAccelerating);
                Assert.Equal(4, model.Pops.Count);
                Assert.NotNull(model.IdleLoop);

                // Serializes the model again in memory and checks the chunk tags at the offsets
                // that the header records.
                var bytes = new AccelDecelModelSerialization().Serialize(model, CreateProperties.Default());
                var header = new AccelDecelModelFileHeader(bytes);
                Assert.Equal("ADM2", header.ID);
                Assert.Equal("GRN1", Id(bytes, header.AccelRampOffset));
                Assert.Equal("SMP1", Id(bytes, header.IdleSampleFileOffset));
            }
        }

        [Fact]
        public void SendToSimulatorStartsTheSimulationTab()
        {
            using (var app = new App(f.Folder))
            {
                // Opens the partial document and sends it to the simulator. The simulator starts
                // on a worker thread, so the test pumps messages until the tab reports playing.
                app.Central.OnOpenDocument(f.Partial);
                app.Central.OnSendToSimulator();
                Assert.True(App.PumpUntil(() => app.SimulationTab.Playing));
                Assert.Equal(CurrentView.Simulation, app.Central.CurrentView);
                // The simulator is handed the same model instance that the model presenter holds.
                Assert.Same(app.Models.Model, app.Simulator.Model);
                Assert.Equal("ADM2", app.Simulator.Header.ID);

                // Pressing Start while playing stops the simulation at once, without pumping.
                App.Find<Button>(app.SimulationTab, "buttonStart").PerformClick();
                Assert.False(app.SimulationTab.Playing);
                Assert.False(app.Simulator.IsRunning);
            }
        }

        [Fact]
        public void SimulationTabDrivesTheSimulatorAndKeepsPresets()
        {
            using (var app = new App(f.Folder))
            {
                app.Models.AssignAccel(f.Partial);
                app.Central.ActivateSimulationTab();
                var presets = App.Find<ListBox>(app.SimulationTab, "listBoxPresets");
                // The preset list starts with only the Default entry.
                Assert.Equal(new object[] { "Default" }, presets.Items.Cast<object>());

                var model = app.Models.Model;
                model.EngineSimulationControlData.ThrottleAttack = 0.9f;
                // Changes a value, then applies Default; the value returns to Default's 0.2.
                presets.SelectedIndex = 0;
                App.Find<Button>(app.SimulationTab, "buttonUsePreset").PerformClick();
                Assert.Equal(0.2f, model.EngineSimulationControlData.ThrottleAttack);

                model.EngineSimulationControlData.ThrottleAttack = 0.7f;
                // Overwriting the preset stores the current 0.7 in the XML file in the current
                // directory.
                App.Find<Button>(app.SimulationTab, "buttonOverwritePreset").PerformClick();
                Assert.Contains("<ThrottleAttack>0.7</ThrottleAttack>", File.ReadAllText(Path.Combine(f.Folder, "EngineControlData.xml")));

                App.Find<Button>(app.SimulationTab, "buttonStart").PerformClick();
                Assert.True(App.PumpUntil(() => app.SimulationTab.Playing));
                // Slider positions are divided by 100, so 60 becomes 0.6 and 20 becomes 0.2.
                // Moving the sliders puts the simulator into Slider mode. Break is the member's
                // name as it stands.
                App.Find<TrackBar>(app.SimulationTab, "trackBarThrottle").Value = 60;
                App.Find<TrackBar>(app.SimulationTab, "trackBarBrake").Value = 20;
                Assert.Equal(0.6f, app.Simulator.PhysicsUpdateParams.Throttle);
                Assert.Equal(0.2f, app.Simulator.PhysicsUpdateParams.Break);
                Assert.Equal(Simulator.PerformanceType.Slider, app.Simulator.Performance);

                // Traced for the point (0.5, 0.25): the load is 1 − 0.25 = 0.75, and x = 0.5 gives
                // the midpoint of the ramp's frequency range, checked to two decimals. Using the
                // pad switches the mode to XYPad.
                app.Central.SimulationPresenter.OnScrubberChangePosition(new System.Drawing.PointF(0.5f, 0.25f));
                var update = (GranularModelUpdateParams)app.Simulator.UpdateParams;
                Assert.Equal(Simulator.PerformanceType.XYPad, app.Simulator.Performance);
                Assert.Equal(0.75f, update.Load);
                Assert.Equal((model.AccelRamp.MinFrequency + model.AccelRamp.MaxFrequency) / 2, update.Frequency, 2);

                App.Find<CheckBox>(app.SimulationTab, "checkBoxPrintPhysics").Checked = true;
                Assert.True(app.Simulator.PrintPhysicsOutput);
            }
        }

        /// <summary>
        /// Start pressed twice while the simulation file builds builds it once and runs one
        /// simulator; a tab switch while it builds leaves none running.
        /// </summary>
        [Fact]
        public void StartWhileBuildingRunsOneSimulatorAndATabSwitchStopsIt()
        {
            using (var app = new App(f.Folder))
            {
                var made = new System.Collections.Generic.List<Simulator>();
                // Each simulator the container creates from now on is recorded. The built check is
                // true once no progress form is open.
                EvriTec.Core.Unity.UnityContainer.RegisterFactory<Simulator>(c => { var s = new Simulator(); made.Add(s); return s; });
                Func<bool> built = () => !Application.OpenForms.OfType<ProgressBarForm>().Any();
                app.Models.AssignAccel(f.Partial);
                app.Central.ActivateSimulationTab();
                var start = App.Find<Button>(app.SimulationTab, "buttonStart");
                start.PerformClick();
                start.PerformClick();
                // Two quick clicks open only one progress form. After building finishes, exactly
                // one recorded simulator is running.
                Assert.Single(Application.OpenForms.OfType<ProgressBarForm>());
                Assert.True(App.PumpUntil(built));
                Assert.True(app.SimulationTab.Playing);
                Assert.Single(made, x => x.IsRunning);

                // Two more clicks are followed at once by a switch to the model tab. Once no
                // progress form is left, nothing plays and no recorded simulator runs.
                start.PerformClick();
                start.PerformClick();
                app.Central.ActivateModelTab();
                Assert.True(App.PumpUntil(built));
                Assert.False(app.SimulationTab.Playing);
                Assert.DoesNotContain(made, x => x.IsRunning);
            }
        }

        [Fact]
        public void ExportWritesEachEntryWithItsOwnSettings()
        {
            using (var app = new App(f.Folder))
            {
                app.Models.AssignAccel(f.Partial);
                app.Models.SaveModel(Path.Combine(f.Folder, "export.model"));
                // The dialog is registered so that the presenter resolves this instance. Its Shown
                // handler runs while the dialog is modal and drives it.
                var dialog = new ExportDialog();
                EvriTec.Core.Unity.UnityContainer.RegisterInstance(dialog);
                app.Central.ActivateModelTab();
                var export = App.Find<Button>(app.ModelTab, "buttonExport");
                // Export stays disabled until UnlockExport is set and the model is presented
                // again.
                Assert.False(export.Enabled);

                app.ReleaseConfig.UnlockExport = true;
                app.Models.PresentModel(app.Models.Model);
                int afterDelete = 0;
                dialog.Shown += (s, e) =>
                {
                    // Adds two entries and deletes one, leaving a single entry. It then sets the
                    // entry's relative path and sample rate and exports everything.
                    App.Find<Button>(dialog, "buttonNewEntry").PerformClick();
                    App.Find<Button>(dialog, "buttonNewEntry").PerformClick();
                    App.Find<Button>(dialog, "buttonDelete").PerformClick();
                    afterDelete = dialog.Entries.Length;
                    dialog.Entries[0].RelativePath = "out/low.mod";
                    dialog.Entries[0].SampleRate = 11025;
                    App.Find<Button>(dialog, "buttonExportAll").PerformClick();
                    dialog.Close();
                };
                export.PerformClick();
                Assert.Equal(1, afterDelete);

                // The relative path resolves under the fixture folder. The entry's sample rate is
                // stored 32 bytes into the model's ramp chunk, and the model keeps just the one
                // entry.
                var bytes = File.ReadAllBytes(Path.Combine(f.Folder, "out", "low.mod"));
                var header = new AccelDecelModelFileHeader(bytes);
                Assert.Equal("ADM2", header.ID);
                Assert.Equal(11025, BitConverter.ToInt32(bytes, (int)header.AccelRampOffset + 32));
                Assert.Single(app.Models.Model.ExportEntrys);

                // File > Export: the document's ramp to a grain file
                app.Central.OnOpenDocument(f.Partial);
                var documentDialog = new ExportDialog();
                EvriTec.Core.Unity.UnityContainer.RegisterInstance(documentDialog);
                documentDialog.Shown += (s, e) =>
                {
                    App.Find<Button>(documentDialog, "buttonNewEntry").PerformClick();
                    App.Find<Button>(documentDialog, "buttonNewEntry").PerformClick();
                    App.Find<Button>(documentDialog, "buttonDelete").PerformClick();
                    documentDialog.Entries[0].RelativePath = "out/sweep.grain";
                    documentDialog.Entries[0].SampleRate = 11025;
                    App.Find<Button>(documentDialog, "buttonExport").PerformClick();
                    documentDialog.Close();
                };
                app.Central.OnClickExport();
                // A grain file starts directly with its GRN1 tag and holds the sample rate at byte
                // 32, the same layout as the ramp chunk inside a model.
                bytes = File.ReadAllBytes(Path.Combine(f.Folder, "out", "sweep.grain"));
                Assert.Equal("GRN1", Id(bytes, 0));
                Assert.Equal(11025, BitConverter.ToInt32(bytes, 32));
                Assert.Single(app.Central.PartialDocument.ExportEntries);
            }
        }

        [Fact]
        public void ChecksRefuseWhatTheModelCannotTake()
        {
            using (var app = new App(f.Folder))
            {
                // an unsaved document and a decelerating ramp are not sent to the simulator
                var document = PartialDocument.OpenPartialDocument(f.Partial);
                // Without a file name, sending to the simulator opens two modal windows. With the
                // name restored but a decelerating ramp it opens one. Neither attempt creates a
                // model.
                document.FileName = null;
                app.Central.DisplayPartialDocument(document);
                Assert.Equal(2, App.Dismissing(() => app.Central.OnSendToSimulator()));
                document.FileName = f.Partial;
                document.Ramp = new Ramp(document, document.Ramp.Grains, ePlayerType.Deceleration);
                Assert.Equal(1, App.Dismissing(() => app.Central.OnSendToSimulator()));
                Assert.Null(app.Models.Model);

                // a decel ramp is no accel ramp; a stereo idle does not match a mono accel
                var decel = Path.Combine(f.Folder, "decel.partial");
                // The decelerating document is saved as its own partial. Assigning it as the accel
                // leaves the model null, while assigning it as the decel after a valid accel is
                // accepted.
                using (var fs = File.Create(decel)) new BinaryFormatter().Serialize(fs, document);
                app.Models.AssignAccel(decel);
                Assert.Null(app.Models.Model);
                app.Models.AssignAccel(f.Partial);
                app.Models.AssignDecel(decel);
                Assert.False(app.Models.Model.DecelRamp.IsAccelerating);
                // The stereo idle is refused against the mono accel, so there is no idle loop and
                // nothing to play.
                app.Models.AssignIdle(f.Stereo);
                Assert.Null(app.Models.Model.IdleLoop);
                Assert.False(app.Models.PlayIdle());

                // trimming that would leave nothing keeps the pop
                app.Models.AddPopFromFile(f.Stereo);
                // The 500-sample pop keeps its full length after this trim.
                app.Models.ApplyTrimToPops(0, 0.05f);
                Assert.Equal(500, app.Models.Model.Pops[0].Length);

                // a model without an accel ramp does not start
                app.Models.PresentModel(new Model());
                app.Models.SimulateCurrentModel();
                Assert.False(app.SimulationTab.Playing);
                Assert.False(app.Simulator.IsRunning);
            }
        }
    }
}
