using System;
using System.Text;
using System.Linq;

namespace WebAlvetor.ABCpdf11.Internal.BinaryFilter
{
    /// <summary>
    /// FilterUtils are commonly used utilities for binary filters.
    /// </summary>
    internal static class FilterUtils
    {
        /// <summary>Read the decoding of part of the stream</summary>
        public static string Take(byte[] input, int count, Encoding encoding)
        {
            // count is in characters and the byte limit is count times the byte size of "x", e.g.
            // 1024 bytes for UTF-8.
            return encoding.GetString(input, 0, input.Length <= count ? input.Length : Math.Min(count * encoding.GetByteCount("x"), input.Length));
        }
    }
}
