/*
 * Reads an SVG rect element's position, size and optional corner radii, then draws it into PDF
 * content as a plain rectangle or a rounded-corner path. Read takes the six geometry attributes
 * after the base reader has run. ToPDF resolves each length against the parent box, applies the
 * element style, builds the path and paints it.
 */
using WebAlvetor.ABCpdf7;
using WebAlvetor.ABCpdf7.SVG.Attributes;

namespace WebAlvetor.ABCpdf7.SVG.Elements
{
    class Rect : Graphics
    {
        #region Properties
        /// <summary>
        /// Position and size default to a zero length, while rx and ry stay null unless present;
        /// ToPDF uses that null to choose between a plain and a rounded rectangle.
        /// </summary>
        protected LengthAttribute mX = new LengthAttribute(0);
        protected LengthAttribute mY = new LengthAttribute(0);
        protected LengthAttribute mRx;
        protected LengthAttribute mRy;
        protected LengthAttribute mWidth = new LengthAttribute(0);
        protected LengthAttribute mHeight = new LengthAttribute(0);

        #endregion

        #region Methods
        public Rect(SVGElement parent) : base(parent)
        {
            mElementType = "rect";
            Read();
        }

        public override void Read()
        {
            base.Read();

            if (mReader.HasAttributes)
            {
                string attrVal = "";
                while (mReader.MoveToNextAttribute())
                {
                    attrVal = mReader.Value;

                    switch (mReader.Name)
                    {
                        case "x":
                            mX = LengthAttribute.Parse(attrVal);
                            break;
                        case "y":
                            mY = LengthAttribute.Parse(attrVal);
                            break;
                        case "width":
                            mWidth = LengthAttribute.Parse(attrVal);
                            break;
                        case "height":
                            mHeight = LengthAttribute.Parse(attrVal);
                            break;
                        case "rx":
                            mRx = LengthAttribute.Parse(attrVal);
                            break;
                        case "ry":
                            mRy = LengthAttribute.Parse(attrVal);
                            break;
                    }
                }
                // Returns the XmlReader from the last attribute to the element node, so later
                // reading continues from the element itself.
                mReader.MoveToElement();
            }
        }

        public override void ToPDF(PDFContent content, SVGParams p)
        {
            content.SaveState();

            mBBox = new XRect();
            // Horizontal values are resolved against the parent box width and vertical values
            // against its height.
            mBBox.Left = mX.ToPixels(p.BBox.Width);
            mBBox.Bottom = mY.ToPixels(p.BBox.Height);
            mBBox.Width = mWidth.ToPixels(p.BBox.Width);
            mBBox.Height = mHeight.ToPixels(p.BBox.Height);

            SetStyle(content);
            
            // A plain rectangle is drawn only when both radii are absent; a single given radius
            // still produces rounded corners.
            if (mRx == null && mRy == null)
            {
                content.Rect(mBBox.Left, mBBox.Bottom, mBBox.Width, mBBox.Height);
            }
            else //rounded rectangle - still do simple rectangle if either value is missing.
            {
                double left = mBBox.Left;
                double bottom = mBBox.Bottom;
                double width = mBBox.Width;
                double height = mBBox.Height;
                double rx = 0;
                double ry = 0;
                // A missing radius copies the given one, e.g. ry = 5 with no rx gives rx = ry = 5.
                if (mRx == null)
                {
                    rx = ry = mRy.ToPixels(p.BBox.Height);
                }
                else if (mRy == null)
                {
                    rx = ry = mRx.ToPixels(p.BBox.Width);
                }
                else
                {
                    rx = mRx.ToPixels(p.BBox.Width);
                    ry = mRy.ToPixels(p.BBox.Height);
                }
                // Each radius is capped at half its side: width 20 with rx 15 gives rx 10, so the
                // two corner arcs on that side meet instead of overlapping.
                if (rx * 2 > width)
                {
                    rx = width / 2;
                }
                if (ry * 2 > height)
                {
                    ry = height / 2;
                }
                // The path starts on the right edge at height ry and runs through the
                // bottom-right, bottom-left, top-left and top-right corners. Each Bezier control
                // point sits 0.448 of the radius from the corner, which is 0.552 of the radius
                // along the tangent from the arc end, the usual cubic approximation of a quarter
                // ellipse.
                content.Move(left + width, bottom + ry);
                content.Bezier(left + width, bottom + ry * .448, left + width - rx * .448, bottom, left + width - rx, bottom);
                content.Line(left + rx, bottom);
                content.Bezier(left + rx * .448, bottom, left, bottom + ry * .448, left, bottom + ry);
                content.Line(left, bottom + height - ry);
                content.Bezier(left, bottom + height - ry * .448, left + rx * .448, bottom + height, left + rx, bottom + height);
                content.Line(left + width - rx, bottom + height);
                content.Bezier(left + width - rx * .448, bottom + height, left + width, bottom + height - ry * .448, left + width, bottom + height - ry);
                // This final line returns to the starting point on the right edge, which completes
                // the outline.
                content.Line(left + width, bottom + ry);
            }

            // The fill and stroke set by SetStyle above are applied to whichever path was built.
            Paint(content);
        }
        #endregion
    }
}
