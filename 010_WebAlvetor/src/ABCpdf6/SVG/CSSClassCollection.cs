using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Text.RegularExpressions;
using WebAlvetor.ABCpdf6.SVG.Attributes;

namespace WebAlvetor.ABCpdf6.SVG
{
    /// <summary>
    /// Contains and manages a collecion of CSS elements and their associated style attribute values
    /// </summary>
    internal class CSSClassCollection
    {
        // The list of CSS blocks that make up this collection
        protected ArrayList mCSSBlocks = new ArrayList();

        /// <summary>
        /// CSSClassCollection constructor
        /// </summary>
        public CSSClassCollection()
        {
            
        }

        /// <summary>
        /// Recognize, load and parse embedeed or external CSS
        /// </summary>
        /// <param name="xmlReader">The XmlReader that is currently reading the file</param>
        /// <param name="svgFileName">The file being read. Sometimes a relative path is provided for
        /// an external CSS in the XML. A full path may be determined by combining this file name with
        /// the external CSS file name.</param>
        public void AddClasses(XmlReader xmlReader, string svgFileName)
        {
            if (xmlReader.NodeType == XmlNodeType.ProcessingInstruction &&
                xmlReader.Name == "xml-stylesheet")
            {
                // Examine each of the parts of the string to locate the href element
                string refString = xmlReader.Value;
                int idx = refString.IndexOf("href");
                if (idx >= 0)
                {
                    idx += 4;
                    // Skips whitespace and '=' after "href", so both href="a.css" and href =
                    // 'a.css' work. Only the first "href" in the instruction text is considered.
                    while (idx < refString.Length &&
                        (Char.IsWhiteSpace(refString, idx) || refString[idx] == '='))
                    {
                        idx++;
                    }
                    if (refString[idx] == '"' || refString[idx] == '\'')
                    {
                        int endQuote = refString.IndexOf(refString[idx], idx + 1, refString.Length - idx - 1);
                        if (endQuote > 0)
                        {
                            string fileName = refString.Substring(idx + 1, endQuote - idx - 1);
                            // Look for the CSS file. Try the path as given, then relative to
                            // the directory containing the root SVG file
                            if (!SVGUtils.FileExists(fileName))
                            {
                                FileInfo svgFile = new FileInfo(svgFileName);
                                fileName = svgFile.DirectoryName + "/" + fileName;
                                if (!SVGUtils.FileExists(fileName))
                                {
                                    return;
                                }
                            }
                            StreamReader reader = new StreamReader(fileName);
                            string cssString = reader.ReadToEnd();
                            ParseCSS(cssString);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add embedded CSS to the CSSClasses collection
        /// </summary>
        /// <param name="xmlReader">The XmlReader being used to read the SVG file</param>
        public void AddClasses(XmlReader xmlReader)
        {
            // Reads up to the closing style tag and parses each text or CDATA node on its own, so
            // the reader ends on that end element.
            while (xmlReader.Read())
            {
                if (xmlReader.LocalName == "style" &&
                    xmlReader.NodeType == XmlNodeType.EndElement)
                    break;

                // Wants Text and CDATA. CDATA is common in older SVG files
                if (xmlReader.NodeType == XmlNodeType.CDATA ||
                    xmlReader.NodeType == XmlNodeType.Text)
                    {
                    ParseCSS(xmlReader.Value);
                }
            }
        }

        /// <summary>
        /// Parse a CSS string to locate elements, classes and their associated attribute values.
        /// </summary>
        /// <param name="cssString">The CSS string to parse.</param>
        /// <remarks>
        /// The values found are added to the CSSClassCollection object's array of mCSSBlocks
        /// </remarks>
        protected void ParseCSS(string cssString)
        {
            // Remove comments
            Regex commentRemover = new Regex("/\\*.*?\\*/", RegexOptions.Singleline);
            // Comments are removed before splitting so that braces inside them do not break up
            // rules.
            cssString = commentRemover.Replace(cssString, "");
            Regex importRemover = new Regex("@import\\s*\".*\"\\s*;");
            cssString = importRemover.Replace(cssString, "");
            Regex mediaRemover = new Regex("@media\\s*{.*}");
            cssString = mediaRemover.Replace(cssString, "");

            // Parse CSS string types
            foreach (string str in cssString.Split("}".ToCharArray()))
            {
                string tmpString = str.Trim();

                // separate the selectors and style elements
                string [] selectorStyleGroup = tmpString.Split(new char[] {'{'});
                // Only chunks with exactly one '{' become blocks. The selector text is stored
                // whole, so a grouped selector like "a, b" is kept as that one string.
                if (selectorStyleGroup.Length == 2)
                {
                    string selector = selectorStyleGroup[0].Trim();
                    string style =  selectorStyleGroup[1].Trim();
                    CSSBlock cssBlock = new CSSBlock(selector, new CSSStyleAttribute(style));
                    mCSSBlocks.Add(cssBlock);
                }
            }
        }
    
        /// <summary>
        /// Locate a specific attribute for a specific class
        /// </summary>
        /// <param name="elementType">The element for which to search in the CSS collection.</param>
        /// <param name="classes">Class names assigned to the element, passed as a space delimited string.</param>
        /// <param name="attributeName">The attribute of interest.</param>
        /// <returns>The value of the attribute. Returns null if nothing is found.</returns>
        /// <remarks>The elements and their attributes are parsed from the CSS string
        /// during the AddClasses methods previously called.</remarks>
        public string FindAttribute(string elementType, string classes, string attributeName)
        {
            // Convert the ' ' delimited string to an array of strings
            string [] classList = null;
            if (classes != null)
                classList = classes.Split(new char[] {' '});
            
            // Go through the CSSBlocks in backward order. This is because the style sheet may define
            // general values first, then more specific values later.
            // Ust decement the index instead of using a foreach so that this can be easilly called
            // from another foreach without having a collision.
            for (int i = mCSSBlocks.Count - 1; i >= 0; i--)
            {
                // Figure out if the image has an element or class in this collection
                bool found = false;
                CSSBlock cssBlock = mCSSBlocks[i] as CSSBlock;
                // Selectors are compared as whole, case-sensitive strings. For element "rect" and
                // class "big", the matches are "rect", ".big", "*.big" and "rect.big".
                if (cssBlock.Selector == elementType)
                    found = true;
                if (classList != null)
                {
                    for (int j = 0; j < classList.Length; j++)
                    {
                        if (cssBlock.Selector == "." + classList[j] ||
                            cssBlock.Selector == "*." + classList[j] ||
                            cssBlock.Selector == elementType + "." + classList[j])
                        {
                            found = true;
                        }
                    }
                }
                // If the element or class was found, then get the attribute
                // Continue searching for the last value of this attribute in the
                // collection. Returns null if nothing is found
                if (found == true)
                {
                    string styleAttribute = cssBlock.Style.GetAttribute(attributeName);
                    if (styleAttribute != null)
                        return styleAttribute;
                }
            }
            return null;
        }

    }
}
