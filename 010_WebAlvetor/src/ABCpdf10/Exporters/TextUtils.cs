/*
 * Formats numbers, colours and points as invariant-culture strings for export output, and parses
 * doubles the same way. Every overload without a NumberFormatInfo forwards to the invariant one,
 * so output never depends on the machine's locale.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

#endregion

namespace WebAlvetor.ABCpdf10.Exporters {
	internal static class TextUtils {
		public static double ParseDouble(string s) {
			return Double.Parse(s, NumberFormatInfo.InvariantInfo);
		}

		public static string MakeString(int i) {
			return MakeString(i, NumberFormatInfo.InvariantInfo);
		}

		public static string MakeString(double d) {
			return MakeString(d, NumberFormatInfo.InvariantInfo);
		}

		public static string MakeString(Color c) {
			return MakeString(c, NumberFormatInfo.InvariantInfo);
		}

		public static string MakeString(Point p) {
			return MakeString(p, NumberFormatInfo.InvariantInfo);
		}

		public static string MakeStringHex(int i) {
			return MakeStringHex(i, NumberFormatInfo.InvariantInfo);
		}

		public static string MakeStringHex(byte b) {
			return MakeStringHex(b, NumberFormatInfo.InvariantInfo);
		}

		public static string MakeString(int i, NumberFormatInfo formatInfo) {
			return i.ToString(formatInfo);
		}

		/// <summary>
		/// Picks decimal places by magnitude: values of 100 or more keep 2 places, values between
		/// -1 and 1 keep 8, and the rest keep 4. Leading zeros are dropped, so 0.5 gives ".5" and
		/// 123.456 gives "123.46". The third section prints "0" for zero, and also for a value that
		/// rounds to zero.
		/// </summary>
		public static string MakeString(double d, NumberFormatInfo formatInfo) {
			if ((d >= 100) || (d <= -100)) {
				return d.ToString("########.##;-########.##;0", formatInfo);
			} else if ((d < 1) && (d > -1)) {
				return d.ToString("##.########;-##.########;0", formatInfo);
			} else {
				return d.ToString("##.####;-##.####;0", formatInfo);
			}
		}
		
		/// <summary>
		/// Produces six lower-case hex digits in red, green, blue order, e.g. 255, 0, 16 gives
		/// "ff0010". Alpha is left out.
		/// </summary>
		public static string MakeString(Color c, NumberFormatInfo formatInfo) {
			return MakeStringHex(c.R, formatInfo) + MakeStringHex(c.G, formatInfo) + MakeStringHex(c.B, formatInfo);
		}

		/// <summary>
		/// Joins the coordinates with a comma; the invariant format keeps the decimal point from
		/// clashing with it.
		/// </summary>
		public static string MakeString(Point p, NumberFormatInfo formatInfo) {
			return MakeString(p.X, formatInfo) + "," + MakeString(p.Y, formatInfo);
		}

		public static string MakeStringHex(int i, NumberFormatInfo formatInfo) {
			return i.ToString("x2", formatInfo);
		}

		public static string MakeStringHex(byte b, NumberFormatInfo formatInfo) {
			return b.ToString("x2", formatInfo);
		}
	}
}
