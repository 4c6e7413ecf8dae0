/*
 * Reads a line's two end points from its attributes. In ToPDF it resolves them to pixels, stores
 * the rectangle spanning them as the bounding box and, unless the style paints nothing, draws one
 * straight segment before calling Paint. Styles passed in are applied only while ToPDF runs.
 */
using System;
using WebAlvetor.ABCpdf10.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf10.Internal.SVG.Elements
{
    internal sealed class Line : Graphics
    {
        /// <summary>
        /// Each coordinate starts at 0, so an omitted attribute puts that end on an axis.
        /// </summary>
        private LengthAttribute mX1 = new LengthAttribute(0);
        private LengthAttribute mY1 = new LengthAttribute(0);
        private LengthAttribute mX2 = new LengthAttribute(0);
        private LengthAttribute mY2 = new LengthAttribute(0);

        public Line(SVGElement parent): base(parent, new ReparsedStyles()) 
        { 
            mElementType = "line";
            Read();
        }
        public override void Read()
        {
            base.Read();
            // Unrecognised attributes are ignored. MoveToElement returns the reader from the last
            // attribute to the element node.
            if (mReader.HasAttributes) {
                SVGOptions opt = SVGDoc.SVGOptions;
                string val = "";
                while (mReader.MoveToNextAttribute()) {
                    val = mReader.Value;
                    switch (mReader.Name) {
                        case "x1":
                            mX1 = LengthAttribute.Parse(val, opt);
                            break;
                        case "y1":
                            mY1 = LengthAttribute.Parse(val, opt);
                            break;
                        case "x2":
                            mX2 = LengthAttribute.Parse(val, opt);
                            break;
                        case "y2":
                            mY2 = LengthAttribute.Parse(val, opt);
                            break;
                    }
                }
                mReader.MoveToElement();
            }
        }

        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
            SVGElement.ReparsedStyles oldStyles = attributes == null ? null : ReparseStyle(attributes);
            content.SaveState();
            double x1 = mX1.ToPixels(p.BBox.Width);
            double y1 = mY1.ToPixels(p.BBox.Height);
            double x2 = mX2.ToPixels(p.BBox.Width);
            double y2 = mY2.ToPixels(p.BBox.Height);

            mBBox = new XRect();
            // The box uses the smaller coordinates and absolute differences, so it does not depend
            // on which end comes first. Example: (10,50) and (30,20) give left 10, bottom 20,
            // width 20 and height 30. A horizontal line gets a height of 0.
            mBBox.Left = Math.Min(x1, x2); mBBox.Bottom = Math.Min(y1, y2);
            mBBox.Width = Math.Abs(x1 - x2); mBBox.Height = Math.Abs(y1 - y2);

            PaintOperation op = SetStyle(content);
            if (op != PaintOperation.None) {
                // A move followed by a single line segment; nothing closes it.
                content.Move(x1, y1);
                content.Line(x2, y2);
            }
            // Paint is called whether or not the segment was built.
            Paint(content, op);
            if (oldStyles != null)
                UndoReparseStyle(oldStyles);
        }
    }
}
