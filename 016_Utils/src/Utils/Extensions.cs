using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Utils {
    public static class Extensions {
        public static bool IsNullOrEmpty(this string s) { return string.IsNullOrEmpty(s); }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> list) { return list == null || !list.Any(); }

        public static bool IsEmpty<T>(this ICollection<T> list) { return list.Count == 0; }

        /// <summary>
        /// Adds the items of other when there are any; a null list is skipped.
        /// </summary>
        public static void UnionWithCheckNull<T>(this HashSet<T> set, IEnumerable<T> other) {
            if (other != null)
                set.UnionWith(other);
        }

        /// <summary>
        /// Replaces every character that may not stand in a file name by the given one.
        /// </summary>
        public static string MakeSafeFilename(this string name, char replacement) {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' });
            foreach (char c in invalid)
                name = name.Replace(c, replacement);
            return name;
        }

        /// <summary>
        /// Reads UTF-16 (little endian) text; a leading byte order mark is dropped.
        /// </summary>
        public static string ToUnicodeString(this byte[] data) {
            string s = Encoding.Unicode.GetString(data);
            return s.TrimStart('\uFEFF');
        }

        /// <summary>
        /// A small scanf: %g reads a number and gives it as a boxed decimal; other characters must
        /// match, ignoring case. Scanning stops at the first mismatch and returns what was read so far.
        /// </summary>
        public static List<object> Scan(this string s, string format) {
            var result = new List<object>();
            int i = 0;
            for (int f = 0; f < format.Length; f++) {
                if (format[f] == '%' && f + 1 < format.Length && format[f + 1] == 'g') {
                    f++;
                    int start = i;
                    if (i < s.Length && (s[i] == '-' || s[i] == '+'))
                        i++;
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.'))
                        i++;
                    decimal d;
                    if (!decimal.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        return result;
                    result.Add(d);
                } else {
                    if (i >= s.Length || char.ToLowerInvariant(s[i]) != char.ToLowerInvariant(format[f]))
                        return result;
                    i++;
                }
            }
            return result;
        }
    }
}
