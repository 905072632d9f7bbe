/*
 * Shows the VehiclePhysicsControlData passed to its single Present call.
 */
using SolvoTra.Wrappers;

namespace REV.Interface
{
    public interface IPhysicsControl
    {
        void Present(VehiclePhysicsControlData controlData);
    }
}
