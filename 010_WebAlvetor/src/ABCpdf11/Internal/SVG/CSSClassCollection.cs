using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
    /// <summary>
    /// Holds CSS blocks in parse order, and a later block takes precedence over an earlier one in
    /// lookups.
    /// </summary>
    internal class CSSClassCollection
    {
        /// <summary>
        /// A CSS definition is everything the parser finds inside 
        /// public of the style tag. A CSS stylesheet may import
        /// definitions from external files. The data  contained in
        /// those files is also added to this definition.
        /// </summary>
        protected List<CSSBlock> mCSSBlocks = new List<CSSBlock>();

        public CSSClassCollection()
        {
        }

        /// <summary>
        /// Adds the classes from a CSS stylesheet linked to the current SVG doc
        /// </summary>
        /// <example>
        /// Having the processing instruction
        /// <code>
        /// <?xml-stylesheet type="text/css" href="theme.css" ?>
        /// </code>
        /// will cause the contents of the file theme.css to be added to the collection
        /// </example>
        public void AddClasses(XmlReader xmlReader, string svgFileName)
        {
            // the xml-stylesheet processing instruction can link an external CSS style sheet
            if (xmlReader.NodeType != XmlNodeType.ProcessingInstruction || xmlReader.Name != "xml-stylesheet")
                return;

            // get the href
            string hrefAttr = xmlReader.Value;
            // Ordinal search finds the first "href" anywhere in the instruction text.
            int indexOfHref = hrefAttr.IndexOf("href", StringComparison.Ordinal);
            if (indexOfHref < 0)
                return;
            indexOfHref += 4; // skipp the href and look what is next
            // Skips whitespace and the equals sign between href and the opening quote.
            for (; indexOfHref < hrefAttr.Length && (Char.IsWhiteSpace(hrefAttr, indexOfHref) || hrefAttr[indexOfHref] == '='); indexOfHref++)
                { }

            // find the end
            if (hrefAttr[indexOfHref] != '"' && hrefAttr[indexOfHref] != '\'')
                return;
            // Searches for the same quote character that opened the value; IndexOf returns -1 when
            // it is missing.
            int endIndex = hrefAttr.IndexOf(hrefAttr[indexOfHref], indexOfHref + 1, hrefAttr.Length - indexOfHref - 1);
            if (endIndex <= 0)
                return;

            // e.g. href="theme.css" gives theme.css, without the quotes.
            string cssFileName = hrefAttr.Substring(indexOfHref + 1, endIndex - indexOfHref - 1);
            // A path that doesn't exist as given is retried relative to the SVG file's directory;
            // if neither exists no CSS is loaded.
            if (!SVGUtils.FileExists(cssFileName))
            {
                FileInfo svgFile = new FileInfo(svgFileName);
                cssFileName = svgFile.DirectoryName + "/" + cssFileName;
                if (!SVGUtils.FileExists(cssFileName))
                    return;
            }

            // The whole file is read into memory and parsed as one string.
            using (StreamReader r = new StreamReader(cssFileName))
            {
                string cssString = r.ReadToEnd();
                ParseCSS(cssString);
            }
        }

        /// <summary>
        /// Adds the classes from a CSS style tag inside the svg file
        /// </summary>
        /// <example>
        /// <code>
        /// <style>
        /// <![CDATA[
        ///     .StandardPartsFill
        ///     {
        ///         fill:#000000;
        ///         fill-rule:nonzero;
        ///     }
        /// ]]>
        /// </style>
        /// </code>
        /// </example>
        public void AddClasses(XmlReader xmlReader)
        {
            // local style tag usage
            while (xmlReader.Read() && !
                (xmlReader.LocalName == "style" && xmlReader.NodeType == XmlNodeType.EndElement))
            {
                // Each Text or CDATA node up to the closing style tag is parsed on its own, and
                // other node types are ignored.
                if (xmlReader.NodeType == XmlNodeType.CDATA || xmlReader.NodeType == XmlNodeType.Text)
                    ParseCSS(xmlReader.Value);
            }
        }

        /// <summary>
        /// Translates the raw CSS text into a set of CSSBlock structures that 
        /// will later be examined to match attributes with given tags
        /// </summary>
        protected void ParseCSS(string cssString)
        {
            // Comments go first so braces inside them don't split rules.
            Regex regEx = new Regex(@"/\*.*?\*/", RegexOptions.Singleline);//remove comments
            cssString = regEx.Replace(cssString, "");

            // Only the quoted form is removed, and the greedy .* runs to the last quote on the
            // line.
            Regex importsEx = new Regex(@"@import\s*"".*""\s*;");
            cssString = importsEx.Replace(cssString, "");

            // Without Singleline the dot stops at newlines, so only an @media block written on one
            // line is removed, up to its last closing brace.
            Regex mediaRulesEx = new Regex(@"@media\s*{.*}");
            cssString = mediaRulesEx.Replace(cssString, "");

            // Each piece should hold one selector, an opening brace and the declarations.
            string[] rules = cssString.Split("}".ToCharArray());
            foreach (string ruleString in rules)
            {
                string cleaned = ruleString.Trim();
                string[] cleanedRuleArr = cleaned.Split('{');
                // Pieces with no opening brace, such as trailing whitespace, or with more than one
                // are dropped.
                if (cleanedRuleArr.Length == 2)
                {
                    string selector = cleanedRuleArr[0].Trim();
                    string styleBlockString = cleanedRuleArr[1].Trim();
                    CSSBlock block = new CSSBlock(selector, new CSSStyleAttribute(styleBlockString));
                    mCSSBlocks.Add(block);
                }
            }
        }

        /// <summary>
        /// A special case of FindAttribute were we have to examine the CSS classes attached to the tag
        /// </summary>
        /// <param name="elementType">the tag name</param>
        /// <param name="classes">the class attributes attached to the tag</param>
        /// <param name="attributeName">the attribute we are looking for</param>
        public string FindAttribute(string elementType, string classes, string attributeName)
        {
            // Classes are split on single spaces, e.g. "a b" gives a and b.
            string[] classArr = null;
            if (classes != null)
                classArr = classes.Split(' ');
            // Searched from last to first so a later block overrides an earlier one for the same
            // property.
            for (int index = mCSSBlocks.Count - 1; index >= 0; index--)
            {
                bool add = false;
                CSSBlock block = mCSSBlocks[index];
                if (block.Selector == elementType)
                    add = true;
                if (classArr != null)
                {
                    for (int i = 0; i < classArr.Length; i++)
                    {
                        // e.g. class="a b" on a rect element matches .b, *.a and rect.a.
                        if (block.Selector == "." + classArr[i] ||
                                block.Selector == "*." + classArr[i] ||
                                block.Selector == elementType + "." + classArr[i])
                            add = true;
                    }
                }
                if (add)
                {
                    // A matching block without this property doesn't end the search, and earlier
                    // blocks are still tried.
                    string value = block.Style.GetAttribute(attributeName);
                    if (value != null)
                        return value;
                }
            }
            return null;
        }
    }
}
