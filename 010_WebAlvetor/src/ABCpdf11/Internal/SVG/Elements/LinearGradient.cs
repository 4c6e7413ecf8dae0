/*
 * Models an SVG linear gradient: it reads the x1, y1, x2, y2 attributes, fills any left unset from
 * a parent gradient of the same kind, and rewrites the stop list so the gradient vector can be
 * drawn with padding. The constructor reads the attributes at once, and MergeWithParent is guarded
 * by mLoaded so a second call does nothing. GetUpdatedStops lengthens the vector on both sides and
 * remaps every stop into the longer segment, adding stops at 0 and 1 that hold the end colours.
 * The x1 to y2 properties return the lengthened endpoints, which are set only once GetUpdatedStops
 * has run.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;
using WebAlvetor.ABCpdf11.Internal.SVG.Classes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    internal sealed class LinearGradient : Gradient
    {
        #region Class interface

        /// <summary>
        /// Before GetUpdatedStops runs these return (0,0)-(1,0); afterwards they return the
        /// endpoints extended on both sides.
        /// </summary>
        public double x1 { get { return mScaledX1; } }
        public double y1 { get { return mScaledY1; } }
        public double x2 { get { return mScaledX2; } }
        public double y2 { get { return mScaledY2; } }

        #endregion

        #region Class implementation

        public LinearGradient(string parentGradientId, SVGElement parentObject) : base(parentObject, new Gradient.ReparsedStyles())
        {
            mParentGradientId = parentGradientId;
            Read();
        }

        /// <summary>
        /// Unset coordinates take the parent's value, or the SVG defaults 0, 0, 1, 0 when the
        /// parent has none either. Nothing is filled when the parent is missing or not a
        /// LinearGradient; GetUpdatedStops then applies the same defaults itself. The result is
        /// always null.
        /// </summary>
        protected override Gradient MergeWithParent()
        {
            if (mLoaded) return null;
            LinearGradient parent = base.MergeWithParent() as LinearGradient;
            if (parent != null)
            {
                if (this.mx1 == null) this.mx1 = parent.mx1 ?? new LengthAttribute(0);
                if (this.my1 == null) this.my1 = parent.my1 ?? new LengthAttribute(0);
                if (this.mx2 == null) this.mx2 = parent.mx2 ?? new LengthAttribute(1);
                if (this.my2 == null) this.my2 = parent.my2 ?? new LengthAttribute(0);
            }
            mLoaded = true;
            return null;
        }

        /// <summary>
        /// Null means the attribute was absent from this element and has not been inherited.
        /// </summary>
        private LengthAttribute mx1 = null, my1 = null, mx2 = null, my2 = null;
        private double mScaledX1, mScaledY1, mScaledX2 = 1, mScaledY2;

        public override void Read()
        {
            SVGOptions svgOptions = SVGDoc.SVGOptions;
            string attValue;
            // Only attributes that are present are set; missing ones default to (0,0)-(1,0).
            attValue = mReader.GetAttribute("x1");
            if (attValue != null) mx1 = new LengthAttribute(attValue, svgOptions);
            attValue = mReader.GetAttribute("y1");
            if (attValue != null) my1 = new LengthAttribute(attValue, svgOptions);
            attValue = mReader.GetAttribute("x2");
            if (attValue != null) mx2 = new LengthAttribute(attValue, svgOptions);
            attValue = mReader.GetAttribute("y2");
            if (attValue != null) my2 = new LengthAttribute(attValue, svgOptions);
            base.Read();
        }

        /// <summary>
        /// http://www.w3.org/TR/SVG/pservers.html#LinearGradients
        /// </summary>
        public override List<GradientStop> GetUpdatedStops()
        {
            // With no stops the result is empty, and a single stop is returned unchanged as a
            // solid fill, without computing any geometry.
            List<GradientStop> updatedStops = new List<GradientStop>();
            if (mStops.Count == 1) updatedStops.Add(mStops[0]);
            if (mStops.Count <= 1) return updatedStops;

            double scale = 1.0;
            double scaledX1, scaledY1, scaledX2, scaledY2;
            // In bounding-box units the lengths resolve against 1.0, and scale makes each end
            // extend by 2 box units.
            if (UseBBoxUnits == true)
            {
                scaledX1 = (mx1 ?? new LengthAttribute(0)).ToPixels(1.0);
                scaledY1 = (my1 ?? new LengthAttribute(0)).ToPixels(1.0);
                scaledX2 = (mx2 ?? new LengthAttribute(1)).ToPixels(1.0);
                scaledY2 = (my2 ?? new LengthAttribute(0)).ToPixels(1.0);
                scale = 2.0 / Distance(scaledX1, scaledY1, scaledX2, scaledY2);
            }
            else
            {
                // In user space x values resolve against the document width and y values against
                // its height; scale makes each end extend by the distance between opposite corners
                // of DocRect.
                scaledX1 = (mx1 ?? new LengthAttribute(0)).ToPixels(mDoc.DocRect.Width);
                scaledY1 = (my1 ?? new LengthAttribute(0)).ToPixels(mDoc.DocRect.Height);
                scaledX2 = (mx2 ?? new LengthAttribute(1)).ToPixels(mDoc.DocRect.Width);
                scaledY2 = (my2 ?? new LengthAttribute(0)).ToPixels(mDoc.DocRect.Height);
                XRect r = mDoc.DocRect;
                double d = Distance(r.Left, r.Bottom, r.Right, r.Top);
                scale = d / Distance(scaledX1, scaledY1, scaledX2, scaledY2);
            }
            // Each endpoint moves outward by scale times the vector, so the new segment is (1 +
            // 2*scale) times as long. Example: (0,0)-(1,0) with scale 1 becomes (-1,0)-(2,0).
            mScaledX1 = scaledX1 - (scaledX2 - scaledX1) * scale;
            mScaledY1 = scaledY1 - (scaledY2 - scaledY1) * scale;
            mScaledX2 = scaledX2 + (scaledX2 - scaledX1) * scale;
            mScaledY2 = scaledY2 + (scaledY2 - scaledY1) * scale;

            // The first stop is pinned at offset 0, so its colour fills the extension before the
            // original start.
            GradientStop currentStop = mStops[0];
            if (currentStop.Offset != 0.0) currentStop = currentStop.ShallowCopy(0.0);
            bool addCurrent = true;
            for (int i = 0; i < mStops.Count; i++)
            {
                // A stop at t on the old vector lies at (t + scale) / (2*scale + 1) on the new
                // one; with scale 1, offsets 0, 0.5 and 1 become 1/3, 0.5 and 2/3. Offsets above 1
                // are clamped to 1.
                double offset = Math.Min(1, mStops[i].Offset);
                double newOffset = (offset + scale) / (2 * scale + 1.0);
                // A stop that is not at least 0.001 past the current position replaces the pending
                // stop at that position. With equal offsets the later stop wins there and forms a
                // hard edge against the stop already added.
                if (newOffset < currentStop.Offset + 0.001)
                {
                    currentStop = mStops[i].ShallowCopy(currentStop.Offset);
                    addCurrent = true;
                    continue;
                }
                // A pending stop is written first, so its colour runs from the previous position
                // up to here.
                if (addCurrent == true) updatedStops.Add(currentStop);
                // Offsets within 0.001 of 1 snap to 1, which ends the loop and avoids a
                // near-duplicate end stop.
                if (newOffset > 0.999) newOffset = 1.0;
                currentStop = mStops[i].ShallowCopy(newOffset);
                updatedStops.Add(currentStop);
                addCurrent = false;
                if (newOffset >= 1.0) break;
                // Past the original end, further stops are skipped; unless this is already the
                // last stop, the last stop is placed here and left pending, so its colour fills
                // the rest.
                if (offset >= 1.0)
                {
                    if (i+1 >= mStops.Count) break;
                    currentStop = mStops[mStops.Count - 1].ShallowCopy(newOffset);
                    addCurrent = true;
                    break;
                }
            }
            // If the list stops short of 1, the final colour is carried to offset 1 to cover the
            // extension past the original end.
            if (currentStop.Offset < 1.0)
            {
                if (addCurrent == true) updatedStops.Add(currentStop);
                updatedStops.Add(currentStop.ShallowCopy(1.0));
            }

            return updatedStops;
        }

        #endregion
    }
}
