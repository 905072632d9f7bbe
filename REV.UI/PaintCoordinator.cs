using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace REV
{
    /// <summary>
    /// Collects controls that need a repaint and invalidates them together, in the order they were
    /// queued, on the next tick of a UI timer. A control queued several times is painted once.
    /// </summary>
    public class PaintCoordinator
    {
        private readonly List<Control> queue = new List<Control>();
        private readonly Timer timer = new Timer { Interval = 15 };

        public PaintCoordinator()
        {
            timer.Tick += (sender, e) => PaintQueue();
        }

        /// <summary>
        /// Queues the control; it is invalidated on the next tick.
        /// </summary>
        public void QueuePainting(Control control)
        {
            if (!queue.Contains(control))
            {
                queue.Add(control);
            }
            timer.Start();
        }

        /// <summary>
        /// Drops every pending repaint, e.g. when the visible tab changes.
        /// </summary>
        public void ClearQueue()
        {
            queue.Clear();
            timer.Stop();
        }

        private void PaintQueue()
        {
            timer.Stop();
            var pending = queue.ToArray();
            queue.Clear();
            foreach (var control in pending)
            {
                if (!control.IsDisposed)
                {
                    control.Invalidate();
                }
            }
        }
    }
}
