using System;
using System.Linq;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using SolvoTra.Drivers;
using Unity;

namespace SolvoTra
{
    /// <summary>
    /// Plays the document's wave from a time through the audio device (the space bar when no synth
    /// runs); with Settings.PlayBetweenMarker only the part between the markers plays. The device
    /// is the DirectXDriver stand-in, so the samples are prepared and nothing is heard.
    /// </summary>
    public class PartialDocumentSamplePlayer : IDisposable
    {
        [Dependency]
        public DirectXDriver Driver { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        public PartialDocument Document { get; private set; }

        /// <summary>
        /// The samples handed to the device by the last Play.
        /// </summary>
        public WaveData Playing { get; private set; }

        public void Init(PartialDocument document)
        {
            Document = document;
        }

        public void Play(float absoluteTime)
        {
            if (Document == null || Document.WaveData == null || Driver == null || Driver.Core == null)
            {
                return;
            }
            var wave = Document.WaveData;
            int start = (int)(absoluteTime * wave.SampleRate);
            int end = wave.Length;
            if (Settings != null && Settings.PlayBetweenMarker)
            {
                start = Math.Max(start, (int)(Document.Boundaries[0] * wave.Length));
                end = (int)(Document.Boundaries[1] * wave.Length);
            }
            start = Math.Max(0, Math.Min(start, end));
            var channels = wave.MultiChannelData.Select(x => x.Skip(start).Take(end - start).ToArray()).ToArray();
            Playing = new WaveData(wave.Name, channels, wave.SampleRate);
        }

        public void Dispose()
        {
            Playing = null;
        }
    }
}
