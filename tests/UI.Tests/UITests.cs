/*
 * Exercises the UI controls on a real WinForms message loop. Pump processes window messages for a
 * set time so that paints and posted work happen. The tests then check paint counts, value
 * conversions in the float slider controls, the tooltip wiring that registration sets up in a
 * Unity container, and the message sent when the engine simulation grid is edited. Grid and
 * text-box events are raised by invoking their protected On methods through reflection, the same
 * path user input takes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;
using DevExpress.Utils;
using EvriTec.Core.Services;
using SolvoTra.Data.Messages;
using SolvoTra.Wrappers;
using REV;
using REV.UI;
using Unity;
using Xunit;

namespace UI.Tests
{
    public class UITests
    {
        /// <summary>
        /// Runs the message loop for about the given time, waking every 5 ms, so queued paints and
        /// posted callbacks run on the test thread.
        /// </summary>
        static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
        }

        [Fact]
        public void PaintCoordinatorRepaintsQueuedControlsAndClearQueueDropsThem()
        {
            using (var form = new Form())
            {
                var dropped = new Panel { Dock = DockStyle.Left };
                var queued = new Panel { Dock = DockStyle.Fill };
                int droppedPaints = 0, queuedPaints = 0;
                dropped.Paint += (s, e) => droppedPaints++;
                queued.Paint += (s, e) => queuedPaints++;
                form.Controls.Add(queued);
                form.Controls.Add(dropped);
                form.Show();
                Pump(300);
                // Paints from the form's first showing are discarded, so only paints caused by the
                // coordinator are counted.
                droppedPaints = queuedPaints = 0;

                var coordinator = new PaintCoordinator();
                // A control removed by ClearQueue is never painted, and queuing the same control
                // twice still gives a single paint.
                coordinator.QueuePainting(dropped);
                coordinator.ClearQueue();
                coordinator.QueuePainting(queued);
                coordinator.QueuePainting(queued);
                Pump(300);

                Assert.Equal(0, droppedPaints);
                Assert.Equal(1, queuedPaints);
            }
        }

        /// <summary>
        /// A value between two slider steps is kept as given and announced once; a number typed
        /// into the slider's box moves the slider too.
        /// </summary>
        [Fact]
        public void FloatTrackerAndSliderTexteditKeepTheValueAndTheSliderTogether()
        {
            // 0.257 lies between slider steps: FloatValue keeps it exactly, while the integer
            // Value is 25, truncated from 25.7 rather than rounded to 26.
            var tracker = new FloatTracker();
            int changes = 0;
            tracker.FloatValueChanged += (s, e) => changes++;
            tracker.FloatValue = 0.257f;
            Assert.Equal(0.257f, tracker.FloatValue);
            Assert.Equal(25, tracker.Value);
            Assert.Equal(1, changes);

            var slider = new SliderTextedit();
            var announced = new System.Collections.Generic.List<float>();
            slider.OnFloatValueChanged += (s, v) => announced.Add(v);
            // The child text box is found by its designer name, and Return is delivered through
            // the protected OnKeyDown, as a key press would be.
            var text = slider.Controls.Find("textEdit1", true).First();
            text.Text = "0.5";
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(text, new object[] { new KeyEventArgs(Keys.Return) });
            Assert.Equal(0.5f, slider.FloatValue);
            Assert.Equal(new[] { 0.5f }, announced);
            Assert.Equal(50, ((FloatTracker)slider.Controls.Find("floatTracker1", true).First()).Value);
        }

        [Fact]
        public void RegisterCollectsToolTipControlsTheContainerBuilds()
        {
            var container = new UnityContainer();
            var folder = Path.Combine(Path.GetTempPath(), "rev-ui-tests");
            EvriTec.UI.Core.Unity.Register(container, folder);

            // Only instances the container creates or builds up are collected, so a controller set
            // afterwards reaches those two but not one made with new alone.
            var resolved = container.Resolve<SliderTextedit>();
            var builtUp = new SliderTextedit();
            container.BuildUp(builtUp);
            var notBuilt = new SliderTextedit();

            var controller = new ToolTipController();
            container.Resolve<ToolTipHelper>().ToolTipController = controller;

            Assert.Same(controller, resolved.ToolTipControl.ToolTipController);
            Assert.Same(controller, builtUp.ToolTipControl.ToolTipController);
            Assert.Null(notBuilt.ToolTipControl.ToolTipController);
            // PaintCoordinator resolves to the same instance each time, and a logger is resolvable
            // too.
            Assert.Same(container.Resolve<PaintCoordinator>(), container.Resolve<PaintCoordinator>());
            Assert.NotNull(container.Resolve<NLog.Logger>());
        }
    
        [Fact]
        public void EngineSimulationControlAnnouncesEachEdit()
        {
            // Constructed before its static UnityContainer is read and given the UI registrations.
            new EvriTec.Core.Unity();
            var container = EvriTec.Core.Unity.UnityContainer;
            EvriTec.UI.Core.Unity.Register(container, Path.Combine(Path.GetTempPath(), "rev-ui-tests"));
            EngineSimulationControlDataChanged received = null;
            container.Resolve<INotificationManager>().RegisterInterest<object, EngineSimulationControlDataChanged>((s, m) => received = m);

            var control = container.Resolve<EngineSimulationControl>();
            var data = new EngineSimulationControlData();
            control.Present(data);

            // Edit IdleLoad as the grid does: set it through its row, then raise the grid's event.
            var grid = (PropertyGrid)control.Controls[0];
            // Walks up from the selected item to the root, then searches the top-level rows and
            // their children for IdleLoad.
            var item = grid.SelectedGridItem;
            while (item.Parent != null) item = item.Parent;
            var row = item.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>().Concat(new[] { c }))
                .First(c => c.PropertyDescriptor != null && c.PropertyDescriptor.Name == "IdleLoad");
            // The data gets 0.5 through the row, while the event is given 0.7 as the old value;
            // expecting 0.5 shows the message carries the data's current value, not the event's.
            row.PropertyDescriptor.SetValue(data, 0.5f);
            typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new PropertyValueChangedEventArgs(row, 0.7f) });
            // Lets any posted work run before the received message is read.
            Pump(100);

            Assert.Equal("IdleLoad", received.FieldName);
            Assert.Equal(0.5f, received.Value);
        }
    }
}
