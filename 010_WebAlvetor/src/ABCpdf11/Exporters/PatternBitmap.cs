/*
 * A bitmap used as the image of a pattern brush (see BrushInfo). It is built from pixels that are
 * already decoded, stores its position and view values as given, and has no palette.
 */
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Exporters
{
	internal sealed class PatternBitmap : Bitmap
	{
		internal PatternBitmap(
			int width,
			int height,
			int left,
			int top,
			double viewX,
			double viewY,
			double viewWidth,
			double viewHeight,
			string ansiName,
			BitmapPixels scanInfo
		)
		{
			// A new XTransform is used rather than one passed in. The pixels come ready-made
			// through scanInfo rather than from a native request.
			Transform = new XTransform();
			this.Width = width;
			this.Height = height;
			this.Left = left;
			this.Top = top;
			this.ViewX = viewX;
			this.ViewY = viewY;
			this.ViewWidth = viewWidth;
			this.ViewHeight = viewHeight;
			this.Name = ansiName;
			this.Pixels = scanInfo;
		}

		public int Left { get; private set; }

		public int Top { get; private set; }

		public double ViewX { get; private set; }

		public double ViewY { get; private set; }

		public double ViewWidth { get; private set; }

		public double ViewHeight { get; private set; }

		internal override PaletteRGBA GetPaletteRGBA()
		{
			// no palettes for patterns
			return null;
		}
	}
}
