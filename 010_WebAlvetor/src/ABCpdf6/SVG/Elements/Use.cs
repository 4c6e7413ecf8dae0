/*
 * Implements the SVG use element. It finds the element named by xlink:href among the elements
 * registered by id. It then draws that element under this element's style and transform, shifted
 * by x and y.
 */
using System;
using System.Drawing.Drawing2D;
using WebAlvetor.ABCpdf6.SVG.Paths;
using WebAlvetor.ABCpdf6.SVG.Attributes;


namespace WebAlvetor.ABCpdf6.SVG.Elements
{
    internal class Use : Graphics
    {
        string mXLink;
        LengthAttribute mX = new LengthAttribute(0);
        LengthAttribute mY = new LengthAttribute(0);
        private bool mInToPDF;

        public Use(object parent)
            : base(parent)
        {
            // Set before Read so that CSS class lookups in GetAttribute match rules written for
            // use elements.
            mElementType = "use";
            Read();
        }

        public override void Read()
        {
            base.Read();
            mXLink = mReader.GetAttribute("xlink:href");
            mX=SVGUtils.ReadLength(mReader.GetAttribute("x"));
            mY=SVGUtils.ReadLength(mReader.GetAttribute("y"));
            // An identity default means ToPDF can always clone and translate mMatrix.
            if (mMatrix == null)
                mMatrix = new Matrix();
        }

        public override void ToPDF(PDFContent content, SVGParams p)
        {
            // Translates a copy of the stored matrix, so each call applies the offset only once.
            Matrix baseMatrix = mMatrix;
            mMatrix = baseMatrix.Clone();
            // x and y are converted using the width and height of p.BBox as reference lengths.
            mMatrix.Translate((float)mX.ToPixels(p.BBox.Width), (float)mY.ToPixels(p.BBox.Height));

            if (mXLink != null)
            {
                // Every '#' is removed, so "#shape1" looks up the id "shape1". An id that was
                // never registered draws nothing.
                string t = mXLink.Replace("#", "");
                // mInToPDF stops reference cycles. If the referenced element leads back to this
                // same Use, the nested call skips drawing instead of recursing.
                if (!mInToPDF && mDoc.ReferencedObjects.Contains(t))
                {
                    SVGElement s = mDoc.ReferencedObjects[t] as SVGElement;

                    mInToPDF = true;
                    try
                    {
                        content.SaveState();
                        // SetStyle applies the translated mMatrix and this element's fill and
                        // stroke before the referenced element draws. The SaveState and
                        // RestoreState around it keep these settings from reaching later content.
                        SetStyle(content);
                        s.ToPDF(content, p);
                        content.RestoreState();
                    }
                    finally
                    {
                        mInToPDF = false;
                    }

                }

            }
            mMatrix = baseMatrix;

        }


    }
}
