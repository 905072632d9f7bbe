/*
 * Draws WaveData and exposes a settable Min/Max pair through MinMax.
 */
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;

namespace REV.Interface
{
    public interface IWaveformDisplay
    {
        void DisplayWaveform(WaveData waveData);

        MinMax MinMax { get; set; }
    }
}
