/*
 * Parses an SVG color or paint value into red, green and blue fractions from 0 to 1, or into a
 * link to a gradient or solid-color object held by the document. The constructor stores the owning
 * element and attribute name, then calls Parse. Parse first resolves currentColor and inherit
 * through that element and its document, then reads the hex, rgb() or named forms. Color and
 * HexString turn the stored fractions back into 0–255 values, and ChangeBrightness blends them
 * toward white. A value that cannot be resolved leaves the components as they were, which is 0 for
 * a new instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using WebAlvetor.ABCpdf6.SVG.Elements;

namespace WebAlvetor.ABCpdf6.SVG.Attributes
{
    /// <exclude/>
    internal class ColorAttribute
    {
        /// <summary>
        /// These hold fractions from 0 to 1 once Parse finishes; named colors pass through the
        /// 0–255 range only inside Parse.
        /// </summary>
        protected double mRed;
        protected double mGreen;
        protected double mBlue;

        /// <summary>
        /// Set only by a url(#id) value that matches a referenced object; that branch leaves the
        /// RGB components unchanged.
        /// </summary>
        protected Gradient mGradient;
        protected SolidColor mSolidColor;

        public  Gradient Gradient { get { return mGradient; } }
        public bool IsGradient { get { return (mGradient != null); } }

        public SolidColor SolidColor { get { return mSolidColor; } }
        public bool IsSolidColor { get { return (mSolidColor != null); } }
        
        public double Red { get { return mRed; } }
        public double Green { get { return mGreen; } }
        public double Blue { get { return mBlue; } }

        /// <summary>
        /// Each fraction is scaled to 0–255 and truncated, so 0.502 gives 128 and 1.0 gives 255.
        /// The three-argument FromArgb makes the color fully opaque.
        /// </summary>
        public Color Color { get { return Color.FromArgb((int) (Red * 255), (int) (Green * 255), (int) (Blue * 255)); } }
        /// <summary>
        /// Formats the color as #RRGGBB in uppercase hex. For example, red 1.0, green 0.5 and blue
        /// 0 give #FF7F00, because 127.5 truncates to 127.
        /// </summary>
        public string HexString { get { return String.Format("#{0:X2}{1:X2}{2:X2}", (int) (mRed * 255), (int) (mGreen * 255), (int) (mBlue * 255)); } }

        /// <summary>
        /// Name of the attribute being parsed; used to look up an inherited value when the text is
        /// inherit.
        /// </summary>
        string mAttributeName;
        protected SVGElement mParent;
        public ColorAttribute(SVGElement parent, string s, string attributeName)
        {
            mParent = parent;
            mAttributeName = attributeName;
            Parse(s);
        }
        /// <summary>
        /// Clamps a value to [0,1]: 1.2 becomes 1.0, -0.1 becomes 0.0, and values inside the range
        /// are unchanged.
        /// </summary>
        public double Normalize(double d)
        {
            if(d > 1.0)
            {
                return 1.0;
            }
            else if(d < 0.0)
            { 
                return 0.0;
            }
            return d;
        }
        public void Parse(string s)
        {
            s = s.Trim();
            // parse the string                 
            if( mParent != null && (s == "currentColor" || s == "inherit"))
            {                
                // If val is still null after the lookup, nothing could be resolved and Parse
                // returns without changing the components.
                string val = null;
                
                int				startIndex = 0;

                if(s == "currentColor")
                {
                    val = mParent.GetAttribute("color");

                    // An inherited color may itself be inherit, so the lookup is repeated,
                    // starting from startIndex as updated by the previous call, until the value is
                    // something else.
                    while(val == "inherit")
                        val = mParent.SVGDoc.Attributes.FindAttribute("color", startIndex - 1, ref startIndex);
                }
                else
                {             
                    if(s == "inherit")
                        val = mParent.SVGDoc.Attributes.FindAttribute(mAttributeName, startIndex - 1, ref startIndex);
                }
                if( val != null)
                {
                    // The resolved text then falls through to the hex, rgb() and named checks
                    // below, so an inherited #F00 is parsed the same way as a literal one.
                    s = val;
                }
                else
                {
                    return;
                }
                
            }
            else if(s.StartsWith("url(#"))
            {
                // url reference. usually a gradient definition but maybe something else too.
                int n = s.LastIndexOf(")");
                // Takes the id between "url(#" and the last ")", so url(#grad1) gives grad1, which
                // is used as the key into the document's referenced objects.
                string link = s.Substring(5, n-5);
                if(mParent != null)
                {
                    object o = mParent.SVGDoc.ReferencedObjects[link];
                    if(o is Gradient)
                    {
                        mGradient = o as Gradient;
                    }
                    else if(o is SolidColor)
                    {
                        // a link to essentially another color, that can be used
                        // again. I'm not sure why you need this at all, but hey.
                        mSolidColor = o as SolidColor;
                    }
                }
                // Returns whether or not the link matched, so an unknown id leaves no gradient, no
                // solid color and the components unchanged.
                return;
            }
            if (s.Length > 0 && s[0] == '#')
            {
                // a hex string.
                string digit = s.Remove(0, 1);
                digit = digit.Trim();

                // In the three-digit form each digit is divided by 15, so #F80 gives red 1.0,
                // green 8/15 ≈ 0.533 and blue 0.
                if (digit.Length == 3)
                {                    
                    try
                    {
                        mRed = int.Parse("" + digit[0], System.Globalization.NumberStyles.HexNumber) / 15.0;
                        mGreen = int.Parse("" + digit[1], System.Globalization.NumberStyles.HexNumber) / 15.0;
                        mBlue = int.Parse("" + digit[2], System.Globalization.NumberStyles.HexNumber) / 15.0;
                    }
                    catch
                    {
                        throw new Exception("Invalid color attribute value");
                    }
                }
                else if (digit.Length == 6)
                {
                    try
                    {
                        // In the six-digit form each pair is divided by 255, so #FF8000 gives 1.0,
                        // 128/255 ≈ 0.502 and 0.
                        mRed = int.Parse("" + digit[0] + digit[1], System.Globalization.NumberStyles.HexNumber) / 255.0;
                        mGreen = int.Parse("" + digit[2] + digit[3], System.Globalization.NumberStyles.HexNumber) / 255.0;
                        mBlue = int.Parse("" + digit[4] + digit[5], System.Globalization.NumberStyles.HexNumber) / 255.0;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    // this is an invalid color definition. the spec says we should
                    // search the ancestors for a color definition. 
                    // we don't implement this at the moment.
                    return;
                }
            }
            else if(s.StartsWith("rgb("))
            {
                // rgb(###, ###, ###) - these can also be fractions: rgb(30%, 40%, 60%)
                string str = s.Remove(0, 4);
                // A closing parenthesis and exactly three comma-separated parts are required;
                // otherwise an exception is thrown.
                if(str[str.Length - 1] == ')')
                {
                    str = str.Remove(str.Length -1, 1);
                }
                else
                {
                    throw new Exception("Invalid color attribute value");
                }
                string[] compStr = str.Split(',');
                if(compStr.Length != 3)
                {
                    throw new Exception("Invalid color attribute value");
                }
                double[] components = new double[3];
                for(int i = 0; i < 3; i++)
                {
                    compStr[i] = compStr[i].Trim();
                    // fix locale issue
                    System.Globalization.NumberFormatInfo format = System.Globalization.NumberFormatInfo.CurrentInfo;
                    // double.Parse uses the current culture, so '.' is replaced with that
                    // culture's decimal separator first; "12.5" becomes "12,5" where the separator
                    // is a comma.
                    compStr[i] = compStr[i].Replace(".", format.NumberDecimalSeparator);
                    int perc = compStr[i].IndexOf('%');
                    // Percentages are divided by 100 and plain numbers by 255, then clamped, so
                    // rgb(50%, 128, 300) gives 0.5, ≈0.502 and 1.0.
                    if(perc != -1)
                    {
                        compStr[i] = compStr[i].Remove(perc, 1);
                        components[i] = Normalize(double.Parse(compStr[i])/100.0);
                    }
                    else
                    {
                        components[i] = Normalize(double.Parse(compStr[i])/255.0); // must be 255ths
                    }
                }
                mRed = components[0];
                mGreen = components[1];
                mBlue = components[2];
                return;
            }
            else
            {
                // a color name

                s = s.ToLower();
                
                // Lowercasing makes the match case-insensitive, so Red and RED both match red. A
                // name outside this list returns without changing the components.
                switch(s)
                {
                    case "aqua":
                        mRed = 0.0;
                        mGreen = 255.0;
                        mBlue = 255.0;
                        break;
                    case "black":
                        mRed = 0.0;
                        mGreen = 0.0;
                        mBlue = 0.0;
                        break;
                    case "blue":
                        mRed = 0.0;
                        mGreen = 0.0;
                        mBlue = 255.0;
                        break;
                    case "fuchsia":
                        mRed = 255.0;
                        mGreen = 0.0;
                        mBlue = 255.0;
                        break;
                    case "gray":
                        mRed = 128.0;
                        mGreen = 128.0;
                        mBlue = 128.0;
                        break;
                    case "green":
                        mRed = 0.0;
                        mGreen = 128.0;
                        mBlue = 0.0;
                        break;
                    case "lime":
                        mRed = 0.0;
                        mGreen = 255.0;
                        mBlue = 0.0;
                        break;
                    case "maroon":
                        mRed = 128.0;
                        mGreen = 0.0;
                        mBlue = 0.0;
                        break;
                    case "navy":
                        mRed = 0.0;
                        mGreen = 0.0;
                        mBlue = 128.0;
                        break;
                    case "olive":
                        mRed = 128.0;
                        mGreen = 128.0;
                        mBlue = 0.0;
                        break;
                    case "purple":
                        mRed = 128.0;
                        mGreen = 0.0;
                        mBlue = 128.0;
                        break;
                    case "red":
                        mRed = 255.0;
                        mGreen = 0.0;
                        mBlue = 0.0;
                        break;
                    case "silver":
                        mRed = 192.0;
                        mGreen = 192.0;
                        mBlue = 192.0;
                        break;
                    case "teal":
                        mRed = 0.0;
                        mGreen = 128.0;
                        mBlue = 128.0;
                        break;
                    case "white":
                        mRed = 255.0;
                        mGreen = 255.0;
                        mBlue = 255.0;
                        break;
                    case "yellow":
                        mRed = 255.0;
                        mGreen = 255.0;
                        mBlue = 0.0;
                        break;
                    default:
                        // not a valid color
                        return;
                }

                // The named values above are on a 0–255 scale and are converted here to fractions;
                // gray's 128 becomes ≈0.502.
                mRed /= 255;
                mGreen /= 255;
                mBlue /= 255;

            }
        }
        /// <summary>
        /// Blends each component toward white: scale 1 leaves it unchanged and scale 0 gives 1.0.
        /// With scale 0.5, a component of 0 becomes 0.5 and 0.6 becomes 0.8. Results are clamped to
        /// [0,1].
        /// </summary>
        public void ChangeBrightness(double scale)
        {
            mRed = Normalize(1 - scale + scale * mRed);
            mGreen = Normalize(1 - scale + scale * mGreen);
            mBlue = Normalize(1 - scale + scale * mBlue);
        }
    }
}
