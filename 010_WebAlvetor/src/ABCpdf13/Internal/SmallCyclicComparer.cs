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
            // Enum.ToObject converts the int sum to T, keeping the low bits that fit the width of T.
            return (T)Enum.ToObject(typeof(T), v.ToInt32(CultureInfo.InvariantCulture) + diff);
        }
    }
}
