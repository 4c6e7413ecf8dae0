using System;
using System.Collections.Generic;
using System.Drawing;

// We need a way to manage and produce geometry for the web exporter - this module contains the objects
// for this. We keep a hierarchy of geometry objects.
namespace WebAlvetor.ABCpdf10.Exporters
{
    /// <summary>
    /// Basic vertex color information - allows for simple color store in the web exporter.
    /// </summary>
    sealed class VertexColor
    {
        /// <summary>
        /// Defaults to opaque black.
        /// </summary>
        public VertexColor()
        { R = G = B = 0.0; A = 1.0; }

        public VertexColor(double r, double g, double b, double a)
        { R = r; G = g; B = b; A = a; }

        public VertexColor(System.Windows.Media.Color c)
        {
            // The WPF byte channels are mapped to [0,1]. For example, 128 becomes 0.502.
            double r = c.R / 255.0;
            double g = c.G / 255.0;
            double b = c.B / 255.0;
            double a = c.A / 255.0;

            R = r; G = g; B = b; A = a;
        }

        public double R { set; get; }
        public double G { set; get; }
        public double B { set; get; }
        public double A { set; get; }
    }

    /// <summary>
    /// Basic texture coordinate information (for a single UV) - allows for simple storage in the web exporter.
    /// </summary>
    sealed class TextureCoord
    {
        public TextureCoord()
        { U = V = 0.0; }

        public TextureCoord(double u, double v)
        { U = u; V = v; }

        public double U { set; get; }
        public double V { set; get; }
    }

    /// <summary>
    /// The base object that defines a geometry object and that all geometry objects inherit from. It provides
    /// information on how to store vertices, indices, colors, texture coordinates, etc.
    /// </summary>
    abstract class GeometryBase : IDisposable
    {
        protected GeometryInfo.EGeometryType mType;
        protected List<Vertex> mVertices;
        protected List<ushort> mIndices;
        protected List<VertexColor> mColors;
        protected List<ushort> mColorIndices;
        protected List<TextureCoord> mTexCoords;

        protected GeometryBase()
        { }

        public virtual void Dispose()
        {
            if (mVertices != null)
            {
                mVertices = null;
            }

            if (mIndices != null)
            {
                mIndices = null;
            }

            if (mColors != null)
            {
                mColors = null;
            }

            if (mColorIndices != null)
            {
                mColorIndices = null;
            }

            if (mTexCoords != null)
            {
                mTexCoords = null;
            }
        }

        /// <summary>
        /// Returns the type of the geometry.
        /// </summary>
        public GeometryInfo.EGeometryType GeometryType
        {
            get
            { return mType; }
        }

        public static string GetGeometryTypeString(GeometryInfo.EGeometryType geoType)
        {
            // Types outside the three handled ones map to "INVALID" rather than throwing.
            string geoStr = "INVALID";

            switch(geoType)
            {
                case GeometryInfo.EGeometryType.POINTS:
                    geoStr = "PointSet";
                    break;
                case GeometryInfo.EGeometryType.LINES:
                    geoStr = "LineSet";
                    break;
                case GeometryInfo.EGeometryType.TRIANGLES:
                    geoStr = "TriangleSet";
                    break;
            }
            return geoStr;
        }

        /// <summary>
        /// Adds vertices and indices to the geometry object - both of which are mandatory, as they
        /// define /what/ is being displayed (versus simply a texture, say, which would just be
        /// information that would be added later, once the vertices and indices were already there).
        /// </summary>
        public void AddVerticesAndIndices(Vertex[] vertices, ushort[] indices)
        {
            // Each call replaces any earlier vertices and indices rather than appending to them.
            mVertices = new List<Vertex>();
            mIndices = new List<ushort>();
            mVertices.AddRange(vertices);
            mIndices.AddRange(indices);
        }

