/*
 * Keeps the current document plus the last computed spectrum, waveform and caption. Each Display
 * call replaces these and invalidates, and OnPaint draws them: magnitudes in dB across the top
 * half with optional phase dots, and the waveform in the bottom half. DisplayPartialDoc must come
 * first, because both Display overloads stop early without a document. Display(float) clears
 * Grain, Display(Grain) sets it. RedrawWaveForm re-reads the current grain's samples so callers
 * can refresh the waveform after the ramp changes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolvoTra.Core;
using SolvoTra.Core.Data;
using SolvoTra.Managed;
using Unity;

namespace SolvoTra.Forms
{
    /// <summary>
    /// Beside the synth panel: the spectrum of the document at the scrub time (or of the grain the
    /// scrub snapped to) over 0..KMaxAnalysisFreq, and below it the waveform of that grain or
    /// frame; with ReleaseConfig.DisplayPhase the spectrum's phases are drawn too.
    /// </summary>
    public class SpectrumPhaseView : Control
    {
        private PartialDocument document;
        private Complex[] spectrum;
        private float[] waveform;
        private string caption = "";

        public SpectrumPhaseView()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
        }

        [Dependency]
        public ReleaseConfig ReleaseConfig { get; set; }

        public Grain Grain { get; private set; }

        public float Time { get; private set; }

        public void DisplayPartialDoc(PartialDocument partialDocument)
        {
            document = partialDocument;
            Grain = null;
            spectrum = null;
            waveform = null;
            caption = "";
            Invalidate();
        }

        /// <summary>
        /// The frame of the document's window size centred on absoluteTime.
        /// </summary>
        public void Display(float absoluteTime)
        {
            Time = absoluteTime;
            Grain = null;
            if (document == null || document.WaveData == null)
            {
                return;
            }
            var data = document.WaveData[0];
            // The centre sample is time times rate: 1.5 s at 44100 Hz is sample 66150.
            int centre = (int)(absoluteTime * document.WaveData.SampleRate);
            bool allZeros = false;
            spectrum = Spectrum.GetSpectrum(data, centre, 0, document.WaveData.SampleRate, document.WindowSize, ref allZeros);
            // The start is clamped, not padded. Centre 100 with a 1024 window gives start 0, and
            // near the end Take returns fewer than WindowSize samples.
            int start = Math.Max(0, Math.Min(data.Length, centre - document.WindowSize / 2));
            waveform = data.Skip(start).Take(document.WindowSize).ToArray();
            caption = string.Format("{0:0.000}s", absoluteTime);
            Invalidate();
        }

        /// <summary>
        /// The grain's spectrum and its samples (from the ramp, whose phase the grain phase
        /// slider adjusts).
        /// </summary>
        public void Display(Grain grain)
        {
            Grain = grain;
            // Grain is stored before the check, so it is set even when no document is loaded.
            // RedrawWaveForm then only repaints.
            if (document == null || grain == null)
            {
                return;
            }
            Time = grain.StartTime;
            bool allZeros = false;
            var data = document.WaveData[0];
            // Centred on the grain's middle sample. Unlike the time overload, this call passes the
            // grain's frequency and sampling rate.
            spectrum = Spectrum.GetSpectrum(data, grain.StartIndex + grain.Size / 2, grain.SizeFrequency, grain.SampleingRate, document.WindowSize, ref allZeros);
            caption = grain.ToString();
            RedrawWaveForm();
        }

        public void RedrawWaveForm()
        {
            if (document != null && Grain != null)
            {
                // A document with a ramp shows the ramp's samples, while the spectrum above is
                // still taken from document.WaveData.
                var source = document.Ramp != null ? document.Ramp.WaveData : document.WaveData;
                waveform = source[0].Skip(Grain.StartIndex).Take(Grain.Size).ToArray();
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            int half = ClientSize.Height / 2;
            g.DrawString(caption, Font, Brushes.White, 2, 2);
            if (spectrum != null && document != null)
            {
                // Keeps only the bins below KMaxAnalysisFreq; the long arithmetic avoids int
                // overflow. With a 5000 Hz limit, a 1024 window and 44100 Hz, 5000 × 1024 / 44100
                // gives 116 bins.
                int bins = Math.Min(spectrum.Length, (int)((long)Constants.KMaxAnalysisFreq * document.WindowSize / document.WaveData.SampleRate));
                // The small offset keeps Log10 finite for a zero bin, which maps to about -180 dB.
                var magnitudes = spectrum.Take(bins).Select(x => 20f * (float)Math.Log10(x.GetMagnitude() + 1e-9f)).ToArray();
                float max = magnitudes.Length > 0 ? magnitudes.Max() : 0f;
                // X spreads the bins across the full width; Max(1, bins - 1) avoids dividing by
                // zero for a single bin. Y is the distance below the peak: the peak sits at the
                // top, and 90 dB down or more sits at half height. With half = 100, a bin 45 dB
                // below the peak lands at y = 50.
                var points = magnitudes.Select((db, i) => new PointF(
                    i * ClientSize.Width / (float)Math.Max(1, bins - 1),
                    half * Math.Min(1f, (max - db) / 90f))).ToArray();
                // DrawLines needs at least two points.
                if (points.Length > 1)
                {
                    g.DrawLines(Pens.Lime, points);
                }
                if (ReleaseConfig != null && ReleaseConfig.DisplayPhase)
                {
                    for (int i = 0; i < bins; i++)
                    {
                        // A phase p is drawn at half × (0.5 − p / 2π). With half = 100, a phase of
                        // π/2 lands at y = 25.
                        float y = half * (0.5f - spectrum[i].GetPhase() / (float)(2 * Math.PI));
                        g.FillRectangle(Brushes.Orange, i * ClientSize.Width / (float)Math.Max(1, bins - 1), y, 1, 1);
                    }
                }
            }
            if (waveform != null && waveform.Length > 1)
            {
                // The waveform is normalised to its own peak. The 1e-6 floor avoids dividing by
                // zero on silence.
                float peak = Math.Max(1e-6f, waveform.Max(x => Math.Abs(x)));
                float quarter = ClientSize.Height / 4f;
                // Centred at three-quarter height, with the peak reaching a quarter of the height
                // above and below, so the waveform stays in the bottom half.
                var points = waveform.Select((s, i) => new PointF(
                    i * ClientSize.Width / (float)(waveform.Length - 1),
                    half + quarter - s / peak * quarter)).ToArray();
                g.DrawLines(Pens.Cyan, points);
            }
        }
    }
}
