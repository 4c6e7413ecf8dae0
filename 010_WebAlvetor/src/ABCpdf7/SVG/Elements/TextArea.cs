/*
 * Extends text output with a box: width, height, line-increment and display-align are read before
 * the base text attributes. When rendering, the document rectangle is temporarily set to the box
 * built from the element's x, y, width and height. Those lengths are resolved against the
 * parameter bounding box. Line spacing is set when a positive line increment was given, then the
 * base text drawing runs, and the previous rectangle string is put back.
 */
using System;
using WebAlvetor.ABCpdf7.SVG.Attributes;


namespace WebAlvetor.ABCpdf7.SVG.Elements
{
    ///<summary>
    /// A TextArea element
    ///</summary>
    ///
    /// spec: http://www.w3.org/TR/SVG12/text.html

    class TextArea : Text
    {
        protected string mDisplayAlign;
        /// <summary>
        /// -1 marks the attribute as absent; only values above zero are applied as line spacing.
        /// </summary>
        protected double mLineIncrement = -1;
        protected LengthAttribute mWidth = new LengthAttribute(0);
        /// <summary>
        /// Width and height default to zero length when their attributes are missing.
        /// </summary>
        protected LengthAttribute mHeight = new LengthAttribute(0);

        ///<summary>
        /// Constructor
        ///</summary>
        public TextArea(SVGElement parent) : base(parent)
        {
            mElementType = "textArea";
        }

        public override void Read()
        {
            mAscender = -1;
            string lineIncrement = mReader.GetAttribute("line-increment");
            if(lineIncrement != null)
            {
                mLineIncrement = SVGUtils.ReadDouble(lineIncrement);
            }

            mDisplayAlign = mReader.GetAttribute("display-align");

            string width = mReader.GetAttribute("width");
            if (width != null)
            {
                mWidth = LengthAttribute.Parse(width);
            }
            string height = mReader.GetAttribute("height");
            if (height != null)
            {
                mHeight = LengthAttribute.Parse(height);
            }

            // The box attributes are read first and the base text attributes after.
            base.Read();
        }


        public override void ToPDF(PDFContent content, SVGParams p)
        {
            // The current rectangle is saved as a string so it can be restored after the text is
            // drawn.
            string rect = content.Doc.Rect.String;
            XRect doc = new XRect();
            // Horizontal lengths resolve against the bounding-box width and vertical ones against
            // its height.
            doc.Left = mX.ToPixels(p.BBox.Width);
            // The y value becomes the rectangle's bottom edge.
            doc.Bottom = mY.ToPixels(p.BBox.Height);
            doc.Width = mWidth.ToPixels(p.BBox.Width);
            doc.Height = mHeight.ToPixels(p.BBox.Height);
            content.Doc.Rect.String = doc.String;
            if (mLineIncrement > 0)
            {
                content.Doc.TextStyle.LineSpacing = mLineIncrement;
            }

            base.ToPDF(content, p);

            // Puts back the rectangle saved before drawing; the line spacing set above is left as
            // it is.
            content.Doc.Rect.String = rect;
        }
    }
}
