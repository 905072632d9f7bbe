/*
 * Extends the granular control block to 128 bytes, adding four-byte fields from offset 76 to 124.
 * Each property reads and writes the byte block through the inherited accessors, with no separate
 * backing fields, so values loaded with FromBytes show up directly. The constructor sets every
 * default through these properties and then writes the two header shorts last.
 */
using System;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// The accel/decel model's native control data (128 bytes). It begins with the granular block,
    /// whose defaults it partly overrides, and carries its own size word at 72 (001
    /// Module1.InitAccelDecelControlData).
    /// </summary>
    [Serializable]
    public class AccelDecelModelControlData : GranularModelControlData
    {
        /// <summary>
        /// Hides the base constant: code that names GranularModelControlData.NativeSize still gets
        /// the granular size, as the grain header uses it.
        /// </summary>
        public new const int NativeSize = 128;

        /// <summary>
        /// Passes this class's 128 to the base constructor instead of the granular size.
        /// </summary>
        public AccelDecelModelControlData() : base(NativeSize)
        {
            FilterDepth = 0.2f;
            PitchScale = 1f;
            AccelThreshold = 0.8f;
            DecelThreshold = 0f;
            MasterVolume = 1f;
            AccelVolume = 1f;
            DecelVolume = 1f;
            LoadSmoothing = 0.01f;
            IdleVolume = 0.2f;
            IdleCrossfade = 0.3f;
            PopsVolume = 0.7f;
            PopsPerShift = 3;
            SingleRamp = false;
            PopsMode = 1;
            PopsProbability = 0.1f;
            // Written after all the property defaults, so these two shorts hold 1 and 128 whatever
            // the base constructor put there.
            SetShort(0, 1);
            SetShort(72, NativeSize);
        }

        /// <summary>
        /// Control data for a model with an accel ramp only.
        /// </summary>
        public static AccelDecelModelControlData DefaultSingleRamp()
        {
            // The object initializer runs after the constructor, so only SingleRamp changes from
            // the constructor's false; every other default stays.
            return new AccelDecelModelControlData { SingleRamp = true };
        }

        public float AccelThreshold { get { return GetFloat(76); } set { SetFloat(76, value); } }
        public float DecelThreshold { get { return GetFloat(80); } set { SetFloat(80, value); } }
        /// <summary>
        /// The bool takes a full four-byte slot, since the next field starts at 88.
        /// </summary>
        public bool SingleRamp { get { return GetBool(84); } set { SetBool(84, value); } }
        public float AccelVolume { get { return GetFloat(88); } set { SetFloat(88, value); } }
        public float DecelVolume { get { return GetFloat(92); } set { SetFloat(92, value); } }
        public float LoadSmoothing { get { return GetFloat(96); } set { SetFloat(96, value); } }
        public float IdleVolume { get { return GetFloat(100); } set { SetFloat(100, value); } }
        public float IdleCrossfade { get { return GetFloat(104); } set { SetFloat(104, value); } }
        public int PopsPerShift { get { return GetInt(108); } set { SetInt(108, value); } }
        public float PopsVolume { get { return GetFloat(112); } set { SetFloat(112, value); } }
        public float MasterVolume { get { return GetFloat(116); } set { SetFloat(116, value); } }
        public int PopsMode { get { return GetInt(120); } set { SetInt(120, value); } }
        public float PopsProbability { get { return GetFloat(124); } set { SetFloat(124, value); } }
    }
}
