/*
 * Extends Text with a fixed text box. Read collects line-increment, display-align, width and
 * height before the shared text parsing. ToPDF sets the Doc rectangle to that box, and the line
 * spacing when one is given, around the base rendering, then puts the previous rectangle back.
 */
using WebAlvetor.ABCpdf6.SVG.Attributes;

namespace WebAlvetor.ABCpdf6.SVG.Elements
{
    internal class TextArea : Text
    {
        protected double mLineIncrement = -1;
        protected WebAlvetor.ABCpdf6.SVG.Attributes.LengthAttribute mWidth = new WebAlvetor.ABCpdf6.SVG.Attributes.LengthAttribute(0);
        protected WebAlvetor.ABCpdf6.SVG.Attributes.LengthAttribute mHeight = new WebAlvetor.ABCpdf6.SVG.Attributes.LengthAttribute(0);
        protected string mDisplayAlign;

        public TextArea(object parent) : base(parent)
        {
            mElementType = "textArea";
        }

        public override void Read()
        {
            // Set before base.Read so the style markup leaves out the ascender attribute. Read
            // runs from the Text constructor, after this class's field initializers but before its
            // constructor body.
            mAscender = -1;
            string mli = mReader.GetAttribute("line-increment");
            if (mli != null)
            {
                mLineIncrement = SVGUtils.ReadDouble(mli);
            }

            mDisplayAlign = mReader.GetAttribute("display-align");

            string w = mReader.GetAttribute("width");
            if (w != null)
            {
                mWidth = LengthAttribute.Parse(w);
            }

            string h = mReader.GetAttribute("height");
            if (h != null)
            {
                mHeight = LengthAttribute.Parse(h);
            }

            base.Read();
        }

        public override void ToPDF(PDFContent content, SVGParams p)
        {
            string rect = content.Doc.Rect.String;
            XRect arectRect = new XRect();
            arectRect.Left = mX.ToPixels(p.BBox.Width);
            // Bottom takes y in pixels directly, without the flip against the page height that
            // Text applies to Pos.Y.
            arectRect.Bottom = mY.ToPixels(p.BBox.Height);
            arectRect.Width = mWidth.ToPixels(p.BBox.Width);
            arectRect.Height = mHeight.ToPixels(p.BBox.Height);
            content.Doc.Rect.String = arectRect.String;
            // The default of -1 marks a missing line-increment, so a zero or negative value leaves
            // the Doc's line spacing as it was.
            if (mLineIncrement > 0)
            {
                content.Doc.TextStyle.LineSpacing = mLineIncrement;
            }
            base.ToPDF(content, p);
            content.Doc.Rect.String = rect;
        }
    }
}
