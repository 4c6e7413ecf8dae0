/*
 * Decodes the settings for stroking a path: a line matrix, width, miter limit, cap and join bytes,
 * a dash array with its phase, then flatness and smoothness, read in that fixed order.
 */
namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfStrokeInfo : Deserializable
	{
		public override void Dispose()
		{
			if (_lineMatrix != null) _lineMatrix.Dispose();
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
			// The matrix exists from construction and is filled in place before the scalar fields
			// are read.
			LineMatrix.Deserialize(reader);
			_lineWidth = reader.ReadDouble();
			_miterLimit = reader.ReadDouble();
			_lineCap = (PdfLineCap)reader.ReadByte();
			_lineJoin = (PdfLineJoin)reader.ReadByte();
			// The dash count is read as 16 bits, not 32 as in most counted lists here, and gives
			// the number of doubles that follow.
			int dashArrayCount = reader.ReadInt16();
			_dashArray = reader.ReadDirectDoubleArray(dashArrayCount);
			_dashPhase = reader.ReadDouble();
			_flatness = reader.ReadDouble();
			_smoothness = reader.ReadDouble();
		}

		public PdfMatrix LineMatrix
		{
			get
			{
				return _lineMatrix;
			}
		}
		public double LineWidth
		{
			get
			{
				return _lineWidth;
			}
		}
		public double MiterLimit
		{
			get
			{
				return _miterLimit;
			}
		}
		public PdfLineCap LineCap
		{
			get
			{
				return _lineCap;
			}
		}
		public PdfLineJoin LineJoin
		{
			get
			{
				return _lineJoin;
			}
		}
		public double[] DashArray
		{
			get
			{
				return _dashArray;
			}
		}
		public double DashPhase
		{
			get
			{
				return _dashPhase;
			}
		}
		public double Flatness
		{
			get
			{
				return _flatness;
			}
		}
		public double Smoothness
		{
			get
			{
				return _smoothness;
			}
		}

		private PdfMatrix _lineMatrix = new PdfMatrix();
		private double _lineWidth;
		private double _miterLimit;
		private PdfLineCap _lineCap;
		private PdfLineJoin _lineJoin;
		private double[] _dashArray;
		private double _dashPhase;
		private double _flatness;
		private double _smoothness;
	}
}
