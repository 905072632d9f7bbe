using System;
using System.Collections.Generic;
using System.Linq;
using SolvoTra.Core.Wave;
using SolvoTra.Process;

namespace SolvoTra.Core.Data
{
    /// <summary>
    /// The grains tracked over one recording, with the recording itself and the cache of grains
    /// already resampled for export. Stored with BinaryFormatter inside a .partial, so the field
    /// names must stay fixed.
    /// </summary>
    [Serializable]
    public class Ramp : ICloneable
    {
        public Ramp(PartialDocument document, List<Grain> grains, ePlayerType playerType)
        {
            Grains = grains;
            WaveData = document.WaveData;
            SampleingRate = document.WaveData.SampleRate;
            PlayerType = playerType;
            // Shared with the document, so compile options changed there apply to this ramp.
            Options = document.CompileOptions;
            Name = document.Properties.Name;
            MultiChannelCache = new Dictionary<ResampledGrain, WaveData>();
            CullMarkerStart = 0f;
            CullMarkerFinish = 1f;
        }

        public string Name { get; set; }

        /// <summary>
        /// Grains in recorded order.
        /// </summary>
        public List<Grain> Grains { get; set; }

        public WaveData WaveData { get; set; }

        public int Channels { get { return WaveData.Channels; } }

        public int SampleingRate { get; private set; }

        public ePlayerType PlayerType { get; private set; }

        public bool IsAccelerating { get { return PlayerType == ePlayerType.Acceleration; } }

        public CompileOptions Options { get; set; }

        /// <summary>
        /// Hash of the settings the cached grains were resampled under.
        /// </summary>
        public int CacheVersion { get; set; }

        public Dictionary<ResampledGrain, WaveData> MultiChannelCache { get; private set; }

        /// <summary>
        /// Fractions of the recording's duration; grains starting outside them are left out of
        /// the adjusted grains.
        /// </summary>
        public float CullMarkerStart { get; set; }
        public float CullMarkerFinish { get; set; }

        public float StartTime { get { return Grains.First().StartTime; } }

        public float EndTime { get { return Grains.Last().StartTime + Grains.Last().Duration; } }

        public float Duration { get { return EndTime - StartTime; } }

        public float MinFrequency { get { return GrainAdjustment.InitializeAllGrains(this).Min(x => x.Frequency); } }

        public float MaxFrequency { get { return GrainAdjustment.InitializeAllGrains(this).Max(x => x.Frequency); } }

        /// <summary>
        /// Grains and cache are copied; the wave data and the compile options stay shared.
        /// </summary>
        public object Clone()
        {
            var retval = (Ramp)MemberwiseClone();
            retval.Grains = Grains.ConvertAll(x => (Grain)x.Clone());
            retval.MultiChannelCache = new Dictionary<ResampledGrain, WaveData>(MultiChannelCache);
            return retval;
        }
    }

    /// <summary>
    /// The pre-sized grains of a document, built from its ramp at the given sample rate.
    /// </summary>
    [Serializable]
    public class ResampledGrainCache
    {
        public ResampledGrainCache(int sampleRate)
        {
            SampleRate = sampleRate;
        }

        public int SampleRate { get; private set; }
    }
}
