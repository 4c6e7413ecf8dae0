/*
 * Turns a PDF transparency group into XPS markup. Elements are collected under _topCanvas through
 * a private XpsGraphicsStack, and the group's bounds come from the exporter's current clip or from
 * the page box. For a luminosity soft mask, the canvas tree is serialised to XAML and loaded as a
 * WPF canvas. That canvas is rendered to a bitmap on an STA thread, its luminosity is turned into
 * alpha, and the result is stored as a PNG through the exporter's resources. SoftMask then returns
 * an image brush over that PNG, or a visual brush over the canvas when no image was made.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using W = System.Windows;
using System.Xml;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using WebAlvetor.ABCpdf11.Internal.Xps.Markup;
using System.Windows.Xps.Packaging;
using System.IO;
using System.Windows.Markup;
using System.Globalization;
using WebAlvetor.ABCpdf11.Exporters;
using System.Threading;

namespace WebAlvetor.ABCpdf11.Internal.Xps
{
	internal sealed class XpsTransparency : IDisposable
	{
		private XpsDocumentExporter _documentExporter = null;
		private TransparencyGroup _pdfGroup = null; // copy of the transparency group underlying this xps transparency
		private Rect _bBox; // this will be the group's bounding box

		private Markup.Canvas _topCanvas = new Markup.Canvas();
		private XpsGraphicsStack _graphicsStack = new XpsGraphicsStack();

		private string m_imageName;
		/// <summary>
		/// Static and incremented through Interlocked, so generated image names stay distinct
		/// across all instances and threads.
		/// </summary>
		private static int m_imageCounter;

		// "global" handling of bitmap sizes and resolutions (for softmasks)
		private const double _xpsDpi = 96.0;
		/// <summary>
		/// Pixel limit for mask bitmaps; a box at or above it in either dimension is scaled down by
		/// lowering the DPI.
		/// </summary>
		private const double _maxImageWidth = 256;
		private const double _maxImageHeight = 256;
		private int _imageWidth;
		private int _imageHeight;
		private int _imageDpi;

		public XpsTransparency(TransparencyGroup inGroup, XpsDocumentExporter documentExporter)
		{
			_pdfGroup = inGroup;
			_documentExporter = documentExporter;

			// Opens a level and makes _topCanvas the root clip, so Add always has a canvas to
			// append to.
			_graphicsStack.Save();
			_graphicsStack.NewClip(_topCanvas);

			SetBoundingBox();
		}

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

        private void SetBoundingBox()
        {
            if ((_documentExporter.GraphicsStack.Clip != null) && (_documentExporter.GraphicsStack.Clip.AbbreviatedClip != null))
            {
                // Tokens M, L and z are skipped, and each other token is split at commas and
                // parsed with invariant culture. A token that does not split into exactly two
                // parts throws, and one that fails to parse is dropped. "M 10,20 L 110,20 L 110,70
                // L 10,70 z" gives four points.
                string path = _documentExporter.GraphicsStack.Clip.AbbreviatedClip;
                    List<W.Point> points = new List<W.Point>(4);
                    foreach (string item in path.Split(' '))
                    {
                        if ((item != "L") && (item != "M") && (item != "z"))
                        {
                            string[] xy = item.Split(',');
                            if (xy.Length == 2)
                            {
                                NumberFormatInfo iFormat = NumberFormatInfo.InvariantInfo;
                                double x, y;
                                if (double.TryParse(xy[0], NumberStyles.Float, iFormat, out x) && double.TryParse(xy[1], NumberStyles.Float, iFormat, out y))
                                {
                                    points.Add(new W.Point(x, y));
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException("Cannot extract bbox for transparency group (cannot parse).");
                            }
                        }
                    }
                    if (points.Count != 4) throw new InvalidOperationException("Cannot extract bbox for transparency group (wrong # of pts).");

                    // Points 0 and 2 are opposite corners, so the example yields a box at (10,20)
                    // that is 100 wide and 50 high.
                    _bBox = new Rect(points[0], points[2]); // abbreviatedClip should be a 4-point rect forming the bbox
                    if (_bBox.Width <= 0 || _bBox.Height <= 0)
                    {
                        throw new InvalidOperationException("Cannot extract bbox for transparency group (wrong size).");
                    }
            }
            else
            {
                _bBox = _documentExporter.PageBox;
            }

            CalculateImageSizeFromBBox();
        }

		public void	CalculateImageSizeFromBBox()
		{
			// Below 256 in both dimensions the bitmap uses one pixel per unit at 96 DPI: a 100x50
			// box gives 100x50 pixels.
			if ((_bBox.Width < _maxImageWidth) && (_bBox.Height < _maxImageHeight))
			{
				_imageWidth = (int)Math.Ceiling(_bBox.Width);
				_imageHeight = (int)Math.Ceiling(_bBox.Height);
				_imageDpi = (int)_xpsDpi;
				return;
			}

			// Otherwise the longer side is fixed at 256 pixels and the DPI is lowered to match: a
			// 1024x512 box gives 256x128 pixels at ceil(96*256/1024) = 24 DPI.
			if (_bBox.Width > _bBox.Height)
			{
				_imageWidth = (int)Math.Ceiling(_maxImageWidth);
				_imageHeight = (int)Math.Ceiling(_imageWidth / AspectRatio);
				_imageDpi = (int)Math.Ceiling(_xpsDpi * _imageWidth / _bBox.Width);
			}
			else
			{
				_imageHeight = (int)Math.Ceiling(_maxImageHeight);
				_imageWidth = (int)Math.Ceiling(_imageHeight * AspectRatio);
				_imageDpi = (int)Math.Ceiling(_xpsDpi * _imageHeight / _bBox.Height);
			}
		}

		public void	Add(Element element)
		{
			_graphicsStack.Clip.Elements.Add(element);
		}

        public void CreateSoftMask(BlendInfo blendInfo)
        {
            if (_pdfGroup.SoftMaskLuminosity)
            {
                CreateLuminositySoftMask(blendInfo);
            }
            else
            {
                CreateAlphaSoftMask(blendInfo);
            }
        }

		public Markup.Brush SoftMask(bool useBBox)
		{
			// The source rectangle is the box size from the origin; the destination keeps that
			// size and sits either at the box location or at 0,0.
			Rect sourceRect = new Rect(0.0, 0.0, _bBox.Width, _bBox.Height);
			Rect destinationRect = new Rect(useBBox ? _bBox.Location : new W.Point(), _bBox.Size);
			if (m_imageName != null)
			{
				return new Markup.ImageBrush(m_imageName, sourceRect, destinationRect);
			}
			else
			{
				return new Markup.VisualBrush(TopCanvas, sourceRect, destinationRect);
			}
		}

		#region CreateSoftMask

        private void CreateAlphaSoftMask(BlendInfo blendInfo)
        {
        }

        [System.Security.SecuritySafeCritical]
        private void CreateLuminositySoftMask(BlendInfo blendInfo)
        {
            byte[][] bitmapData = new byte[1][];
            // The one-element array lets the worker thread hand back its bitmap; Join blocks until
            // rendering has finished.
            if ((System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA))
            {
                // WPF rendering needs an STA thread
                System.Threading.Thread thread = new System.Threading.Thread(CreateTopCanvasBitmapData);
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start(bitmapData);
                thread.Join();
            }
            else
            {
			    CreateTopCanvasBitmapData(bitmapData);
            }

			//	copy SoftMask backdrop color
			ColorSpace backdropColorSpace = _pdfGroup.BackdropColor.ColorSpace;
			// The backdrop components are later read as R, G, B, so the color space is switched to
			// DeviceRGB; if its type is still different afterwards, this throws.
			if (backdropColorSpace.ColorSpaceType != WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceRGB)
			{
				backdropColorSpace.ColorSpaceType = WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceRGB;
				if (backdropColorSpace.ColorSpaceType != WebAlvetor.ABCpdf11.Objects.ColorSpaceType.DeviceRGB)
				{
					throw new InvalidOperationException("Cannot convert mask backdrop color to RGB.");
				}
			}

			//	convert the luminosity info to alpha
			byte[] bmpData = bitmapData[0];
			ConvertLuminosityToAlpha(bmpData, blendInfo.Alpha, _pdfGroup.BackdropColor.Components);

			//	create image source from bitmap data
			BitmapSource bmpsrcOpacityMask = BitmapSource.Create(ImageWidth, ImageHeight,
				ImageDpi, ImageDpi, PixelFormats.Pbgra32,
				null, bmpData, ImageWidth * 4);

			bmpsrcOpacityMask.Freeze();

			//	create an opacity image masking for the given XpsGroup (as copy in this class)
			PngBitmapEncoder pngbeOpacityMask = new PngBitmapEncoder();
			pngbeOpacityMask.Frames.Add(BitmapFrame.Create(bmpsrcOpacityMask));
			// The name comes from the soft mask ID plus a running number, so each rendered mask
			// gets its own image part.
			m_imageName = "LuminositySMask_ID_" + _pdfGroup.SoftMaskID.ToString() + "_" + Interlocked.Increment(ref m_imageCounter).ToString(CultureInfo.InvariantCulture);

			// Goes into the document resources under m_imageName, which also links the image to
			// the current page.
			_documentExporter.Resources.AddImage(_documentExporter.FixedPageWriter, m_imageName, XpsImageType.PngImageType, pngbeOpacityMask);
		}

		/// <summary>
		/// Works on any bitmap: it converts the bitmap to Pbgra32 if needed and copies the pixels
		/// with stride width * 4. It then sets alpha from luminosity using an alpha of 1, and
		/// returns the format and stride through the out parameters.
		/// </summary>
		public static byte[] CreateLuminosityToAlphaBitmapData(BitmapSource bmpSource, out PixelFormat outPixelFormat, out int outStride)
		{
			//	convert the source to bgra32
			if (bmpSource.Format != PixelFormats.Pbgra32)
			{
				bmpSource = new FormatConvertedBitmap(bmpSource, PixelFormats.Pbgra32, null, 0);
			}

			//	extract bmp data
			outPixelFormat = PixelFormats.Pbgra32;
			int stride = bmpSource.PixelWidth * 4;
			outStride = stride;
			int length = stride * bmpSource.PixelHeight;
			byte[] order = new byte[length];
			bmpSource.CopyPixels(order, stride, 0);

			//	convert to alpha
			ConvertLuminosityToAlpha(order, 1.0, null);

			return order;
		}

		private System.Windows.Controls.Canvas CreateCanvas(Markup.Canvas inCanvas)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (XmlWriter lambdaXmlWriter = XmlWriter.Create(ms))
				{
					// Serialises the markup canvas to XAML in memory, resolving resources through
					// the exporter's page dictionary.
					inCanvas.Add(_documentExporter.Resources, lambdaXmlWriter, _documentExporter.PageDictionary);
				}

				ms.Seek(0, SeekOrigin.Begin);	// this line is tremendously important. The canvas has start and end elements, but nothing can be read from the stream if the next read doesn't start at the beginning of the stream!

				ParserContext lambdaParserContext = new ParserContext();
				lambdaParserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
				lambdaParserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
				// Builds a pack URI with the package URI's slashes turned into commas, so relative
				// part URIs in the markup resolve inside the package.
				lambdaParserContext.BaseUri = new Uri("pack://" + _documentExporter.PackageUri.AbsoluteUri.Replace('/', ',') + "/");

				System.Windows.Controls.Canvas lambdaRenderCanvas = (System.Windows.Controls.Canvas)XamlReader.Load(ms, lambdaParserContext);
				// Shifts the content so the box's top-left corner lands at 0,0 in the rendered
				// bitmap.
				lambdaRenderCanvas.RenderTransform = new System.Windows.Media.TranslateTransform(-_bBox.X, -_bBox.Y);

				return lambdaRenderCanvas;
			}
		}

		private void CreateTopCanvasBitmapData(object obj)
		{
			byte[][] arr = (byte[][])obj;

			System.Windows.Controls.Canvas rdrCanvas = CreateCanvas(TopCanvas);
			Uri fontUri = null;
			foreach (W.UIElement element in rdrCanvas.Children)
			{
				System.Windows.Documents.Glyphs glyphs = element as System.Windows.Documents.Glyphs;
				// Glyphs that use a font under /Resources are pointed at arial.ttf instead; the
				// path is resolved once and reused for later glyphs.
				if (glyphs != null && glyphs.FontUri.ToString().Contains("/Resources"))
				{
					if (fontUri == null)
					{
						string fontpath = SafeUtils.Environment_GetFolderPath(System.Environment.SpecialFolder.Fonts);
						if (fontpath != null) fontpath = System.IO.Path.Combine(fontpath, @"arial.ttf");
						// The length test catches an empty folder path, where Combine yields just
						// the file name; in that case it tries the Windows folder's Fonts
						// subfolder, then a fixed path.
						if (fontpath == null || (fontpath.Length <= "arial.ttf".Length))
						{
							fontpath = SafeUtils.Environment_GetFolderPath(System.Environment.SpecialFolder.Windows);
							if (fontpath != null) fontpath = System.IO.Path.Combine(fontpath, @"Fonts");
							if (fontpath == null || (fontpath.Length <= "Fonts".Length)) // failing that supportive default
								fontpath = @"C:\Windows\Fonts\arial.ttf";
							else
								fontpath = System.IO.Path.Combine(fontpath, @"arial.ttf");
						}
						fontUri = new Uri(fontpath);
					}
					glyphs.FontUri = fontUri;
				}
			}

			// Layout happens at the box size in 96-per-inch units, and rendering at ImageDpi fits
			// that area into the pixel size: 1024 units at 24 DPI give 256 pixels.
			rdrCanvas.Measure(_bBox.Size);
			rdrCanvas.Arrange(new W.Rect(default(W.Point), _bBox.Size));
			rdrCanvas.UpdateLayout();

            RenderTargetBitmap bmp = new RenderTargetBitmap(ImageWidth, ImageHeight, ImageDpi, ImageDpi, PixelFormats.Pbgra32);
            bmp.Render(rdrCanvas);
            bmp.Freeze();

			// Copy bmp data
			int stride = ImageWidth * 4;			// bgra32: 4 bytes per pixel
			int length = stride * ImageHeight;
			byte[] bmpData = new byte[length];
			bmp.CopyPixels(bmpData, stride, 0);
			// The result goes back through the shared array because the thread start delegate
			// cannot return a value.
			arr[0] = bmpData;
        }

		/// <summary>
		/// Converts luminosity data to pre-multipled coded alpha data in the given bitmap data array.
		/// If a non-null backdrop color and non-zero alpha is passed, this'll calculate the actual alpha * color value needed.
		/// </summary>
		/// <param name="bmpData">Bitmap data to be converted.</param>
		/// <param name="alpha">Alpha multiplier.</param>
		/// <param name="backdropColors">Non-null color components to be multiplied with (1-alpha).</param>
		private static void ConvertLuminosityToAlpha(byte[] bmpData, double alpha, double[] backdropColors)
		{
			// With alpha exactly 1, only byte 3 changes, and backdropColors is ignored; bytes are
			// ordered B, G, R, A. It becomes 0.30R + 0.59G + 0.11B, rounded, so white gives 255
			// and black gives 0.
			if (alpha == 1.0)
			{
				// coded alpha is the weighted luminosity of R, G and B
				for (int i = 0; i < bmpData.Length; i += 4)
				{
					bmpData[i + 3] = (byte)(0.30 * bmpData[i + 2] + 0.59 * bmpData[i + 1] + 0.11 * bmpData[i + 0] + 0.5);
				}
			}
			else
			{
				// Otherwise each channel becomes c * alpha + backdrop * (1 - alpha) * 255, with
				// backdrop components clamped to 0..1, or zero when null. With alpha 0.5, a white
				// backdrop and R = 0, R becomes 127.5 and is stored as 128.
				double r0 = 0, g0 = 0, b0 = 0;
				if (backdropColors != null)
				{
					r0 = backdropColors[0];
					if (r0 < 0) r0 = 0; else if (r0 > 1) r0 = 1;
					g0 = backdropColors[1];
					if (g0 < 0) g0 = 0; else if (g0 > 1) g0 = 1;
					b0 = backdropColors[2];
					if (b0 < 0) b0 = 0; else if (b0 > 1) b0 = 1;
				}
				r0 = r0 * (1.0 - alpha) * 255;
				g0 = g0 * (1.0 - alpha) * 255;
				b0 = b0 * (1.0 - alpha) * 255;

				for (int i = 0; i < bmpData.Length; i += 4)
				{
					double R = bmpData[i + 2] * alpha + r0;
					double G = bmpData[i + 1] * alpha + g0;
					double B = bmpData[i + 0] * alpha + b0;
					bmpData[i + 0] = (byte)(B + 0.5);
					bmpData[i + 1] = (byte)(G + 0.5);
					bmpData[i + 2] = (byte)(R + 0.5);
					// Alpha is the luminosity of the blended values, not of the original pixel.
					bmpData[i + 3] = (byte)(0.30 * R + 0.59 * G + 0.11 * B + 0.5);	//	Gets converted to coded alpha
				}
			}
		}

		#endregion

		public Markup.Path	TopPath
		{
			get
			{
				Markup.Canvas top = TopCanvas;
				// Descends while each canvas has exactly one child and returns the Path found at
				// the bottom; a branching or empty canvas, or a leaf that is not a Path, gives
				// null.
				while (top.Elements.Count == 1)
				{
					Element element = top.Elements[0];
					top = element as Markup.Canvas;
					if (top == null)
					{
						return (element as Markup.Path);
					}
				}
				return null;
			}
		}

		public Markup.Canvas TopCanvas { get { return _topCanvas; } }
		public TransparencyGroup PdfGroup { get { return _pdfGroup; } }
		public XpsGraphicsStack GraphicsStack { get { return _graphicsStack; } }
		public Rect BBox { get { return _bBox; } }
		public double AspectRatio { get { return _bBox.Width / _bBox.Height; } }

		public int ImageWidth { get { return _imageWidth; } }
		public int ImageHeight { get { return _imageHeight; } }
		public int ImageDpi { get { return _imageDpi; } }
	}
}
