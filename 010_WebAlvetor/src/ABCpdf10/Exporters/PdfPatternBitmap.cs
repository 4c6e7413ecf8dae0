/*
 * A pattern tile bitmap whose Deserialize reads, in this order: size, a left and top offset, a
 * view rectangle as four doubles, a name and scan info.
 */
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Exporters
{
	sealed class PdfPatternBitmap : PdfRenderedBitmap
	{
		private int _left;
		private int _top;
		private double _viewX;
		private double _viewY;
		private double _viewWidth;
		private double _viewHeight;
		private string _name;

		/// <summary>
		/// Transform, colour space and palette are not read here, so they keep the base field
		/// initializers: a new PdfMatrix, DeviceRGB and null.
		/// </summary>
		public override void Deserialize(MessageReader reader)
		{
			_width = reader.ReadInt32();
			_height = reader.ReadInt32();
			_left = reader.ReadInt32();
			_top = reader.ReadInt32();
			_viewX = reader.ReadDouble();
			_viewY = reader.ReadDouble();
			_viewWidth = reader.ReadDouble();
			_viewHeight = reader.ReadDouble();
			_name = reader.ReadStringAnsi();
			_scanInfo.Deserialize(reader);
		}

		public int Left
		{
			get { return _left; }
		}

		public int Top
		{
			get { return _top; }
		}

		public double ViewX
		{
			get { return _viewX; }
		}

		public double ViewY
		{
			get { return _viewY; }
		}

		public double ViewWidth
		{
			get { return _viewWidth; }
		}

		public double ViewHeight
		{
			get { return _viewHeight; }
		}

		public override string Name
		{
			get { return _name; }
		}
	}
}
