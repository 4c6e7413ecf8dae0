/*
 * Decodes a clip region: a fill-rule flag, a 16-bit count, that many flag bytes and then that many
 * points, and a bounding box.
 */
using System;
using System.Drawing;

namespace WebAlvetor.ABCpdf10.Exporters
{
	internal class PdfRegion : Deserializable
	{
		public override void Dispose()
		{
			if (_bounds != null) _bounds.Dispose();
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
			_evenOdd = reader.ReadBoolean();
			int nCount = reader.ReadInt16();
			// One count serves both arrays, so each point has exactly one flag byte at the same
			// index.
			_flags = reader.ReadDirectByteArray(nCount);
			_points = reader.ReadDirectStructureArray<PointF>(nCount); 
			_bounds = new XRect();
			_bounds.Left = reader.ReadDouble();
			_bounds.Top = reader.ReadDouble();
			// Width and height are added to the left and top to give the right and bottom edges.
			_bounds.Right = _bounds.Left + reader.ReadDouble();
			_bounds.Bottom = _bounds.Top + reader.ReadDouble();
		}

		public bool EvenOdd
		{
			get
			{
				return _evenOdd;
			}
		}
		public byte[] Flags
		{
			get
			{
				return _flags;
			}
		}
		public PointF[] Points
		{
			get
			{
				return _points;
			}
		}
		public XRect Bounds
		{
			get
			{
				return _bounds;
			}
		}

		private bool _evenOdd = true;
		private byte[] _flags;
		private PointF[] _points;
		private XRect _bounds;
	}
}
