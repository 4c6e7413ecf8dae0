using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using WebAlvetor.ABCpdf7.SVG.Attributes;

namespace WebAlvetor.ABCpdf7.SVG.Elements
{
    /// <summary>
    /// Radial gradient. Holds centre, focus and radius as parsed lengths, plus the scaled values
    /// computed by GetUpdatedStops.
    /// </summary>
    internal class RadialGradient : Gradient
    {
        protected LengthAttribute mcx = new LengthAttribute(0);
        protected LengthAttribute mcy = new LengthAttribute(0);
        protected LengthAttribute mfx = new LengthAttribute(0);
        protected LengthAttribute mfy = new LengthAttribute(0);
        protected LengthAttribute mr = new LengthAttribute(1);

        private bool mMerging;
        private bool mHasCX, mHasCY, mHasFX, mHasFY, mHasR;

        protected double mScaledCX = 0;
        protected double mScaledCY = 0;
        protected double mScaledFX = 0;
        protected double mScaledFY = 0;
        protected double mScaledR = 1.0;

        public double cx { get { return mScaledCX; } }
        public double cy { get { return mScaledCY; } }
        public double fx { get { return mScaledFX; } }
        public double fy { get { return mScaledFY; } }
        public double r { get { return mScaledR; } }

        /// <summary>
        /// The parent id must be set before Read, because Read runs from the constructor.
        /// </summary>
        public RadialGradient(string parentGradientId, SVGElement parentObject) : base(parentObject) 
        {
            mParentGradientId = parentGradientId;

            Read();
        }

        /// <summary>
        /// Runs once per instance because of mLoaded. The parent is merged first, so a chain of
        /// references resolves from the root down.
        /// </summary>
        public override void MergeWithParent()
        {
            if (mLoaded || mMerging) return;

            Gradient parentGradient = null;
            SVGElement referencedElement = null;

            if (mParentGradientId != null && this.SVGDoc.ReferencedObjects.TryGetValue(mParentGradientId, out referencedElement))
            {
                //get the gradient with the id we got from the attribute of this (child) gradient
                parentGradient = referencedElement as Gradient;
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

                RadialGradient parentRadial = parentGradient as RadialGradient;

                // A value this gradient does not give is taken from a radial parent, else its own
                // default stays. A focus that no gradient in the chain gives stays on the centre.
                if (!mHasCX)
                    mcx = (parentRadial != null && parentRadial.mcx != null) ? parentRadial.mcx : mcx;

                if (!mHasCY)
                    mcy = (parentRadial != null && parentRadial.mcy != null) ? parentRadial.mcy : mcy;

                if (!mHasFX)
                {
                    mHasFX = (parentRadial != null && parentRadial.mHasFX);
                    mfx = mHasFX ? parentRadial.mfx : mcx;
                }

                if (!mHasFY)
                {
                    mHasFY = (parentRadial != null && parentRadial.mHasFY);
                    mfy = mHasFY ? parentRadial.mfy : mcy;
                }

                if (!mHasR)
                    mr = (parentRadial != null && parentRadial.mr != null) ? parentRadial.mr : mr;

                // Parent stops are used only when this gradient has none of its own. The same GradientStop
                // instances are shared, not copied.
                if (this.mStops.Count == 0)
                for (int i = 0; i < parentGradient.mStops.Count; i++)
                {
                    this.mStops.Add(parentGradient.mStops[i]);
                }
            }

            mLoaded = true;

            return;
        }


        /// <summary>
        /// This method reads its own attributes before base.Read, which moves the reader past the
        /// element's children.
        /// </summary>
        public override void Read()
        {
            string cx_attr = mReader.GetAttribute("cx");
            mHasCX = (cx_attr != null);
            if (cx_attr != null)
            {
                mcx = LengthAttribute.Parse(cx_attr);
            }
            else
            {
                mcx = new LengthAttribute("0.5");
            }

            string cy_attr = mReader.GetAttribute("cy");
            mHasCY = (cy_attr != null);
            if (cy_attr != null)
            {
                mcy = LengthAttribute.Parse(cy_attr);
            }
            else
            {
                mcy = new LengthAttribute("0.5");
            }


            string fx_attr = mReader.GetAttribute("fx");
            mHasFX = (fx_attr != null);
            if (fx_attr != null)
            {
                mfx = LengthAttribute.Parse(fx_attr);
            }
            else
            {
                // With no fx, the focus shares the same LengthAttribute instance as the centre.
                mfx = mcx;
            }

            string fy_attr = mReader.GetAttribute("fy");
            mHasFY = (fy_attr != null);
            if (fy_attr != null)
            {
                mfy = LengthAttribute.Parse(fy_attr);
            }
            else
            {
                mfy = mcy;
            }

            string r_attr = mReader.GetAttribute("r");
            mHasR = (r_attr != null);
            if (r_attr != null)
            {
                mr = LengthAttribute.Parse(r_attr);
            }
            else
            {
                mr = new LengthAttribute("0.5");
            }

            base.Read(); //parse element attributes
        }


