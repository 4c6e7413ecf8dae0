/*
 * Resolves the text-related presentation attributes of a Graphics element when constructed: font
 * family, size, weight, style, anchor, per-glyph rotation, outline colour and underline or
 * strike-through. Every value is read through the parent's GetAttribute. A relative font weight is
 * resolved by looking further up the document's attribute levels. Attributes that are absent leave
 * the field defaults in place.
 */
using System;
using WebAlvetor.ABCpdf7;
using System.Xml;
using WebAlvetor.ABCpdf7.SVG.Attributes;
using WebAlvetor.ABCpdf7.SVG.Elements;

namespace WebAlvetor.ABCpdf7.SVG
{
    class TextStyle
    {
        #region Fields

        /// <summary>
        /// Without a font-family attribute, Parse replaces this empty family with the document's
        /// default font; the weight 400 and size 10 below stay when their attributes are absent.
        /// </summary>
        protected string mFontFamily = "";
        protected string mFontStyle;
        protected string mFontVariant;
        protected int mFontWeight = 400;
        protected double mFontSize = 10;
        protected string mTextAnchor;
        protected double[] mRotate;
        protected bool mbUnderLine;
        protected bool mbStrike;

        /// <summary>
        /// Hex colour of the text outline, taken from the stroke attribute; it stays null when
        /// there is no stroke or the stroke is "none".
        /// </summary>
        protected string mOutlineColor;

        #endregion

        #region Properties

        public string OutlineColor
        {
            get { return mOutlineColor; }
        }


        public string FontFamily
        {
            get { return mFontFamily; }
            set { mFontFamily = value; }
        }

        public string FontStyle
        {
            get { return mFontStyle; }
        }
        
        public string FontVariant
        {
            get { return mFontVariant; }
        }

        public double FontWeight
        {
            get { return mFontWeight; }
        }

        public string TextAnchor
        {
            get { return mTextAnchor; }
        }
        
        public double FontSize
        {
            get { return mFontSize; }
        }

        public double[] Rotate
        {
            get { return mRotate; }
        }

        public bool Underline
        {
            get { return mbUnderLine; }
        }

        public bool Strike
        {
            get { return mbStrike; }
        }

        #endregion 
        
       #region Methods

        public TextStyle(XmlReader reader, Graphics parent)
        {
            Parse(reader, parent);
        }

        /// <summary>
        /// Parse font weight details - used by Paths as well
        /// </summary>
        /// <param name="fontWeight"></param>
        /// <param name="parent"></param>
        protected void ParseFontWeight(string fontWeight, Graphics parent)
        {
            // A null weight leaves the current value unchanged and only goes through the clamp
            // below.
            if (fontWeight != null)
            {
                if (fontWeight == "normal")
                {
                    mFontWeight = 400;
                }
                else if (fontWeight == "bold")
                {
                    mFontWeight = 700;
                }
                else if (fontWeight == "lighter" || fontWeight == "bolder")
                {
                    // Each "lighter" counts minus one step and each "bolder" plus one. The next
                    // font-weight value is then looked up from level - 1, with level updated by
                    // reference, until a non-relative value or null comes back. Example: "bolder"
                    // whose next value is "bold" gives change +1, then 700 + 100 = 800.
                    int change = 0;
                    int level = 0;
                    while (fontWeight == "lighter" || fontWeight == "bolder")
                    {
                        if (fontWeight == "lighter")
                        {
                            change -= 1;
                        }
                        else
                        {
                            change += 1;
                        }
                        fontWeight = parent.SVGDoc.Attributes.FindAttribute("font-weight", level - 1, ref level);
                    }
                    // The recursive call sets the base weight from the value found, or leaves the
                    // current weight unchanged if none was found; the net steps are added
                    // afterwards as 100 each.
                    ParseFontWeight(fontWeight, parent);
                    mFontWeight += (change * 100);
                }
                else
                {
                    // Any other value must be a plain integer; Int32.Parse throws on text such as
                    // "heavy".
                    mFontWeight = Int32.Parse(fontWeight);
                }
            }

            // The result is clamped to 100..900, so "bolder" over 900 stays 900 and "lighter"
            // twice over 100 stays 100.
            if (mFontWeight < 100)
            {
                mFontWeight = 100;
            }
            if (mFontWeight > 900)
            {
                mFontWeight = 900;
            }
        }

        protected void Parse(XmlReader reader, Graphics parent)
        {
            string fontFamily = parent.GetAttribute("font-family");
            if (fontFamily != null)
            {
                mFontFamily = fontFamily;
            }
            else if( parent != null )
            {
                // The document's default font option is used only when no font-family attribute is
                // present.
                mFontFamily = parent.SVGDoc.SVGOptions.DefaultFont;
            }

            string fontSize = parent.GetAttribute("font-size");
            if (fontSize != null)
            {
                LengthAttribute fLength;
                // Size keywords map to points: medium is 12, and each step up multiplies by 1.2
                // (14.4, 17.28, 20.736). Small is 10, and each step down divides by 1.2 (8.33,
                // 6.94).
                switch (fontSize)
                {
                    case "medium":
                        fLength = new LengthAttribute(12, UnitType.Point);
                        break;
                    case "large":
                        fLength = new LengthAttribute(14.4, UnitType.Point);
                        break;
                    case "small":
                        fLength = new LengthAttribute(10, UnitType.Point);
                        break;
                    case "x-large":
                        fLength = new LengthAttribute(17.28, UnitType.Point);
                        break;
                    case "x-small":
                        fLength = new LengthAttribute(8.333333333333334, UnitType.Point);
                        break;
                    case "xx-large":
                        fLength = new LengthAttribute(20.736, UnitType.Point);
                        break;
                    case "xx-small":
                        fLength = new LengthAttribute(6.944444444444445, UnitType.Point);
                        break;
                    default:
                        // Any non-keyword value, such as "16px" or "1.5em", is parsed as a general
                        // length.
                        fLength = new LengthAttribute(fontSize);
                        break;
                }
                mFontSize = fLength.ToPixels();
            }

            // Null when the element has no text-anchor attribute.
            mTextAnchor = parent.GetAttribute("text-anchor");

            string fontWeight = parent.GetAttribute("font-weight");
            ParseFontWeight(fontWeight, parent);
        
            mFontStyle = parent.GetAttribute("font-style");

            string rotation = parent.GetAttribute("rotate");
            if (rotation != null)
            {
                // The rotate value is stored as a number array; without it the field stays null.
                mRotate = SVGUtils.ReadDoubleArray(rotation);
            }

            string stroke = parent.GetAttribute("stroke");
            // The outline colour resolves through ColorAttribute with the parent element and the
            // "stroke" name, and is stored as its hex string.
            if (stroke != null && stroke != "none")
            {
                ColorAttribute cStroke = new ColorAttribute(parent, stroke, "stroke");
                mOutlineColor = cStroke.HexString;
            }

            // Decode text decorations
            string textDecoration = parent.GetAttribute("text-decoration");
            // The comparison is against the whole attribute value, so each flag is set only when
            // text-decoration is exactly that single keyword.
            if (textDecoration == "underline")
            {
                mbUnderLine = true;
            }
            if (textDecoration == "line-through")
            {
                mbStrike = true;
            }
        }
        #endregion
    }
}
