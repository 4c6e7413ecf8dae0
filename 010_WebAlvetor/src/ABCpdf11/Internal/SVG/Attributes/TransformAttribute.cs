/*
 * Parses an SVG-style transform list such as translate(10,5) scale(2) into one accumulated matrix.
 * GetMatrix walks the string from one parenthesised group to the next, takes the text before each
 * group as the command name and hands the bracketed text to a matching Parse helper. Each helper
 * receives the matrix built so far, or null if nothing has been applied yet, and returns the
 * updated one, so later commands are combined with earlier ones in reading order. Unknown names
 * and argument lists of an unhandled length leave the matrix as it was.
 */
using System;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Attributes {
    internal sealed class TransformAttribute {
        private WebAlvetor.FlashEngine.MatrixD mTransform;
        public WebAlvetor.FlashEngine.MatrixD Matrix { get { return mTransform; } }
        public TransformAttribute() {
            mTransform = new WebAlvetor.FlashEngine.MatrixD();
        }
        public TransformAttribute(string s) {
            mTransform = GetMatrix(s);
        }
        public static WebAlvetor.FlashEngine.MatrixD GetMatrix(string s) {
            WebAlvetor.FlashEngine.MatrixD tfm = null;
            int left = 0, right = 0, start = 0;
            // The loop ends once no further '(' is found or, after one, no closing ')' follows it.
            while (left >= 0 && right >= 0) {
                left = s.IndexOf('(', right);
                if (left >= 0) {
                    right = s.IndexOf(')', left + 1);
                }
                // A group with nothing between its brackets is not processed, and start is not
                // moved past it.
                if (left >= 0 && right > left + 1) {
                    string command = s.Substring(start, left - start);
                    command = command.Trim();
                    // Commas may separate transforms, so they are stripped from the name before
                    // the switch compares it.
                    command = command.Replace(",", "").Trim();
                    string argument = s.Substring(left + 1, right - left - 1);
                    switch (command) {
                        case "matrix":
                            tfm = ParseMatrix(tfm, argument);
                            break;
                        case "translate":
                            tfm = ParseTranslate(tfm, argument);
                            break;
                        case "scale":
                            tfm = ParseScale(tfm, argument);
                            break;
                        case "rotate":
                            tfm = ParseRotate(tfm, argument);
                            break;
                        case "skewX":
                            tfm = ParseSkewX(tfm, argument);
                            break;
                        case "skewY":
                            tfm = ParseSkewY(tfm, argument);
                            break;
                    }
                    // The next command name begins after this ')', whether or not the name was
                    // recognised.
                    start = right + 1;
                }
            }
            return tfm ?? new WebAlvetor.FlashEngine.MatrixD();
        }
        private static WebAlvetor.FlashEngine.MatrixD ParseMatrix(WebAlvetor.FlashEngine.MatrixD m, string argument) {
            double[] arr = SVGUtils.ReadDoubleArray(argument);
            if (arr.Length == 6) {
                WebAlvetor.FlashEngine.MatrixD m0 = new WebAlvetor.FlashEngine.MatrixD(arr[0], arr[1], arr[2], arr[3], arr[4], arr[5]);
                if (m != null) {
                    // The freshly read matrix is combined with the accumulated one through
                    // PostMultiply and becomes the new result object.
                    m0.PostMultiply(m);
                }
                return m0;
            }
            return m;
        }
        private static WebAlvetor.FlashEngine.MatrixD ParseTranslate(WebAlvetor.FlashEngine.MatrixD m, string argument) {
            double[] arr = SVGUtils.ReadDoubleArray(argument);
            if (arr.Length == 1 || arr.Length == 2) {
                if (m == null) {
                    // With one argument the translation is along x only, because the second offset
                    // defaults to 0.
                    m = new WebAlvetor.FlashEngine.MatrixD(1, 0, 0, 1, arr[0], arr.Length > 1 ? arr[1] : 0);
                } else {
                    m.Translate(arr[0], arr.Length > 1 ? arr[1] : 0);
                }
            }
            return m;
        }
        private static WebAlvetor.FlashEngine.MatrixD ParseScale(WebAlvetor.FlashEngine.MatrixD m, string argument) {
            double[] arr = SVGUtils.ReadDoubleArray(argument);
            if (arr.Length == 1 || arr.Length == 2) {
                if (m == null) {
                    // One argument scales both axes by the same factor, so scale(2) gives 2 and 2.
                    m = new WebAlvetor.FlashEngine.MatrixD(arr[0], 0, 0, arr.Length > 1 ? arr[1] : arr[0], 0, 0);
                } else {
                    m.Scale(arr[0], arr.Length > 1 ? arr[1] : arr[0]);
                }
            }
            return m;
        }
        private static WebAlvetor.FlashEngine.MatrixD ParseRotate(WebAlvetor.FlashEngine.MatrixD m, string argument) {
            double[] arr = SVGUtils.ReadDoubleArray(argument);
            if (arr.Length == 1 || arr.Length == 3) {
                if (m == null) {
                    m = new WebAlvetor.FlashEngine.MatrixD();
                }
                if (arr.Length == 3) {
                    // Angles arrive in degrees and are converted to radians, rotate(90) giving
                    // π/2; with three values the rotation is about the point given by the last
                    // two.
                    m.RotateAt(arr[0] * Math.PI / 180.0, arr[1], arr[2]);
                } else {
                    m.Rotate(arr[0] * Math.PI / 180.0);
                }
            }
            return m;
        }
        private static WebAlvetor.FlashEngine.MatrixD ParseSkewX(WebAlvetor.FlashEngine.MatrixD m, string argument) {
            double a = SVGUtils.ReadDouble(argument);
            // The skew angle becomes its tangent, so skewX(45) yields a factor of 1; only a single
            // number is read, and its count is not checked.
            double w = Math.Tan(a * Math.PI / 180.0);
            if (m == null) {
                m = new WebAlvetor.FlashEngine.MatrixD(1, 0, w, 1, 0, 0);
            } else {
                m.Shear(w, 0);

            }
            return m;
        }
        private static WebAlvetor.FlashEngine.MatrixD ParseSkewY(WebAlvetor.FlashEngine.MatrixD m, string argument) {
            double a = SVGUtils.ReadDouble(argument);
            double h = Math.Tan(a * Math.PI / 180.0);
            if (m == null) {
                // skewY puts the factor in the second constructor slot, where skewX uses the
                // third.
                m = new WebAlvetor.FlashEngine.MatrixD(1, h, 0, 1, 0, 0);
            } else {
                m.Shear(0, h);
            }
            return m;
        }
    }
}
