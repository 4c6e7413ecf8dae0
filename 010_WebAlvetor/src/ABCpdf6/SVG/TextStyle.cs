/*
 * Works out the font and decoration settings for an SVG text element from its parent Graphics at
 * construction. Most values come straight from parent.GetAttribute. font-family falls back to the
 * document's default font. stroke becomes a hex outline colour. font-weight goes through
 * ParseFontWeight, which resolves relative weights against earlier values and clamps the result.
 */
using System.Xml;

using WebAlvetor.ABCpdf6.SVG;
using WebAlvetor.ABCpdf6.SVG.Elements;
using WebAlvetor.ABCpdf6.SVG.Attributes;

namespace WebAlvetor.ABCpdf6.SVG {
	internal class TextStyle {
		protected string mFontFamily = "";
		public string FontFamily {
			get {
				return mFontFamily;
			}
			set {
				mFontFamily = value;
			}
		}
		protected string mFontStyle;
		public string FontStyle {
			get {
				return mFontStyle;
			}
		}
		protected string mFontVariant;
		public string FontVariant {
			get {
				return mFontVariant;
			}
		}
		/// <summary>
		/// Kept in the 100–900 range by ParseFontWeight.
		/// </summary>
		protected int mFontWeight = 400;
		public double FontWeight {
			get {
				return mFontWeight;
			}
		}
		protected string mTextAnchor;
		public string TextAnchor {
			get {
				return mTextAnchor;
			}
		}
		protected double mFontSize = 10;
		public double FontSize {
			get {
				return mFontSize;
			}
		}
		protected double[] mRotate;
		public double[] Rotate {
			get {
				return mRotate;
			}
		}
		protected bool mbUnderLine;
		public bool Underline {
			get {
				return mbUnderLine;
			}
		}
		protected bool mbStrike;
		public bool Strike {
			get {
				return mbStrike;
			}
		}
		protected string mOutlineColor;
		public string OutlineColor {
			get {
				return mOutlineColor;
			}
		}
		public TextStyle(XmlReader reader, Graphics parent) {
			Parse(reader, parent);
		}
		/// <summary>
		/// For lighter or bolder, each step adds ±100 and the search moves back through earlier
		/// font-weight values until an absolute one is found. For example, "bolder" over an
		/// inherited "bold" gives 700 + 100 = 800. If no earlier value exists, the current 400 is
		/// used, giving 500. The final clamp also caps stacked steps, so 900 plus one bolder stays
		/// 900.
		/// </summary>
		protected void ParseFontWeight(string fontWeight, Graphics parent) {
			if (fontWeight != null) {
				if (fontWeight == "normal") {
					mFontWeight = 400;
				} else if (fontWeight == "bold") {
					mFontWeight = 700;
				} else if (fontWeight == "lighter" || fontWeight == "bolder") {
					int iSteps = 0;
					int iCurrentIndex = 0;
					while (fontWeight == "lighter" || fontWeight == "bolder") {
						if (fontWeight == "lighter") {
							--iSteps;
						} else {
							++iSteps;
						}
						fontWeight = parent.SVGDoc.Attributes.FindAttribute("font-weight", iCurrentIndex - 1, ref iCurrentIndex);
					}
					ParseFontWeight(fontWeight, parent);
					mFontWeight += iSteps * 100;
				} else {
					// Any other value must be an integer string; int.Parse throws on anything
					// else.
					mFontWeight = int.Parse(fontWeight);
				}
			}
			if (mFontWeight < 100) {
				mFontWeight = 100;
			} else if (mFontWeight > 900) {
				mFontWeight = 900;
			}
		}
		protected void Parse(XmlReader reader, Graphics parent) {
			string sFontFamily = parent.GetAttribute("font-family");
			if (sFontFamily != null) {
				mFontFamily = sFontFamily;
			} else if (parent != null) {
				mFontFamily = parent.SVGDoc.SVGOptions.DefaultFont;
			}
			string sFontSize = parent.GetAttribute("font-size");
			if (sFontSize != null) {
				// Converted with ToPixels without a reference length.
				mFontSize = new LengthAttribute(sFontSize).ToPixels();
			}
			mTextAnchor = parent.GetAttribute("text-anchor");
			string sFontWeight = parent.GetAttribute("font-weight");
			ParseFontWeight(sFontWeight, parent);
			mFontStyle = parent.GetAttribute("font-style");
			string sRot = parent.GetAttribute("rotate");
			if (sRot != null) {
				mRotate = SVGUtils.ReadDoubleArray(sRot);
			}
			string sOutline = parent.GetAttribute("stroke");
			// "none" and a missing stroke both leave OutlineColor null.
			if (sOutline != null && sOutline != "none") {
				ColorAttribute col = new ColorAttribute(parent, sOutline, "stroke");
				mOutlineColor = col.HexString;
			}

			string sTextDecoration = parent.GetAttribute("text-decoration");
			// Only the exact single values match, so a list such as "underline line-through" sets
			// neither flag.
			if (sTextDecoration == "underline") {
				mbUnderLine = true;
			}
			if (sTextDecoration == "line-through") {
				mbStrike = true;
			}
		}
	}
}
