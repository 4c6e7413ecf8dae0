using System;
using System.Globalization;

namespace WebAlvetor.ABCpdf13.Internal
{
    internal sealed class SmallCyclicComparer<T> :
        CyclicComparer<T>
        where T : struct, IConvertible
    {
        public SmallCyclicComparer()
        {
        }
        public override int Compare(T v0, T v1)
        {
            return Subtract(v0, v1);
        }
        public override int CompareAdjacent(T v0, T v1)
        {
            return Subtract(v0, v1);
        }
        /// <summary>
        /// The sign gives the order; for example, 3 and 5 give -2.
        /// </summary>
        public override int Subtract(T v0, T v1)
        {
            return v0.ToInt32(CultureInfo.InvariantCulture) -
                v1.ToInt32(CultureInfo.InvariantCulture);
        }
        public override T Add(T v, int diff)
        {
            // Unboxing an int to T succeeds only when T is int or an int-based enum; any other T
            // throws InvalidCastException.
            return (T)(object)(v.ToInt32(CultureInfo.InvariantCulture) + diff);
        }
    }
}