        /// <summary>
        /// Fills the scaled centre, focus and radius, and rescales stop offsets so the shading
        /// covers the area. Returns null when there are fewer than two stops.
        /// </summary>
        public override List<GradientStop> GetUpdatedStops()
        {
            double distanceRatio = 1.0; //1 = fits, bigger than 1 means the color stop won't fit and is stretched

            List<GradientStop> newStops = new List<GradientStop>();

            //objectBBoxUnits – indicates that the coordinate system for the attributes is established
            //using the bounding box of the element to which the gradient is applied (see Object bounding box units)

            //userSpaceOnUse – indicates that the user coordinate system for the element referencing
            //this gradient element via the fill or stroke property is used (see Coordinate System Attributes).


            if (UseBBoxUnits)
            {
                mScaledR = mr.ToPixels(1); 
                mScaledCX = mcx.ToPixels(1); 
                mScaledCY = mcy.ToPixels(1);
                mScaledFX = mfx.ToPixels(1); 
                mScaledFY = mfy.ToPixels(1);
            }
            else
            {
                // In user space the radius is measured against the document diagonal divided by
                // √2. For a 200×100 document that is about 158.1, so a radius of 50% gives about
                // 79.06.
                mScaledR = mr.ToPixels(Math.Sqrt(mDoc.DocRect.Width * mDoc.DocRect.Width + mDoc.DocRect.Height * mDoc.DocRect.Height) / (Math.Sqrt(2)));
                mScaledCX = mcx.ToPixels(mDoc.DocRect.Width);
                mScaledCY = mcy.ToPixels(mDoc.DocRect.Height);
                mScaledFX = mfx.ToPixels(mDoc.DocRect.Width);
                mScaledFY = mfy.ToPixels(mDoc.DocRect.Height);
            }

            if (mStops.Count > 1)
            {
                if (UseBBoxUnits)
                {
                    // In box units, 2 / r is used as the ratio. With r = 0.5 the ratio is 4, the
                    // radius grows to 2 and offsets are divided by 4.
                    distanceRatio = 2.0 / mScaledR;
                }
                else
                {
                    XRect docBBox = mDoc.DocRect;

                    double distanceMaxLeft = Math.Max(Distance(mScaledCX, mScaledCY, docBBox.Left, docBBox.Bottom),
                                                     Distance(mScaledCX, mScaledCY, docBBox.Left, docBBox.Top));

                    double distanceMaxRight = Math.Max(Distance(mScaledCX, mScaledCY, docBBox.Right, docBBox.Bottom),
                                                      Distance(mScaledCX, mScaledCY, docBBox.Right, docBBox.Top));

                    double distanceMax = Math.Max(distanceMaxLeft, distanceMaxRight);

                    // The ratio is the farthest document corner from the centre, divided by the
                    // radius.
                    distanceRatio = distanceMax / mScaledR;
                }



                if (distanceRatio > 1.0)
                {
                    //we need to multiply offsets of all the color ranges because otherwise it does not fit
                    mScaledR *= distanceRatio;
                }
                else
                {
                    // A ratio of 1 or below leaves the radius and the offsets unchanged.
                    distanceRatio = 1.0;
                }

                //add a dummy stop from 0 to offset 'dummyOffset' of lowest color
                if (mStops.Count > 0 && mStops[0].Offset > 0.0)
                {
                    GradientStop dummy = mStops[0].ShallowCopy();
                    dummy.Offset = 0.0;
                    newStops.Add(dummy);
                }

                GradientStop laststop = null; 

                for (int i = 0; i < mStops.Count; )
                {
                    while (i + 1 < mStops.Count && Math.Abs(mStops[i].Offset - mStops[i + 1].Offset) < 0.001)
                        i++;

                    laststop = mStops[i];
                    GradientStop newStop = new GradientStop(laststop.Offset / distanceRatio, laststop.Color, mDoc);
                    newStops.Add(newStop);

                    i++;
                }

                //fill it with same ends - otherwise the shading would not be fully overlaid

                if (distanceRatio > 1.0 && laststop != null)
                {
                    // Extends the last colour out to the end offset 1, so
                    // the area past the scaled stops keeps that colour.
                    GradientStop filler = new GradientStop(1.0, laststop.Color, mDoc);
                    newStops.Add(filler);
                }


                return newStops;

            }
            else
            {
                return null;
            }
        }


    }
}
