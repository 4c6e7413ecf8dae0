/*
 * An RGBA color with double channels; the default constructor gives opaque black. It can copy
 * another instance, take four channel values directly, or convert a WPF Color by scaling each byte
 * into 0 to 1.
 */
using System.Windows;
using System.Windows.Media;
using WebAlvetor.ABCpdf11.Internal;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class VertexColor
    {
        public VertexColor()
        {
            R = G = B = 0.0;
            A = 1.0;
        }

        public VertexColor(VertexColor other)
        {
            R = other.R;
            G = other.G;
            B = other.B;
            A = other.A;
        }

        public VertexColor(double r, double g, double b, double a) 
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public VertexColor(System.Windows.Media.Color c)
        {
            // Each byte is divided by 255, so 255 becomes 1.0 and 128 becomes about 0.502.
            double r = c.R / 255.0;
            double g = c.G / 255.0;
            double b = c.B / 255.0;
            double a = c.A / 255.0;
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// The comparison uses exact floating-point equality on all four channels. Two colors built
        /// from the same WPF Color bytes match; a null argument returns false.
        /// </summary>
        public bool IsSameColor(VertexColor other)
        {
            if (other == null)
                return false;
            if (R == other.R && G == other.G && B == other.B && A == other.A)
                return true;
            return false;
        }

        public double R { get; set; }
        public double G { get; set; }
        public double B { get; set; }
        public double A { get; set; }
    }
}
