/*
 * Expands abbreviated PDF standard font names and maps the full Times, Helvetica and Courier names
 * to installed family names with a style suffix. The output of ExpandAbbreviatedNames uses the
 * same spelling that FindBase14SubstituteFont expects, so the two can be chained.
 */
namespace WebAlvetor.ABCpdf10.Internal
{
	internal static class FontUtils
	{
		/// <summary>
		/// Returns null for null or unmatched names, including Symbol and ZapfDingbats; Oblique
		/// styles become the -Italic suffix, e.g. "Courier-Oblique" gives "Courier New-Italic".
		/// </summary>
		public static string FindBase14SubstituteFont(string name)
		{
			if (name == null)
				return null;

			switch (name)
			{
				case "Times-Roman":
					return "Times New Roman";
				case "Times-Bold":
					return "Times New Roman-Bold";
				case "Times-Italic":
					return "Times New Roman-Italic";
				case "Times-BoldItalic":
					return "Times New Roman-BoldItalic";
				case "Helvetica":
					return "Arial";
				case "Helvetica-Bold":
					return "Arial-Bold";
				case "Helvetica-Oblique":
					return "Arial-Italic";
				case "Helvetica-BoldOblique":
					return "Arial-BoldItalic";
				case "Courier":
					return "Courier New";
				case "Courier-Bold":
					return "Courier New-Bold";
				case "Courier-Oblique":
					return "Courier New-Italic";
				case "Courier-BoldOblique":
					return "Courier New-BoldItalic";
				default:
					return null;
			}
		}

		/// <summary>
		/// Matching is case-sensitive, so "HeBO" becomes "Helvetica-BoldOblique" but "helv" is
		/// returned unchanged.
		/// </summary>
		public static string ExpandAbbreviatedNames(string name)
		{
			if (name == null)
				return null;

			switch (name)
			{
				case "TiRo":
					return "Times-Roman";
				case "TiBo":
					return "Times-Bold";
				case "TiIt":
					return "Times-Italic";
				case "TiBI":
					return "Times-BoldItalic";
				case "Helv":
					return "Helvetica";
				case "HeBo":
					return "Helvetica-Bold";
				case "HeOb":
					return "Helvetica-Oblique";
				case "HeBO":
					return "Helvetica-BoldOblique";
				case "Cour":
					return "Courier";
				case "CoBo":
					return "Courier-Bold";
				case "CoOb":
					return "Courier-Oblique";
				case "CoBO":
					return "Courier-BoldOblique";
				case "Symb":
					return "Symbol";
				case "ZaDb":
					return "ZapfDingbats";
				// Passing other names through untouched lets full names go through this call
				// safely.
				default:
					return name;
			}
		}
	}
}
