/*
 * Builds the text of a PDF shading pattern dictionary for an SVG gradient. A LinearGradient
 * becomes an axial shading and a RadialGradient a radial one. The color function joins one linear
 * interpolation for each pair of neighbouring stops. The gradient's transform is written as the
 * pattern matrix, and every number is formatted through PDFContent.Double2String.
 */
using System;
using System.Collections;
using System.Text;
using System.Drawing.Drawing2D;
using WebAlvetor.ABCpdf6.SVG.Attributes;
using WebAlvetor.ABCpdf6.SVG.Elements;

namespace WebAlvetor.ABCpdf6.SVG
{
    internal class PDFContentUtils
    {
        /// <summary>
        /// Any other gradient type gets no ShadingType or Coords entry. With stops at 0, 0.4 and 1,
        /// the function gets Bounds [0.4 ], Encode [0 1 0 1 ] and two sub-functions. The end
        /// offsets are not written because Domain [0 1] covers them.
        /// </summary>
        public static string AddShadingDict(PDFContent content, Gradient gradient)
        { 
            StringBuilder sb = new StringBuilder();
            sb.Append("<< ");
            sb.Append("/Type /Pattern\n");
            sb.Append("/PatternType 2\n");
            sb.Append("/Matrix ").Append(WriteMatrix(content, gradient.TransformMatrix)).Append("\n");
            sb.Append("/Shading << ");

            sb.Append("/ColorSpace /DeviceRGB");
            ArrayList mStops = gradient.GetUpdatedStops();
            if (gradient is LinearGradient)
            {
                //Linear gradient
                LinearGradient linGrad = gradient as LinearGradient;
                sb.Append("/ShadingType 2\n");
                sb.Append("/Coords [")
                    .Append(content.Double2String(linGrad.x1))
                    .Append(" ")
                    .Append(content.Double2String(linGrad.y1))
                    .Append(" ")
                    .Append(content.Double2String(linGrad.x2))
                    .Append(" ")
                    .Append(content.Double2String(linGrad.y2))
                    .Append("]\n");

            }
            else if (gradient is RadialGradient)
            {
                RadialGradient radialGrad = gradient as RadialGradient;
                sb.Append("/ShadingType 3\n");
                // The start circle sits at the focal point with radius 0, and the end circle at
                // the centre with radius r.
                sb.Append("/Coords [")
                    .Append(content.Double2String(radialGrad.fx)).Append(" ")
                    .Append(content.Double2String(radialGrad.fy)).Append(" ")
                    .Append(content.Double2String(0)).Append(" ")
                    .Append(content.Double2String(radialGrad.cx)).Append(" ")
                    .Append(content.Double2String(radialGrad.cy)).Append(" ")
                    .Append(content.Double2String(radialGrad.r)).Append("]\n");
            }

            sb.Append("/Function << ");
            sb.Append("/Domain [0 1]\n");
            sb.Append("/FunctionType 3\n");
            sb.Append("/Bounds [");
            // Bounds lists only the inner stops, which is one fewer than the number of
            // sub-functions.
            for (int i = 1; i < mStops.Count - 1; i++)
            {
                sb.Append(content.Double2String((mStops[i] as GradientStop).Offset)).Append(" ");
            }
            sb.Append("]\n");
            sb.Append("/Encode [");
            // Each sub-function receives its full 0 to 1 domain across its own stop interval.
            for (int i = 0; i < mStops.Count - 1; i++)
            {
                sb.Append("0 1 ");
            }
            sb.Append("]\n");
            sb.Append("/Functions [\n");
            for (int i = 0; i < mStops.Count - 1; i++)
            {
                sb.Append(WriteLinearFunction(content, (mStops[i] as GradientStop).Color, (mStops[i + 1] as GradientStop).Color));
            }
            sb.Append("]\n");
            sb.Append(">>\n");
            sb.Append(">>\n");

            return sb.ToString();
        }
        private static string WriteColor(PDFContent content, ColorAttribute color)
        {
            return
                content.Double2String(color.Red) + " " +
                content.Double2String(color.Green) + " " +
                content.Double2String(color.Blue);
        }

        /// <summary>
        /// Matrix.Elements gives m11 m12 m21 m22 dx dy, the same order as a PDF matrix [a b c d e
        /// f].
        /// </summary>
        private static string WriteMatrix(PDFContent content, Matrix matrix)
        {
            float[] el = matrix.Elements;
            StringBuilder sb = new StringBuilder();
            sb.Append("[ ");
            for (int i = 0; i < el.Length; i++)
            {
                sb.Append(content.Double2String(el[i])).Append(" ");
            }
            sb.Append("] ");
            return sb.ToString();
        }


        /// <summary>
        /// A type 2 function with N 1 interpolates linearly from C0 to C1 across its domain.
        /// </summary>
        private static string WriteLinearFunction(PDFContent content, ColorAttribute color1, ColorAttribute color2)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<<");
            sb.Append("/FunctionType 2\n");
            sb.Append("/Domain [0 1]\n");
            sb.Append("/N 1\n");
            sb.Append("/C0 [").Append(WriteColor(content, color1)).Append("]")
            .Append("\n/C1 [").Append(WriteColor(content, color2)).Append("]");
            sb.Append(">>");
            return sb.ToString();
        }
    }
}
