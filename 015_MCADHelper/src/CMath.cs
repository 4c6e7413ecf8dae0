using Microsoft.VisualBasic.CompilerServices;

namespace MCADHelper
{
    /// <summary>
    /// Larger and smaller of two values given as objects, compared the way the VB runtime compares
    /// them (numbers by value). On a tie the first one is returned.
    /// </summary>
    public static class CMath
    {
        public static object Maximum(object a, object b)
        {
            return Operators.ConditionalCompareObjectLess(a, b, false) ? b : a;
        }

        public static object Minimum(object a, object b)
        {
            return Operators.ConditionalCompareObjectGreater(a, b, false) ? b : a;
        }
    }
}
