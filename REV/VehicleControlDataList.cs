/*
 * A serializable dictionary mapping string keys to vehicle control data.
 */
using System;
using System.Collections.Generic;

namespace SolvoTra
{
    [Serializable]
    public class VehicleControlDataList : Dictionary<string, VehicleControlData>
    {
    }
}
