/*
 * Provides small value types for drawing code. Vector3D is a 3D vector with length, normalisation,
 * dot and cross products, and 2D matrix transforms of its X and Y; it also has a bounding-box
 * helper over PointD lists. VertexColor is an RGBA color with channels scaled to 0–1. WRune is a
 * Unicode scalar value that rejects surrogate code points. The types share no state, and each
 * instance carries only its own fields.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf14.Internal.Drawing;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf14.Internal
{

    #region Vector3D

    internal struct Vector3D
    {

        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>
        /// Only X and Y pass through the matrix; Z is kept as given, so the matrix acts as a 2D
        /// transform of the vector's position in its plane.
        /// </summary>
        public Vector3D(double x, double y, double z, MatrixD mtx)
        {
            mtx.TransformPoint(x, y, out X, out Y);
            this.Z = z;
        }

        public static Vector3D Subtract(in Vector3D v1, in Vector3D v2)
        {
            return new Vector3D(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
        }

        public double SquareLength()
        {
            return (X * X) + (Y * Y) + (Z * Z);
        }

        /// <summary>
        /// Returns 0 instead of taking Sqrt when the sum of squares is not positive, so a zero
        /// vector yields exactly 0.
        /// </summary>
        public double Length()
        {
            if(SquareLength() <= 0.0)
                return 0.0;
            else
                return Math.Sqrt(SquareLength());
        }

        /// <summary>
        /// Divides each component by the length in place. A zero-length vector throws
        /// GraphicsException instead of producing NaN components. Example: (3,4,0) has length 5 and
        /// becomes (0.6,0.8,0).
        /// </summary>
        public void Normalize()
        {
            var len = Length();
            if(len == 0.0)
                throw new GraphicsException(GeneratedTextKey.PDFBoundsEmpty);

            X /= len;
            Y /= len;
            Z /= len;
        }

        public double Dot(in Vector3D v1)
        {
            return X * v1.X + Y * v1.Y + Z * v1.Z;
        }

        /// <summary>
        /// Standard right-handed cross product; for example (1,0,0) × (0,1,0) gives (0,0,1).
        /// </summary>
        public static Vector3D Cross(in Vector3D v1, in Vector3D v2)
        {
            return new Vector3D(v1.Y * v2.Z - v1.Z * v2.Y, v1.Z * v2.X - v1.X * v2.Z, v1.X * v2.Y - v1.Y * v2.X);
        }

        public void Transform2D(MatrixD mtx)
        {
            mtx.TransformPoint(X, Y, out X, out Y);
        }

        /// <summary>
        /// Returns a default RectD for an empty list; otherwise seeds min and max from the first
        /// point and widens them with each later point.
        /// </summary>
        public static RectD BoundingBoxFromPoints(IList<PointD> pts)
        {
            if(pts.Count == 0)
                return new RectD();

            double minX = pts[0].X;
            double maxX = minX;
            double minY = pts[0].Y;
            double maxY = minY;

            for(int i = 1; i < pts.Count; i++)
            {
                PointD pt = pts[i];
                // The else-if is sound because min never exceeds max, so a value below min cannot
                // also be above max.
                if(pt.X < minX) minX = pt.X;
                else if(pt.X > maxX) maxX = pt.X;

                if(pt.Y < minY) minY = pt.Y;
                else if(pt.Y > maxY) maxY = pt.Y;
            }
            // Example: points (1,5), (3,2), (-1,4) give min (-1,2) and max (3,5), so the result is
            // RectD(-1, 2, 4, 3) as origin plus width and height.
            return new RectD(minX, minY, maxX - minX, maxY - minY);
        }
    }
    #endregion

    #region VertexColor

    internal sealed class VertexColor
    {
        public double R;
        public double G;
        public double B;
        public double A;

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

        /// <summary>
        /// Scales each byte channel from 0–255 to 0–1; for example 128 becomes about 0.502 and 255
        /// becomes 1.0.
        /// </summary>
        public VertexColor(Argb c)
        {
            R = (double)c.R / (double)255.0;
            G = (double)c.G / (double)255.0;
            B = (double)c.B / (double)255.0;
            A = (double)c.A / (double)255.0;
        }

        /// <summary>
        /// Compares all four channels with exact floating-point equality; a null argument is never
        /// the same color.
        /// </summary>
        public bool IsSameColor(VertexColor other)
        {
            if(other == null)
                return false;

            if(R == other.R && G == other.G && B == other.B && A == other.A)
                return true;
            else
                return false;
        }
    }
    #endregion

    #region WRune

    /// <summary>
    /// Holds one Unicode scalar value; equality, hashing and all ordering operators compare Value
    /// alone.
    /// </summary>
    internal struct WRune : IComparable<WRune>, IEquatable<WRune>
    {
        public readonly Int32 Value;

        public WRune(char ch)
        {
            // A lone surrogate half is not a scalar value, so a surrogate pair must go through the
            // two-char constructor.
            if(Char.IsSurrogate(ch))
                throw new ArgumentOutOfRangeException("ch", "A WRune cannot be initialized with a surrogate CHAR. Use a string instead.");
            this.Value = ch;
        }

        public WRune(Int32 value)
        {
            if(!IsRune(value))
                throw new ArgumentOutOfRangeException("value", "Not a valid Unicode character value.");
            this.Value = value;
        }

        /// <summary>
        /// Values above Int32.MaxValue turn negative after the cast and then fail IsRune's unsigned
        /// range check.
        /// </summary>
        public WRune(UInt32 value)
        {
            if(!IsRune((Int32)value))
                throw new ArgumentOutOfRangeException("value", "Not a valid Unicode character value.");
            this.Value = (Int32)value;
        }

        public WRune(char high, char low)
        {
            // Char.ConvertToUtf32 combines the pair and throws if high and low do not form a valid
            // surrogate pair, so no IsRune check is needed here.
            this.Value = Char.ConvertToUtf32(high, low);
        }

        public override string ToString()
        {
            return Char.ConvertFromUtf32(this.Value);
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is WRune ? this.Value.Equals(((WRune)obj).Value) : false;
        }

        public int CompareTo(WRune other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public bool Equals(WRune other)
        {
            return this.Value.Equals(other.Value);
        }

        public static bool operator ==(WRune left, WRune right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(WRune left, WRune right)
        {
            return !left.Equals(right);
        }

        public static bool operator <(WRune left, WRune right)
        {
            return left.Value < right.Value;
        }

        public static bool operator <=(WRune left, WRune right)
        {
            return left.Value <= right.Value;
        }

        public static bool operator >(WRune left, WRune right)
        {
            return left.Value > right.Value;
        }

        public static bool operator >=(WRune left, WRune right)
        {
            return left.Value >= right.Value;
        }

        public static bool IsRune(int v)
        {
            // The unsigned casts make negative inputs huge, so they fail both ranges. Valid values
            // are 0–0xD7FF and 0xE000–0x10FFFF, which excludes the surrogate block.
            return (uint)v < (uint)0xd800 || ((uint)v >= (uint)0xe000 && (uint)v < (uint)0x110000);
        }

        public static bool IsChar(int v)
        {
            return (uint)v <= 0xffff;
        }

        public static bool IsChar(WRune rune)
        {
            return (uint)rune.Value <= (uint)0xffff;
        }

        /// <summary>
        /// Succeeds only for values that fit in one UTF-16 unit; otherwise ch is set to 0 and false
        /// is returned. For example, 0x1F600 yields false and '\0'.
        /// </summary>
        public static bool ToChar(int v, out char ch)
        {
            ch = (char)((uint)v <= (uint)0xffff ? v : 0);
            return (uint)v <= (uint)0xffff;
        }

        public static bool ToChar(WRune rune, out char ch)
        {
            return ToChar(rune.Value, out ch);
        }
    }
    #endregion
}
