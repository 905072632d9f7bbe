/*
 * Mutable pair of floats. The constructor assigns both values without checking that Min is at most
 * Max.
 */
namespace SolvoTra.Core.Data
{
    public struct MinMax
    {
        public float Min;
        public float Max;
        public MinMax(float _min, float _max)
        {
            Min = _min;
            Max = _max;
        }
    }
}
