/*
 * Holds one tessellated shape decoded from a native buffer: a primitive type, vertex and index
 * arrays, a bounding rectangle, a fill-rule flag and per-vertex flag bytes.
 * PdfPath.GenerateGeometry fills it by calling Deserialize once over the buffer the native
 * generator returns, and the reader is consumed strictly in field order.
 */
using System;
using System.Drawing;

namespace WebAlvetor.ABCpdf10.Exporters
{
    internal sealed class GeometryInfo : Deserializable
    {
        public enum EGeometryType : byte
        {
            NONE = 0,
            POINTS = 1,
            LINES = 2,
            TRIANGLES = 3
        }

        public override void Dispose()
        {
            if (_bounds != null) _bounds.Dispose();
            base.Dispose();
        }
        public override void Deserialize(MessageReader reader)
        {
            _type = (EGeometryType)reader.ReadByte();

            // A count of zero or less skips the read and leaves the array null rather than empty,
            // so callers must null-check Vertices, Indices and Flags.
            int count = reader.ReadInt32();
            if (count > 0) _vertices = reader.ReadDirectStructureArray<PointF>(count);

            count = reader.ReadInt32();
            if (count > 0) _indices = reader.ReadDirectInt32Array(count);

            _bounds = new XRect();
            _bounds.Left = reader.ReadDouble();
            _bounds.Top = reader.ReadDouble();
            // The stream stores width and height, not the far edges: left 10, top 20, width 30,
            // height 40 gives Right 40 and Bottom 60.
            _bounds.Right = _bounds.Left + reader.ReadDouble();
            _bounds.Bottom = _bounds.Top + reader.ReadDouble();

            _evenOdd = reader.ReadByte() != 0;

            count = reader.ReadInt32();
            if(count > 0) _flags = reader.ReadDirectByteArray(count);

        }
        public EGeometryType GeometryType
        {
            get { return _type; }
        }
        public PointF[] Vertices
        {
            get { return _vertices; }
        }
        public int[] Indices
        {
            get { return _indices; }
        }
        public XRect Bounds
        {
            get { return _bounds; }
        }
        public bool EvenOdd
        {
            get { return _evenOdd; }
        }
        public byte[] Flags
        {
            get { return _flags; }
        }

        private EGeometryType _type;
        private PointF[] _vertices;
        private int[] _indices;
        private XRect _bounds;
        private bool _evenOdd = false;
        private byte[] _flags;
    }
}
