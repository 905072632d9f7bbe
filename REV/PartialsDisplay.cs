/*
 * A Windows Forms control that maps a document's time and frequency onto pixels through a zoom
 * rectangle held in fractions, and back again for mouse input. The partials are costly to draw, so
 * they are rendered once into a cached bitmap. The markers, ramp grains, tagged harmonics, scrub
 * line, drag rectangle and label are drawn over that bitmap on every paint. Mouse clicks, keys and
 * menu items become times and frequencies that are passed to the presenter. Messages from the
 * notification manager update scrub, highlight, contrast and tagging state, then request a
 * repaint. Presenter is called without null checks, so Initialize or the property must set it
 * before a document is shown and the user acts on it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EvriTec.Core.Services;
using NLog;
using REV;
using REV.Interface;
using SolvoTra.Core;
using SolvoTra.Core.Data;
using SolvoTra.Data.Messages;
using Unity;

namespace SolvoTra
{
    /// <summary>
    /// The analysis tab's drawing plane: time across, frequency up, within ZoomRectangle (fractions
    /// of the document's duration, and of Constants.KMaxFreq counted down from the top, as
    /// PartialAnalysis.PostParseStatistics sets it). It draws the partials (contrast from
    /// ChangeContrast), the tagged harmonics, the ramp's grains, the markers and the scrub line.
    /// Left click scrubs (or tags after StartTagging), a left drag zooms, a double click unzooms,
    /// the right button opens the edit menu; the keys are listed in that menu.
    /// </summary>
    public class PartialsDisplay : Control, IPartialsDisplay
    {
        /// <summary>
        /// Spans the whole duration across, and vertically the band from 0 Hz up to
        /// KInitialDisplayFreq: Y is the fraction from the top where that frequency sits, and the
        /// height runs down to the bottom edge.
        /// </summary>
        private static readonly RectangleF KDefaultZoom = new RectangleF(0, 1f - (float)Constants.KInitialDisplayFreq / Constants.KMaxFreq, 1, (float)Constants.KInitialDisplayFreq / Constants.KMaxFreq);

        private PartialDocument document;
        private Bitmap partialsLayer;
        private RectangleF zoomRectangle = KDefaultZoom;
        private float contrast = 0.5f;
        /// <summary>
        /// A negative value means no scrub line; OnPaint draws one only for values of zero or more.
        /// </summary>
        private float scrubTime = -1;
        /// <summary>
        /// Painted white instead of its normal colour; set by grain player messages and cleared by
        /// a plain scrub.
        /// </summary>
        private Grain highlightedGrain;
        private string labelText = "";
        /// <summary>
        /// Pixel position of the last mouse press, used as the fixed corner of the drag rectangle.
        /// </summary>
        private Point mouseDownAt;
        /// <summary>
        /// Rectangle.Empty means there is no rectangle to draw and no pending zoom.
        /// </summary>
        private Rectangle dragRectangle;
        private bool dragging;
        /// <summary>
        /// Held in seconds and hertz, not pixels, so menu actions and popups still refer to the
        /// same spot after the view changes.
        /// </summary>
        private PointF lastClick;
        private readonly ContextMenuStrip editMenu = new ContextMenuStrip();
        private readonly ContextMenuStrip harmonicMenu = new ContextMenuStrip();
        private readonly ContextMenuStrip pretrackingMenu = new ContextMenuStrip();

        public PartialsDisplay()
        {
            // Double buffering prevents flicker. Selectable lets the control take focus so keys
            // reach OnKeyDown. ResizeRedraw repaints on resize, which lets OnPaint's size check
            // rebuild the cached bitmap.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Black;
            TabStop = true;

            // The text after the tab shows the key that ProcessKey maps to the same action; menu
            // items act at the right-click point, while keys act at the presenter's time.
            editMenu.Items.Add("Drop left marker here\t[", null, (s, e) => Presenter.DropMarker(true, lastClick.X));
            editMenu.Items.Add("Drop right marker here\t]", null, (s, e) => Presenter.DropMarker(false, lastClick.X));
            editMenu.Items.Add("Reset markers\tR", null, (s, e) => Presenter.ResetMarkers());
            editMenu.Items.Add("Clear harmonics\tEsc", null, (s, e) => Presenter.OnClearHarmonics());
            editMenu.Items.Add("Delete grain here\tDel", null, (s, e) => DeleteGrainAt(lastClick.X));
            editMenu.Items.Add("Clear ramp\tCtrl+Del", null, (s, e) => Presenter.OnClearRamp());
            editMenu.Items.Add("Play/stop\tSpace", null, (s, e) => Presenter.OnPressSpaceBar());
            editMenu.Items.Add("Send to simulator\tS", null, (s, e) => Presenter.OnSendToSimulator());

            for (int harmonic = 1; harmonic <= Constants.KMaxHarmonicToTrack; harmonic++)
            {
                // A C# for loop shares one variable across iterations, so without this copy every
                // item would pass the value left after the loop ends.
                int index = harmonic;
                harmonicMenu.Items.Add("Harmonic " + harmonic, null, (s, e) => Presenter.ManuallySelectFundamental(lastClick.X, lastClick.Y, index));
            }

            pretrackingMenu.Items.Add("Fundamental up an octave\tPgUp", null, (s, e) => Presenter.ShiftFundamental(1));
            pretrackingMenu.Items.Add("Fundamental down an octave\tPgDn", null, (s, e) => Presenter.ShiftFundamental(-1));
            pretrackingMenu.Items.Add("Clear harmonics\tEsc", null, (s, e) => Presenter.OnClearHarmonics());
            pretrackingMenu.Items.Add("Start cycle tracking", null, (s, e) => Presenter.OnGranularDecomp());
        }

        #region Injects

        [Dependency]
        public Logger Logger { get; set; }

        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        [Dependency]
        public PaintCoordinator PaintCoordinator { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        /// <summary>
        /// Not injected: it is assigned in Initialize and hidden from designer serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICentralPresenter Presenter { get; set; }

        #endregion

        /// <summary>
        /// The tagging mode StartTagging set ("auto" or "manual"); the next click tags and clears it.
        /// </summary>
        public string TaggingType { get; private set; }

        public float Contrast { get { return contrast; } }

        public float ScrubTime { get { return scrubTime; } }

        public string LabelText { get { return labelText; } }

        public RectangleF ZoomRectangle
        {
            get { return zoomRectangle; }
            set
            {
                // A zero or negative size falls back to the default, because the conversions
                // divide by the width and height.
                zoomRectangle = value.Width > 0 && value.Height > 0 ? value : KDefaultZoom;
                RePaint(eUpdateLayer.Everything);
            }
        }

        #region IPartialsDisplay

        public void Initialize(ICentralPresenter centralPresenter)
        {
            Presenter = centralPresenter;
            if (Settings != null)
            {
                // Without settings, the contrast keeps its field default of 0.5.
                contrast = Settings.Contrast;
            }
            // Close removes all of these registrations for this control in one call.
            NotificationManager.RegisterInterest<object, StartTagging>(OnStartTagging);
            NotificationManager.RegisterInterest<object, ChangeContrast>(OnChangeContrast);
            NotificationManager.RegisterInterest<object, SetMarkerLocation>(OnSetMarkerLocation);
            NotificationManager.RegisterInterest<object, SetScrubLocation>(OnSetScrubLocation);
            NotificationManager.RegisterInterest<object, GrainPlayersPositionChanged>(OnGrainPlayersPositionChanged);
        }

        public void Close()
        {
            NotificationManager.RemoveInterest(this);
        }

        public void DisplayPartialsDocument(PartialDocument partialDocument)
        {
            document = partialDocument;
            scrubTime = -1;
            highlightedGrain = null;
            labelText = "";
            TaggingType = null;
            // A document's saved zoom is restored; no document, or a saved rectangle with no area,
            // gives the default view.
            zoomRectangle = document != null ? document.Properties.ZoomRectangle : KDefaultZoom;
            if (zoomRectangle.Width <= 0 || zoomRectangle.Height <= 0)
            {
                zoomRectangle = KDefaultZoom;
            }
            RePaint(eUpdateLayer.Everything);
        }

        /// <summary>
        /// The partials are drawn once into a bitmap; layers above them are drawn on every paint.
        /// </summary>
        public void RePaint(eUpdateLayer layer)
        {
            // Layers whose value is not above TonalPartials drop the cached bitmap, so the next
            // OnPaint rebuilds it; higher layers only invalidate, since they are redrawn on every
            // paint anyway.
            if (layer <= eUpdateLayer.TonalPartials && partialsLayer != null)
            {
                partialsLayer.Dispose();
                partialsLayer = null;
            }
            Invalidate();
        }

        public void SetLabelText(string text)
        {
            labelText = text;
            Invalidate();
        }

        /// <summary>
        /// After a harmonic slice is found: the choices that follow (shift, clear, start tracking).
        /// </summary>
        public void DisplayPretrackingPopup()
        {
            if (Visible && IsHandleCreated)
            {
                // Showing a menu needs a window handle, so the popup is skipped while hidden; it
                // opens at lastClick converted back to pixels.
                pretrackingMenu.Show(this, new Point((int)TimeToX(lastClick.X), (int)FrequencyToY(lastClick.Y)));
            }
        }

        #endregion

        #region Messages

        private void OnStartTagging(object sender, StartTagging message)
        {
            TaggingType = message.TaggingType;
            // The cross cursor marks tagging mode until the next ClickAt resets it.
            Cursor = Cursors.Cross;
            if (Logger != null)
            {
                Logger.Debug(TaggingType == "manual" ? "Click on a partial to tag its harmonic." : "Click on the ramp where tracking should begin.");
            }
        }

        private void OnChangeContrast(object sender, ChangeContrast message)
        {
            contrast = message.Contrast;
            // Shading is baked into the cached bitmap, so the partials layer must be rebuilt.
            RePaint(eUpdateLayer.TonalPartials);
        }

        private void OnSetMarkerLocation(object sender, SetMarkerLocation message)
        {
            // Nothing in the message is read; the markers are taken from document.Boundaries when
            // painting.
            RePaint(eUpdateLayer.Markers);
        }

        private void OnSetScrubLocation(object sender, SetScrubLocation message)
        {
            scrubTime = message.AbsoluteTime;
            highlightedGrain = null;
            RePaint(eUpdateLayer.ScrubLine);
        }

        private void OnGrainPlayersPositionChanged(object sender, GrainPlayersPositionChanged message)
        {
            scrubTime = message.AbsoluteTime;
            highlightedGrain = message.Grain;
            RePaint(eUpdateLayer.HighlightedGrain);
        }

        #endregion

        #region Mouse and keys

        /// <summary>
        /// A click at a time (s) and frequency (Hz): tags when tagging was started, else scrubs.
        /// </summary>
        public void ClickAt(float time, float freq)
        {
            // Stored even without a document, so a later popup uses this point.
            lastClick = new PointF(time, freq);
            if (document == null)
            {
                return;
            }
            var taggingType = TaggingType;
            // The mode is cleared and the cursor restored before dispatching, so each StartTagging
            // applies to one click only.
            TaggingType = null;
            Cursor = Cursors.Default;
            if (taggingType == "auto")
            {
                Presenter.AutoSelectFundamental(time);
            }
            else if (taggingType == "manual")
            {
                if (Visible && IsHandleCreated)
                {
                    // The chosen menu item later sends lastClick and its harmonic number to the
                    // presenter.
                    harmonicMenu.Show(this, new Point((int)TimeToX(time), (int)FrequencyToY(freq)));
                }
            }
            else
            {
                // An ordinary click, which the presenter treats as a scrub.
                Presenter.OnClickOnPartialsScreen(time, freq);
            }
        }

        /// <summary>
        /// The display's keys; markers and grains act at the scrub time.
        /// </summary>
        public bool ProcessKey(Keys keyData)
        {
            if (document == null)
            {
                return false;
            }
            // Keys act at the presenter's current time, not at the mouse position.
            float time = Presenter.AbsoluteTime;
            switch (keyData)
            {
                case Keys.Space: Presenter.OnPressSpaceBar(); return true;
                // Without tagged harmonics the key does nothing but is still reported as handled.
                case Keys.PageUp: if (document.Harmonics != null) Presenter.ShiftFundamental(1); return true;
                case Keys.PageDown: if (document.Harmonics != null) Presenter.ShiftFundamental(-1); return true;
                case Keys.Escape: Presenter.OnClearHarmonics(); return true;
                case Keys.OemOpenBrackets: Presenter.DropMarker(true, time); return true;
                case Keys.OemCloseBrackets: Presenter.DropMarker(false, time); return true;
                case Keys.R: Presenter.ResetMarkers(); return true;
                case Keys.Delete: DeleteGrainAt(time); return true;
                // KeyData includes modifiers, so Ctrl+Delete matches this case and not the plain
                // Delete above.
                case Keys.Control | Keys.Delete: Presenter.OnClearRamp(); return true;
                case Keys.S: Presenter.OnSendToSimulator(); return true;
            }
            return false;
        }

        private void DeleteGrainAt(float time)
        {
            if (document == null || document.Ramp == null)
            {
                return;
            }
            // Takes the last grain, in list order, whose StartTime is at or before the time. With
            // starts 0.0, 0.1 and 0.2 and a time of 0.15, the grain at 0.1 is chosen; a time
            // before every start deletes nothing.
            var grain = document.Ramp.Grains.LastOrDefault(x => x.StartTime <= time);
            if (grain != null)
            {
                Presenter.DeleteGrain(grain);
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Every key counts as input, so arrows and Tab reach OnKeyDown instead of moving
            // focus.
            return true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            e.Handled = ProcessKey(e.KeyData);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus on a press lets the following keys come to this control.
            Focus();
            mouseDownAt = e.Location;
            // Only the left button starts a drag; the right button is handled when it is released.
            dragging = e.Button == MouseButtons.Left;
            dragRectangle = Rectangle.Empty;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
            {
                // The rectangle is normalised so dragging in any direction gives a positive width
                // and height.
                dragRectangle = Rectangle.FromLTRB(Math.Min(mouseDownAt.X, e.X), Math.Min(mouseDownAt.Y, e.Y), Math.Max(mouseDownAt.X, e.X), Math.Max(mouseDownAt.Y, e.Y));
                RePaint(eUpdateLayer.DrawRectangle);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right)
            {
                // The edit menu's items act at this converted point.
                lastClick = new PointF(XToTime(e.X), YToFrequency(e.Y));
                if (document != null)
                {
                    editMenu.Show(this, e.Location);
                }
                return;
            }
            // Buttons other than left and right end here with no effect.
            if (!dragging)
            {
                return;
            }
            dragging = false;
            // Anything up to 4 pixels in either direction counts as a click, not a zoom.
            if (dragRectangle.Width > 4 && dragRectangle.Height > 4 && document != null)
            {
                // The new zoom is relative to the current one, so zooms nest. With X 0, width 1
                // and an 800-pixel client, dragging from 200 to 400 gives X 0.25 and width 0.25.
                var zoom = new RectangleF(
                    zoomRectangle.X + zoomRectangle.Width * dragRectangle.Left / ClientSize.Width,
                    zoomRectangle.Y + zoomRectangle.Height * dragRectangle.Top / ClientSize.Height,
                    zoomRectangle.Width * dragRectangle.Width / ClientSize.Width,
                    zoomRectangle.Height * dragRectangle.Height / ClientSize.Height);
                dragRectangle = Rectangle.Empty;
                // Through the setter, so the view is checked and fully repainted.
                ZoomRectangle = zoom;
                return;
            }
            dragRectangle = Rectangle.Empty;
            ClickAt(XToTime(e.X), YToFrequency(e.Y));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Double clicking returns to the default view.
            ZoomRectangle = KDefaultZoom;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Without wave data the duration is 1, so times are treated as fractions of the plane.
        /// </summary>
        private float Duration { get { return document != null && document.WaveData != null ? document.Duration : 1f; } }

        public float TimeToX(float time)
        {
            // With a 10 s document, zoom X 0.25 and width 0.5, and 800 pixels, time 5 gives (0.5 -
            // 0.25) / 0.5 * 800 = 400.
            return (time / Duration - zoomRectangle.X) / zoomRectangle.Width * ClientSize.Width;
        }

        public float FrequencyToY(float freq)
        {
            // Frequency is first turned into a fraction from the top (1 - f / KMaxFreq), then
            // placed within the zoomed band.
            return (1f - freq / Constants.KMaxFreq - zoomRectangle.Y) / zoomRectangle.Height * ClientSize.Height;
        }

        public float XToTime(int x)
        {
            // Math.Max keeps a control of zero width from dividing by zero.
            return (zoomRectangle.X + zoomRectangle.Width * x / Math.Max(1, ClientSize.Width)) * Duration;
        }

        public float YToFrequency(int y)
        {
            return (1f - zoomRectangle.Y - zoomRectangle.Height * y / Math.Max(1, ClientSize.Height)) * Constants.KMaxFreq;
        }

        private Bitmap DrawPartials()
        {
            // Bitmap cannot be created with a zero size, so a collapsed control still gets a 1×1
            // image.
            var bitmap = new Bitmap(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(BackColor);
                float maxMagnitude = document.MaxAmplitue;
                if (maxMagnitude <= 0)
                {
                    // If the document gives no positive maximum, it uses the largest amplitude
                    // among partials that have nodes, or 1 if there are none.
                    maxMagnitude = document.Partials.Where(x => x.Nodes.Count > 0).Select(x => x.MaxAmplitude).DefaultIfEmpty(1f).Max();
                }
                // The contrast lifts weak partials: a level l is drawn at l^(1 - contrast).
                float exponent = Math.Max(0.05f, 1f - contrast);
                foreach (var partial in document.Partials)
                {
                    // Each segment joins two consecutive nodes and is shaded by its later node, so
                    // a partial with a single node draws nothing.
                    for (int i = 1; i < partial.Nodes.Count; i++)
                    {
                        var a = partial.Nodes[i - 1];
                        var b = partial.Nodes[i];
                        // With contrast 0.5 the exponent is 0.5, so a node at a quarter of the
                        // maximum gets level 0.5 and shade 127; ratios outside 0 to 1 are clamped
                        // first.
                        float level = (float)Math.Pow(Math.Min(1f, Math.Max(0f, b.Magnitude / maxMagnitude)), exponent);
                        int shade = (int)(255 * level);
                        using (var pen = new Pen(Color.FromArgb(shade, shade, shade)))
                        {
                            g.DrawLine(pen, TimeToX(a.Time), FrequencyToY(a.Frequency), TimeToX(b.Time), FrequencyToY(b.Frequency));
                        }
                    }
                }
            }
            return bitmap;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            if (document == null)
            {
                g.Clear(BackColor);
                return;
            }
            // Rebuilt when missing or when the control size no longer matches.
            if (partialsLayer == null || partialsLayer.Size != ClientSize)
            {
                if (partialsLayer != null) partialsLayer.Dispose();
                partialsLayer = DrawPartials();
            }
            g.DrawImageUnscaled(partialsLayer, 0, 0);

            // The tracked harmonic range sets which harmonics get ramp dots and which tagged
            // harmonics are drawn in yellow.
            int min = document.Properties.MinimumPartialTracking;
            int max = document.Properties.MaximumPartialTracking;

            // Markers: outside them the plane is shaded.
            float left = TimeToX(document.Boundaries[0] * Duration);
            // Boundaries are fractions of the duration, scaled to seconds before conversion.
            float right = TimeToX(document.Boundaries[1] * Duration);
            using (var shade = new SolidBrush(Color.FromArgb(96, Color.Black)))
            {
                // Math.Max stops the fill width going negative when a marker lies outside the
                // view.
                g.FillRectangle(shade, 0, 0, Math.Max(0, left), ClientSize.Height);
                g.FillRectangle(shade, right, 0, Math.Max(0, ClientSize.Width - right), ClientSize.Height);
            }
            g.DrawLine(Pens.LimeGreen, left, 0, left, ClientSize.Height);
            g.DrawLine(Pens.Red, right, 0, right, ClientSize.Height);

            // The ramp: each grain at its start time, at the harmonics being tracked.
            if (document.Ramp != null)
            {
                foreach (var grain in document.Ramp.Grains)
                {
                    float x = TimeToX(grain.StartTime);
                    // The highlight takes precedence over the deleted colour.
                    var brush = grain == highlightedGrain ? Brushes.White : grain.Deleted ? Brushes.Red : Brushes.DeepSkyBlue;
                    // One dot per harmonic h at frequency h times SizeFrequency; if min exceeds
                    // max, no dots are drawn, but the bottom tick still is.
                    for (int h = min; h <= max; h++)
                    {
                        g.FillRectangle(brush, x - 1, FrequencyToY(h * grain.SizeFrequency) - 1, 3, 3);
                    }
                    g.DrawLine(grain.Deleted ? Pens.Red : Pens.DeepSkyBlue, x, ClientSize.Height - 6, x, ClientSize.Height);
                }
            }

            // The tagged harmonics.
            if (document.Harmonics != null)
            {
                // All tagged harmonics share one time, shown as a dotted vertical line.
                float x = TimeToX(document.Harmonics.Time);
                using (var dash = new Pen(Color.Yellow) { DashStyle = DashStyle.Dot })
                {
                    g.DrawLine(dash, x, 0, x, ClientSize.Height);
                }
                foreach (var harmonic in document.Harmonics.Harmony)
                {
                    float y = FrequencyToY(harmonic.Value.Node.Frequency);
                    // Harmonics inside the tracked range are yellow, and the rest grey.
                    var pen = harmonic.Key >= min && harmonic.Key <= max ? Pens.Yellow : Pens.Gray;
                    g.DrawEllipse(pen, x - 4, y - 4, 8, 8);
                    g.DrawString(harmonic.Key.ToString(), Font, pen.Brush, x + 5, y - 7);
                }
            }

            if (scrubTime >= 0)
            {
                float x = TimeToX(scrubTime);
                g.DrawLine(Pens.Orange, x, 0, x, ClientSize.Height);
            }

            if (dragRectangle != Rectangle.Empty)
            {
                g.DrawRectangle(Pens.White, dragRectangle);
            }

            // Drawn last so the label sits above every other layer.
            g.DrawString(labelText, Font, Brushes.White, 4, 4);
        }

        protected override void Dispose(bool disposing)
        {
            // The cached bitmap owns GDI resources and is released along with the control.
            if (disposing && partialsLayer != null)
            {
                partialsLayer.Dispose();
                partialsLayer = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
