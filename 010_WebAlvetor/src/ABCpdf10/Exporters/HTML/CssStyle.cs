/*
 * Describes a text formatting combination (font, graphics-state snapshot and font size) and writes
 * it out as one CSS class rule. Each constructor copies the snapshot, sets the fields and then
 * hashes ToString. Styles with equal font name, graphics-state string and size therefore share a
 * hash. The hash is not recomputed later.
 */
using System;

namespace WebAlvetor.ABCpdf10.Exporters.HTML
{
	internal sealed class CssStyle : Style
	{
		private string mClassName;
		private double mFontSize;

		public CssStyle(GraphicsStack.Snapshot inGraphicsStack)
		{
			mGraphicsStack = new GraphicsStack.Snapshot(inGraphicsStack);
			CreateHash();
		}

		public CssStyle(GraphicsStack.Snapshot inGraphicsStack, PdfFont inFont, double inFontSize)
		{
			mGraphicsStack = new GraphicsStack.Snapshot(inGraphicsStack);
			mFont = inFont;
			mFontSize = inFontSize;
			CreateHash();
		}

		public override string ToString()
		{
			// A size of zero or less leaves the size part empty, so all such values give the same
			// identifier.
			return string.Format("{0},{1},{2}", mFont == null ? "" : mFont.FullName, mGraphicsStack.ToString(), mFontSize <= 0 ? "" : TextUtils.MakeString(mFontSize));
		}

		/// <summary>
		/// Requires a font: a style made with the snapshot-only constructor has none and throws
		/// here. This method also sets ClassName, which is null until it runs.
		/// </summary>
		public void Serialize(System.IO.TextWriter inWriter, uint inCounter, HTMLExporter inExporter)
		{
			string fontFamily;
			// A registered embedded font family comes first in the list, falling back to the
			// font's own name.
			if (!inExporter.EmbeddedFonts.TryGetValue(mFont.FullName, out fontFamily))
				fontFamily = mFont.Name;
			// For a font that isn't substituted, the text up to and including the first '+' and
			// everything from the first '#' are removed; for example, XYZ+Name#1 becomes Name.
			string substFont = mFont.IsSubstituted ? mFont.FamilyName : mFont.Name;
			if (!mFont.IsSubstituted)
			{
				if (substFont.Contains("+"))
				{
					substFont = substFont.Substring(substFont.IndexOf('+') + 1);
				}
				if (substFont.Contains("#"))
				{
					substFont = substFont.Substring(0, substFont.IndexOf('#'));
				}
			}
			string family = string.Format("{0},{1}", fontFamily, substFont);

			mClassName = string.Format("fmt-{0}", TextUtils.MakeString((double)inCounter));
			// Doubled braces emit literal CSS braces. Bold is written only for substituted fonts.
			inWriter.WriteLine(string.Format(".{0}{{font-style:{1};font-weight:{2};font-family:{3},serif;color:#{4};font-size:{5}pt;}}",
				mClassName, 
				Font.Italic ? "italic" : "normal",
				Font.Bold && Font.IsSubstituted ? "bold" : "normal", 
				family, 
				TextUtils.MakeString(Fill),
				TextUtils.MakeString(mFontSize)
			));
			inWriter.WriteLine();
		}

		public string ClassName
		{
			get { return mClassName; }
		}

		public double FontSize
		{
			get { return mFontSize; }
		}
	}
}
