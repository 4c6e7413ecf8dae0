using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WebAlvetor.ABCpdf6.Internal;

namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// A raster image read from a file or from data, with its frames (the pages of a TIFF, the
	/// frames of a GIF). Frames are numbered from 1. Decoding is done by System.Drawing.
	/// </summary>
	public class XImage : IDisposable
	{
		private byte[] mData;
		private MemoryStream mStream;
		private Image mImage;
		private FrameDimension mFrames;
		private int mFrame = 1;

		public XImage() { }

		public void SetFile(string path)
		{
			SetData(File.ReadAllBytes(path));
		}

		public void SetData(byte[] data)
		{
			Clear();
			try
			{
				mStream = new MemoryStream(data, false);
				mImage = Image.FromStream(mStream);
			}
			catch (Exception ex)
			{
				Clear();
				throw PDFException.Create("Unable to read image. " + ex.Message, ex);
			}
			mData = data;
			mFrames = new FrameDimension(mImage.FrameDimensionsList[0]);
			mFrame = 1;
		}

		public int FrameCount { get { return mImage == null ? 0 : mImage.GetFrameCount(mFrames); } }

		public int Frame
		{
			get { return mFrame; }
			set
			{
				if (value < 1 || value > FrameCount)
					throw new ArgumentOutOfRangeException(nameof(value));
				mImage.SelectActiveFrame(mFrames, value - 1);
				mFrame = value;
			}
		}

		public int Width { get { return mImage == null ? 0 : mImage.Width; } }
		public int Height { get { return mImage == null ? 0 : mImage.Height; } }

		/// <summary>Horizontal resolution in dots per inch; 72 where the image gives none.</summary>
		public double HRes { get { return Res(mImage?.HorizontalResolution ?? 0); } }
		public double VRes { get { return Res(mImage?.VerticalResolution ?? 0); } }

		public void Clear()
		{
			mImage?.Dispose();
			mStream?.Dispose();
			mImage = null;
			mStream = null;
			mData = null;
		}

		public void Dispose()
		{
			Clear();
		}

		/// <summary>
		/// The current frame as data PDFsharp can embed: a JPEG or PNG file (8 or 16 bits per sample)
		/// as it is, any other frame as PNG.
		/// </summary>
		internal byte[] GetFrameData(bool transparent)
		{
			if (mImage == null)
				throw PDFException.Create("No image is loaded");
			// PDFsharp reads a PNG of 8 or 16 bits per sample only (the bit depth is byte 24, in IHDR).
			bool asIs = FrameCount == 1 && (mImage.RawFormat.Equals(ImageFormat.Jpeg) || (transparent && mImage.RawFormat.Equals(ImageFormat.Png) && mData[24] >= 8));
			return asIs ? mData : EncodePng(mImage, transparent);
		}

		internal static byte[] EncodePng(Image image, bool transparent)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				if (transparent || !Image.IsAlphaPixelFormat(image.PixelFormat))
					image.Save(ms, ImageFormat.Png);
				else
				{
					// Without transparency the image is laid on white.
					using (Bitmap flat = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb))
					{
						using (Graphics g = Graphics.FromImage(flat))
						{
							g.Clear(Color.White);
							g.DrawImage(image, 0, 0, image.Width, image.Height);
						}
						flat.Save(ms, ImageFormat.Png);
					}
				}
				return ms.ToArray();
			}
		}

		private static double Res(float res)
		{
			return res > 0 ? res : 72.0;
		}
	}
}
