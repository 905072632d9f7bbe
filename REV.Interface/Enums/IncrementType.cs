/*
 * Direction flag whose int values, +1 and -1, can serve as step signs.
 */
namespace REV.Enums
{
    /// <summary>
    /// Casting to int gives 1 or -1, usable as a step multiplier.
    /// </summary>
    public enum IncrementType { Increase = 1, Decrease = -1 }
}
