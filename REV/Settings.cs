using System;
using SolvoTra.Wrappers;

namespace SolvoTra
{
    /// <summary>
    /// The user's settings: Program.LoadSettings reads them from UserSettings.xml in the data folder
    /// and CentralPresenter.SaveSettings writes them back (XmlSerializer, so every member is public
    /// and read/write).
    /// </summary>
    [Serializable]
    public class Settings
    {
        public Settings()
        {
            TaggingType = "auto";
            Contrast = 0.5f;
            AccelerationDecomp = true;
            UpdateParams = new GranularModelUpdateParams();
            ControlData = new GranularModelControlData();
        }

        public string LastOpenedWaveFile { get; set; }

        /// <summary>
        /// Reopened when the main dialog is shown.
        /// </summary>
        public string LastOpenedPartialsFile { get; set; }

        /// <summary>
        /// "auto" or "manual": the tag values of the two tagging menu items.
        /// </summary>
        public string TaggingType { get; set; }

        public string LastFolderPitchRemapper { get; set; }

        /// <summary>
        /// Fraction (0..1) of the contrast slider's maximum.
        /// </summary>
        public float Contrast { get; set; }

        public bool AccelerationDecomp { get; set; }

        public bool AutostartSynthAfterDecomp { get; set; }

        public bool TrackGrain { get; set; }

        public bool PlayBetweenMarker { get; set; }

        public bool ClipEdgesWithRemapper { get; set; }

        public GranularModelUpdateParams UpdateParams { get; set; }

        public GranularModelControlData ControlData { get; set; }
    }
}
