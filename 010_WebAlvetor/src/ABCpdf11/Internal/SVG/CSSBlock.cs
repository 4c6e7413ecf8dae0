using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
    /// <summary>
    /// CSSBlock is a selector connected with a set of attributes 
    /// </summary>
    /// <example>
    /// <code>.class{attribute1:value1;attribute2:value2;}</code>
    /// </example>
    internal class CSSBlock
    {
        /// <summary>
        /// Should be one of a valid CSS1/2/3 selector
        /// </summary>
        protected string mSelector;

        /// <summary>
        /// Describes the CSS attributes contained in a selector together
        /// with methods to access them
        /// </summary>
        protected CSSStyleAttribute mStyle;

        /// <summary>
        /// Should be one of a valid CSS1/2/3 selector
        /// </summary>
        public string Selector { get { return mSelector; } }

        /// <summary>
        /// Describes thEe CSS attributes contained in a selector together
        /// with methods to access them
        /// </summary>
        public CSSStyleAttribute Style { get { return mStyle; } }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="selector"></param>
        /// <param name="style"></param>
        public CSSBlock(string selector, CSSStyleAttribute style)
        {
            // Selector is compared verbatim in CSSClassCollection.FindAttribute, so only exact
            // forms such as tag, .a, *.a or tag.a ever match.
            mSelector = selector;
            // Holds the declarations parsed from the block body.
            mStyle = style;
        }
    }
}
