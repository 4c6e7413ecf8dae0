/*
 * Shared static tables for CFF font data: standard strings, encodings, charsets, and two-way maps
 * between glyph names and Unicode values.
 */
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf10.Internal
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
		/// Keyed by Unicode value, each holding a list, so one value can map to several glyph
		/// names.
		/// </summary>
		public static Dictionary<ulong, List<string>> AdobeUnicodeToGlyph;
	}
}
