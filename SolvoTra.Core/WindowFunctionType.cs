/*
 * Enum choosing a Hamming or Rectangle window; Hamming is the zero default.
 */
namespace SolvoTra.Core
{
    public enum WindowFunctionType
    {
        Hamming,
        Rectangle
    }
}
