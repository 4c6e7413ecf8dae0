/*
 * Turns page bitmaps and vector paths into embeddable images, and shares identical ones through
 * ImageCache. ImageObject hashes an image's pixels together with the linear part of its transform,
 * then looks the hash up in the cache. On a miss it calls the supplied CreateMethod and stores the
 * result. Placement, alpha and blend mode are packed into an info string, which DecodeInfo turns
 * back into a matrix and bounding rectangle. TransformedImage encodes a bitmap to a stream: it
 * passes the bitmap through unchanged when the transform only scales or flips it, and otherwise
 * re-renders it through WPF with the transform and any clip applied.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters {

	internal sealed class ImageCache
	{
		/// <summary>
		/// Factory that ImageObject calls on a cache miss; its result is stored under the given
		/// hash.
		/// </summary>
		public delegate IEmbeddedImage CreateMethod(BitmapSource inBitmap, string inHash, Style inStyle, XTransform inMatrix, bool isTransparent);

		private Dictionary<string, IEmbeddedImage>	mImageCache				= new Dictionary<string, IEmbeddedImage>();

		/// <summary>
		/// Returns null when no image is stored under the hash.
		/// </summary>
		public IEmbeddedImage Get(string inHash)
		{
			IEmbeddedImage image;
			mImageCache.TryGetValue(inHash, out image);
			return image;
		}

		/// <summary>
		/// Dictionary.Add throws on a hash that is already present, so ImageObject checks Get
		/// first.
		/// </summary>
		public void Add(string inHash, IEmbeddedImage inImage)
		{
			mImageCache.Add(inHash, inImage);
		}

		/// <summary>
		/// Disposes every cached image before emptying the cache, including images already handed
		/// out.
		/// </summary>
		public void Clear()
		{
			foreach (IEmbeddedImage image in mImageCache.Values)
			{
				image.Dispose();
			}
			mImageCache.Clear();
		}
	}

	/// <summary>
	/// Holds its own copy of the image transform, which Dispose releases. The page matrix is only
	/// referenced, and it is used to place the clip.
	/// </summary>
	internal sealed class TransformedImage : IDisposable
	{
		private XTransform		mMatrix;
		private XTransform		mPageMatrix;
		private Style			mStyle;
		private BitmapSource	mBitmap;
		private BitmapSource	mRenderedBitmap;
		private bool			mIsMask;
		private bool			mFlipHeight;

		public TransformedImage(Style inStyle, BitmapSource inBitmap, XTransform inMatrix, XTransform inPageMatrix, bool isMask, bool flipHeight)
		{
			mStyle = inStyle;
			mMatrix = new XTransform();
			mMatrix.SetTransform(inMatrix);
			mPageMatrix = inPageMatrix;
			mBitmap = inBitmap;
			mIsMask = isMask;
			mFlipHeight = flipHeight;
		}

		public double Width
		{
			get { return mBitmap.PixelWidth; }
		}
		public double Height
		{
			get { return mBitmap.PixelHeight; }
		}

		public bool IsIdentity
		{
			get { return mMatrix.Matrix.IsIdentity; }
		}

		/// <summary>
		/// Masks and any non-identity transform use PNG, which keeps transparency. Plain placements
		/// use JPEG at quality 50, which has no alpha channel.
		/// </summary>
		public bool UsePngEncoder
		{
			get { return mIsMask || !IsIdentity; }
		}

		public BitmapEncoder CreateEncoder()
		{
			if (UsePngEncoder)
			{
				return new PngBitmapEncoder();
			}
			else
			{
				return new JpegBitmapEncoder { QualityLevel = 50 };
			}
		}

		/// <summary>
		/// Encodes into inStream, and keeps whichever bitmap was encoded in mRenderedBitmap.
		/// </summary>
		public void Write(IEmbeddedImage inImage, Stream inStream)
		{
			BitmapEncoder encoder = CreateEncoder();
			double[] elements = mMatrix.Elements;
			System.Windows.Media.MatrixTransform totalMatrix = new System.Windows.Media.MatrixTransform(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
			System.Windows.Rect outline = totalMatrix.TransformBounds(new System.Windows.Rect(0, 0, mBitmap.PixelWidth, mBitmap.PixelHeight));

			System.Windows.Media.PathGeometry clip = null;
			// A clip that fully contains the image outline, or whose containment cannot be
			// computed, has no effect and is dropped.
			if (mStyle.Clip != null)
			{
				clip = mStyle.Clip.TransformedGeometry(mPageMatrix);
				clip.FillRule = System.Windows.Media.FillRule.Nonzero;

				System.Windows.Media.IntersectionDetail id = clip.FillContainsWithDetail(new System.Windows.Media.RectangleGeometry(outline));
				if (id == System.Windows.Media.IntersectionDetail.NotCalculated || id == System.Windows.Media.IntersectionDetail.FullyContains)
				{
					clip = null;
				}
			}
			// Pass-through case: no clip, no rotation or skew, and a scale that fits the image.
			// For images using the transformed resolution the scale must be exactly 1 (with -1
			// vertically when flipping); otherwise only the signs must match. The source bitmap is
			// then encoded as is.
			if (clip == null && totalMatrix.Value.M12 == 0 && totalMatrix.Value.M21 == 0 &&
				(inImage.UsesTransformedResolution ? totalMatrix.Value.M11 == 1 && totalMatrix.Value.M22 == (mFlipHeight ? -1 : 1) : totalMatrix.Value.M11 > 0 && (mFlipHeight ? totalMatrix.Value.M22 < 0 : totalMatrix.Value.M22 > 0)))
			{
				encoder.Frames.Add(BitmapFrame.Create(mBitmap));
				mRenderedBitmap = mBitmap;
			}
			else
			{
				// Moves the outline to the origin so the render target starts at the image's
				// corner. The clip moves with it, and is flipped within the outline height when
				// the image will be flipped.
				if (outline.Left != 0 || outline.Top != 0 || (mFlipHeight && clip != null))
				{
					System.Windows.Media.Matrix m3 = totalMatrix.Matrix;
					m3.Translate(-outline.Left, -outline.Top);
					totalMatrix.Matrix = m3;
					if (clip != null)
					{
						using (XTransform m = new XTransform(1, 0, 0, 1, -outline.Left, -outline.Top))
						{
							if (mFlipHeight)
							{
								m.Multiply(1, 0, 0, -1, 0, outline.Height);
							}
							clip = RenderUtils.GeometryProxy.TransformedGeometry(clip, m);
						}
					}
					outline.Offset(-outline.Left, -outline.Top);
				}
				// Mirrors the drawing inside the outline, so y becomes height - y.
				if (mFlipHeight)
				{
					System.Windows.Media.Matrix m3 = totalMatrix.Matrix;
					m3.Scale(1, -1);
					m3.Translate(0, outline.Height);
					totalMatrix.Matrix = m3;
				}
				double reqWidth = outline.Width, reqHeight = outline.Height;
				// Picks a pixel size that keeps the source resolution instead of the outline size.
				// muSquared and mvSquared are the squared lengths of the matrix rows, tested
				// against 2.22e-16 squared. With only one row non-zero, a shrinking scale enlarges
				// that side: outline width 50 at scale 0.5 asks for 100 pixels. Otherwise each
				// side is weighted by its row: a uniform scale of 2 gives (2/2)/2 = 0.5, bringing
				// the outline back to the bitmap's size, and a pure rotation gives 1.
				if (!inImage.UsesTransformedResolution)
				{
					System.Windows.Media.Matrix m = totalMatrix.Matrix;
					double muSquared = m.M11 * m.M11 + m.M12 * m.M12;
					double mvSquared = m.M21 * m.M21 + m.M22 * m.M22;
					if (muSquared > 4.930380657631324E-32 || mvSquared > 4.930380657631324E-32)
					{
						if (mvSquared <= 4.930380657631324E-32)
						{
							double scale = Math.Sqrt(muSquared);
							if (scale < 1)
							{
								reqWidth /= scale;
							}
						}
						else if (muSquared <= 4.930380657631324E-32)
						{
							double scale = Math.Sqrt(mvSquared);
							if (scale < 1)
							{
								reqHeight /= scale;
							}
						}
						else
						{
							double scale1 = Math.Sqrt(muSquared), scale2 = Math.Sqrt(mvSquared);
							double a = Math.Abs(m.M11), b = Math.Abs(m.M12);
							if (a > 2.220446049250313E-16 || b > 2.220446049250313E-16)
							{
								reqWidth = reqWidth * (a / scale1 + b / scale2) / (a + b);
							}
							a = Math.Abs(m.M21);
							b = Math.Abs(m.M22);
							if (a > 2.220446049250313E-16 || b > 2.220446049250313E-16)
							{
								reqHeight = reqHeight * (a / scale1 + b / scale2) / (a + b);
							}
						}
					}
				}
				// Sizes below 1.5, or NaN, become 1 pixel, and sizes past the int range are
				// capped; 99.6 rounds to 100.
				int width = !(reqWidth >= 1.5) ? 1 : (reqWidth >= 2147483647.5 ? int.MaxValue : (int)Math.Round(reqWidth));
				int height = !(reqHeight >= 1.5) ? 1 : (reqHeight >= 2147483647.5 ? int.MaxValue : (int)Math.Round(reqHeight));
				// When the pixel size differs from the outline, the transform and the clip are
				// scaled by the same ratios, so the image fills the target exactly.
				if (width != outline.Width || height != outline.Height)
				{
					double scaleX = width / outline.Width, scaleY = height / outline.Height;
					System.Windows.Media.Matrix m3 = totalMatrix.Matrix;
					m3.Scale(scaleX, scaleY);
					totalMatrix.Matrix = m3;
					if (clip != null)
					{
						using (XTransform m = new XTransform(scaleX, 0, 0, scaleY, 0, 0))
						{
							clip = RenderUtils.GeometryProxy.TransformedGeometry(clip, m);
						}
					}
				}

				System.Windows.Media.DrawingVisual visual = new System.Windows.Media.DrawingVisual();
				System.Windows.Media.DrawingContext dc = visual.RenderOpen();
				// The clip is pushed before the transform, so it applies in target coordinates
				// while only the bitmap is transformed.
				dc.DrawRectangle(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent), null, outline);
				if (clip != null)
				{
					dc.PushClip(clip);
				}
				dc.PushTransform(totalMatrix);
				dc.DrawImage(mBitmap, new System.Windows.Rect(0, 0, mBitmap.PixelWidth, mBitmap.PixelHeight));
				dc.Pop();
				dc.Close();

				// At 96 DPI, one drawing unit is one pixel.
				System.Windows.Media.Imaging.RenderTargetBitmap bm = new System.Windows.Media.Imaging.RenderTargetBitmap(width, height, 96.0, 96.0, System.Windows.Media.PixelFormats.Default);
				bm.Render(visual);
				encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bm));
				mRenderedBitmap = bm;
			}
			encoder.Save(inStream);
		}

		/// <summary>
		/// Releases only the owned matrix copy; the bitmaps and the page matrix are left alone.
		/// </summary>
		public void Dispose()
		{
			if (mMatrix != null)
			{
				mMatrix.Dispose();
				mMatrix = null;
			}
		}

	}

	/// <summary>
	/// One placed image: a shared cache entry plus its own transform (image space combined with the
	/// page transform), alpha and blend mode. A CreateHash overload must run before AddBitmap,
	/// because AddBitmap reads Hash and the bitmap proxy that CreateHash sets.
	/// </summary>
	internal sealed class ImageObject : HashableObject, IDisposable
	{
		private double			mAlpha = 1;
		private uint			mId;
		private bool			mIsMask;
		private string			mName;
		private EBlendMode		mBlendMode;
		private IEmbeddedImage	mImage;
		private XTransform		mPageTransform;
		private XTransform		mMatrix;
		private XRect			mRect;
		private Style			mStyle;
		private ImageCache		mCache;
		private RenderUtils.BitmapProxy mBitmapProxy;

		#region Constructor and dispose

		public ImageObject(Style inStyle,XTransform inPageTransform, uint inId, ImageCache inCache)
		{
			mPageTransform = inPageTransform;
			mStyle = inStyle;
			mId = inId;
			mCache = inCache;
		}

		/// <summary>
		/// The page transform is not disposed here.
		/// </summary>
		public void Dispose()
		{
			if (mRect != null)
			{
				mRect.Dispose();
				mRect = null;
			}
			if (mMatrix != null)
			{
				mMatrix.Dispose();
				mMatrix = null;
			}
		}
		#endregion

		public void CreateHash(PdfBitmap inBitmap)
		{
			mBitmapProxy = new RenderUtils.BitmapProxy(inBitmap);
			Hash = MakeHash(inBitmap.Scan().Buff, inBitmap.Transform.Transform);
		}

		public void CreateHash(PdfRenderedBitmap inBitmap)
		{
			mBitmapProxy = new RenderUtils.BitmapProxy(inBitmap);
			Hash = MakeHash(inBitmap.ScanInfo.Buff, inBitmap.Transform.Transform);
		}

		/// <summary>
		/// Only the first four matrix elements are hashed, leaving out the translation, so the same
		/// image drawn at another position shares one cache entry.
		/// </summary>
		private string MakeHash(byte[] inBuff, XTransform inMatrix)
		{
			string imgHash = MakeHash(inBuff);
			double[] elements = inMatrix.Elements;
			return MakeHash(string.Format("Image: {0}, Matrix: {1}, {2}, {3}, {4}",
				imgHash, TextUtils.MakeString(elements[0]), TextUtils.MakeString(elements[1]), TextUtils.MakeString(elements[2]), TextUtils.MakeString(elements[3])));
		}


		/// <summary>
		/// The first call finds or creates the shared image. Once mImage is set, later calls only
		/// refresh placement, alpha and blend mode.
		/// </summary>
		public string AddBitmap(PdfBitmap inBitmap, ImageCache.CreateMethod inCreateImageCB)
		{
			if (mImage != null)
			{
				return CreateInfo(inBitmap);
			}

			mName = inBitmap.Name;
			mIsMask = inBitmap.IsMask;
			CreateMatrix(inBitmap.Transform.Transform);
			mImage = mCache.Get(Hash);
			if (mImage == null)
			{
				mImage = inCreateImageCB(mBitmapProxy.Bitmap, Hash, mStyle, mMatrix, mIsMask);
				mCache.Add(Hash, mImage);
			}
			mAlpha = inBitmap.Alpha;
			mBlendMode = mStyle.Transparency.BlendMode;
			return CreateInfo();
		}

		public string CreateInfo(PdfBitmap inBitmap)
		{
			CreateMatrix(inBitmap.Transform.Transform);
			mAlpha = inBitmap.Alpha;
			mBlendMode = mStyle.Transparency.BlendMode;
			return CreateInfo();
		}

		/// <summary>
		/// Same as the PdfBitmap overload, except that alpha comes from the style's transparency
		/// and the mask flag is left unchanged.
		/// </summary>
		public string AddBitmap(PdfRenderedBitmap inBitmap, ImageCache.CreateMethod inCreateImageCB)
		{
			if (mImage != null)
			{
				return CreateInfo(inBitmap);
			}

			mName = inBitmap.Name;
			CreateMatrix(inBitmap.Transform.Transform);
			mImage = mCache.Get(Hash);
			if (mImage == null)
			{
				mImage = inCreateImageCB(mBitmapProxy.Bitmap, Hash, mStyle, mMatrix, mIsMask);
				mCache.Add(Hash, mImage);
			}
			mAlpha = mStyle.Transparency.Alpha;
			mBlendMode = mStyle.Transparency.BlendMode;
			return CreateInfo();
		}

		public string CreateInfo(PdfRenderedBitmap inBitmap)
		{
			CreateMatrix(inBitmap.Transform.Transform);
			mAlpha = mStyle.Transparency.Alpha;
			mBlendMode = mStyle.Transparency.BlendMode;
			return CreateInfo();
		}

		/// <summary>
		/// Rasterises a filled and/or stroked path into a bitmap and caches it like any other
		/// image. Returns null if this object already holds an image.
		/// </summary>
		public string AddPath(PdfPath inPath, ImageCache.CreateMethod inCreateImageCB)
		{
			if (mImage != null)
			{
				return null;
			}

			GeometryInfo pathGeometry;
			PdfPath.TesselationSettings tesselationSettings = new PdfPath.TesselationSettings(PdfPath.TesselationSector.Standard, 8, 0);
			inPath.GenerateGeometry(tesselationSettings, out pathGeometry);
			mName = string.Format("__rendered_path__{0}", mId);
			RenderUtils.GeometryProxy pathGeometryProxy = new RenderUtils.GeometryProxy(pathGeometry, null);
			pathGeometryProxy.SetFillRule(pathGeometry.EvenOdd ? System.Windows.Media.FillRule.EvenOdd : System.Windows.Media.FillRule.Nonzero);
			Style style = mStyle;
			System.Windows.Media.Brush fill = null;
			System.Windows.Media.Pen outline = null;
			RenderUtils.BitmapProxy pt;
			if (inPath.Fill != null)
			{
				if (inPath.Fill.BrushType == PdfBrushType.Pattern)
				{
					pt = new RenderUtils.BitmapProxy(inPath.Fill.Pattern);
					fill = new System.Windows.Media.ImageBrush(pt.Bitmap);
				}
				else
				{
					fill = new System.Windows.Media.SolidColorBrush(style.Fill);
				}
				fill.Opacity = inPath.Alpha;
			}
			if (inPath.Stroke != null)
			{
				System.Windows.Media.Brush stroke = null;
				if (inPath.Stroke.BrushType == PdfBrushType.Pattern)
				{
					pt = new RenderUtils.BitmapProxy(inPath.Stroke.Pattern);
					stroke = new System.Windows.Media.ImageBrush(pt.Bitmap);
				}
				else
				{
					stroke = new System.Windows.Media.SolidColorBrush(style.Stroke);
				}
				stroke.Opacity = inPath.Alpha;
				outline = RenderUtils.BrushProxy.CreatePen(stroke, inPath.StrokeInfo);
			}
			// Widening by the pen makes the bounds include the stroke width. Each side of the
			// bitmap is at least 3 pixels.
			System.Windows.Media.PathGeometry clipGeometry = outline == null ? pathGeometryProxy.Geometry : pathGeometryProxy.Geometry.GetWidenedPathGeometry(outline);
			int reqWidth = Math.Max(3, (int)Math.Ceiling(clipGeometry.Bounds.Width)), reqHeight = Math.Max(3, (int)Math.Ceiling(clipGeometry.Bounds.Height));
			double left, top;
			{
				System.Windows.Rect rectBounds = clipGeometry.Bounds;
				left = rectBounds.Left;
				top = clipGeometry.Bounds.Top;
			}
			System.Windows.Media.DrawingVisual visual = new System.Windows.Media.DrawingVisual();
			System.Windows.Media.DrawingContext dc = visual.RenderOpen();
			dc.DrawRectangle(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent), null, new System.Windows.Rect(0, 0, reqWidth, reqHeight));
			// Shifts the path so its bounds start at the bitmap origin; the matrix below moves it
			// back to (left, top).
			dc.PushTransform(new System.Windows.Media.TranslateTransform(-left, -top));
			dc.DrawGeometry(fill, outline, pathGeometryProxy.Geometry);
			dc.Close();
			System.Windows.Media.Imaging.RenderTargetBitmap bm = new System.Windows.Media.Imaging.RenderTargetBitmap(reqWidth, reqHeight, 96.0, 96.0, System.Windows.Media.PixelFormats.Default);
			bm.Render(visual);

			// mAlpha is left unchanged because the path alpha is already in the brush opacities.
			mIsMask = true;
			using (XTransform matrix = new XTransform(1, 0, 0, 1, left, top))
			{
				if (inPath.StrokeInfo != null && !inPath.StrokeInfo.LineMatrix.IsIdentity)
				{
					matrix.Multiply(inPath.StrokeInfo.LineMatrix.Transform);
				}
				CreateMatrix(matrix);
				// The hash comes from the rendered pixels, with stride as bytes per row, together
				// with the final matrix.
				int stride = bm.Format.BitsPerPixel / 8 * bm.PixelWidth;
				byte[] bytes = new byte[stride * bm.PixelHeight];
				bm.CopyPixels(bytes, stride, 0);
				Hash = MakeHash(bytes, Matrix);
			}
			mImage = mCache.Get(Hash);
			if (mImage == null)
			{
				mImage = inCreateImageCB(bm, Hash, mStyle, mMatrix, mIsMask);
				mCache.Add(Hash, mImage);
			}
			mBlendMode = mStyle.Transparency.BlendMode;
			return CreateInfo();
		}

		/// <summary>
		/// Replaces mMatrix with a copy of inMatrix, multiplied by the page transform unless that
		/// transform is the identity.
		/// </summary>
		private void CreateMatrix(XTransform inMatrix)
		{
			mMatrix = new XTransform();
			mMatrix.SetTransform(inMatrix);
			if (!mPageTransform.Matrix.IsIdentity)
			{
				mMatrix.Multiply(mPageTransform);
			}
		}

		/// <summary>
		/// The format is matrix|alpha|blend, with spaces in the matrix text turned into
		/// underscores; DecodeInfo reverses this.
		/// </summary>
		public string CreateInfo()
		{
			string str = mMatrix.ToString().Replace(' ', '_');
			return string.Format("{0}|{1}|{2}", str, TextUtils.MakeString(mAlpha), mBlendMode.ToString());
		}

		/// <summary>
		/// Requires mImage to be set, because its size is mapped through the decoded matrix into
		/// Rect. Throws ArgumentException unless there are exactly three fields, and Enum.Parse
		/// throws on an unknown blend mode name.
		/// </summary>
		public void DecodeInfo(string inInfo)
		{
			string[] strings = inInfo.Split('|');
			if (strings.Length != 3)
				throw new ArgumentException("inInfo");

			mMatrix = new XTransform();
			mMatrix.String = strings[0].Replace('_', ' ');
			mRect = new XRect();
			mMatrix.Map(0, 0, mImage.Width, mImage.Height, mRect);
			mAlpha = TextUtils.ParseDouble(strings[1]);
			mBlendMode = (EBlendMode) (Enum.Parse(typeof(EBlendMode), strings[2]));
		}


		#region Properties
		public XRect Rect{ get { return mRect; } }
		public XTransform Matrix{ get { return mMatrix; } }
		public Style Style{ get { return mStyle; } }
		public uint Id { get { return mId; } }
		public IEmbeddedImage Image { get { return mImage; } }
		public string Name { get { return mName; } }
		public double Alpha { get { return mAlpha; } }
		public bool IsMask { get { return mIsMask; } }
		#endregion
	}
}
