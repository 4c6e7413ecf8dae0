/*
 * Base class for SVG gradient elements. Read parses gradientUnits, gradientTransform and the child
 * stop elements, GetUpdatedStops prepares the stop list for output, and SetTransform builds the
 * matrix from gradient space to the page. SetTransform calls MergeWithParent first, so a subclass
 * can fill in inherited values before the matrix is built; the base merge does nothing. ToPDF
 * draws nothing at this level. GetParentId extracts the referenced gradient id from xlink:href.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing.Drawing2D;
using WebAlvetor.ABCpdf7;
using WebAlvetor.ABCpdf7.SVG;
using WebAlvetor.ABCpdf7.SVG.Attributes;

namespace WebAlvetor.ABCpdf7.SVG.Elements
{
    internal class Gradient : SVGElement
    {
        protected string mParentGradientId = null;
        protected bool mBBoxUnits = true;

        protected bool mLoaded = false;
        protected Matrix mGradientMatrix = null;
        protected XRect mGradientBBox = null;

        protected TransformAttribute mGradientTransformAttr = null;
        internal List<GradientStop> mStops = new List<GradientStop>();

        public Gradient(SVGElement parent) : base(parent)
        {
        }

        public Matrix TransformMatrix
        {
            get { return mGradientMatrix; }
        }

        public bool UseBBoxUnits
        {
            get { return mBBoxUnits; }
        }

        /// <summary>
        /// Returns the text after the first '#', so "file#g1" gives "g1", or the whole href when no
        /// '#' is present, since IndexOf then gives -1. Returns null unless both xlink:href and id
        /// are present.
        /// </summary>
        public static string GetParentId(XmlReader reader, SVGDoc doc)
        {
            string xlink_href = reader.GetAttribute("xlink:href");
            string id = reader.GetAttribute("id");
            if (xlink_href != null && id != null)
            {
                int sym_pos = xlink_href.IndexOf("#");
                return xlink_href.Substring(sym_pos + 1);

            }
            return null;
        }

        public override void Read()
        {
            // Saved so the loop below stops at this element's own end tag.
            string endElement = mReader.LocalName;

            base.Read();

            string gradientUnits = GetAttribute("gradientUnits");
            // Any value other than userSpaceOnUse, including a missing attribute, selects
            // bounding-box units.
            mBBoxUnits = (gradientUnits != "userSpaceOnUse");

            string gradientTransformAttr = GetAttribute("gradientTransform");
            if (gradientTransformAttr != null)
            {
                mGradientTransformAttr = new TransformAttribute(gradientTransformAttr);
            }

            //set mReader where it points to actual element
            if (mReader.IsEmptyElement)
            {
                // A self-closing element has no stops. Returning here also skips ReadLevel, so no
                // ReleaseLevel is owed.
                return;
            }

            // Moves the reader back from any attribute to the element node, so its attributes can
            // be pushed as an inheritance level for the stops.
            mReader.MoveToElement();

            mReader.MoveToContent();

            //level of parents attributes:
            mDoc.Attributes.ReadLevel(mReader);

            while (mReader.Read() && (mReader.LocalName != endElement || mReader.NodeType != XmlNodeType.EndElement))
            {
                if (mReader.LocalName == "stop" && mReader.NodeType == XmlNodeType.Element)
                {
                    GradientStop newStop = new GradientStop(mDoc);

                    // Each new stop's offset is raised to at least the first stop's offset. For
                    // example, first 0.3 and new 0.2 give 0.3. Stops are compared only with the
                    // first stop, not with the previous one.
                    if (mStops.Count > 0)
                    {
                        if (mStops[0].Offset > newStop.Offset)
                            newStop.Offset = mStops[0].Offset;
                    }
                    mStops.Add(newStop);
                }
            }

            //level of parents attributes:
            mDoc.Attributes.ReleaseLevel();
        }


        public virtual List<GradientStop> GetUpdatedStops()
        {
            List<GradientStop> newStops = new List<GradientStop>();

            // When the first stop lies beyond 1.0, a copy of it pinned at offset 0.0 is placed in
            // front.
            if (mStops.Count > 0 && mStops[0].Offset > 1.0)
            {
                //add a dummy stop of lowest color
                GradientStop dummy = mStops[0].ShallowCopy();
                dummy.Offset = 0.0;
                newStops.Add(dummy);
            }

            // Of a run of stops whose neighbouring offsets differ by less than 0.001, only the
            // last is kept. For example, offsets 0.2, 0.2005, 0.5 yield 0.2005 and 0.5.
            for (int i = 0; i < mStops.Count; )
            {
                //remove stops with same offset (otherwise pdfwriter does not draw it)
                while (i + 1 < mStops.Count && Math.Abs(mStops[i].Offset - mStops[i + 1].Offset) < 0.001)
                    i++;

                newStops.Add(mStops[i]);
                i++;
            }

            return newStops;
        }


        public virtual void SetTransform(Matrix matrix, XRect bbox)
        {
            MergeWithParent();

            // A null bbox is replaced by a new XRect, so the matrix below can still read its
            // fields.
            mGradientBBox = (bbox != null) ? bbox : new XRect();

            if (UseBBoxUnits)
            {
                // Maps the unit square onto the box: scale by width and height, then move to Left
                // and Bottom. A box with Left 10, Bottom 20, width 100 and height 50 sends
                // gradient point (0.5, 0.5) to (60, 45).
                mGradientMatrix = new Matrix((float)mGradientBBox.Width, 0, 0, (float)mGradientBBox.Height, (float)mGradientBBox.Left, (float)mGradientBBox.Bottom);
            }
            else
            {
                mGradientMatrix = new Matrix();
            }

            // The caller's matrix and then the document's SVG matrix are appended after the bbox
            // mapping. gradientTransform is prepended, so it acts on gradient coordinates before
            // all of them.
            if (matrix != null)
                mGradientMatrix.Multiply(matrix, MatrixOrder.Append);

            mGradientMatrix.Multiply(mDoc.SVGMatrix, MatrixOrder.Append);

            if (mGradientTransformAttr != null)
            {
                mGradientMatrix.Multiply(mGradientTransformAttr.Matrix, MatrixOrder.Prepend);
            }
        }


        public override void ToPDF(PDFContent content, SVGParams parameters)
        {
        }

        protected double Distance(double x1, double y1, double x2, double y2)
        {
            return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
        }

        public virtual void MergeWithParent()
        {
        }

    }
}
