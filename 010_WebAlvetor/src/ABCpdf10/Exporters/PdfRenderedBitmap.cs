/*
 * Abstract base shared by the cached and pattern bitmaps. It holds the transform, colour space,
 * size, scan info and optional palette. Each subclass fills these fields in its own Deserialize
 * and supplies Name.
 */
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Exporters
{
	// bitmaps retains after a page is rendered
	abstract class PdfRenderedBitmap : Deserializable
	{
		protected PdfMatrix			_transform = new PdfMatrix();
		protected ColorSpaceType	_colorSpace = ColorSpaceType.DeviceRGB;
		protected int				_width;
		protected int				_height;
		protected ScanInfo			_scanInfo = new ScanInfo();
		/// <summary>
		/// Null unless a subclass reads a palette, which is why Dispose checks for null.
		/// </summary>
		protected PdfPalette		_palette;

		public override void Dispose()
		{
			if (_transform != null)
				_transform.Dispose();
			if (_scanInfo != null)
				_scanInfo.Dispose();
			if (_palette != null)
				_palette.Dispose();
			base.Dispose();
		}

		public PdfMatrix Transform
		{
			get { return _transform; }
		}

		public ColorSpaceType ColorSpace
		{
			get { return _colorSpace; }
		}

		public int Width
		{
			get { return _width; }
		}

		public int Height
		{
			get { return _height; }
		}

		public ScanInfo ScanInfo
		{
			get { return _scanInfo; }
		}

		public PdfPalette Palette
		{
			get { return _palette; }
		}

		/// <summary>
		/// Each subclass builds its own name, for example from a cache number or from a name read
		/// out of the message.
		/// </summary>
		public abstract string Name { get; }
	}
}
