/*
 * Converts point values into the integer units Office Open XML uses, rounding to the nearest unit,
 * and offers a tolerance test for near-zero values.
 */
using System;
namespace WebAlvetor.ABCpdf11.Internal.Office
{
	internal sealed class WordCoords
	{
		public const int PDF2EMU = 12700;
		public readonly double PDF_HEIGHT = 792.0;
		public static double SmallEpsilon
		{
			get
			{
				return 0.025;
			}
		}
		public WordCoords()
		{
		}
		public WordCoords(double pdfHeight)
		{
			this.PDF_HEIGHT = pdfHeight;
		}
		public static bool TooSmall(double inVal)
		{
			// Both bounds are inclusive, so exactly ±0.025 counts as too small.
			return inVal <= 0.025 && inVal >= -0.025;
		}
		public static long ToEMUs(double inVal)
		{
			return (long)Math.Round(inVal * 12700.0);
		}
		public static ulong ToTwipsU(double inVal)
		{
			// Negative input clamps to zero before the cast, e.g. -3.2 gives 0 while 3.26 gives 65
			// twips.
			return (ulong)Math.Max(0.0, Math.Round(inVal * 20.0));
		}
		public static long ToTwips(double inVal)
		{
			return (long)Math.Round(inVal * 20.0);
		}
		public static ulong ToHalfPtrU(double inVal)
		{
			return (ulong)Math.Max(0.0, Math.Round(inVal * 2.0));
		}
		public static long ToHalfPts(double inVal)
		{
			return (long)Math.Round(inVal * 2.0);
		}
	}
}