        /// <summary>
        /// Adds vertices and indices to the geometry object - both of which are mandatory, as they
        /// define /what/ is being displayed (versus simply a texture, say, which would just be
        /// information that would be added later, once the vertices and indices were already there).
        /// </summary>
        public void AddVerticesAndIndices(List<Vertex> vertices, List<ushort> indices)
        {
            mVertices = new List<Vertex>();
            mIndices = new List<ushort>();
            mVertices.AddRange(vertices);
            mIndices.AddRange(indices);
        }

        /// <summary>
        /// Configures vertex color for a geometry object that only has a single color applied
        /// across its entire surface (which, while not common, does happen sometimes with our data).
        /// </summary>
        public void AddUniformColor(VertexColor c)
        {
            // Exactly one color is stored, and there is one color index per index, not per vertex.
            // For this reason AddVerticesAndIndices must run first, or mIndices is null and this
            // throws.
            mColors = new List<VertexColor>();
            mColorIndices = new List<ushort>();
            mColors.Add(c);
            ushort colorIdx = (ushort)(mColors.Count - 1);
            for (int i = 0; i < mIndices.Count; i++)
            {
                mColorIndices.Add(colorIdx);
            }
        }

        /// <summary>
        /// Configures vertex color for a geometry object - this must be an ordered list with one
        /// color entry for every vertex. Used when vertices each have their own color information
        /// (quad patches in shadings, for instance).
        /// </summary>
        public void AddVertexColors(List<VertexColor> colors, List<ushort> colorIndices)
        {
            // The lists are copied as given. Their lengths are not checked against the vertex or
            // index counts.
            mColors = new List<VertexColor>();
            mColorIndices = new List<ushort>();
            mColors.AddRange(colors);
            mColorIndices.AddRange(colorIndices);
        }

        /// <summary>
        /// Configures texture coordinates for a geometry object - one entry per vertex, ordered per vertex.
        /// </summary>
        public void AddTextureCoords(List<TextureCoord> coords)
        {
            mTexCoords = new List<TextureCoord>();
            mTexCoords.AddRange(coords);
        }

        /// <summary>
        /// Configures texture coordinates for a geometry object - one entry per vertex, ordered per vertex.
        /// </summary>
        public void AddTextureCoords(TextureCoord[] coords)
        {
            mTexCoords = new List<TextureCoord>();
            mTexCoords.AddRange(coords);
        }

        /// <summary>
        /// The Num* properties throw when their list was never set. Use HasColors and HasTextures
        /// to test first.
        /// </summary>
        public int NumVertices
        {
            get { return mVertices.Count; }
        }
        public List<Vertex> Vertices
        {
            get { return mVertices; }
        }

        public int NumIndices
        {
            get { return mIndices.Count; }
        }
        public List<ushort> Indices
        {
            get { return mIndices; }
        }

        public int NumColors
        {
            get { return mColors.Count; }
        }
        public List<VertexColor> Colors
        {
            get { return mColors; }
        }

        public int NumColorIndices
        {
            get { return mColorIndices.Count; }
        }
        public List<ushort> ColorIndices
        {
            get { return mColorIndices; }
        }
        public bool HasColors
        {
            // Colors count as present only when both the color list and the index list are
            // non-empty.
            get { return (mColors != null && mColors.Count > 0 && mColorIndices != null && mColorIndices.Count > 0); }
        }

        public int NumTextureCoords
        {
            get { return mTexCoords.Count; }
        }
        public List<TextureCoord> TextureCoords
        {
            get { return mTexCoords; }
        }
        public bool HasTextures
        {
            get { return (mTexCoords != null && mTexCoords.Count > 0); }
        }
    }

    /// <summary>
    /// A very constrained geometry base class - sets vertices always accompanied by a vertex index.
    /// </summary>
    sealed class LineSet : GeometryBase
    {
        enum PointTypes
        {
            PointType_Start = 0,
            PointType_Line = 1,
            PointType_Bezier = 3,
            PointType_ClosePath = 128,
        }

        XTransform mTransform;
        /// <summary>
        /// This limit is 65535, the largest ushort value. The code shown here does not enforce it.
        /// </summary>
        public static int MAX_NUM_INDICES = (int)Math.Pow(2, 16) - 1;

