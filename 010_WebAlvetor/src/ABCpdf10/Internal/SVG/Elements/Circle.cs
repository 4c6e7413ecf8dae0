/*
 * Reads a circle's centre and radius from its attributes. In ToPDF it resolves them to pixels
 * against the current box, records a square bounding box and, unless the style paints nothing,
 * outlines the circle as four cubic Bézier quarters before calling Paint. Styles passed in are
 * applied only while ToPDF runs.
 */
using System;
using WebAlvetor.ABCpdf10.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf10.Internal.SVG.Elements
{
    internal sealed class Circle: Graphics
    {
        /// <summary>
        /// Each length starts at 0, so an omitted attribute leaves that value at zero.
        /// </summary>
        private LengthAttribute mCx = new LengthAttribute(0);
        private LengthAttribute mCy = new LengthAttribute(0);
        private LengthAttribute mR = new LengthAttribute(0);

        public Circle(SVGElement parent): base(parent, new ReparsedStyles())
        {
            mElementType = "circle";
            Read();
        }
        public override void Read()
        {
            base.Read();
            // Unrecognised attributes are ignored. After the loop, MoveToElement takes the reader
            // back from the last attribute to the element node.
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
                        case "r":
                            mR = LengthAttribute.Parse(val, opt);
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
            // The centre's x is resolved against the box width and its y against the box height.
            double cx = mCx.ToPixels(p.BBox.Width);
            double cy = mCy.ToPixels(p.BBox.Height);
            // A radius has no single axis, so its reference length is the box diagonal divided by
            // √2; for a 300×400 box that is 500/√2 ≈ 353.6.
            double r = mR.ToPixels(Math.Sqrt(p.BBox.Width * p.BBox.Width + p.BBox.Height * p.BBox.Height) / Math.Sqrt(2));
            mBBox = new XRect();
            // Example: cx 50, cy 40 and r 10 give left 40, bottom 30, and a width and height of
            // 20.
            mBBox.Left = cx - r; mBBox.Bottom = cy - r;
            mBBox.Width = 2* r; mBBox.Height = 2*r;
            PaintOperation op = SetStyle(content);
            if (op != PaintOperation.None) {
                // The outline starts at the rightmost point and passes (cx, cy+r), (cx−r, cy) and
                // (cx, cy−r) before returning. Each Bézier puts its control points 0.552·r along
                // the tangents at its two ends.
                content.Move(cx + r, cy);
                content.Bezier(cx + r, cy + r * 0.552, cx + r * 0.552, cy + r, cx, cy + r);
                content.Bezier(cx - r * 0.552, cy + r, cx - r, cy + r * 0.552, cx - r, cy);
                content.Bezier(cx - r, cy - r * 0.552, cx - r * 0.552, cy - r, cx, cy - r);
                content.Bezier(cx + r * 0.552, cy - r, cx + r, cy - r * 0.552, cx + r, cy);
            }
            // Paint is called whether or not a path was built.
            Paint(content, op);
            if (oldStyles != null)
                UndoReparseStyle(oldStyles);
        }
    }
}
