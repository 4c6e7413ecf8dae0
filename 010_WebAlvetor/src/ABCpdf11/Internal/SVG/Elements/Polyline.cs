/*
 * Reads an SVG polyline's points list and on each render draws it as an open chain of lines, with
 * a bounding box over all its points. Unlike the polygon no closing edge is added, so fill and
 * stroke see an open path. Rendering follows the same order as the other shapes: optional style
 * override, SaveState, box, paint decision, Paint, then restoring the earlier styles.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    internal sealed class Polyline : Graphics
    {
        public Polyline(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "polyline";
            Read();
        }

        private List<XPoint> mCoordinates;

        /// <summary>
        /// Reads the points attribute
        /// </summary>
        public override void Read()
        {
            base.Read();

            if (mReader.HasAttributes)
            {
                // Each attribute is visited in turn and only points is kept; the reader then goes
                // back to the element.
                while (mReader.MoveToNextAttribute())
                {
                    string value;
                    switch (mReader.Name)
                    {
                        case "points":
                            {
                                value = mReader.Value;
                                mCoordinates = SVGUtils.ParsePointsList(value);
                            }
                            break;
                        default:
                            break;
                    }
                }
                mReader.MoveToElement();
            }
        } // Read

#region Render Method

        public sealed override void ToPDF(PDFContent content, SVGParams parameters, AttributesCollection attributes)
        {
            // No points means no drawing and no change to mBBox; coordinates are used as parsed,
            // with no length conversion.
            if (mCoordinates == null || mCoordinates.Count <= 0)
                return;

            SVGElement.ReparsedStyles oldStyles = attributes == null ? null : ReparseStyle(attributes);

            content.SaveState();

            BBoxConstructor bbc = new BBoxConstructor();
            for (int i = 0; i < mCoordinates.Count; ++i)
            {
                XPoint pt = mCoordinates[i];
                bbc.AddPoint(pt.X, pt.Y);
            }
            mBBox = bbc.BBox;

            PaintOperation op = SetStyle(content);

            if (op != PaintOperation.None && mCoordinates.Count != 0)
            {
                // A single point yields just a move with no line segments.
                XPoint pt = mCoordinates[0];
                content.Move(pt.X, pt.Y);
                for (int i = 1; i < mCoordinates.Count; ++i)
                {
                    pt = mCoordinates[i];
                    content.Line(pt.X, pt.Y);
                }
            }

            Paint(content, op);

            if (oldStyles != null)
            {
                UndoReparseStyle(oldStyles);
            }
        } // ToPDF
#endregion
    }
}
