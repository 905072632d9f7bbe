using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using REV;
using REV.UI;
using Unity;
using Xunit;

namespace UI.Tests
{
    public class UITests
    {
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
                droppedPaints = queuedPaints = 0;

                var coordinator = new PaintCoordinator();
                coordinator.QueuePainting(dropped);
                coordinator.ClearQueue();
                coordinator.QueuePainting(queued);
                coordinator.QueuePainting(queued);
                Pump(300);

                Assert.Equal(0, droppedPaints);
                Assert.Equal(1, queuedPaints);
            }
        }

        [Fact]
        public void RegisterCollectsToolTipControlsTheContainerBuilds()
        {
            var container = new UnityContainer();
            var folder = Path.Combine(Path.GetTempPath(), "rev-ui-tests");
            EvriTec.UI.Core.Unity.Register(container, folder);

            var resolved = container.Resolve<SliderTextedit>();
            var builtUp = new SliderTextedit();
            container.BuildUp(builtUp);
            var notBuilt = new SliderTextedit();

            var controller = new ToolTipController();
            container.Resolve<ToolTipHelper>().ToolTipController = controller;

            Assert.Same(controller, resolved.ToolTipControl.ToolTipController);
            Assert.Same(controller, builtUp.ToolTipControl.ToolTipController);
            Assert.Null(notBuilt.ToolTipControl.ToolTipController);
            Assert.Same(container.Resolve<PaintCoordinator>(), container.Resolve<PaintCoordinator>());
            Assert.NotNull(container.Resolve<NLog.Logger>());
        }
    }
}
