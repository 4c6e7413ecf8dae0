using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Exporters
{
    /// <summary>
    /// Utility for handling a vertex
    /// </summary>
    // WARNING: note that if the layout of data in this structure is changed, the structure in XZDrawEmu.h must also be changed.
    internal sealed class Vertex
    {
        /// <summary>
        /// vertex data
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VertexData
        {
            /// <summary>
            /// A double representing the value of X
            /// </summary>
            [MarshalAs(UnmanagedType.R8)]
            public double X;

            /// <summary>
            /// A double representing the value of Y
            /// </summary>
            [MarshalAs(UnmanagedType.R8)]
            public double Y;

            /// <summary>
            /// A double representing the value of Z
            /// </summary>
            [MarshalAs(UnmanagedType.R8)]
            public double Z;

            /// <summary>
            /// Determines whether the specified <see cref="VertexData"/> is equal to the current <see cref="VertexData"/>.
            /// </summary>
            /// <param name="other">The <see cref="VertexData"/> to compare with the current <see cref="VertexData"/>.</param>
            /// <returns>true if the specified <see cref="VertexData"/> is equal to the current <see cref="VertexData"/>; false otherwise.</returns>
            public bool Equals(VertexData other)
            {
                // Exact floating-point comparison, so values that differ by rounding are unequal
                // and NaN never equals anything.
                return (this.X == other.X && this.Y == other.Y && this.Z == other.Z);
            }

        }

        VertexData mV;

        #region Basic manipulation

        public Vertex()
        {
            this.X = this.Y = this.Z = 0.0;
        }

        public Vertex(double x, double y, double z)
        {
            // Assign values
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public Vertex(double x, double y, double z, XTransform mtx)
        {
            // Assign values
            double tx, ty;
            // Only X and Y go through the transform; Z is stored as given.
            mtx.Map(x, y, out tx, out ty);
            this.X = tx;
            this.Y = ty;
            this.Z = z;
        }

        public Vertex(PointF p, double z)
        {
            // Assign values
            this.X = p.X;
            this.Y = p.Y;
            this.Z = z;
        }

        public Vertex(PointF p, double z, XTransform mtx)
        {
            // Assign values
            double tx, ty;
            mtx.Map(p.X, p.Y, out tx, out ty);
            this.X = tx;
            this.Y = ty;
            this.Z = z;
        }


        public Vertex(VertexData v)
        {
            // The struct is copied by value, so later changes to the argument do not reach this
            // vertex.
            mV = v;
        }

        public Vertex(Vertex other)
        {
            this.X = other.X;
            this.Y = other.Y;
            this.Z = other.Z;
        }

        // Provides an implicit conversion from VertexData to Vertex
        public static implicit operator Vertex(VertexData d)
        {
            return new Vertex(d);
        }
        #endregion

        #region Overloaded operators
        public static Vertex operator +(Vertex v1, Vertex v2)
        {
            return new Vertex(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
        }

        public static Vertex operator -(Vertex v1, Vertex v2)
        {
            return new Vertex(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
        }

        public static Vertex operator *(Vertex v1, double d)
        {
            return new Vertex(v1.X * d, v1.Y * d, v1.Z * d);
        }

        public static Vertex operator /(Vertex v1, double d)
        {
            // Dividing by zero returns the same instance unchanged rather than a new vertex, so
            // changing the result also changes the operand.
            if (d == 0)
                return v1;
            return new Vertex(v1.X / d, v1.Y / d, v1.Z / d);
        }
        public static Vertex operator -(Vertex v1)
        {
            return new Vertex(-v1.X, -v1.Y, -v1.Z);
        }
        #endregion

        #region Coordinate transform

        /// <summary>
        /// Transforms a vertex using a matrix
        /// </summary>
        /// <param name="mtx">Matrix</param>
        public void Transform2D(XTransform mtx)
        {
            // Transform
            double nx, ny;
            // Both mapped values are computed from the original X and Y before either is stored,
            // so that Y is not mapped from an already updated X. Z is left unchanged.
            mtx.Map(this.X, this.Y, out nx, out ny);
            this.X = nx;
            this.Y = ny;
        }

        public static XRect BoundingBoxFromPoints(List<Vertex> inVerts)
        {
            // An empty list yields a zero rectangle at the origin.
            XRect r = new XRect();
            r.Left = r.Right = r.Top = r.Bottom = 0.0;

            //Bail early
            if (inVerts.Count == 0) { return r; }

            double minx = inVerts[0].X;
            double maxx = minx;
            double miny = inVerts[0].Y;
            double maxy = miny;

            for (int i = 1; i < inVerts.Count; i++)
            {
                // Else-if is enough here because the first point seeds both min and max, so no
                // value can be below the minimum and above the maximum at once.
                if (inVerts[i].X < minx)
                    minx = inVerts[i].X;
                else if (inVerts[i].X > maxx)
                    maxx = inVerts[i].X;

                if (inVerts[i].Y < miny)
                    miny = inVerts[i].Y;
                else if (inVerts[i].Y > maxy)
                    maxy = inVerts[i].Y;
            }

            r.Left = minx;
            r.Right = maxx;
            // Top takes the largest Y and Bottom the smallest, so the rectangle is Y-up. For
            // example, (1,2) and (4,-3) give Left 1, Right 4, Top 2, Bottom -3.
            r.Top = maxy;
            r.Bottom = miny;

            return r;
        }

        #endregion

        #region Property accessors
        public VertexData Coords
        {
            // VertexData is a struct, so this returns a copy; editing the copy does not change the
            // vertex.
            get { return mV; }
            set { mV = value; }
        }
        public double X
        {
            get { return mV.X; }
            set { mV.X = value; }
        }
        public double Y
        {
            get { return mV.Y; }
            set { mV.Y = value; }
        }
        public double Z
        {
            get { return mV.Z; }
            set { mV.Z = value; }
        }
        #endregion
    }
}
