/*
 * Reads an SVG rect's position, size and corner radii as lengths and on each render turns them
 * into either a plain PDF rectangle or a rounded outline of four lines and four cubic corners.
 * Position and size default to zero, while the radii stay null when absent, which is how rendering
 * tells square corners from rounded ones. The resolved box doubles as mBBox, so it is recorded
 * even when SetStyle yields no paint.
 */
using System;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    internal sealed class Rect : Graphics
    {
        public Rect(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "rect";
            Read();
        }

        private LengthAttribute mX = new LengthAttribute(0);
        private LengthAttribute mY = new LengthAttribute(0);
        private LengthAttribute mWidth = new LengthAttribute(0);
        private LengthAttribute mHeight = new LengthAttribute(0);
        /// <summary>
        /// Null when the attribute is absent; ToPDF treats null differently from an explicit zero.
        /// </summary>
        private LengthAttribute mRx;
        private LengthAttribute mRy;

        /// <summary>
        /// Reads the position, size and corner radius attributes
        /// </summary>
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
                        case "x":
                            {
                                mX = LengthAttribute.Parse(value, options);
                            } break;
                        case "y":
                            {
                                mY = LengthAttribute.Parse(value, options);
                            } break;
                        case "width":
                            {
                                mWidth = LengthAttribute.Parse(value, options);
                            } break;
                        case "height":
                            {
                                mHeight = LengthAttribute.Parse(value, options);
                            } break;
                        case "rx":
                            {
                                mRx = LengthAttribute.Parse(value, options);
                            } break;
                        case "ry":
                            {
                                mRy = LengthAttribute.Parse(value, options);
                            } break;
                        default:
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

            mBBox = new XRect();
            // x and width resolve against the parent box width, y and height against its height; y
            // is stored as the box bottom.
            mBBox.Left = mX.ToPixels(p.BBox.Width);
            mBBox.Bottom = mY.ToPixels(p.BBox.Height);

            mBBox.Width = mWidth.ToPixels(p.BBox.Width);
            mBBox.Height = mHeight.ToPixels(p.BBox.Height);

            PaintOperation op = SetStyle(content);

            if (op != PaintOperation.None)
            {
                // With neither radius set the corners are square and one rectangle operator is
                // enough.
                if (mRx == null && mRy == null)
                {
                    content.Rect(mBBox.Left, mBBox.Bottom, mBBox.Width, mBBox.Height);
                }
                else
                {
                    double x = mBBox.Left;
                    double y = mBBox.Bottom;
                    double width = mBBox.Width;
                    double height = mBBox.Height;
                    double rx = 0;
                    double ry = 0;

                    // A lone radius serves both axes, resolved against the axis it was given for;
                    // rx 10 alone yields rx = ry = 10.
                    if (mRx == null)
                        rx = ry = mRy.ToPixels(p.BBox.Height);
                    else if (mRy == null)
                        rx = ry = mRx.ToPixels(p.BBox.Width);
                    else
                    {
                        rx = mRx.ToPixels(p.BBox.Width);
                        ry = mRy.ToPixels(p.BBox.Height);
                    }

                    // Radii are capped at half the side; width 100, height 40 and rx 30 alone end
                    // with rx 30 and ry 20.
                    if (rx * 2 > width) rx = width / 2;
                    if (ry * 2 > height) ry = height / 2;

                    // one minus the circle constant 4.0*(Math.SQRT2-1.0)/3.0 (about 0.552)
                    const double MAGIC = 1 - 0.552;


                    // Each corner handle starts at an arc end and lies MAGIC times the radius from
                    // the corner, that is 0.552 of the radius along the edge from that end; the
                    // outline starts on the right edge at y + ry, runs along the y edge, up the
                    // left edge, across the y + height edge and back down the right.
                    content.Move(x + width, y + ry);
                    content.Bezier(x + width, y + ry * MAGIC,
                        x + width - rx * MAGIC, y,
                        x + width - rx, y);
                    content.Line(x + rx, y);
                    content.Bezier(x + rx * MAGIC, y,
                        x, y + ry * MAGIC,
                        x, y + ry);
                    content.Line(x, y + height - ry);
                    content.Bezier(x, y + height - ry * MAGIC,
                        x + rx * MAGIC, y + height,
                        x + rx, y + height);
                    content.Line(x + width - rx, y + height);
                    content.Bezier(x + width - rx * MAGIC, y + height,
                        x + width, y + height - ry * MAGIC,
                        x + width, y + height - ry);
                    // The last line ends exactly at the outline's starting point.
                    content.Line(x + width, y + ry);
                }
            }

            Paint(content, op);

            if (oldStyles != null)
            {
                UndoReparseStyle(oldStyles);
            }
        }
    }
}
