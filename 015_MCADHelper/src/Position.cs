/*
 * Placement values; StrToPosition maps unknown text to center.
 */
namespace MCADHelper
{
    public enum Position
    {
        left = 0,
        top = 1,
        right = 2,
        bottom = 3,
        center = 4
    }
}
