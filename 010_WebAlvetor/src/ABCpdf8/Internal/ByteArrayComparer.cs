/*
 * Compares byte arrays by content so they can key dictionaries and sets: equal means same length
 * and same bytes, and the hash mixes each byte with its position.
 */
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf8.Internal
{
    internal sealed class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] x, byte[] y)
        {
            if (object.ReferenceEquals(x, y)) return true;
            if (x == null || y == null || x.Length != y.Length) return false;
            for (int i = 0; i < x.Length; ++i)
            {
                if (x[i] != y[i]) return false;
            }
            return true;
        }

        public int GetHashCode(byte[] obj)
        {
            // Starts from the length and folds in each byte and its index; e.g. {1} gives 1*33 + 1
            // + 0 = 34.
            int hash = obj.Length;
            for (int i = 0; i < obj.Length; ++i)
                hash = ((hash << 5) + hash) + (obj[i]) + i;
            return hash;
        }
    }
}
