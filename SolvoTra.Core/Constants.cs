using System;
using System.Linq;

namespace SolvoTra.Core
{
    /// <summary>
    /// Simple Class to hold key constants - accessable from everywhere
    /// </summary>
    public static class Constants
    {
        public const float KIntervalMilliseconds = 50.0f;

        public const float KSilenceThresholdRMS = 0.0001f;

        public const float KOneSemiTone = 0.059463f;

        public const float KMaxSemiTonesDelta = 0.17838901f;

        public const int KMaxHarmonicToTrack = 14;

        public const int KMinHarmonicToTrack = 3;

        /// <summary>
        /// How much error we are willing to tolerate in tracking harmonics
        /// </summary>
        public const float KPercentErrorAllowedOfHarmonics = .03f;

        /// <summary>
        /// The number of FFT bins that we will search to either side of a candidate fundamental
        /// </summary>
        public const int KBinSearchWidth = 3;

        public static float KMaxDBChange;

        public static float KMinimumDbThreshold;

        public static float K3Db;

        /// <summary>
        /// The minimum for all rate slider controls
        /// </summary>
        public const float KMinRateDisplayed = 10f;

        /// <summary>
        /// Minimum log rate
        /// </summary>
        public static float MinRateLog = (float)Math.Log10(KMinRateDisplayed);

        /// <summary>
        /// The initial range to display of the frequency
        /// </summary>
        public const int KInitialDisplayFreq = 1500;

        public const int KMaxAnalysisFreq = 2500;

        public const int KDefaultTrackingHarmonic = 8;

        public const int KFloatAlignment = 4;

        public const int KSIMDAlignment = 16;

        public const int kDefaultCoherencyHarmonic = 100;

        public const int KDefaultSamplingRate = 44100;

        public static readonly int[] KWindowSizes = {2048,4096,8192,16384,32768,65536,131072};

        public const int KMaxFreq = 22050;
        

        public const int KCrossfadeSamples = 20;

        public const int kMaxCrossfadeSamples = 300;

        public const int KNumberOfWaveformSamples = 700;
        
        public const string KPitchRemapperPrefix = "REMAPPED_";

        public const string KToolsideModelExtension = ".Model";

        public const string KCompiledModelExtension = ".mod";

        public const string kCompiledGrainExtension = ".grain";

        public static float KDemoSilenceInterval = 20.0f;

        public static float KDemoSilenceDuration = 1.0f;

        public const int RampCacheVersion = 2;

        public static int KDefaultWindowSize;

        static Constants()
        {
            K3Db = (float)Math.Sqrt(2);
            KMaxDBChange = (float)Math.Pow(K3Db, 15);
            KMinimumDbThreshold = (1 / (float)Math.Pow(K3Db, 15));
            KDefaultWindowSize = 16384;
        }

        public static float MaxRateLog
        {
            get
            {
                return (float)Math.Log10(KMaxFreq);
            }
        }
    }
}
