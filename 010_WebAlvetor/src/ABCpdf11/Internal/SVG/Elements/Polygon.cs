/*
 * Reads an SVG polygon's points list once and on each render draws it as a closed outline whose
 * bounding box covers every point. An element with no points, or an empty list, renders nothing
 * and leaves styles and mBBox untouched.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    internal sealed class Polygon : Graphics
    {
        public Polygon(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "polygon";
            Read();
        }

        private List<XPoint> mCoordinates;

        /// <summary>
        /// Reads the points attribute
        /// </summary>
        public override void Read()
        {
            base.Read();

            string value = mReader.GetAttribute("points");
            if (value != null)
            {
                mCoordinates = SVGUtils.ParsePointsList(value);
            }
        } // Read

#region Render Methods

        public sealed override void ToPDF(PDFContent content, SVGParams parameters, AttributesCollection attributes)
        {
            // The early return comes before ReparseStyle and SaveState, so there is nothing to
            // undo.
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

            if (op != PaintOperation.None)
            {
                // The first point starts the outline, the rest are joined by lines, and Close adds
                // the edge back to the first point.
                XPoint pt = mCoordinates[0];
                content.Move(pt.X, pt.Y);
                for (int i = 1; i < mCoordinates.Count; ++i)
                {
                    pt = mCoordinates[i];
                    content.Line(pt.X, pt.Y);
                }

                content.Close();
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