        public LineSet()
        {
            mType = GeometryInfo.EGeometryType.LINES;
            mTransform = new XTransform();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (mTransform != null)
            {
                mTransform = null;
            }
        }

        public bool SetFromRect(XRect rect, double zValue, XTransform matrix)
        {
            mVertices = new List<Vertex>();
            mIndices = new List<UInt16>();
            // The matrix is kept and used by later MoveTo/LineTo calls, which transform their
            // points by it.
            mTransform = matrix;

            MoveTo(new PointF(rect.Rectangle.X, rect.Rectangle.Y), zValue);
            LineTo(new PointF(rect.Rectangle.X + rect.Rectangle.Width, rect.Rectangle.Y), zValue);
            LineTo(new PointF(rect.Rectangle.X + rect.Rectangle.Width, rect.Rectangle.Y + rect.Rectangle.Height), zValue);
            LineTo(new PointF(rect.Rectangle.X, rect.Rectangle.Y + rect.Rectangle.Height), zValue);
            // The first corner is repeated to close the outline. Five vertices give four segments,
            // which makes eight indices.
            LineTo(new PointF(rect.Rectangle.X, rect.Rectangle.Y), zValue);

            return true;
        }

        void AddVertex(PointF p, double z, bool needsTransform)
        {
            Vertex v = new Vertex(p, z);
            if (needsTransform)
            {
                v.Transform2D(mTransform);
            }
            mVertices.Add(v);
        }

        void MoveTo(PointF p, double z, bool needsTransform = true)
        {
            AddVertex(p, z, needsTransform);
        }

        void LineTo(PointF p, double z, bool needsTransform = true)
        {
            AddVertex(p, z, needsTransform);
            // Each LineTo adds a segment from the previous vertex to the new one. This requires a
            // MoveTo beforehand, or the first index would be 65535 through wrap-around.
            mIndices.Add((ushort)(mVertices.Count - 2));
            mIndices.Add((ushort)(mVertices.Count - 1));
        }

        void BezierTo(PointF endPoint, PointF controlPoint1, PointF controlPoint2, double z)
        {
            // The control points are transformed up front and the start is the last vertex, which
            // is already transformed. That is why the segments are added with needsTransform set
            // to false.
            Vertex endVertex = new Vertex(endPoint, 0.0, mTransform);
            Vertex controlVertex1 = new Vertex(controlPoint1, 0.0, mTransform);
            Vertex controlVertex2 = new Vertex(controlPoint2, 0.0, mTransform);

            const int SegmentPoints = 20;
            double diff = 1.0 / (double)SegmentPoints;

            Vertex[] p = { new Vertex(mVertices[mVertices.Count - 1]), controlVertex1, controlVertex2, endVertex };

            for (int i = 1; i <= SegmentPoints; ++i)
            {
                double t = (double)i * diff;
                double ct = 1.0 - t;

                // These are the cubic Bernstein weights, which sum to 1. At t = 0.5 they are
                // 0.125, 0.375, 0.375 and 0.125.
                double[] c = { (ct * ct * ct),
                               (3.0 * t * (ct * ct)),
                               (3.0 * (t * t) * ct),
                               (t * t * t) };

                Vertex newPos = new Vertex(p[0] * c[0] +
                                           p[1] * c[1] +
                                           p[2] * c[2] +
                                           p[3] * c[3]);

                // The depth of the transformed vertex is dropped and z is used instead. Converting
                // to PointF reduces the coordinates to float precision.
                LineTo(new PointF((float)newPos.X, (float)newPos.Y), z, false);
            }
        }
    }

    /// <summary>
    /// The point set geometry type - sets of vertices (and colors, etc.).
    /// </summary>
    sealed class PointSet : GeometryBase
    {
        public PointSet()
        {
            mType = GeometryInfo.EGeometryType.POINTS;
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }

    /// <summary>
    /// The triangle set geometry type - sets of vertices (and colors, etc.).
    /// </summary>
    sealed class TriangleSet : GeometryBase
    {
        public TriangleSet()
        {
            mType = GeometryInfo.EGeometryType.TRIANGLES;
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
