/*
 * Quarters 1 to 4; a zero default matches no quarter.
 */
namespace LandaRen.Core.Utilities
{
    public enum QuartersEnum
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4
    }
}
