/*
 * Models an SVG radial gradient: it reads cx, cy, fx, fy and r, records which of them the element
 * gave, fills the rest from a parent radial gradient, and rewrites the stop list for a circle
 * enlarged to cover the drawing area. Read gives an absent centre or radius the value 0.5 and an
 * absent focus the centre. The mHas flags let MergeWithParent tell given values from these
 * defaults. GetUpdatedStops sets the scaled centre, focus and radius that the cx to r properties
 * return, and divides every stop offset by the enlargement factor so the colours stay at their
 * original distances.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;
using WebAlvetor.ABCpdf11.Internal.SVG.Classes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    internal sealed class RadialGradient : Gradient
    {
        #region Class interface

        /// <summary>
        /// These return 0, with a radius of 1, until GetUpdatedStops has run.
        /// </summary>
        public double cx { get { return mScaledCX; } }
        public double cy { get { return mScaledCY; } }
        public double fx { get { return mScaledFX; } }
        public double fy { get { return mScaledFY; } }
        public double r { get { return mScaledR; } }

        #endregion

        #region Class implementation

        public RadialGradient(string parentGradientId,
                              SVGElement parentObject) : base(parentObject, new Gradient.ReparsedStyles())
        {
            mParentGradientId = parentGradientId;
            Read();
        }

        /// <summary>
        /// The mLoaded guard makes later calls return at once, and the result is always null.
        /// </summary>
        protected override Gradient MergeWithParent()
        {
            if (mLoaded) return null;
            RadialGradient parent = base.MergeWithParent() as RadialGradient;
            if (parent != null)
            {
                // A gap is filled from the parent gradient. If the parent also lacks the value,
                // the fallback defaults here differ from those used in Read. A focus that no
                // gradient in the chain gives stays on this gradient's centre.
                if (!mHasCX) this.mcx = parent.mcx ?? new LengthAttribute(0);
                if (!mHasCY) this.mcy = parent.mcy ?? new LengthAttribute(0);
                // The parent's flag is copied along with its value.
                if (!mHasFX) { mHasFX = parent.mHasFX; this.mfx = mHasFX ? parent.mfx : this.mcx; }
                if (!mHasFY) { mHasFY = parent.mHasFY; this.mfy = mHasFY ? parent.mfy : this.mcy; }
                if (!mHasR) this.mr = parent.mr ?? new LengthAttribute(0);
            }
            mLoaded = true;
            return null;
        }

        /// <summary>
        /// The constructor's call to Read overwrites all five of these.
        /// </summary>
        private LengthAttribute mcx = 0, mcy = 0, mfx = 0, mfy = 0, mr = 1;
        private bool mHasCX, mHasCY, mHasFX, mHasFY, mHasR;
        private double mScaledCX, mScaledCY, mScaledFX = 0, mScaledFY, mScaledR = 1;

        public override void Read()
        {
            SVGOptions svgOptions = SVGDoc.SVGOptions;
            string attValue;
            attValue = mReader.GetAttribute("cx");
            // The flag records whether the attribute was written, because the default stored below
            // cannot otherwise be told from a given value.
            mHasCX = attValue != null;
            if (attValue != null) mcx = LengthAttribute.Parse(attValue, svgOptions);
            else mcx = new LengthAttribute("0.5", svgOptions);
            attValue = mReader.GetAttribute("cy");
            mHasCY = attValue != null;
            if (attValue != null) mcy = LengthAttribute.Parse(attValue, svgOptions);
            else mcy = new LengthAttribute("0.5", svgOptions);
            attValue = mReader.GetAttribute("fx");
            mHasFX = attValue != null;
            if (attValue != null) mfx = LengthAttribute.Parse(attValue, svgOptions);
            else mfx = mcx;
            attValue = mReader.GetAttribute("fy");
            mHasFY = attValue != null;
            if (attValue != null) mfy = LengthAttribute.Parse(attValue, svgOptions);
            else mfy = mcy;
            attValue = mReader.GetAttribute("r");
            mHasR = attValue != null;
            if (attValue != null) mr = LengthAttribute.Parse(attValue, svgOptions);
            else mr = new LengthAttribute("0.5", svgOptions);
            base.Read();
        }

        /// <summary>
        /// http://www.w3.org/TR/SVG/pservers.html#RadialGradients
        /// </summary>
        public override List<GradientStop> GetUpdatedStops()
        {
            List<GradientStop> updatedStops = new List<GradientStop>();
            // With no stops the result is empty, and a single stop is returned unchanged as a
            // solid fill.
            if (mStops.Count == 1) updatedStops.Add(mStops[0]);
            if (mStops.Count <= 1) return updatedStops;

            double scale = 1.0;
            // In bounding-box units every value resolves against 1.0 and scale is 2 / r, so the
            // radius grows to 2 box units, which reaches every corner of the unit box from a
            // centre inside it. Example: r 0.5 gives scale 4.
            if (UseBBoxUnits == true)
            {
                mScaledR = mr.ToPixels(1.0);
                mScaledCX = mcx.ToPixels(1.0);
                mScaledCY = mcy.ToPixels(1.0);
                mScaledFX = mfx.ToPixels(1.0);
                mScaledFY = mfy.ToPixels(1.0);
                scale = 2.0 / mScaledR;
            }
            else
            {
                // The radius resolves against the diagonal divided by √2, as SVG does for lengths
                // that are neither horizontal nor vertical.
                mScaledR = mr.ToPixels(Math.Sqrt(mDoc.DocRect.Width * mDoc.DocRect.Width + mDoc.DocRect.Height * mDoc.DocRect.Height) / Math.Sqrt(2));
                mScaledCX = mcx.ToPixels(mDoc.DocRect.Width);
                mScaledCY = mcy.ToPixels(mDoc.DocRect.Height);
                mScaledFX = mfx.ToPixels(mDoc.DocRect.Width);
                mScaledFY = mfy.ToPixels(mDoc.DocRect.Height);
                XRect r = mDoc.DocRect;
                // d3 is the distance from the centre to the farthest corner of DocRect, and scale
                // is how many radii that is.
                double d1 = Math.Max(Distance(mScaledCX, mScaledCY, r.Left , r.Bottom), Distance(mScaledCX, mScaledCY, r.Left, r.Top));
                double d2 = Math.Max(Distance(mScaledCX, mScaledCY, r.Right, r.Bottom), Distance(mScaledCX, mScaledCY, r.Right, r.Top));
                double d3 = Math.Max(d1, d2);
                scale = d3 / mScaledR;
            }
            // The circle is only ever enlarged: a radius that already reaches every corner keeps
            // scale 1 and its offsets. Example: r 50 with the farthest corner at 200 gives scale 4
            // and a radius of 200.
            if (scale > 1.0) mScaledR *= scale;
            else scale = 1.0;

            // The first stop is pinned at offset 0, and unlike the linear case no padding comes
            // before it.
            GradientStop currentStop = mStops[0];
            if (currentStop.Offset != 0.0) currentStop = currentStop.ShallowCopy(0.0);
            bool addCurrent = true;
            for (int i = 0; i < mStops.Count; i++)
            {
                double offset = Math.Min(1, mStops[i].Offset);
                // Offsets shrink by scale so each colour stays at its original distance; with
                // scale 4, offset 1 becomes 0.25.
                double newOffset = offset / scale;
                // This compares the stop's given offset, not its rescaled one, with the current
                // position. A stop that fails the test becomes the pending stop at that position,
                // and the stop itself is reused when its offset already matches.
                if (mStops[i].Offset < currentStop.Offset + 0.001)
                {
                    currentStop = (mStops[i].Offset == currentStop.Offset ? mStops[i] : mStops[i].ShallowCopy(currentStop.Offset));
                    addCurrent = true;
                    continue;
                }
                if (addCurrent == true) updatedStops.Add(currentStop);
                if (newOffset > 0.999) newOffset = 1.0;
                // The stop object is reused when its offset needs no change and copied otherwise.
                currentStop = (mStops[i].Offset == newOffset ? mStops[i] : mStops[i].ShallowCopy(newOffset));
                updatedStops.Add(currentStop);
                addCurrent = false;
                if (newOffset >= 1.0) break;
                // A stop at or past the original edge ends the loop. If later stops exist, the
                // last one, placed here, becomes current, so the final segment runs from this
                // stop's colour to the last stop's colour at 1.
                if (offset >= 1.0)
                {
                    if (i + 1 >= mStops.Count) break;
                    currentStop = mStops[mStops.Count - 1];
                    if (currentStop.Offset == newOffset) break;
                    currentStop = currentStop.ShallowCopy(newOffset);
                    break;
                }
            }
            // A list that stops short of 1 gets the current colour carried to 1, filling the
            // enlarged circle beyond the original radius.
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
