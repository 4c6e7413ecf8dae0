/*
 * Records an annotation to draw on a page as a tagged text item, keeping its alternate text and
 * rectangle.
 */
using WebAlvetor.ABCpdf12.Atoms;
using WebAlvetor.ABCpdf12.Objects;

namespace WebAlvetor.ABCpdf12.Operations
{
    internal sealed class DrawAnnotationOperator : TaggedTextItem
    {
        int _pageID;
        public Annotation Annotation;
        public string Alt;
        public XRect Rect;

        DrawAnnotationOperator() { }
        public DrawAnnotationOperator(Doc doc, int pageID, Annotation annot, string alt, XRect rect)
        {
            _pageID = pageID;
            Annotation = annot;
            Alt = alt;
            Rect = rect;
        }
        /// <summary>
        /// Returns the page id passed to the public constructor; the private parameterless
        /// constructor leaves it at zero.
        /// </summary>
        public override int PageID
        {
            get { return _pageID; }
        }
        public override int StreamID
        {
            // Fixed at zero, as is XObjectID below.
            get { return 0; }
        }
        public override int XObjectID
        {
            get { return 0; }
        }
    }
}
