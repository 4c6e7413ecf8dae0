/*
 * Turns SVG attribute text into numbers, lengths and point lists, and checks whether a file exists
 * without throwing. Lists are split on commas and whitespace with empty tokens skipped. Numbers
 * parsed here go through ReadDouble with invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	internal static class SVGUtils
	{
		/// <summary>
		/// Pairs non-empty tokens into "x y" strings, so "10,20 30, 40" gives two points; a
		/// trailing unpaired token is dropped.
		/// </summary>
		public static List<XPoint> ParsePointsList(string s)
		{
			List<XPoint> list = new List<XPoint>();
			string[] array = s.Split(", \n\t\r".ToCharArray());

			for (int i = 0; i < array.Length; i++)
			{
				XPoint point = new XPoint();
				while (i < array.Length)
				{
					if (array[i].Length != 0)
					{
						break;
					}
					i++;
				}
				if (i == array.Length)
				{
					break;
				}
				string coord = array[i]; i++;
				while (i < array.Length)
				{
					if (array[i].Length != 0)
					{
						break;
					}
					i++;
				}
				if (i == array.Length)
				{
					break;
				}
				coord += " " + array[i];
				point.String = coord;
				list.Add(point);
			}
			return list;
		}

		public static double ReadOpacityValue(string s)
		{
			int index = s.IndexOf("%", System.StringComparison.Ordinal);
			// Only a '%' after at least one character counts as a percentage: "50%" gives 0.5.
			if (index > 0)
			{
				return ReadDouble(s.Substring(0, index)) / 100.0;
			}
			return ReadDouble(s);
		}

		public static double ReadDouble(string s)
		{
			// Invariant culture keeps '.' as the decimal separator whatever the machine's locale.
			var value = double.Parse(s, NumberFormatInfo.InvariantInfo);
			return value;
		}

		public static double ReadDouble(string s, double defaultValue)
		{
			if (s == null) return defaultValue;
			return ReadDouble(s);
		}

		public static double[] ReadDoubleArray(string s)
		{
			string[] arr = s.Split(", \n\t\r".ToCharArray());
			int cnt = 0;
			// The first pass counts non-empty tokens so the result array can be sized exactly.
			for (int i = 0; i < arr.Length; i++)
			{
				if (arr[i].Length > 0)
					cnt++;
			}
			double[] arrRes = new double[cnt];
			int pos = 0;
			for (int i = 0; i < arr.Length; i++)
			{
				if (arr[i].Length > 0)
					arrRes[pos++] = ReadDouble(arr[i]);
			}
			return arrRes;
		}

		public static LengthAttribute[] ReadLengthArray(string s, SVGOptions opts)
		{
			string[] arr = s.Split(", \n\t\r".ToCharArray());
			int cnt = 0;
			for (int i = 0; i < arr.Length; i++)
			{
				if (arr[i] != "")
					cnt++;
			}
			LengthAttribute[] arrRes = new LengthAttribute[cnt];
			int pos = 0;
			for (int i = 0; i < arr.Length; i++)
			{
				if (arr[i] != "")
				{
					arrRes[pos] = LengthAttribute.Parse(arr[i], opts);
					pos++;
				}
			}
			return arrRes;
		}

		public static LengthAttribute ReadLength(string s, SVGOptions opts)
		{
			if (s != null)
			{
				return LengthAttribute.Parse(s, opts);
			}
			else
			{
				// A missing value becomes a zero length.
				return new LengthAttribute(0);
			}
		}

		public static bool FileExists(string path)
		{
			try
			{
				return File.Exists(path);
			}
			catch
			{
			}
			// Any exception raised by the check ends up here as false.
			return false;
		}
	}
}
