using System;
using System.IO;
using PdfSharp.Fonts;

namespace WebAlvetor.ABCpdf12.Internal
{
	/// <summary>
	/// Gives PDFsharp the font files for text: every family is drawn with a sans-serif face, taken
	/// from Liberation Sans or DejaVu Sans (Debian fonts-liberation2 / fonts-dejavu-core) or from
	/// Arial in the Windows font folder, whichever is found first.
	/// </summary>
	internal sealed class FontFiles : IFontResolver
	{
		private static readonly string[] Regular = { "truetype/liberation2/LiberationSans-Regular.ttf", "truetype/liberation/LiberationSans-Regular.ttf", "truetype/dejavu/DejaVuSans.ttf", "arial.ttf" };
		private static readonly string[] Bold = { "truetype/liberation2/LiberationSans-Bold.ttf", "truetype/liberation/LiberationSans-Bold.ttf", "truetype/dejavu/DejaVuSans-Bold.ttf", "arialbd.ttf" };

		internal static void Install()
		{
			if (GlobalFontSettings.FontResolver == null)
				GlobalFontSettings.FontResolver = new FontFiles();
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			bool hasBold = Find(Bold) != null;
			return new FontResolverInfo(isBold && hasBold ? "sans-bold" : "sans", isBold && !hasBold, isItalic);
		}

		public byte[] GetFont(string faceName)
		{
			string path = Find(faceName == "sans-bold" ? Bold : Regular);
			if (path == null)
				throw new FileNotFoundException("No font file found: install fonts-liberation2 or fonts-dejavu-core.");
			return File.ReadAllBytes(path);
		}

		private static string Find(string[] names)
		{
			string[] dirs = { "/usr/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };
			foreach (string name in names)
				foreach (string dir in dirs)
				{
					if (string.IsNullOrEmpty(dir))
						continue;
					string path = Path.Combine(dir, name);
					if (File.Exists(path))
						return path;
				}
			return null;
		}
	}
}
