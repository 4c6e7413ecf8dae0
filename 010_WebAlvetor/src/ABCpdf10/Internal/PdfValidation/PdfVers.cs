/*
 * Pairs a PDF minor version with an extension level and orders the pairs with the minor version
 * compared first.
 */
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10;

namespace WebAlvetor.ABCpdf10.Internal.PdfValidation
{
	[StructLayout(LayoutKind.Auto)]
	internal struct PdfVers
	{
		public PdfVers(int minorVers, int adbeExtLevel)
		{
			this.MinorVersion = minorVers;
			this.AdbeExtLevel = adbeExtLevel;
		}

		public static bool operator <(PdfVers v0, PdfVers v1)
		{
			// The extension level only breaks ties: (7,3) < (8,0) and (7,1) < (7,3) are both true.
			return v0.MinorVersion < v1.MinorVersion || (v0.MinorVersion == v1.MinorVersion && v0.AdbeExtLevel < v1.AdbeExtLevel);
		}

		public static bool operator >(PdfVers v0, PdfVers v1)
		{
			return v0.MinorVersion > v1.MinorVersion || (v0.MinorVersion == v1.MinorVersion && v0.AdbeExtLevel > v1.AdbeExtLevel);
		}

		public int MinorVersion;

		public int AdbeExtLevel;
	}
}
