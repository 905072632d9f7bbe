/*
 * Pairs a spectral node with the harmonic number it was matched to, an index and a flag for
 * guessed matches. Grain keeps lists of these to estimate its fundamental.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Formatters.Binary;

namespace SolvoTra.Core.Data
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [Serializable]
    public struct EnergyNode
    {
        public override string ToString()
        {
            // The format arguments are reordered, so Index is printed first, then Node, Harmonic
            // and Guess.
            return string.Format("\t\t{2}idx {0}\t\t:{1}, Guess:{3}", Node, Harmonic, Index, Guess);
        }

        public Node Node { get; set; }
        public int Harmonic { get; set; }
        public int Index { get; set; }
        public bool Guess { get; set; }
    }
}
