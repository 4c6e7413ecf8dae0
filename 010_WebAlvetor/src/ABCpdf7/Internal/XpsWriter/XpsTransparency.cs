/*
 * Collects the content of a PDF transparency group on its own canvas and turns it into a soft-mask
 * brush for XPS. Construction sizes a bounding box from the exporter's current clip, or from the
 * page box when there is no clip, and from it a raster size and DPI. Drawing code adds elements
 * through Add, then calls CreateSoftMask. For a luminosity mask, the canvas is written as markup,
 * loaded back as a WPF Canvas and rendered to a bitmap; it is then blended with the backdrop
 * colour and stored as a PNG image resource. SoftMask then returns an image brush over that PNG,
 * or a visual brush over the canvas when no image was made.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Media.Imaging;

using System.IO;

using System.Xml;
using System.Windows.Markup;

using WebAlvetor.ABCpdf7.Internal.Render;
using WebAlvetor.ABCpdf7.Objects;

namespace WebAlvetor.ABCpdf7.Internal.XpsWriter
{
	class XpsTransparency
	{
		Markup.Canvas _topCanvas = new Markup.Canvas();
		XpsGraphicsStack _graphicsStack = new XpsGraphicsStack();

		XpsDocumentExporter _documentExporter;
		PdfTransparencyGroup _pdfGroup;
		PdfBlendInfo _blendInfo;

		Rect _bBox = new Rect();

		const double _xpsDpi = 96.0;
		const double _maxImageWidth = 256.0;
		const double _maxImageHeight = 256.0;

		string m_imageName;

		int _imageWidth;
		int _imageHeight;
		int _imageDpi;

		public XpsTransparency(PdfTransparencyGroup inGroup, XpsDocumentExporter documentExporter)
		{
			_pdfGroup = inGroup;
			_documentExporter = documentExporter;

			// Pushes a state and makes the group's own canvas the current clip target, so Add
			// places content there instead of on the page.
			_graphicsStack.Save();
			_graphicsStack.NewClip(_topCanvas);

			SetBoundingBox();
		}

		// We're fairly confident:
		//
		// 1) That an m/l/l/l curve is a simple polygon.
		// 2) That the polygon will be one of three rotations, 
		//    clockwise, counter-clockwise and physical intersection.
		//
		// Therefore, BBox is the rect formed by the first and third points,
		// even though there are four points.
		//

		private void SetBoundingBox()
		{
			// Uses the abbreviated clip path text, such as "M 10,20 L 110,20 L 110,70 L 10,70 z",
			// split on single spaces.
			if (_documentExporter.GraphicsStack.Clip != null
			 && _documentExporter.GraphicsStack.Clip.AbbreviatedClip != null)
			{
				string abbreviatedClip = _documentExporter.GraphicsStack.Clip.AbbreviatedClip;
				List<Point> points = new List<Point>(4);

				foreach (string item in abbreviatedClip.Split(' '))
				{
					if (item != "L"
					 && item != "M"
					 && item != "z")
					{
						string[] pt = item.Split(',');
						if (pt.Length == 2)
						{
							NumberFormatInfo provider = NumberFormatInfo.InvariantInfo;
							double x, y;
							if (double.TryParse(pt[0], NumberStyles.Float, provider, out x) &&
								double.TryParse(pt[1], NumberStyles.Float, provider, out y))
							{
								// Tokens whose numbers fail to parse add no point, which then
								// usually trips the four-point check below.
								points.Add(new Point(x, y));
							}
						}
						else
						{
							throw new InvalidOperationException("Cannot extract bbox for transparency group (cannot parse)");
						}
					}
				}

				if (points.Count != 4)
				{
					throw new InvalidOperationException("Cannot extract bbox for transparency group (wrong # of pts)");
				}

				// For the example above, points 0 and 2 are (10,20) and (110,70), giving a 100 x
				// 50 box; Rect orders the corners itself, so the winding direction does not
				// matter.
				_bBox = new Rect(points[0], points[2]);

				if (_bBox.Width <= 0.0 || _bBox.Height <= 0.0)
				{
					throw new InvalidOperationException("Cannot extract bbox for transparency group (wrong size)");
				}
			}
			else
			{
				_bBox = _documentExporter.PageBox;
			}

			CalculateImageSizeFromBBox();
		}

		public void CalculateImageSizeFromBBox()
		{
			// Boxes under 256 in both sides keep 96 DPI: a 100.2 x 50 box gives a 101 x 50 image.
			if (BBox.Width < _maxImageWidth && BBox.Height < _maxImageHeight)
			{
				// Do not scale the image, just draw it at 96 DPI.

				_imageWidth = (int)Math.Ceiling(BBox.Width);
				_imageHeight = (int)Math.Ceiling(BBox.Height);
				_imageDpi = (int)_xpsDpi;
			}
			else if (BBox.Width > BBox.Height)
			{
				// Scale the image to roughly 256 pixels and let DPI fall where it may.

				_imageWidth = (int)Math.Ceiling(_maxImageWidth);
				// A 512 x 256 box gives width 256, aspect ratio 2, height 128 and DPI ceil(96 *
				// 256 / 512) = 48, so the box still maps onto the pixel grid.
				_imageHeight = (int)Math.Ceiling(_imageWidth / AspectRatio);
				_imageDpi = (int)Math.Ceiling(_xpsDpi * _imageWidth / BBox.Width);
			}
			else
			{
				// Scale the image to roughly 256 pixels and let DPI fall where it may.

				_imageHeight = (int)Math.Ceiling(_maxImageHeight);
                // A 200 x 600 box gives height 256, width ceil(256 * 200 / 600) = 86 and DPI
                // ceil(96 * 256 / 600) = 41; equal sides also take this branch.
                _imageWidth = (int)Math.Ceiling(_imageHeight * AspectRatio);
                _imageDpi = (int)Math.Ceiling(_xpsDpi * _imageHeight / BBox.Height);
			}
		}

		/// <summary>
		/// Returns the single path when the group holds exactly one element and it is a path,
		/// otherwise null.
		/// </summary>
		public Markup.Path TopPath
		{
			get
			{
				if (TopCanvas.Elements.Count != 1)
				{
					return null;
				}

				if (!(TopCanvas.Elements[0] is Markup.Path))
				{
					return null;
				}

				return TopCanvas.Elements[0] as Markup.Path;
			}
		}

		public Markup.Canvas TopCanvas
		{
			get { return _topCanvas; }
		}

		public PdfTransparencyGroup PdfGroup
		{
			get { return _pdfGroup; }
		}

		public XpsGraphicsStack GraphicsStack
		{
			get { return _graphicsStack; }
		}

		/// <summary>
		/// Appends to whichever clip is current on the group's own graphics stack, not the
		/// exporter's.
		/// </summary>
		public void Add(Markup.Element element)
		{
			_graphicsStack.Clip.Elements.Add(element);
		}

		public void CreateSoftMask(PdfBlendInfo blendInfo)
		{
			_blendInfo = blendInfo;

			if (PdfGroup.SMaskLuminosity)
			{
				CreateLuminositySoftMask();
			}
			else
			{
				CreateAlphaSoftMask();
			}
		}

		public PdfBlendInfo BlendInfo
		{
			get { return _blendInfo; }
		}

		public Rect BBox
		{
			get { return _bBox; }
		}

		public double AspectRatio
		{
			get { return BBox.Width / BBox.Height; }
		}

		public int ImageWidth
		{
			get { return _imageWidth; }
		}

		public int ImageHeight
		{
			get { return _imageHeight; }
		}

		public int ImageDpi
		{
			get { return _imageDpi; }
		}

		public WebAlvetor.ABCpdf7.Internal.XpsWriter.Markup.Brush SoftMask(bool useBBox)
		{
			Rect viewBox = new Rect(0.0, 0.0, BBox.Width, BBox.Height);
			// The view box always starts at the origin because CreateCanvas shifts the content by
			// minus the box location; useBBox chooses whether the brush is placed back at that
			// location or at the origin.
			Rect viewPort = new Rect((useBBox) ? BBox.Location : new Point(), BBox.Size);

			// m_imageName is set only by the luminosity path, so otherwise the brush draws the
			// live canvas.
			if (m_imageName != null)
			{
				return new WebAlvetor.ABCpdf7.Internal.XpsWriter.Markup.ImageBrush(m_imageName, viewBox, viewPort);
			}

			return new WebAlvetor.ABCpdf7.Internal.XpsWriter.Markup.VisualBrush(TopCanvas, viewBox, viewPort);
		}

		private void CreateAlphaSoftMask()
		{
		}

		private void CreateLuminositySoftMask()
		{
			Canvas canvas = CreateCanvas(TopCanvas);

			// Groups sharing an SMaskId share this name; the resource cache then keeps the first
			// stored image and only links it again.
			m_imageName = "LuminositySMask_ID_" + PdfGroup.SMaskId.ToString();

			XpsImageType type;
			BitmapEncoder encoder = CreateLuminosityBitmap(canvas, out type);
			_documentExporter.Resources.AddImage(_documentExporter.FixedPageWriter,
				m_imageName,
				type,
				encoder);
		}

		private Canvas CreateCanvas(Markup.Canvas inCanvas)
		{
			MemoryStream memoryStream = new MemoryStream();
			XmlWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

			// The page dictionary is attached only while writing, so resource references can
			// resolve during serialization, and is detached right after.
			inCanvas.ResourceDictionary = _documentExporter.PageDictionary;
			inCanvas.Add(_documentExporter.Resources, xmlWriter);
			inCanvas.ResourceDictionary = null;

			xmlWriter.Flush();

			memoryStream.Seek(0, SeekOrigin.Begin);
			ParserContext context = new ParserContext();
			// Maps the default and x prefixes to the WPF XAML namespaces so XamlReader can build
			// WPF elements from the markup.
			context.XmlnsDictionary.Add("", @"http://schemas.microsoft.com/winfx/2006/xaml/presentation");
			context.XmlnsDictionary.Add(@"x", @"http://schemas.microsoft.com/winfx/2006/xaml");
			// Pack URIs carry the package URI as their authority with '/' replaced by ',', so
			// relative resource URIs in the markup resolve inside the package.
			context.BaseUri = new Uri(@"pack://" + _documentExporter.PackageUri.AbsoluteUri.Replace('/', ',') + @"/");

			Canvas canvas = XamlReader.Load(memoryStream, context) as Canvas;

			// Moves the box's top-left corner to (0,0) so rendering starts at the box, not at the
			// page origin.
			canvas.RenderTransform = new TranslateTransform(-BBox.X, -BBox.Y);

			xmlWriter.Close();

			return canvas;
		}

		private byte[] CreateBitmapData(Canvas canvas)
		{
			// Layout must be measured, arranged and updated before Render, or the canvas may
			// render with no size.
			canvas.Measure(BBox.Size);
			canvas.Arrange(new Rect(new Point(), BBox.Size));
		
			canvas.UpdateLayout();

			// Rendering the box at ImageDpi gives about ImageWidth x ImageHeight pixels, because
			// the DPI was derived from the same box.
			RenderTargetBitmap bitmap = new RenderTargetBitmap(ImageWidth, ImageHeight, (double)ImageDpi, (double)ImageDpi, PixelFormats.Pbgra32);

			bitmap.Render(canvas);

			bitmap.Freeze();

			// Pbgra32 has 4 bytes per pixel in B, G, R, A order, so a row holds exactly PixelWidth
			// * 4 bytes.
			int stride = bitmap.PixelWidth * 4;
			int size = stride * bitmap.PixelHeight;

			byte[] pixels = new byte[size];
			bitmap.CopyPixels(pixels, stride, 0);
			return pixels;
		}

		private BitmapEncoder CreateLuminosityBitmap(System.Windows.Controls.Canvas canvas, out XpsImageType outImageType)
		{
			byte[] pixels = CreateBitmapData(canvas);

			if (PdfGroup.BackdropColor.ColorSpace.ColorSpaceType != ColorSpaceType.DeviceRGB)
			{
				PdfGroup.BackdropColor.ColorSpace.ColorSpaceType = ColorSpaceType.DeviceRGB;
			}

			if (PdfGroup.BackdropColor.ColorSpace.ColorSpaceType != ColorSpaceType.DeviceRGB)
			{
				throw new InvalidOperationException("Cannot convert mask backdrop color to RGB");
			}

			double[] bC = PdfGroup.BackdropColor.Channels;
			// Precomputes the backdrop's share on a 0 to 255 scale: with Alpha 0.5 and a white
			// backdrop, each channel adds 127.5.
			double r = bC[0] * (1.0f - BlendInfo.Alpha) * 255.0f;
			double g = bC[1] * (1.0f - BlendInfo.Alpha) * 255.0f;
			double b = bC[2] * (1.0f - BlendInfo.Alpha) * 255.0f;

			byte[] newPixels = new byte[pixels.Length];

			for (int i = 0; i < pixels.Length; i += 4)
			{
				// Mixes each rendered channel with the backdrop: a red value of 200 at Alpha 0.5
				// gives 100 + 127.5 = 227.5, stored as 228 after rounding.
				double r2 = (pixels[i + 2] * BlendInfo.Alpha) + r;
				double g2 = (pixels[i + 1] * BlendInfo.Alpha) + g;
				double b2 = (pixels[i + 0] * BlendInfo.Alpha) + b;

				newPixels[i + 0] = (byte)(b2 + 0.5);
				newPixels[i + 1] = (byte)(g2 + 0.5);
				newPixels[i + 2] = (byte)(r2 + 0.5);

				// The alpha byte carries the pixel's luminance, weighting red, green and blue by
				// 0.3, 0.59 and 0.11, so brightness becomes mask opacity.
				newPixels[i + 3] = (byte)(0.3 * r2 + 0.59 * g2 + 0.11 * b2 + 0.5);
			}

			BitmapSource source = BitmapSource.Create(ImageWidth, ImageHeight, (double)ImageDpi, (double)ImageDpi,
				PixelFormats.Pbgra32, null, newPixels, ImageWidth * 4);

			source.Freeze();

			// PNG keeps the alpha channel that holds the mask, and the caller is told the matching
			// XPS image type.
			BitmapEncoder encoder = new PngBitmapEncoder();
			outImageType = XpsImageType.PngImageType;

			encoder.Frames.Add(BitmapFrame.Create(source));

			return encoder;
		}

		/// <summary>
		/// Writes a bitmap to a PNG file named with the given prefix and the group's SMaskId.
		/// </summary>
		private void DumpBitmap(BitmapSource inBitmap, string inFileName)
		{
			BitmapEncoder encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(inBitmap));

			string path = inFileName + "_" + PdfGroup.SMaskId.ToString() + ".png";

			System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
			encoder.Save(fileStream);
			fileStream.Close();
		}
	}
}
