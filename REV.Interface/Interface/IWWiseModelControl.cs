/*
 * Groups one granular data control with one engine simulation control.
 */
namespace REV.Interface
{
    public interface IWWiseModelControl
    {
        IGranularDataControl GranularDataControl { get; }
        IEngineSimulationControl EngineSimulationControl { get; }
    }
}
