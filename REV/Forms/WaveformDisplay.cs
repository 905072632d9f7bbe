/*
 * Draws the first channel of WaveData as one vertical low-to-high line per pixel column.
 * DisplayWaveform stores the data and invalidates, and OnPaint maps the samples to columns and
 * MinMax to the control height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using REV.Interface;

namespace SolvoTra.Forms
{
    /// <summary>
    /// Draws the first channel of a wave: the lowest and highest sample under each pixel column,
    /// scaled so that MinMax spans the height.
    /// </summary>
    public class WaveformDisplay : Control, IWaveformDisplay
    {
        public WaveformDisplay()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
            ForeColor = Color.LightGreen;
            MinMax = new MinMax(-1f, 1f);
        }

        public WaveData WaveData { get; private set; }

        public MinMax MinMax { get; set; }

        public void DisplayWaveform(WaveData waveData)
        {
            WaveData = waveData;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Nothing is drawn for missing or empty data, a zero width, or an empty or inverted
            // MinMax range.
            if (WaveData == null || WaveData.Length == 0 || Width == 0 || MinMax.Max <= MinMax.Min)
            {
                return;
            }

            var samples = WaveData[0];
            // Pixels per sample unit: a height of 200 with a range of -1..1 gives 100.
            float scale = Height / (MinMax.Max - MinMax.Min);
            using (var pen = new Pen(ForeColor))
            {
                for (int x = 0; x < Width; x++)
                {
                    // Column x covers samples x·N/W up to (x+1)·N/W; the long arithmetic avoids
                    // overflow. With N = 1000 and W = 400, column 1 covers samples 2..4. Forcing
                    // end past start gives every column at least one sample when there are fewer
                    // samples than pixels.
                    int start = (int)((long)x * samples.Length / Width);
                    int end = Math.Max(start + 1, (int)((long)(x + 1) * samples.Length / Width));
                    float low = float.MaxValue, high = float.MinValue;
                    // From the column before's last sample, so that the columns join.
                    for (int i = Math.Max(0, start - 1); i < end && i < samples.Length; i++)
                    {
                        low = Math.Min(low, samples[i]);
                        high = Math.Max(high, samples[i]);
                    }
                    // Y is (Max − value) × scale, so with Max 1 and scale 100 a high of 0.5 draws
                    // at y 50. The +1 keeps a flat column visible as one pixel.
                    e.Graphics.DrawLine(pen, x, (MinMax.Max - high) * scale, x, (MinMax.Max - low) * scale + 1);
                }
            }
        }
    }
}
