/*
 * Reads the four endpoint coordinates of an SVG line element as lengths and, on each render,
 * resolves them to pixels, records their bounding box and emits one move-and-line segment.
 * Attributes missing from the markup stay at zero, so a bare line collapses to the origin.
 * Rendering applies any supplied style overrides first, then lets SetStyle pick the paint
 * operation and Paint apply it, and finally restores the earlier styles.
 */
using System;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    internal sealed class Line : Graphics
    {
        public Line(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "line";
            Read();
        }

        /// <summary>
        /// Each endpoint coordinate defaults to zero, which is what an absent attribute yields.
        /// </summary>
        private LengthAttribute mX1 = new LengthAttribute(0);
        private LengthAttribute mY1 = new LengthAttribute(0);
        private LengthAttribute mX2 = new LengthAttribute(0);
        private LengthAttribute mY2 = new LengthAttribute(0);

        public override void Read()
        {
            base.Read();

            if (mReader.HasAttributes)
            {
                SVGOptions options = this.SVGDoc.SVGOptions;

                string value = "";

                while (mReader.MoveToNextAttribute())
                {
                    value = mReader.Value;
                    switch (mReader.Name)
                    {
                        case "x1":
                            {
                                mX1 = LengthAttribute.Parse(value, options);
                            }
                            break;
                        case "y1":
                            {
                                mY1 = LengthAttribute.Parse(value, options);
                            }
                            break;
                        case "x2":
                            {
                                mX2 = LengthAttribute.Parse(value, options);
                            }
                            break;
                        case "y2":
                            {
                                mY2 = LengthAttribute.Parse(value, options);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Returns the reader from the last attribute to the element node, so later reads
                // start from the element itself.
                mReader.MoveToElement();
            }
        }

        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
            SVGElement.ReparsedStyles oldStyles = attributes == null ? null : ReparseStyle(attributes);
            content.SaveState();

            // x values resolve against the parent box width and y values against its height.
            double x1 = mX1.ToPixels(p.BBox.Width);
            double y1 = mY1.ToPixels(p.BBox.Height);

            double x2 = mX2.ToPixels(p.BBox.Width);
            double y2 = mY2.ToPixels(p.BBox.Height);

            // The box spans the two endpoints in either order; for (30,40) to (10,20) it gets Left
            // 10, Bottom 20, Width 20 and Height 20.
            mBBox = new XRect();
            mBBox.Left = Math.Min(x1, x2);
            mBBox.Bottom = Math.Min(y1, y2);
            mBBox.Width = Math.Abs(x1 - x2);
            mBBox.Height = Math.Abs(y1 - y2);

            PaintOperation op = SetStyle(content);

            // With no paint operation the segment is skipped, but the box above has already been
            // recorded.
            if (op != PaintOperation.None)
            {
                content.Move(x1, y1);
                content.Line(x2, y2);
            }

            Paint(content, op);

            if (oldStyles != null)
            {
                UndoReparseStyle(oldStyles);
            }
        }
    }
}
