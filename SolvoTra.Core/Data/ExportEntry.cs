/*
 * Describes one export target: title, relative path, byte order, quality factor, sample rate and
 * window size. Defaults are set on construction, and zero values are repaired after
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace SolvoTra.Core.Data
{
    [Serializable]
    public class ExportEntry
    {
        public ExportEntry()
        {
            BigEndian = false;
            QualityFactor = 10.0f;
            Title = "";
            RelativePath = "";
            // WindowSize is not set here, so a newly built entry holds zero until the
            // deserialization fixup replaces it.
            SampleRate = Constants.KDefaultSamplingRate;
        }

        public string Title { get; set; }

        public string RelativePath { get; set; }

        public bool BigEndian { get; set; }

        public float QualityFactor { get; set; }

        public int SampleRate { get; set; }

        public int WindowSize { get; set; }
        
        [OnDeserialized()]
        private void FixupVersion(StreamingContext context)
        {
            // A zero marks a value absent from the stored data, so each is replaced with its
            // default from Constants.
            if (SampleRate == 0)
                SampleRate = Constants.KDefaultSamplingRate;
            if (WindowSize == 0)
                WindowSize = Constants.KDefaultWindowSize;
        }
    }
}
