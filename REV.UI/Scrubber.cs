/*
 * Tracks a normalized scrub point on a drawing panel and marks it with a small red circle.
 * Pressing the mouse on the panel starts a drag. Each press, and each move while dragging,
 * converts the cursor to fractions of the panel size, stores them, raises OnChangePosition and
 * queues a repaint through the injected PaintCoordinator. Releasing the button or leaving the
 * panel ends the drag. SetScrubLocation moves the point without raising OnChangePosition, and the
 * increment handlers raise OnClickIncrement with Increase or Decrease.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Unity;

using DevExpress.XtraEditors;

using EvriTec.Core;

namespace REV.UI
{
    public partial class Scrubber : DevExpress.XtraEditors.XtraUserControl
    {
        public delegate void IncrementHandler(object sender, REV.Enums.IncrementType incrementType);
        public delegate void UpdatePositionHandler(object sender, PointF location);

        public event IncrementHandler OnClickIncrement;
        public event UpdatePositionHandler OnChangePosition;

        /// <summary>
        /// This is true only between a press on the panel and the next release, mouse leave or
        /// focus loss, and it gates MouseMove.
        /// </summary>
        bool mouseDown = false;
        /// <summary>
        /// Holds fractions of the panel size, with 0 at the left or top edge and 1 at the right or
        /// bottom.
        /// </summary>
        PointF scrubLocation = new PointF();

        /// <summary>
        /// The PaintCoordinator for enabling queued painting.
        /// </summary>
        [Dependency]
        public PaintCoordinator PaintCoordinator { get; set; }

        public Scrubber()
        {
            InitializeComponent();


        }

        /// <summary>
        /// Sets the origin for the scrub object.
        /// </summary>
        public void SetScrubLocation(float offset, float vertical = 0)
        {
            // Values are stored as given, with no clamping. Paint multiplies them by the panel
            // size, so 0.5 puts the mark in the middle of the panel.
            scrubLocation.X = offset;
            scrubLocation.Y = vertical;
            // Repainting goes through the PaintCoordinator, so it must be injected before this is
            // called.
            PaintCoordinator.QueuePainting(panelControlDrawingScrubber);
        }

        /// <summary>
        /// Internal method to fire OnChangePosition event.
        /// </summary>
        void InvokeOnChangePosition(PointF location)
        {
            if (OnChangePosition != null)
                OnChangePosition(this, location);
        }

        /// <summary>
        /// Internal method to fire OnClickIncrement event.
        /// </summary>
        void InvokeOnClickIncrement(REV.Enums.IncrementType incrementtype)
        {
            if (OnClickIncrement != null)
                OnClickIncrement(this, incrementtype);
        }

        /// <summary>
        /// Handler to fire an increment.
        /// </summary>
        private void simpleButtonIncrement_Click(object sender, EventArgs e)
        {
            InvokeOnClickIncrement(Enums.IncrementType.Increase);
        }

        /// <summary>
        /// Handler to fire a decrement.
        /// </summary>
        private void simpleButtonDecrement_Click(object sender, EventArgs e)
        {
            InvokeOnClickIncrement(Enums.IncrementType.Decrease);
        }

        /// <summary>
        /// Gets the current scrub location.
        /// </summary>
        public PointF ScrubLocation
        {
            get
            {
                return scrubLocation;
            }
        }

        /// <summary>
        /// Method to get the Scrub location based on the Mouse Position.
        /// </summary>
        PointF GetScrubLocation(Point mousePosition)
        {
            PointF retval = new PointF();

            // The float cast keeps the division fractional; for a client area 668 pixels wide, X
            // 334 gives 0.5.
            retval.X = ((float)mousePosition.X / panelControlDrawingScrubber.ClientSize.Width);
            retval.Y = ((float)mousePosition.Y / panelControlDrawingScrubber.ClientSize.Height);

            // Clamps both axes to the range 0 to 1, so a cursor beyond the panel edge, such as X
            // 700 on a width of 668, pins the point to 1.
            if (retval.X > 1) retval.X = 1; if (retval.X < 0) retval.X = 0;
            if (retval.Y > 1) retval.Y = 1; if (retval.Y < 0) retval.Y = 0;
            return retval;
        }

        #region Overrides

        void panelControlDrawing_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDown = true;
            scrubLocation = GetScrubLocation(e.Location);
            InvokeOnChangePosition(scrubLocation);
            PaintCoordinator.QueuePainting(panelControlDrawingScrubber);
        }

        void panelControlDrawing_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown)
            {
                scrubLocation = GetScrubLocation(e.Location);
                InvokeOnChangePosition(scrubLocation);
                PaintCoordinator.QueuePainting(panelControlDrawingScrubber);
            }
        }

        void panelControlDrawing_MouseUp(object sender, MouseEventArgs e)
        {
            // This handler, MouseLeave and Leave all end the drag, and later moves are ignored
            // until the next press.
            mouseDown = false;
        }

        void panelControlDrawing_MouseLeave(object sender, EventArgs e)
        {
            mouseDown = false;
        }

        void panelControlDrawing_Leave(object sender, EventArgs e)
        {
            mouseDown = false;
        }

        void panelControlDrawing_Paint(object sender, PaintEventArgs e)
        {
            Point origin;
            Rectangle clientRect = panelControlDrawingScrubber.DisplayRectangle;
            // Converts the stored fractions back to pixels using DisplayRectangle. X 0.5 on a
            // width of 668 gives 334, and the int cast truncates any remainder.
            origin = new Point((int)(clientRect.Width * scrubLocation.X), (int)(clientRect.Height * scrubLocation.Y));

            // The circle's 3-by-3 bounding box has its top-left corner at the point, so the mark
            // extends right and down from it.
            e.Graphics.DrawEllipse(Pens.Red, origin.X, origin.Y, 3, 3);
        }
        #endregion
    }
}
