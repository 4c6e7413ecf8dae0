/*
 * Turns one source bitmap and its image transform into an encoded image stream. The constructor
 * keeps the style, the bitmap, its own copy of the image matrix and the page matrix. Write then
 * either encodes the bitmap as it is or, when a clip, rotation, shear or scale mismatch needs it,
 * redraws it through WPF into a RenderTargetBitmap sized to the transformed bounds and encodes
 * that. CreateEncoder chooses PNG or JPEG from the mask flag and whether the matrix is identity.
 * Dispose releases the matrix copy that Write reads, so Write must run before Dispose.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Internal.Exporters
{
	internal sealed class TranformedImage : System.IDisposable
	{
		/// <summary>
		/// Separate XTransform built in the constructor from inMatrix; this object owns it and
		/// disposes it in Dispose.
		/// </summary>
		private WebAlvetor.ABCpdf10.XTransform mMatrix;
		/// <summary>
		/// Stored by reference and never disposed here; Write uses it only to map the style clip
		/// into the same space as the transformed image bounds.
		/// </summary>
		private WebAlvetor.ABCpdf10.XTransform mPageMatrix;
		private Style mStyle;
		private BitmapSource mBitmap;
		private BitmapSource mRenderedBitmap;
		private bool mIsMask;
		/// <summary>
		/// When set, the image matrix is expected to have a negative M22, and the output is
		/// mirrored vertically so that rows come out top-down.
		/// </summary>
		private bool mFlipHeight;

		public TranformedImage(Style inStyle, BitmapSource inBitmap, WebAlvetor.ABCpdf10.XTransform inMatrix, WebAlvetor.ABCpdf10.XTransform inPageMatrix, bool isMask, bool flipHeight)
		{
			mStyle = inStyle;
			mMatrix = new WebAlvetor.ABCpdf10.XTransform();
			mMatrix.SetTransform(inMatrix);
			mPageMatrix = inPageMatrix;
			mBitmap = inBitmap;
			mIsMask = isMask;
			mFlipHeight = flipHeight;
		}

		/// <summary>
		/// Width and Height report the source pixel size, not the size of any rendered output.
		/// </summary>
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

		public bool UsePngEncoder
		{
			get
			{
				// Masks and any non-identity transform get lossless PNG, which also keeps the
				// transparent areas a re-render can leave around the image.
				return mIsMask || !IsIdentity;
			}
		}

		public BitmapEncoder CreateEncoder()
		{
			if (UsePngEncoder) return new PngBitmapEncoder();
			return new JpegBitmapEncoder()
			{
				QualityLevel = 50,
			};
		}

		public void Write(IEmbeddedImage inImage, Stream inStream)
		{
			BitmapEncoder encoder = CreateEncoder();
			double[] e = mMatrix.Elements;
			MatrixTransform transform = new MatrixTransform(e[0], e[1], e[2], e[3], e[4], e[5]);

			// Axis-aligned box around the transformed image rectangle; for example, a 100x50 image
			// rotated 90 degrees gives a 50x100 box whose Left or Top may be negative.
			System.Windows.Rect size = transform.TransformBounds(new System.Windows.Rect(0, 0, mBitmap.PixelWidth, mBitmap.PixelHeight));
			PathGeometry clip = null;
			if (mStyle.Clip != null)
			{
				clip = mStyle.Clip.TransformedGeometry(mPageMatrix);
				clip.FillRule = FillRule.Nonzero;
				// The clip is dropped when it fully contains the box, because it would hide
				// nothing, and also when containment cannot be calculated.
				var containsWithDetail = clip.FillContainsWithDetail(new RectangleGeometry(size));
				if (containsWithDetail == IntersectionDetail.NotCalculated || containsWithDetail == IntersectionDetail.FullyContains)
				{
					clip = null;
				}
			}
			// Re-rendering is skipped only with no clip, no rotation or shear, and a scale the
			// source pixels already match: exactly 1 and plus or minus 1 (by flip) for
			// transformed-resolution images, or any positive M11 with an M22 sign that fits the
			// flip otherwise.
			if (clip != null || transform.Value.M12 != 0 || transform.Value.M21 != 0 || !((inImage.UsesTransformedResolution && transform.Value.M11 == 1 && transform.Value.M22 == (mFlipHeight ? -1 : 1)) || (!inImage.UsesTransformedResolution && transform.Value.M11 > 0 && (mFlipHeight ? transform.Value.M22 < 0 : transform.Value.M22 > 0))))
			{
				// RenderTargetBitmap draws from the origin, so the box is moved to (0,0). With a
				// flip and a clip this is also done at the origin, so that the clip gets mirrored
				// as well.
				if (size.Left != 0.0 || size.Top != 0.0 || (mFlipHeight && clip != null))
				{
					Matrix matrix = transform.Matrix;
					matrix.Translate(-size.Left, -size.Top);
					transform.Matrix = matrix;
					if (clip != null)
					{
						using (var clippingTransfrom = new XTransform(1, 0, 0, 1, -size.Left, -size.Top))
						{
							if (mFlipHeight)
							{
								// Adds a vertical mirror across size.Height to the clip shift, so
								// the clip lines up with the flipped image drawn below.
								clippingTransfrom.Multiply(1, 0, 0, -1, 0, size.Height);
							}
							clip = RenderUtils.GeometryProxy.TransformedGeometry(clip, clippingTransfrom);
						}
					}
					size.Offset(-size.Left, -size.Top);
				}
				if (mFlipHeight)
				{
					Matrix matrix = transform.Matrix;
					// Matrix.Scale and Translate apply after the existing transform, so each y
					// becomes size.Height minus y; with height 100, y 20 maps to 80.
					matrix.Scale(1, -1);
					matrix.Translate(0, size.Height);
					transform.Matrix = matrix;
				}
				double width = size.Width;
				double height = size.Height;

				// Sizes the output so it keeps the source resolution and does not resample to the
				// smaller transformed box.
				if (!inImage.UsesTransformedResolution)
				{
					double sizei;
					Matrix matrix = transform.Matrix;
					// Squared lengths of where the unit x and y vectors land. The first threshold
					// is the square of the second, so both tests agree on what counts as zero
					// length.
					double hm11 = matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12;
					double hm21 = matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22;
					if (hm11 > 4.930380657631324e-32 || hm21 > 4.930380657631324e-32)
					{
						if (!(hm21 > 4.930380657631324e-32))
						{
							// Only the x axis has length here, and only shrinking is undone: a 200
							// px wide image drawn at 0.5 gives a 100 wide box, and width becomes
							// 100 / 0.5 = 200.
							sizei = Math.Sqrt(hm11);
							if (sizei < 1) width /= sizei;
						}
						else if (!(hm11 > 4.930380657631324e-32))
						{
							sizei = Math.Sqrt(hm21);
							if (sizei < 1) height /= sizei;
						}
						else
						{
							double hx11 = Math.Sqrt(hm11);
							double hx22 = Math.Sqrt(hm21);
							double m1a = Math.Abs(matrix.M11);
							double m2a = Math.Abs(matrix.M12);
							// Weighted mix of the inverse axis scales. For M11 = 2 and M12 = 0,
							// the factor is (2/2)/2 = 0.5, so a 400-wide box goes back to 200
							// source pixels.
							if (m1a > 2.220446049250313e-16 || m2a > 2.220446049250313e-16) width *= (m1a / hx11 + m2a / hx22) / (m1a + m2a);
							m1a = Math.Abs(matrix.M21);
							m2a = Math.Abs(matrix.M22);
							if (m1a > 2.220446049250313e-16 || m2a > 2.220446049250313e-16) height *= (m1a / hx11 + m2a / hx22) / (m1a + m2a);
						}
					}
				}

				// Values below 1.5, and NaN, give 1 pixel, and huge values clamp to int.MaxValue.
				// Math.Round rounds halves to even by default, so 2.5 gives 2.
				int widthi = !(width >= 1.5) ? 1 : (width >= (int.MaxValue + 0.5) ? int.MaxValue : (int)Math.Round(width));
				int heighti = !(height >= 1.5) ? 1 : (height >= (int.MaxValue + 0.5) ? int.MaxValue : (int)Math.Round(height));
				// If rounding changed the size, transform and clip are stretched by the same
				// factor, so the drawing fills the integer pixel grid exactly.
				if (widthi != size.Width || heighti != size.Height)
				{
					double scaleX = widthi / size.Width;
					double scaleY = heighti / size.Height;
					Matrix matrix = transform.Matrix;
					matrix.Scale(scaleX, scaleY);
					transform.Matrix = matrix;
					if (clip != null)
					{
						using (var clippingTransform = new XTransform(scaleX, 0, 0, scaleY, 0, 0))
						{
							clip = RenderUtils.GeometryProxy.TransformedGeometry(clip, clippingTransform);
						}
					}
				}
				DrawingVisual visual = new DrawingVisual();
				using (DrawingContext context = visual.RenderOpen())
				{
					// A transparent rectangle over the whole box makes the visual start at the
					// origin and leaves uncovered or clipped-away areas transparent.
					context.DrawRectangle(new SolidColorBrush(Colors.Transparent), null, size);
					// The clip is pushed before the transform, so it is read in output coordinates
					// and only the image goes through the matrix.
					if (clip != null) context.PushClip(clip);
					context.PushTransform(transform);
					context.DrawImage(mBitmap, new System.Windows.Rect(0, 0, mBitmap.PixelWidth, mBitmap.PixelHeight));
					context.Pop();
					context.Close();
				}

				// At 96 DPI one WPF unit equals one pixel, so widthi by heighti pixels match the
				// box.
				RenderTargetBitmap newbitmap = new RenderTargetBitmap(widthi, heighti, 96, 96, PixelFormats.Default);
				newbitmap.Render(visual);
				encoder.Frames.Add(BitmapFrame.Create(newbitmap));
				mRenderedBitmap = newbitmap;
			}
			else
			{
				// The bitmap is encoded untouched, because its pixels already match the target
				// placement.
				encoder.Frames.Add(BitmapFrame.Create(mBitmap));
				mRenderedBitmap = mBitmap;
			}
			encoder.Save(inStream);
		}

		public void Dispose()
		{
			// Sets the field to null after disposing, so a second Dispose call does nothing.
			if (mMatrix != null)
			{
				mMatrix.Dispose();
				mMatrix = null;
			}
		}
	}
}
