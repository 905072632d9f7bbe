using System;

namespace SolvoTra.Managed
{
    /// <summary>
    /// A complex number: one bin of a spectrum, or the peak of a node.
    /// </summary>
    [Serializable]
    public struct Complex
    {
        public float Real;
        public float Imaginary;

        public float GetMagnitude()
        {
            return (float)Math.Sqrt(Real * Real + Imaginary * Imaginary);
        }

        public float GetPhase()
        {
            return (float)Math.Atan2(Imaginary, Real);
        }

        public static Complex operator -(Complex a, Complex b)
        {
            return new Complex { Real = a.Real - b.Real, Imaginary = a.Imaginary - b.Imaginary };
        }

        public override string ToString()
        {
            return string.Format("({0:0.000}, {1:0.000}i)", Real, Imaginary);
        }
    }
}
