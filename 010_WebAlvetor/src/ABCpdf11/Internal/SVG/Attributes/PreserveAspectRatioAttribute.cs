/*
 * Holds one alignment keyword from a fixed list and turns it into a matrix that maps a view box
 * onto a target box. ParseValue picks the keyword and GetTransform reads it; until ParseValue
 * finds a match, the keyword stays xMidYMid. The none keyword stretches each axis on its own,
 * while every other keyword scales both axes by one factor and shifts the result to one of nine
 * anchor positions.
 */
using System;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Attributes {
    internal class PreserveAspectRatioAttribute {
        private string mValue = "xMidYMid";
        /// <summary>
        /// ParseValue tests these in array order and keeps the first one found anywhere inside the
        /// input, so none wins over any alignment keyword present in the same string.
        /// </summary>
        protected static readonly string[] mValues = new[] { "none", "xMinYMin", "xMidYMin", "xMaxYMin", "xMaxYMax", "xMaxYMid", "xMidYMax", "xMidYMid", "xMinYMax", "xMinYMid" };
        public PreserveAspectRatioAttribute() { }
        /// <summary>
        /// Matching is an ordinal substring search; input containing no listed keyword leaves the
        /// previous value unchanged.
        /// </summary>
        public void ParseValue(string s) {
            for (int i = 0; i < mValues.Length; i++) {
                if (s.IndexOf(mValues[i], StringComparison.Ordinal) >= 0) {
                    mValue = mValues[i];
                    break;
                }
            }
        }

        public WebAlvetor.FlashEngine.MatrixD GetTransform(XRect bbox, XRect viewBox) {
            WebAlvetor.FlashEngine.MatrixD tfm = null;
            if (mValue == "none") {
                // Each axis gets its own factor; for a 200x100 box and a 100x100 view box at the
                // origin this gives 2 and 1, and the offsets move the view box's Left and Bottom
                // onto zero.
                tfm = new WebAlvetor.FlashEngine.MatrixD(bbox.Width / viewBox.Width, 0, 0, bbox.Height / viewBox.Height, -viewBox.Left * (bbox.Width / viewBox.Width), -viewBox.Bottom * (bbox.Height / viewBox.Height));
            } else {
                // The smaller factor lets the whole view box fit; with the same boxes the scale is
                // 1, which leaves 100 units of spare width and none of spare height.
                double scale = Math.Min(bbox.Width / viewBox.Width, bbox.Height / viewBox.Height);
                switch (mValue) {
                    case "xMinYMin": // preserve aspect ratio, align left / top
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale, -viewBox.Bottom * scale);
                        break;
                    case "xMidYMin": // preserve aspect ratio, align center / top
                        // Mid variants add half the spare space, (bbox size minus scaled view box
                        // size) / 2; in the example the x offset is (200 - 100) / 2 = 50 and the y
                        // spare space is 0.
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale + (-viewBox.Width * scale + bbox.Width) / 2.0, -viewBox.Bottom * scale);
                        break;
                    case "xMaxYMin": // preserve aspect ratio, align right / top
                        // Max variants add the whole spare space, pushing the scaled view box
                        // against the far edge; Min variants add none and only cancel the view box
                        // origin.
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale - viewBox.Width * scale + bbox.Width, -viewBox.Bottom * scale);
                        break;
                    case "xMinYMid": // preserve aspect ratio, align left / middle
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale, -viewBox.Bottom * scale + (-viewBox.Height * scale + bbox.Height) / 2.0);
                        break;
                    case "xMidYMid": // preserve aspect ratio, align center / middle
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale + (-viewBox.Width * scale + bbox.Width) / 2.0, -viewBox.Bottom * scale + (-viewBox.Height * scale + bbox.Height) / 2.0);
                        break;
                    case "xMaxYMid": // preserve aspect ratio, align right / middle
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale - viewBox.Width * scale + bbox.Width, -viewBox.Bottom * scale + (-viewBox.Height * scale + bbox.Height) / 2.0);
                        break;
                    case "xMinYMax": // preserve aspect ratio, align left / bottom
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale, -viewBox.Bottom * scale - viewBox.Height * scale + bbox.Height);
                        break;
                    case "xMidYMax": // preserve aspect ratio, align center / bottom
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale + (-viewBox.Width * scale + bbox.Width) / 2.0, -viewBox.Bottom * scale - viewBox.Height * scale + bbox.Height);
                        break;
                    case "xMaxYMax": // preserve aspect ratio, align right / bottom
                        tfm = new WebAlvetor.FlashEngine.MatrixD(scale, 0, 0, scale, -viewBox.Left * scale - viewBox.Width * scale + bbox.Width, -viewBox.Bottom * scale - viewBox.Height * scale + bbox.Height);
                        break;
                }
            }
            // Falls back to a default-constructed matrix if no case assigned one.
            return tfm ?? new WebAlvetor.FlashEngine.MatrixD();
        }
    }
}
