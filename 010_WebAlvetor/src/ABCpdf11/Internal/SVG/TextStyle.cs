/*
 * Resolves the text display properties of an SVG text element from its inherited attributes: font
 * family, pixel size, weight from 100 to 900, anchor, style, per-glyph rotation, outline colour
 * and underline or strike-through. The Graphics constructor reads each property once through
 * parent.GetAttribute and falls back to defaults or the document's SVGOptions. ReparseStyle
 * refreshes a style against an InheritedAttributes, copying each property whose flag was never
 * recorded from an older TextStyle and re-reading the rest. The lighter and bolder weight keywords
 * are resolved by walking outward through attribute levels.
 */
using System.Linq;
using System.Globalization;

using WebAlvetor.ABCpdf11.Internal.SVG.Elements;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	internal sealed class TextStyle
	{
		public string FontFamily;
		public string FontStyle;
		public string FontVariant;
		/// <summary>
		/// A numeric weight, clamped to 100–900 when parsed from an attribute.
		/// </summary>
		public int FontWeight;
		public string TextAnchor;
		/// <summary>
		/// Pixels when read from an attribute; the unconverted default of 10 remains when none is
		/// found.
		/// </summary>
		public double FontSize;
		/// <summary>
		/// Values parsed from the rotate attribute by SVGUtils.ReadDoubleArray; null when absent.
		/// </summary>
		public double[] Rotate;
		public bool Underline;
		public bool Strike;
		/// <summary>
		/// Hex string from ColorAttribute; null when stroke is absent or "none".
		/// </summary>
		public string OutlineColor;

		private const string DefaultFontFamily = "";
		private const int DefaultFontWeight = 400;
		private const double DefaultFontSize = 10;

		/// <summary>
		/// Loads the display options from the parent's cascade of styles and default attribute values
		/// </summary>
		public TextStyle(Graphics parent)
		{
			FontFamily = DefaultFontFamily;
			FontWeight = DefaultFontWeight;
			FontSize = DefaultFontSize;
			
			ParseStyle(parent);
		}

		/// <summary>
		/// Sets only the three defaults; every other field stays null or false until ReparseStyle
		/// or a direct assignment fills it.
		/// </summary>
		public TextStyle(InheritableAttributes attributes)
		{
			FontFamily = DefaultFontFamily;
			FontWeight = DefaultFontWeight;
			FontSize = DefaultFontSize;
		}

		/// <summary>
		/// Maps a font-weight value to an integer. Keywords map to 400 and 700, relative keywords
		/// are resolved against ancestors, and any other text must be an invariant-format integer
		/// or int.Parse throws.
		/// </summary>
		private static int ParseFontWeight(string fontWeight, Graphics parent, InheritedAttributes inherited)
		{
			int fontWeightVal;

			if (fontWeight == "normal")
			{
				fontWeightVal = DefaultFontWeight;
			}
			else if (fontWeight == "bold")
			{
				fontWeightVal = 700;
			}
			else if (fontWeight == "lighter" || fontWeight == "bolder")
			{
				// need to loop to find the last inherited font weight keyword.
				int change = 0;
				int atLevel = 0;
				// Each step moves 100 and looks up font-weight again starting at atLevel - 1, the
				// level before the one where the previous value was found. Example: "bolder" over
				// an inherited "lighter" over "bold" gives change 0 and weight 700; "bolder" over
				// "normal" gives 500.
				while (fontWeight == "lighter" || fontWeight == "bolder")
				{
					if (fontWeight == "lighter")
					{
						change--;
					}
					else
					{
						change++;
					}
					fontWeight = (inherited == null)
						? parent.GetAttribute("font-weight", atLevel - 1, ref atLevel)
						: inherited.FindAttribute("font-weight", atLevel - 1, ref atLevel);
				}

				// The recursive call sees an absolute value, so it never loops again; if the
				// search returns null, the default weight is used.
				fontWeightVal = (fontWeight == null) ? DefaultFontWeight : ParseFontWeight(fontWeight, parent, inherited);
				fontWeightVal += change * 100;
			}
			else
			{
				fontWeightVal = int.Parse(fontWeight, NumberFormatInfo.InvariantInfo);
			}

			// Clamps the result, so "lighter" over 100 stays 100 and "bolder" over 900 stays 900.
			if (fontWeightVal <= 100)
			{
				return (100);
			}
			else if (fontWeightVal >= 900)
			{
				return (900);
			}
			else
			{
				return (fontWeightVal);
			}
		}

		/// <summary>
		/// Parses the various styles and updates the Text Style with the new values
		/// </summary>
		private void ParseStyle(Graphics parent)
		{
			// Every property is read through the same lookup, passing its InheritableAttributes
			// flag.
			string fontFamily = parent.GetAttribute("font-family", InheritableAttributes.FontFamily);

			if (fontFamily != null)
			{
				FontFamily = fontFamily;
			}
			else
			{ // not present on any ancestor up to our svg element
				FontFamily = parent.SVGDoc.SVGOptions.DefaultFont;
			}

			string fontSize = parent.GetAttribute("font-size", InheritableAttributes.FontSize);

			if (fontSize != null)
			{
				SVGOptions opts = parent.SVGDoc.SVGOptions;
				// Keyword sizes step by a factor of 1.2 from medium at 12pt (14.4, 17.28, 20.736
				// upward; 10, 8.333…, 6.944… downward) and are converted to pixels with the
				// document options. Any other text is parsed as a length with its own units.
				switch (fontSize)
				{
					case "medium":
						FontSize = (new LengthAttribute(12, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "large":
						FontSize = (new LengthAttribute(14.4, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "small":
						FontSize = (new LengthAttribute(DefaultFontSize, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "x-large":
						FontSize = (new LengthAttribute(17.28, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "x-small":
						FontSize = (new LengthAttribute(8.333333333333334, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "xx-large":
						FontSize = (new LengthAttribute(20.736, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "xx-small":
						FontSize = (new LengthAttribute(6.944444444444445, SvgUnitType.Point, opts)).ToPixels();
						break;
					default:
						FontSize = (new LengthAttribute(fontSize, opts)).ToPixels();
						break;
				}
			}

			// TextAnchor and FontStyle stay null when no ancestor sets them.
			TextAnchor = parent.GetAttribute("text-anchor", InheritableAttributes.TextAnchor);

			string fontWeight = parent.GetAttribute("font-weight", InheritableAttributes.FontWeight);

			if (fontWeight != null)
			{
				// A null inherited argument makes the lighter/bolder walk use parent.GetAttribute.
				FontWeight = ParseFontWeight(fontWeight, parent, null);
			}

			FontStyle = parent.GetAttribute("font-style", InheritableAttributes.FontStyle);

			string rotate = parent.GetAttribute("rotate", InheritableAttributes.Rotate);
			if (rotate != null)
			{
				Rotate = SVGUtils.ReadDoubleArray(rotate);
			}

			string stroke = parent.GetAttribute("stroke", InheritableAttributes.Stroke);
			if (stroke != null && stroke != "none")
			{
				ColorAttribute outlineCol = new ColorAttribute(parent, null, stroke, "stroke");

				OutlineColor = outlineCol.HexString;
			}

			string textDecoration = parent.GetAttribute("text-decoration", InheritableAttributes.TextDecoration);
			// Only these exact values are recognised; a list holding both keywords sets neither
			// flag.
			if (textDecoration == "underline")
			{
				Underline = true;
			}
			if (textDecoration == "line-through")
			{
				Strike = true;
			}
		}

		/// <summary>
		/// Rebuilds this style from inherited, taking any property whose flag was never recorded
		/// from oldStyles. Unlike ParseStyle, a recorded lookup that finds nothing resets that
		/// property to its default or null.
		/// </summary>
		public void ReparseStyle(Graphics parent, InheritedAttributes inherited, TextStyle oldStyles)
		{
			string fontFamily;
			if (inherited.RefindAttribute("font-family", InheritableAttributes.FontFamily, out fontFamily) == false)
			{
				FontFamily = oldStyles.FontFamily;
			}
			else if (fontFamily != null)
			{
				FontFamily = fontFamily;
			}
			else
			{ // not present on any ancestor up to our svg element
				FontFamily = parent.SVGDoc.SVGOptions.DefaultFont;
			}

			string fontSize;
			if (inherited.RefindAttribute("font-size", InheritableAttributes.FontSize, out fontSize) == false)
			{
				FontSize = oldStyles.FontSize;
			}
			else if (fontSize == null)
			{
				// Resets to the unconverted default of 10, the same value the constructors start
				// from.
				FontSize = DefaultFontSize;
			}
			else
			{
				SVGOptions opts = parent.SVGDoc.SVGOptions;
				switch (fontSize)
				{
					case "medium":
						FontSize = (new LengthAttribute(12, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "large":
						FontSize = (new LengthAttribute(14.4, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "small":
						FontSize = (new LengthAttribute(DefaultFontSize, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "x-large":
						FontSize = (new LengthAttribute(17.28, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "x-small":
						FontSize = (new LengthAttribute(8.333333333333334, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "xx-large":
						FontSize = (new LengthAttribute(20.736, SvgUnitType.Point, opts)).ToPixels();
						break;
					case "xx-small":
						FontSize = (new LengthAttribute(6.944444444444445, SvgUnitType.Point, opts)).ToPixels();
						break;
					default:
						FontSize = (new LengthAttribute(fontSize, opts)).ToPixels();
						break;
				}
			}

			string textAnchor;
			if (inherited.RefindAttribute("text-anchor", InheritableAttributes.TextAnchor, out textAnchor) == false)
			{
				TextAnchor = oldStyles.TextAnchor;
			}
			else
			{
				TextAnchor = textAnchor;
			}

			string fontWeight;
			if (inherited.RefindAttribute("font-weight", InheritableAttributes.FontWeight, out fontWeight) == false)
			{
				FontWeight = oldStyles.FontWeight;
			}
			else
			{
				// Passing inherited makes the lighter/bolder walk search its levels instead of the
				// parent's.
				FontWeight = (fontWeight == null) ? DefaultFontWeight : ParseFontWeight(fontWeight, parent, inherited);
			}

			string fontStyle;
			if (inherited.RefindAttribute("font-style", InheritableAttributes.FontStyle, out fontStyle) == false)
			{
				FontStyle = oldStyles.FontStyle;
			}
			else
			{
				FontStyle = fontStyle;
			}

			string rotate;
			if (inherited.RefindAttribute("rotate", InheritableAttributes.Rotate, out rotate) == false)
			{
				Rotate = oldStyles.Rotate;
			}
			else
			{
				Rotate = (rotate == null) ? null : SVGUtils.ReadDoubleArray(rotate);
			}

			string stroke;
			if (inherited.RefindAttribute("stroke", InheritableAttributes.Stroke, out stroke) == false)
			{
				OutlineColor = oldStyles.OutlineColor;
			}
			else if (stroke == null || stroke == "none")
			{
				OutlineColor = null;
			}
			else
			{
				// Passes inherited to ColorAttribute, whereas ParseStyle passes null.
				ColorAttribute outlineCol = new ColorAttribute(parent, inherited, stroke, "stroke");

				OutlineColor = outlineCol.HexString;
			}

			string textDecoration;
			if (inherited.RefindAttribute("text-decoration", InheritableAttributes.TextDecoration, out textDecoration) == false)
			{
				Underline = oldStyles.Underline;
				Strike = oldStyles.Strike;
			}
			else
			{
				// Both flags are assigned outright, so any other value, including null, clears
				// both.
				Underline = textDecoration == "underline";
				Strike = textDecoration == "line-through";
			}
		}
	}
}
