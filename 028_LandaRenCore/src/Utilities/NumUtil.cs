using System;
using System.Collections.Generic;

namespace LandaRen.Core.Utilities
{
    public static class NumUtil
    {
        /// <summary>
        /// Expands a page list such as "1-3,5, 8-6" into page numbers in the order written
        /// (1, 2, 3, 5, 8, 7, 6). Entries are separated by commas or semicolons; a range written
        /// high to low counts down. Entries that are not page numbers (below 1 or not numbers) are
        /// skipped, so text without any page gives an empty array.
        /// </summary>
        public static int[] ParsePageRange(string pageRange)
        {
            var pages = new List<int>();
            if (string.IsNullOrWhiteSpace(pageRange))
            {
                return pages.ToArray();
            }

            foreach (var entry in pageRange.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var bounds = entry.Split('-');
                if (bounds.Length == 1)
                {
                    if (int.TryParse(bounds[0].Trim(), out var page) && page > 0)
                    {
                        pages.Add(page);
                    }
                }
                else if (bounds.Length == 2
                         && int.TryParse(bounds[0].Trim(), out var first) && first > 0
                         && int.TryParse(bounds[1].Trim(), out var last) && last > 0)
                {
                    var step = first <= last ? 1 : -1;
                    for (var page = first; page != last + step; page += step)
                    {
                        pages.Add(page);
                    }
                }
            }

            return pages.ToArray();
        }

        /// <summary>
        /// True when the value has no fractional part; infinities and NaN are not integers.
        /// </summary>
        public static bool IsInteger(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value) && Math.Floor(value) == value;
        }
    }
}
