/*
 * Holds the styling attributes one SVG element sets itself, kept only if their names are in a
 * fixed list, and answers lookups for them. ReadAttributes fills the dictionary from the reader's
 * current element and records its name. FindAttribute falls back to the document's CSS classes
 * using that name and the class attribute, so ReadAttributes must run before lookups can match
 * element-type selectors.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
    internal class AttributesLevel
    {
        protected SVGDoc mDoc;
        protected string mElementName;
        protected Dictionary<string, string> mAttributes = new Dictionary<string, string>();
        public Dictionary<string, string> Attributes { get { return mAttributes; } }

        public AttributesLevel(SVGDoc doc)
        {
            mDoc = doc;
        }

        public string FindAttribute(string name)
        {
            // first try the attribute names, sometimes they contain class attr
            string value;
            // A value the element sets directly, from an attribute or its style, wins over any CSS
            // rule.
            if (mAttributes.TryGetValue(name, out value))
                return value;

            // then if class attrib set check if it is in CSS
            mAttributes.TryGetValue("class", out value);
            string cssAttrValue = mDoc.mCSSClasses.FindAttribute(mElementName, value, name);
            return cssAttrValue;
        }

        public void ReadAttributes(XmlReader reader)
        {
            mElementName = reader.LocalName;

            // parse element attributes
            if (reader.HasAttributes)
            {
                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    // This leaves the reader positioned on the last attribute rather than on the
                    // element.
                    reader.MoveToAttribute(i);

                    //consider only known attributes
                    if (Array.IndexOf(AttributeNames, reader.LocalName, 0, AttributeNames.Length) < 0)
                        continue;

                    //if style special parsing needed
                    else if (reader.LocalName == "style")
                    {
                        // Style declarations overwrite entries while plain attributes only fill
                        // gaps. So with fill="red" style="fill:blue" the level holds blue in
                        // either attribute order.
                        CSSStyleAttribute styleAttribute = new CSSStyleAttribute(reader.Value);
                        foreach (string aName in styleAttribute.Attributes.Keys)
                            mAttributes[aName] = styleAttribute.Attributes[aName];
                    }
                    
                    //if not writen explicitelly add it
                    else if (!mAttributes.ContainsKey(reader.LocalName))
                        mAttributes.Add(reader.LocalName, reader.Value);
                }
            }            
        }

        protected static string[] AttributeNames = new string[]{
            "class", "color", "fill", "fill-opacity", "fill-rule", 
            "font-family", "font-size", "stop-color", "stroke", "stroke-dasharray",
            "stroke-dashoffset", "stroke-linejoin", "stroke-linecap", "stroke-miterlimit",
            "stroke-opacity", "stroke-width", "style", "text-decoration", "transform" 
        };
    }
}
