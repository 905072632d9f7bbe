/*
 * Holds the granular synth's control values in a 72-byte unmanaged block that NativeControlData
 * allocates and zeroes. Native code reads that struct through This, while the properties read and
 * write the same bytes. Construction runs after the base has allocated the block and writes the
 * defaults, then the header shorts: version 1 at offset 0 and size 72 at offset 2. Each property
 * is a direct view of four bytes (one byte for the bool) at its offset, so nothing is cached and a
 * change is visible to native code at once.
 */
using System;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// The granular model's native control data (72 bytes): the ranges and idle values the synth
    /// plays by. Defaults are the native constructor's (001 Module1.InitGranularControlData).
    /// </summary>
    [Serializable]
    public class GranularModelControlData : NativeControlData
    {
        public const int NativeSize = 72;

        public GranularModelControlData() : this(NativeSize)
        {
        }

        /// <summary>
        /// A derived class may ask for a larger block; these fields keep offsets 0 to 71 within it,
        /// and any byte not set here reads as zero because the base zeroed the whole block.
        /// </summary>
        protected GranularModelControlData(int size) : base(size)
        {
            Volume = 1f;
            FilterDepth = 0.7f;
            PitchScale = 1f;
            GrainWidth = 2;
            RandomizationDepth = 3f;
            RandomizationRate = 6f;
            GrainOverlap = 20;
            RandomizationType = 0;
            MaxGrainSkip = 40;
            UpdateInterval = 15;
            IdleRpm = 500;
            FilterEnabled = true;
            CrossfadeDuration = 100;
            ThrottleValue = 0.7f;
            IdleFrequency = 0f;
            SetShort(0, 1);
            BreakingValue = 0f;
            IdleValue = 0f;
            SetShort(2, NativeSize);
        }

        public float Volume { get { return GetFloat(4); } set { SetFloat(4, value); } }
        public float FilterDepth { get { return GetFloat(8); } set { SetFloat(8, value); } }
        public float PitchScale { get { return GetFloat(12); } set { SetFloat(12, value); } }
        /// <summary>Grains either side of the playing one that take part.</summary>
        public int GrainWidth { get { return GetInt(16); } set { SetInt(16, value); } }
        public float RandomizationDepth { get { return GetFloat(20); } set { SetFloat(20, value); } }
        public float RandomizationRate { get { return GetFloat(24); } set { SetFloat(24, value); } }
        public int GrainOverlap { get { return GetInt(28); } set { SetInt(28, value); } }
        public int RandomizationType { get { return GetInt(32); } set { SetInt(32, value); } }
        public int MaxGrainSkip { get { return GetInt(36); } set { SetInt(36, value); } }
        public int UpdateInterval { get { return GetInt(40); } set { SetInt(40, value); } }
        public int IdleRpm { get { return GetInt(44); } set { SetInt(44, value); } }
        /// <summary>
        /// Only byte 48 is written; bytes 49 to 51 fill the slot up to CrossfadeDuration at 52 and
        /// stay zero.
        /// </summary>
        public bool FilterEnabled { get { return GetBool(48); } set { SetBool(48, value); } }
        /// <summary>Crossfade between grains, in samples.</summary>
        public int CrossfadeDuration { get { return GetInt(52); } set { SetInt(52, value); } }
        public float IdleFrequency { get { return GetFloat(56); } set { SetFloat(56, value); } }
        public float ThrottleValue { get { return GetFloat(60); } set { SetFloat(60, value); } }
        public float BreakingValue { get { return GetFloat(64); } set { SetFloat(64, value); } }
        public float IdleValue { get { return GetFloat(68); } set { SetFloat(68, value); } }
    }
}
