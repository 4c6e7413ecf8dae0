/*
 * Builds the text of a PDF ToUnicode CMap for a set of character codes. Codes are deduplicated and
 * sorted; runs of consecutive codes that map to consecutive Unicode values become bfrange entries.
 * The remaining codes, including every code mapped to a multi-character string, become bfchar
 * entries. The codespace range spans the lowest to the highest code.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WebAlvetor.ABCpdf10.Internal
{
    internal sealed class ToUnicodeBuilder
    {
        /// <summary>
        /// A run of Count codes starting at Encode that map to consecutive values starting at
        /// Unicode.
        /// </summary>
        private class Range
        {
            private Range() {}

            public Range(char enc, char uni)
            {
                Encode = enc;
                Unicode = uni;
                Count = 1;
            }

            public char Encode;
            public char Unicode;
            public int Count;
        }

        public static StringBuilder MakeToUnicode(
            string chars, IDictionary<char, char> toChar, IDictionary<char, string> toString)
        {
            // Empty input still yields a valid codespace range because code 0 is then used as its
            // only entry.
            HashSet<char> set = new HashSet<char>(chars.ToCharArray());
            List<char> list = new List<char>(set);
            if (list.Count == 0)
            {
                list.Add((char)0);
            }
            else
            {
                list.Sort();
            }
            List<char> chars1 = new List<char>();
            List<Range> ranges = new List<Range>();
            foreach (char chr in list)
            {
                if (toString.ContainsKey(chr))
                {
                    chars1.Add(chr);
                }
                else
                {
                    char mapped = ' ';
                    // A code missing from toChar maps to '\0', since TryGetValue sets the out
                    // value to default when the key is absent.
                    toChar.TryGetValue(chr, out mapped);
                    Range lastRange = ranges.Count > 0 ? ranges[ranges.Count - 1] : null;
                    // Example: codes 'A', 'B', 'D' each mapping to themselves. A opens a range; B
                    // extends it to Count 2; D breaks the run and, as that range holds two codes,
                    // opens a new one.
                    if (lastRange != null && lastRange.Encode + lastRange.Count == chr && lastRange.Unicode + lastRange.Count == mapped)
                    {
                        lastRange.Count++;
                    }
                    else if (lastRange != null && lastRange.Count == 1)
                    {
                        chars1.Add(lastRange.Encode);
                        lastRange.Encode = chr;
                        lastRange.Unicode = mapped;
                    }
                    else
                    {
                        ranges.Add(new Range(chr, mapped));
                    }
                }
            }
            Range last = ranges.Count > 0 ? ranges[ranges.Count - 1] : null;
            // The trailing range is handled the same way, so in the example D becomes a bfchar
            // entry and the output has one range, <0041> <0042> <0041>.
            if (last != null && last.Count == 1)
            {
                chars1.Add(last.Encode);
                ranges.RemoveAt(ranges.Count - 1);
            }
            chars1.Sort();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/CIDInit /ProcSet findresource begin");
            sb.AppendLine("12 dict begin");
            sb.AppendLine("begincmap");
            sb.AppendLine("CIDSystemInfo");
            sb.AppendLine("<< /Registry (Adobe)");
            sb.AppendLine("/Ordering (UCS) /Supplement 0 >> def");
            sb.AppendLine("/CMapName /Adobe-Identity-UCS def");
            sb.AppendLine("/CMapType 2 def");
            sb.AppendLine("1 begincodespacerange");
            // list is sorted, so its first and last entries bound every code.
            AppendHex(sb, list[0]);
            sb.Append(' ');
            AppendHex(sb, list[list.Count - 1]);
            sb.AppendLine();
            sb.AppendLine("endcodespacerange");
            sb.Append(ranges.Count.ToString());
            sb.AppendLine(" beginbfrange");
            foreach (Range range in ranges)
            {
                AppendHex(sb, range.Encode);
                sb.Append(' ');
                // The end code is Encode + Count - 1 and the destination is the first mapped
                // value; later codes in the run map to the following values.
                AppendHex(sb, range.Encode + range.Count - 1);
                sb.Append(' ');
                char mapped = ' ';
                toChar.TryGetValue(range.Encode, out mapped);
                AppendHex(sb, mapped);
                sb.AppendLine();
            }
            sb.AppendLine("endbfrange");
            sb.Append(chars1.Count.ToString());
            sb.AppendLine(" beginbfchar");
            foreach (char chr in chars1)
            {
                AppendHex(sb, chr);
                sb.Append(' ');
                string strMapped = null;
                // String mappings are written as concatenated UTF-16 units, e.g. "fi" becomes
                // <00660069>.
                if (toString.TryGetValue(chr, out strMapped))
                {
                    AppendHex(sb, strMapped);
                }
                else
                {
                    char mapped = ' ';
                    toChar.TryGetValue(chr, out mapped);
                    AppendHex(sb, mapped);
                    sb.AppendLine();
                }
            }
            sb.AppendLine("endbfchar");
            sb.AppendLine("endcmap");
            sb.AppendLine("CMapName currentdict /CMap defineresource pop");
            sb.AppendLine("end");
            sb.AppendLine("end");
            return sb;
        }

        /// <summary>
        /// Writes a 4-digit uppercase hex code in angle brackets, so 65 becomes &lt;0041&gt;.
        /// </summary>
        private static void AppendHex(StringBuilder sb, int value)
        {
            sb.Append('<');
            sb.Append(value.ToString("X4"));
            sb.Append('>');
        }

        private static void AppendHex(StringBuilder sb, string value)
        {
            sb.Append('<');
            foreach (char ch in value)
            {
                sb.Append(((int)ch).ToString("X4"));
            }
            sb.Append('>');
        }
    }
}
