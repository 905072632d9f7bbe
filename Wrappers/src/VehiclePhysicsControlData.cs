using System;
using System.Runtime.Serialization;

namespace SolvoTra.Wrappers
{
    /// <summary>
    /// The physics simulator's native vehicle data (36 bytes: version, size, weight, engine torque,
    /// braking force, then the ratios of the five gears).
    /// </summary>
    [Serializable]
    public class VehiclePhysicsControlData : NativeControlData
    {
        public const int NativeSize = 36;
        public const int NumberOfGears = 5;
        const int GearOffset = 16;

        private float[] serializedGearRatios;

        public VehiclePhysicsControlData() : base(NativeSize)
        {
            SetShort(0, 1);
            SetShort(2, NativeSize);
            Weight = 1000f;
            EngineTorque = 500f;
            BreakingHorsePower = 2000f;
            SerializedGearRatios = new[] { 3.5f, 2.2f, 1.5f, 1.1f, 0.9f };
        }

        public float Weight { get { return GetFloat(4); } set { SetFloat(4, value); } }
        public float EngineTorque { get { return GetFloat(8); } set { SetFloat(8, value); } }
        public float BreakingHorsePower { get { return GetFloat(12); } set { SetFloat(12, value); } }

        public float GetGearRatio(int gear)
        {
            return GetFloat(GearOffset + 4 * gear);
        }

        public void SetGearRatio(int gear, float ratio)
        {
            SetFloat(GearOffset + 4 * gear, ratio);
        }

        /// <summary>
        /// Managed copy of the native gear ratios. OnSerializing fills it from the struct and
        /// OnDeserialized writes it back; the accessors do the same, so XML carries the ratios.
        /// </summary>
        public float[] SerializedGearRatios
        {
            get
            {
                OnSerializing();
                return serializedGearRatios;
            }
            set
            {
                serializedGearRatios = value;
                OnDeserialized();
            }
        }

        public void OnSerializing()
        {
            serializedGearRatios = new float[NumberOfGears];
            for (int gear = 0; gear < NumberOfGears; gear++)
                serializedGearRatios[gear] = GetGearRatio(gear);
        }

        public void OnDeserialized()
        {
            if (serializedGearRatios == null)
                return;
            for (int gear = 0; gear < NumberOfGears && gear < serializedGearRatios.Length; gear++)
                SetGearRatio(gear, serializedGearRatios[gear]);
        }
    }
}
