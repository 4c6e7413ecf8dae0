/*
 * Holds one text run read from a serialized render stream. Deserialize fills the fields from a
 * MessageReader in a fixed order, and the read-only properties expose them afterwards.
 */
namespace WebAlvetor.ABCpdf7.Internal.Render
{
	class PdfText : Deserializable
	{
		private string          _text;
		private double          _fontSize = 1.0;
		private PdfMatrix       _matrix = new PdfMatrix();
		private double[]        _widths;
		private int[]			_indexes;
		private double          _alpha = 1.0;
		private int				_softMaskId = -1;

		public override void Deserialize(MessageReader reader)
		{
			_matrix.Deserialize(reader);
			_text = reader.ReadString();
			// A count of zero or less leaves _widths null rather than empty, so users of Widths
			// must check for null; _indexes behaves the same way.
			int length = reader.ReadInt32();
			if (length > 0)
			    _widths = reader.ReadDoubleArray(length);
			int length2 = reader.ReadInt32();
			if (length2 > 0)
				_indexes = reader.ReadInt32Array(length2);
			_alpha = reader.ReadDouble();
			_softMaskId = reader.ReadInt32();
		}

		public string Text
		{
			get { return _text; }
		}

		public PdfMatrix Matrix
		{
			get { return _matrix; }
		}

		public double FontSize
		{
			get { return _fontSize; }
		}

		public double[] Widths
		{
			get { return _widths; }
		}

		public int[] Indexes
		{
			get { return _indexes; }
		}

		public double Alpha
		{
			get { return _alpha; }
		}

		public int SoftMaskId
		{
			get { return _softMaskId; }
		}
	}
}
