/*
 * Reads an ellipse's centre and two radii from its attributes. In ToPDF it resolves them to pixels
 * against the current box, records the enclosing rectangle and, unless the style paints nothing,
 * outlines the ellipse as four cubic Bézier quarters before calling Paint. Styles passed in are
 * applied only while ToPDF runs.
 */
using WebAlvetor.ABCpdf10.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf10.Internal.SVG.Elements
{
    internal sealed class Ellipse: Graphics
    {
        /// <summary>
        /// Each length starts at 0, so an omitted attribute leaves that value at zero; a zero rx or
        /// ry still builds a degenerate outline.
        /// </summary>
        private LengthAttribute mCx = new LengthAttribute(0);
        private LengthAttribute mCy = new LengthAttribute(0);
        private LengthAttribute mRx = new LengthAttribute(0);
        private LengthAttribute mRy = new LengthAttribute(0);

        public Ellipse(SVGElement parent): base(parent, new ReparsedStyles())
        {
            mElementType = "ellipse";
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
                        case "cx":
                            mCx = LengthAttribute.Parse(val, opt);
                            break;
                        case "cy":
                            mCy = LengthAttribute.Parse(val, opt);
                            break;
                        case "rx":
                            mRx = LengthAttribute.Parse(val, opt);
                            break;
                        case "ry":
                            mRy = LengthAttribute.Parse(val, opt);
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
            double cx = mCx.ToPixels(p.BBox.Width);
            double cy = mCy.ToPixels(p.BBox.Height);
            // Horizontal values resolve against the box width and vertical ones against its
            // height. Example: a 200×100 box with rx and ry of 10% would give different pixel
            // radii for the two axes.
            double rx = mRx.ToPixels(p.BBox.Width);
            double ry = mRy.ToPixels(p.BBox.Height);
            mBBox = new XRect();
            // Example: cx 50, cy 40, rx 20 and ry 10 give left 30, bottom 30, width 40 and height
            // 20.
            mBBox.Left = cx - rx; mBBox.Bottom = cy - ry;
            mBBox.Width = 2 * rx; mBBox.Height = 2 * ry;
            PaintOperation op = SetStyle(content);
            if (op != PaintOperation.None) {
                // This follows the same four quarters as a circle, with the x offsets scaled by rx
                // and the y offsets by ry, so each control point lies 0.552 of the matching radius
                // along its tangent.
                content.Move(cx + rx, cy);
                content.Bezier(cx + rx, cy + ry * 0.552, cx + rx * 0.552, cy + ry, cx, cy + ry);
                content.Bezier(cx - rx * 0.552, cy + ry, cx - rx, cy + ry * 0.552, cx - rx, cy);
                content.Bezier(cx - rx, cy - ry * 0.552, cx - rx * 0.552, cy - ry, cx, cy - ry);
                content.Bezier(cx + rx * 0.552, cy - ry, cx + rx, cy - ry * 0.552, cx + rx, cy);
            }
            // Paint is called whether or not a path was built.
            Paint(content, op);
            if (oldStyles != null)
                UndoReparseStyle(oldStyles);
        }
    }
}
