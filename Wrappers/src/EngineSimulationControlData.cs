/*
 * Holds the engine simulation parameters in a 68-byte native block. Two header shorts sit at
 * offsets 0 and 2, followed by sixteen four-byte fields from offset 4 to 64. Each property reads
 * and writes the block directly through the base accessors. The constructor first sets every
 * default through the properties and then writes the header shorts.
 */
using System;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// The engine simulation's native control data (68 bytes; 001 Module1.ComputeHash hashes all
    /// of it at This). Defaults are the native constructor's (Module1.InitEngineControlData).
    /// </summary>
    [Serializable]
    public class EngineSimulationControlData : NativeControlData
    {
        /// <summary>
        /// Used by the model file header both to size the bytes it reads back and to size the zero
        /// block written when there is no control data.
        /// </summary>
        public const int NativeSize = 68;

        /// <summary>
        /// The header shorts are written after all defaults, so they end up holding 1 at offset 0
        /// and 68 at offset 2.
        /// </summary>
        public EngineSimulationControlData() : base(NativeSize)
        {
            ThrottleAttack = 0.2f;
            ThrottleRelease = 0.05f;
            LoadExponent = 1.5f;
            IdleThrottle = 0.25f;
            RpmSmoothing = 0.02f;
            RevLimiterFrequency = 8f;
            RevLimiterDepth = 0.2f;
            AutomaticShifting = true;
            ShiftDuration = 12f;
            ShiftDip = 0f;
            AccelLoad = 0.3f;
            DecelLoad = 0.3f;
            IdleLoad = 0.7f;
            CruiseLoad = 0.6f;
            PopsThreshold = 0.5f;
            PopsLoad = 0.6f;
            SetShort(0, 1);
            SetShort(2, NativeSize);
        }

        /// <summary>
        /// Fields are four bytes apart: the sixteenth starts at 4 + 15 * 4 = 64 and ends at 68,
        /// exactly NativeSize.
        /// </summary>
        public float ThrottleAttack { get { return GetFloat(4); } set { SetFloat(4, value); } }
        public float ThrottleRelease { get { return GetFloat(8); } set { SetFloat(8, value); } }
        public float LoadExponent { get { return GetFloat(12); } set { SetFloat(12, value); } }
        public float IdleThrottle { get { return GetFloat(16); } set { SetFloat(16, value); } }
        public float RpmSmoothing { get { return GetFloat(20); } set { SetFloat(20, value); } }
        /// <summary>
        /// The bool takes a full four-byte slot, since the next field starts at 28.
        /// </summary>
        public bool AutomaticShifting { get { return GetBool(24); } set { SetBool(24, value); } }
        public float RevLimiterFrequency { get { return GetFloat(28); } set { SetFloat(28, value); } }
        public float RevLimiterDepth { get { return GetFloat(32); } set { SetFloat(32, value); } }
        public float ShiftDuration { get { return GetFloat(36); } set { SetFloat(36, value); } }
        public float ShiftDip { get { return GetFloat(40); } set { SetFloat(40, value); } }
        public float AccelLoad { get { return GetFloat(44); } set { SetFloat(44, value); } }
        public float DecelLoad { get { return GetFloat(48); } set { SetFloat(48, value); } }
        public float IdleLoad { get { return GetFloat(52); } set { SetFloat(52, value); } }
        public float CruiseLoad { get { return GetFloat(56); } set { SetFloat(56, value); } }
        public float PopsThreshold { get { return GetFloat(60); } set { SetFloat(60, value); } }
        public float PopsLoad { get { return GetFloat(64); } set { SetFloat(64, value); } }
    }
}
