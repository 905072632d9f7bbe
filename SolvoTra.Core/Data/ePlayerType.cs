/*
 * Enum of three player kinds (acceleration, deceleration, time-based); Acceleration is the zero
 * default.
 */
namespace SolvoTra.Core.Data
{
    public enum ePlayerType
    {
        Acceleration,
        Deceleration,
        Timebased
    };

}
