/*
 * Declares shared static tables of strings, unsigned codes and name-to-number lookups; none has an
 * initializer, so each stays null until assigned.
 */
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed partial class CFFConstants
    {
        public static string[] StdStrings;
        public static string[] StandardEncoding;
        public static string[] ExpertEncoding;
        public static uint[] StandardEncodingMap;
        public static uint[] ExpertEncodingMap;
        public static string[] CharsetISOAdobe;
        public static string[] CharsetExpert;
        public static string[] CharsetExpertSubset;
        public static Dictionary<string, ulong> AdobeGlyphToUnicode;
        /// <summary>
        /// Keeps a list per number so several names can share one code, unlike the dictionary
        /// above, which holds one number per name.
        /// </summary>
        public static Dictionary<ulong, List<string>> AdobeUnicodeToGlyph;
    }
}
