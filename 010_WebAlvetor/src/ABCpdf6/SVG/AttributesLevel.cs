using System;
using System.Collections;
using System.Xml;
using WebAlvetor.ABCpdf6.SVG.Attributes;

namespace WebAlvetor.ABCpdf6.SVG
{
    /// <summary>
    /// A collection of all the Xml attributes and their values
    /// </summary>
    internal class AttributesLevel
    {
        // Keep which doc we are attached to
        protected SVGDoc mDoc;
        // The local element name (for example: rect, or text)
        protected string mElementName;

        // The list of attribute names to extract from the Xml
        protected static string [] AttributeNames = new string[]{
                          "class",
                          "color",
                          "fill",
                          "fill-opacity",
                          "fill-rule",
                          "font-family",
                          "font-size",
                          "stop-color",
                          "stroke",
                          "stroke-dasharray",
                          "stroke-dashoffset",
                          "stroke-linejoin",
                          "stroke-linecap",
                          "stroke-miterlimit",
                          "stroke-opacity",
                          "stroke-width",
                          "style",
                          "text-decoration",
                          "transform"
                                 };

        /// <summary>
        /// Constructor for an attribute level
        /// </summary>
        public AttributesLevel(SVGDoc doc)
        {
            mDoc = doc;
        }

        /// <summary>
        /// Collection of attribute names and values, indexed by the attribute name
        /// </summary>
        public Hashtable Attributes
        {
            // Define an internal read only property for public access
            get { return mAttributes; }
        }

        // Hashtable used to store attribute name/value pairs
        protected Hashtable mAttributes = new Hashtable();

        /// <summary>
        /// Locate the value of an attribute name. Check inline values first, if not found
        /// try to locate it in the CSS values
        /// </summary>
        /// <param name="name">Attribute name to find</param>
        /// <returns>Attribute value. Null if not found</returns>
        public string FindAttribute(string name)
        {
            // If it's inline, then return it immediately. It is the last value
            // that overrides all others
            if (mAttributes.Contains(name))
                return mAttributes[name] as string;

            // Figure out how to pass the class name
            string cssClassname = null;
            // The whole class attribute, possibly several space-separated names, is passed to the
            // CSS lookup.
            if (mAttributes.Contains("class"))
                cssClassname = mAttributes["class"] as string;

            // Find the attribute if if exists
            string att = mDoc.mCSSClasses.FindAttribute(mElementName, cssClassname, name);
            // Returns null when neither an inline value nor a matching CSS rule defines the
            // attribute.
            return att;
        }

        /// <summary>
        /// Read attributes from the Xml and add them to the Attributes collection
        /// </summary>
        /// <param name="reader"></param>
        public void ReadAttributes(XmlReader reader)
        {
            // Save the current element name
            mElementName = reader.LocalName;
            if (reader.HasAttributes)
            {
                // Go through each attribute
                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    // Leaves the reader positioned on the last attribute, not on the element.
                    reader.MoveToAttribute(i);
                    // Only names in AttributeNames are kept, matched exactly and case-sensitively.
                    // Properties inside a style attribute are not filtered against this list.
                    if (Array.IndexOf(AttributeNames, reader.LocalName, 0, AttributeNames.Length) >= 0)
                    {
                        // If this is style, then break it up into components
                        if (reader.LocalName == "style")
                        {
                            // Process the style elements
                            // Only add them if a previous value doesn't already exist
                            CSSStyleAttribute css = new CSSStyleAttribute(reader.Value);
                            foreach (string cssName in css.Attributes.Keys)
                            {
                                // The first value seen wins. Attributes are read in document
                                // order, so a property set both in style and as a separate
                                // attribute keeps whichever comes first.
                                if (!mAttributes.Contains(cssName))
                                    mAttributes.Add(cssName, css.Attributes[cssName]);
                            }
                        }
                        else
                        {
                            // Add the attribute and its value to the list
                            if (!mAttributes.Contains(reader.LocalName))
                                mAttributes.Add(reader.LocalName, reader.Value);
                        }
                    }
                }
            }
        }

    }
}
