/*
 * Bundles engine simulation and vehicle physics control data into one serializable object.
 */
using System;
using SolvoTra.Wrappers;

namespace SolvoTra
{
    [Serializable]
    public class VehicleControlData
    {
        /// <summary>
        /// Creates both parts so a new instance holds no null part; the setters can still replace
        /// them, even with null.
        /// </summary>
        public VehicleControlData()
        {
            EngineSimulationControlData = new EngineSimulationControlData();
            VehiclePhysicsControlData = new VehiclePhysicsControlData();
        }

        public EngineSimulationControlData EngineSimulationControlData { get; set; }
        public VehiclePhysicsControlData VehiclePhysicsControlData { get; set; }
    }
}
