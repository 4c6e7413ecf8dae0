/*
 * Base for exported images: holds name, size, transform, color space type and pixels, and builds
 * the palette lazily from the RGBA data a subclass returns from GetPaletteRGBA. The result is
 * cached, null included, until a subclass clears mPaletteGotten.
 */
using System.Drawing;
using System.Xml.Serialization;
using WebAlvetor.ABCpdf11.Objects;
using System.Diagnostics;
using WebAlvetor.ABCpdf11.Internal;

namespace WebAlvetor.ABCpdf11.Exporters
{
	internal abstract class Bitmap : ILayoutContent
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected bool mPaletteGotten { get; set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected XColor[] mPalette { get; set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SerializableString mSerializedString { get; set; }


		internal Bitmap()
		{
			ColorSpaceType = ColorSpaceType.DeviceRGB;
		}

		public string Name { get; protected set; }

		public int Width { get; protected set; }

		public int Height { get; protected set; }

		public virtual ColorSpaceType ColorSpaceType { get; protected set; }

		public virtual XColor[] Palette
		{
			get
			{
				// The flag, not a null check, marks the cache, so a bitmap with no palette does
				// not ask again on every read.
				if (!mPaletteGotten)
				{
					PaletteRGBA paletteRGBA = GetPaletteRGBA();
					mPalette = paletteRGBA == null ? null : paletteRGBA.MakeXColors();
					mPaletteGotten = true;
				}
				return mPalette;
			}
		}

		public virtual BitmapPixels Pixels { get; protected set; }

		public XTransform Transform { get; protected set; }

		public bool AddToLayout(string layoutID)
		{
			// The layout ID is stored only when a serialized string was supplied, and the result
			// reports whether one was.
			if (mSerializedString != null) mSerializedString.Set(layoutID);
			return mSerializedString != null;
		}

		internal virtual PaletteRGBA GetPaletteRGBA()
		{
			return null;
		}
	}
}
