/*
 * Decodes a brush: a type byte, followed in the same stream by a pattern bitmap only when the type
 * has the image bit set.
 */
using System.Drawing.Imaging;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfBrush : Deserializable
	{
		public override void Dispose()
		{
			if (_pattern != null) _pattern.Dispose();
			base.Dispose();
		}

		public override void Deserialize(MessageReader reader)
		{
			_type = (PdfBrushType)reader.ReadByte();
			// This is a bit test rather than an equality check, so image types combined with other
			// bits still read a pattern; otherwise Pattern stays null.
			if (((byte)_type & (byte)PdfBrushType.BrushTypeImage) == (byte)PdfBrushType.BrushTypeImage)
			{
				_pattern = new PdfPatternBitmap();
				_pattern.Deserialize(reader);
			}
		}

		public PdfBrushType BrushType
		{
			get
			{
				return _type;
			}
		}
		public PdfPatternBitmap Pattern
		{
			get
			{
				return _pattern;
			}
		}


		private PdfBrushType _type;
		private PdfPatternBitmap _pattern;
	}
}
