/*
 * Turns an SVG colour or paint value into red, green and blue fractions between 0 and 1, or into a
 * link to a gradient or solid-colour element registered by id in the owning document. The
 * constructor stores the element and the attribute name, then parses at once, so every getter
 * reflects that one parse. Parse tries a url(#id) reference first. It then swaps currentColor or
 * inherit for a value found through the element or the document's attribute stack. Last, it reads
 * #rgb, #rrggbb, rgb(...) or one of sixteen keywords. Color and HexString scale the fractions back
 * to 0–255.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WebAlvetor.ABCpdf7.SVG.Attributes;

namespace WebAlvetor.ABCpdf7.SVG.Attributes
{
    class ColorAttribute
    {
        /// <summary>
        /// Channels hold fractions. An unknown keyword, a bad six-digit hex value or a paint
        /// reference leaves them as they were, which is 0 (black) on a new instance.
        /// </summary>
        protected double mRed = 0, mGreen = 0, mBlue = 0;
        /// <summary>
        /// At most one of these two is set, by a url(#id) reference, and the channels are then left
        /// untouched.
        /// </summary>
        protected Elements.Gradient mGradient = null;
        protected Elements.SolidColor mSolidColor = null;

        protected Elements.SVGElement mParent;
        private string mAttributeName;

        public Elements.Gradient Gradient { get { return mGradient; } }
        public bool IsGradient
        {
            get { return (mGradient != null); }
        }

        public Elements.SolidColor SolidColor { get { return mSolidColor; } }
        public bool IsSolidColor { get { return (mSolidColor != null); } }

        public double Red { get { return mRed; } }
        public double Green { get { return mGreen; } }
        public double Blue { get { return mBlue; } }

        public System.Drawing.Color Color
        {
            // Fractions are multiplied by 255 and truncated, not rounded, so 0.5 becomes 127.
            get { return System.Drawing.Color.FromArgb((int)(Red * 255), (int)(Green * 255), (int)(Blue * 255)); }
        }
        public string HexString
        {
            // This uses the same truncation as Color: red 1, green 0.5 and blue 0 give "#FF7F00".
            get { return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(mRed * 255), (int)(mGreen * 255), (int)(mBlue * 255)); }
        }

        public ColorAttribute(Elements.SVGElement parent, string s, string attributeName)
        {
            mParent = parent;
            mAttributeName = attributeName;
            Parse(s);
        }
        /// <summary>
        /// Clamps to the range 0 to 1, so 1.2 becomes 1 and -0.1 becomes 0; rgb() input and
        /// brightness changes both pass through it.
        /// </summary>
        public double Normalize(double d)
        {
            if (d > 1) return 1;
            if (d < 0) return 0;
            return d;
        }
        public void Parse(string s)
        {
            s = s.Trim();
            // A value such as url(#grad) red: the id is the text between the prefix and the first
            // closing parenthesis.
            if (s.StartsWith("url(#"))
            {
                int i = s.IndexOf(")");
                // The text starts with the prefix, so an index below 5 can only be the -1 that
                // IndexOf returns when no closing parenthesis exists; the value is then ignored.
                if (i < 5) return; // 5 = "url(#".Length
                string id = s.Substring(5, i - 5);
                if (mParent != null)
                {
                    // The id must already be in ReferencedObjects, or the dictionary indexer
                    // throws.
                    Elements.SVGElement element = mParent.SVGDoc.ReferencedObjects[id];

                    if (element is Elements.Gradient)
                    {
                        mGradient = element as Elements.Gradient;
                        return;
                    }

                    if (element is Elements.SolidColor)
                    {
                        mSolidColor = element as Elements.SolidColor;
                        return;
                    }
                }
                // Here the reference was neither kind, or there was no parent, so the text after
                // the parenthesis is parsed as a fallback: "url(#g) red" continues as "red".
                s = s.Substring(i + 1);
                s = s.Trim();
            }

            // Substitution needs a parent. Without one, these keywords reach the keyword switch,
            // match nothing and leave the channels unchanged.
            if (mParent != null && (s == "currentColor" || s == "inherit"))
            {
                string attrStr = null;
                int p = 0;
                if (s == "currentColor")
                {
                    attrStr = mParent.GetAttribute("color");
                    // The search of the document's attribute stack for "color" goes on as long as
                    // the value found is itself inherit, each time passing one less than the
                    // position last returned.
                    while (attrStr == "inherit")
                    {
                        attrStr = mParent.SVGDoc.Attributes.FindAttribute("color", p - 1, out p);
                    }
                }
                else if (s == "inherit") attrStr = mParent.SVGDoc.Attributes.FindAttribute(mAttributeName, p - 1, out p);

                // If nothing was found the colour stays unchanged; otherwise the found text goes
                // through the branches below.
                if (attrStr != null) s = attrStr;
                else return;
            }
            if (s.Length > 0 && s[0] == '#')
            {
                string l = s.Remove(0, 1);
                l = l.Trim();

                if (l.Length == 3)
                {
                    // #F0A is just short for #FF00AA
                    try
                    {
                        // Each digit d gives d/15, which equals the doubled digits dd/255
                        // (d·17/255): 'A' gives 10/15 ≈ 0.667, the same as 0xAA/255.
                        mRed = (int.Parse("" + l[0], System.Globalization.NumberStyles.HexNumber) / (double)15);
                        mGreen = (int.Parse("" + l[1], System.Globalization.NumberStyles.HexNumber) / (double)15);
                        mBlue = (int.Parse("" + l[2], System.Globalization.NumberStyles.HexNumber) / (double)15);
                    }
                    catch
                    {
                        throw new Exception("Invalid color attribute value");
                    }
                }
                else if (l.Length == 6)
                {
                    // A non-hex pair makes the method return without an error, unlike the
                    // three-digit form; lengths other than 3 or 6 also return.
                    try
                    {
                        mRed = (int.Parse("" + l[0] + l[1], System.Globalization.NumberStyles.HexNumber) / (double)255);
                        mGreen = (int.Parse("" + l[2] + l[3], System.Globalization.NumberStyles.HexNumber) / (double)255);
                        mBlue = (int.Parse("" + l[4] + l[5], System.Globalization.NumberStyles.HexNumber) / (double)255);
                    }
                    catch
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            else if (s.StartsWith("rgb("))
            {
                string sub = s.Remove(0, 4);
                // The closing parenthesis must be the last character, or the value is rejected
                // with an exception.
                if (sub[sub.Length - 1] == ')')
                {
                    sub = sub.Remove(sub.Length - 1, 1);
                }
                else
                {
                    throw new Exception("Invalid color attribute value");
                }
                // Exactly three comma-separated parts are required.
                string[] str = sub.Split(',');

                if (str.Length != 3)
                {
                    throw new Exception("Invalid color attribute value");
                }

                double[] numbs = new double[3];

                for (int i = 0; i < 3; i++)
                {
                    str[i] = str[i].Trim();
                    // The invariant culture fixes '.' as the decimal separator on any locale; a
                    // part that is not a number makes double.Parse throw.
                    NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;

                    // Each part may be a percentage or a 0–255 number, and the two kinds may be
                    // mixed: rgb(100%, 128, 300) gives 1, about 0.502 and, after clamping, 1.
                    int percIndex = str[i].IndexOf('%');
                    if (percIndex != -1)
                    {
                        str[i] = str[i].Remove(percIndex, 1);
                        numbs[i] = Normalize(double.Parse(str[i], nfi) / 100);
                    }
                    else
                    {
                        numbs[i] = Normalize(double.Parse(str[i], nfi) / 255);
                    }
                }
                mRed = numbs[0];
                mGreen = numbs[1];
                mBlue = numbs[2];
                return;
            }
            else
            {
                // Keywords match in any case. The table holds 0–255 values, which are divided by
                // 255 after the switch.
                s = s.ToLower();
                switch (s)
                {
                    case "aqua":
                        mRed = 0;
                        mGreen = 255;
                        mBlue = 255;
                        break;
                    case "black":
                        mRed = 0;
                        mGreen = 0;
                        mBlue = 0;
                        break;
                    case "blue":
                        mRed = 0;
                        mGreen = 0;
                        mBlue = 255;
                        break;
                    case "fuchsia":
                        mRed = 255;
                        mGreen = 0;
                        mBlue = 255;
                        break;
                    case "gray":
                        mRed = 128;
                        mGreen = 128;
                        mBlue = 128;
                        break;
                    case "green":
                        mRed = 0;
                        mGreen = 128;
                        mBlue = 0;
                        break;
                    case "lime":
                        mRed = 0;
                        mGreen = 255;
                        mBlue = 0;
                        break;
                    case "maroon":
                        mRed = 128;
                        mGreen = 0;
                        mBlue = 0;
                        break;
                    case "navy":
                        mRed = 0;
                        mGreen = 0;
                        mBlue = 128;
                        break;
                    case "olive":
                        mRed = 128;
                        mGreen = 128;
                        mBlue = 0;
                        break;
                    case "purple":
                        mRed = 128;
                        mGreen = 0;
                        mBlue = 128;
                        break;
                    case "red":
                        mRed = 255;
                        mGreen = 0;
                        mBlue = 0;
                        break;
                    case "silver":
                        mRed = 192;
                        mGreen = 192;
                        mBlue = 192;
                        break;
                    case "teal":
                        mRed = 0;
                        mGreen = 128;
                        mBlue = 128;
                        break;
                    case "white":
                        mRed = 255;
                        mGreen = 255;
                        mBlue = 255;
                        break;
                    case "yellow":
                        mRed = 255;
                        mGreen = 255;
                        mBlue = 0;
                        break;
                    default: // Unknown specification
                        // Returning here skips the division and leaves the channels as they were.
                        return;
                }
                // For example, "gray" stores 128, which becomes about 0.502.
                mRed /= 255;
                mGreen /= 255;
                mBlue /= 255;
            }
        }

        /// <summary>
        /// Each channel becomes 1 − scale·(1 − c), a blend toward white. Scale 1 keeps the colour,
        /// 0 gives white, 0.5 turns 0 into 0.5, and 2 turns 0.75 into 0.5. Results are clamped.
        /// </summary>
        public void ChangeBrightness(double scale)
        {
            mRed = Normalize(1 - scale + scale * mRed);
            mGreen = Normalize(1 - scale + scale * mGreen);
            mBlue = Normalize(1 - scale + scale * mBlue);
        }
    }
}
