/*
 * Models an SVG linear gradient whose axis runs from (x1, y1) to (x2, y2). The constructor records
 * the id of the gradient it refers to and reads its own coordinates. MergeWithParent later fills
 * any gaps from that gradient or from the defaults (0, 0) to (1, 0). GetUpdatedStops merges,
 * stretches the axis far past both ends and remaps the stops onto the longer axis, so areas beyond
 * the original span keep the end colours. The x1 to y2 properties expose the stretched axis and
 * read (0, 0) to (1, 0) until that call.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf7.SVG.Attributes;

namespace WebAlvetor.ABCpdf7.SVG.Elements
{
    class LinearGradient : Gradient
    {
        /// <summary>
        /// Each stays null until Read finds the attribute or MergeWithParent supplies a value.
        /// </summary>
        protected LengthAttribute mx1;
        protected LengthAttribute my1;
        protected LengthAttribute mx2;
        protected LengthAttribute my2;
        /// <summary>
        /// Set while the referenced gradient merges, so a chain of references that leads back here
        /// returns at once instead of recursing.
        /// </summary>
        private bool mMerging;
        protected double mScaledX1;
        protected double mScaledY1;
        protected double mScaledX2 = 1;
        protected double mScaledY2;
        public double x1 { get { return mScaledX1; } }
        public double y1 { get { return mScaledY1; } }
        public double x2 { get { return mScaledX2; } }
        public double y2 { get { return mScaledY2; } }

        public LinearGradient(string parentGradientId, SVGElement parentObject)
            : base(parentObject)
        {
            this.mParentGradientId = parentGradientId;
            this.Read();
        }

        /// <summary>
        /// Fills unset coordinates from the referenced gradient and uses its stops when this
        /// gradient has none of its own. mLoaded limits this to one run. The parent is merged first, so any
        /// values it inherits are already resolved. A parent that is not linear passes on only its
        /// stops.
        /// </summary>
        public override void MergeWithParent()
        {
            if (mLoaded || mMerging) return;
            Gradient parentGradient = null;
            SVGElement parent;
            if (mParentGradientId != null)
            {
                if (this.SVGDoc.ReferencedObjects.TryGetValue(mParentGradientId, out parent))
                {
                    parentGradient = parent as Gradient;
                }
            }
            if (parentGradient != null)
            {
                mMerging = true;
                try
                {
                    parentGradient.MergeWithParent();
                }
                finally
                {
                    mMerging = false;
                }
                LinearGradient linearParent = parentGradient as LinearGradient;
                // Only a linear parent can supply coordinates; any other gradient leaves this one
                // with the defaults.
                if (mx1 == (LengthAttribute)null)
                {
                    mx1 = (linearParent != null && linearParent.mx1 != (LengthAttribute)null) ? linearParent.mx1 : new LengthAttribute(0);
                }
                if (my1 == (LengthAttribute)null)
                {
                    my1 = (linearParent != null && linearParent.my1 != (LengthAttribute)null) ? linearParent.my1 : new LengthAttribute(0);
                }
                if (mx2 == (LengthAttribute)null)
                {
                    mx2 = (linearParent != null && linearParent.mx2 != (LengthAttribute)null) ? linearParent.mx2 : new LengthAttribute(1);
                }
                if (my2 == (LengthAttribute)null)
                {
                    my2 = (linearParent != null && linearParent.my2 != (LengthAttribute)null) ? linearParent.my2 : new LengthAttribute(0);
                }
                // Stops come from the parent only when this gradient has none, so the two sets are
                // never mixed.
                if (mStops.Count == 0)
                for (int i = 0; i < parentGradient.mStops.Count; i++)
                {
                    mStops.Add(parentGradient.mStops[i]);
                }
            }
            // This also runs when there is no usable referenced gradient, so every coordinate is
            // non-null after the first merge.
            if (mx1 == (LengthAttribute)null) mx1 = new LengthAttribute(0);
            if (my1 == (LengthAttribute)null) my1 = new LengthAttribute(0);
            if (mx2 == (LengthAttribute)null) mx2 = new LengthAttribute(1);
            if (my2 == (LengthAttribute)null) my2 = new LengthAttribute(0);
            mLoaded = true;
        }

        public override void Read()
        {
            string attribute = mReader.GetAttribute("x1");
            if (attribute != null) mx1 = new LengthAttribute(attribute);
            attribute = mReader.GetAttribute("y1");
            if (attribute != null) my1 = new LengthAttribute(attribute);
            attribute = mReader.GetAttribute("x2");
            if (attribute != null) mx2 = new LengthAttribute(attribute);
            attribute = mReader.GetAttribute("y2");
            if (attribute != null) my2 = new LengthAttribute(attribute);

            base.Read();
        }

        public override List<GradientStop> GetUpdatedStops()
        {
            MergeWithParent();
            List<GradientStop> gradientStops = new List<GradientStop>();
            // Fewer than two stops give null rather than a list.
            if (mStops.Count > 1)
            {
                double scale = 1;
                double a, b, c, d;
                if (UseBBoxUnits)
                {
                    a = mx1.ToPixels(1);
                    c = my1.ToPixels(1);
                    b = mx2.ToPixels(1);
                    d = my2.ToPixels(1);
                    // Bounding-box coordinates are resolved against 1, and scale = 2 / axis
                    // length. For example, (0,0) to (1,0) gives scale 2.
                    scale = 2 / Distance(a, c, b, d);
                }
                else
                {
                    a = mx1.ToPixels(mDoc.DocRect.Width);
                    c = my1.ToPixels(mDoc.DocRect.Height);
                    b = mx2.ToPixels(mDoc.DocRect.Width);
                    d = my2.ToPixels(mDoc.DocRect.Height);

                    // count the stops for the whole view port
                    XRect viewPort = mDoc.DocRect;
                    double maxLength = Distance(viewPort.Left, viewPort.Bottom, viewPort.Right, viewPort.Top);
                    // In user space each end is extended by the viewport's corner-to-corner
                    // distance, so the gradient spans the page in any direction.
                    scale = maxLength / Distance(a, c, b, d);
                }
                // Each end moves outward by scale times the axis vector, so the new axis is
                // (2·scale + 1) times as long: with scale 2, 0..1 becomes −2..3.
                mScaledX1 = a - (b - a) * scale;
                mScaledY1 = c - (d - c) * scale;
                mScaledX2 = b + (b - a) * scale;
                mScaledY2 = d + (d - c) * scale;

                // This stop at 0, and the one at 1 after the loop, repeat the first and last
                // colours over the extended ends.
                gradientStops.Add(new GradientStop(0, mStops[0].Color, mDoc));
                GradientStop last = null;
                for (int i = 0; i < mStops.Count; i++)
                {
                    while (i + 1 < mStops.Count && Math.Abs(mStops[i].Offset - mStops[i + 1].Offset) < 0.001) i++;
                    last = mStops[i];
                    // Offset o maps to (o + scale) / (2·scale + 1). With scale 2, o = 0 gives 0.4
                    // and o = 1 gives 0.6, the original points 0 and 1 on the axis −2..3.
                    gradientStops.Add(new GradientStop((last.Offset + scale) / (2 * scale + 1), last.Color, mDoc));
                }
                if (last != null) gradientStops.Add(new GradientStop(1, last.Color, mDoc));

                return gradientStops;
            }
            else return null;
        }
    }
}
