using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using PdfSharp.Pdf;
using WebAlvetor.ABCpdf6.Internal;
using WebAlvetor.ABCpdf7.Objects;
using WebAlvetor.ABCpdf12.Internal;

namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// Renders the Rect of the current page to a raster image with poppler's pdftoppm.
	/// </summary>
	public class XRendering
	{
		private readonly Doc mDoc;

		internal XRendering(Doc doc)
		{
			mDoc = doc;
		}

		public double DotsPerInch { get; set; } = 72;

		/// <summary>Whether the page's /Rotate is applied to the image.</summary>
		public bool AutoRotate { get; set; } = true;

		/// <summary>DeviceGray gives a gray image (1 bit per channel: black and white); others RGB.</summary>
		public ColorSpaceType ColorSpace { get; set; } = ColorSpaceType.NotSet;

		public int BitsPerChannel { get; set; } = 8;
		public bool AntiAliasText { get; set; } = true;
		public bool AntiAliasImages { get; set; } = true;

		/// <summary>The halftone of 1-bit images; pdftoppm always diffuses the error.</summary>
		public string DefaultHalftone { get; set; } = "ErrorDiffusion";

		public Bitmap GetBitmap()
		{
			return Prepare().GetBitmap();
		}

		/// <summary>
		/// The image in the format of the name's extension (.png, .jpg, .bmp, .gif, .tif); .emf
		/// and other names give PNG.
		/// </summary>
		public byte[] GetData(string name)
		{
			return Prepare().GetData(name);
		}

		public void Save(string path)
		{
			File.WriteAllBytes(path, GetData(path));
		}

		public void Save(string name, Stream stream)
		{
			byte[] data = GetData(name);
			stream.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Takes the document, the current page, its Rect and these settings, so that the image can
		/// be made later, independent of changes to the Doc.
		/// </summary>
		internal Job Prepare()
		{
			PdfPage page = mDoc.CurrentPage;
			if (page == null)
				throw PDFException.Create("The document has no page to render");
			XRect box = mDoc.MediaBox, rect = mDoc.Rect;
			Job job = new Job
			{
				Dpi = DotsPerInch,
				Page = mDoc.PageNumber,
				Rotate = ((page.Rotate % 360) + 360) % 360,
				AutoRotate = AutoRotate,
				Gray = ColorSpace == ColorSpaceType.DeviceGray,
				Mono = ColorSpace == ColorSpaceType.DeviceGray && BitsPerChannel == 1,
				AntiAliasText = AntiAliasText,
				AntiAliasImages = AntiAliasImages,
			};

			// pdftoppm renders the page turned by its /Rotate, so the Rect (counted from the top
			// left of the unturned page) is turned with it.
			double w = box.mR - box.mL, h = box.mT - box.mB;
			double u0 = rect.mL - box.mL, u1 = rect.mR - box.mL, v0 = box.mT - rect.mT, v1 = box.mT - rect.mB;
			double x0 = u0, x1 = u1, y0 = v0, y1 = v1;
			if (job.Rotate == 90) { x0 = h - v1; x1 = h - v0; y0 = u0; y1 = u1; }
			else if (job.Rotate == 180) { x0 = w - u1; x1 = w - u0; y0 = h - v1; y1 = h - v0; }
			else if (job.Rotate == 270) { x0 = v0; x1 = v1; y0 = w - u1; y1 = w - u0; }
			double scale = DotsPerInch / 72.0;
			job.X = (int)Math.Round(x0 * scale);
			job.Y = (int)Math.Round(y0 * scale);
			job.W = (int)Math.Round((x1 - x0) * scale);
			job.H = (int)Math.Round((y1 - y0) * scale);
			job.Pdf = mDoc.Snapshot();
			return job;
		}

		/// <summary>
		/// One page image to make with pdftoppm.
		/// </summary>
		internal sealed class Job
		{
			public byte[] Pdf;
			public int Page, Rotate, X, Y, W, H;
			public double Dpi;
			public bool AutoRotate, Gray, Mono, AntiAliasText, AntiAliasImages;

			public Bitmap GetBitmap()
			{
				using (MemoryStream ms = new MemoryStream(Png()))
				using (Image image = Image.FromStream(ms))
				{
					Bitmap bitmap = new Bitmap(image);
					bitmap.SetResolution((float)Dpi, (float)Dpi);
					return bitmap;
				}
			}

			public byte[] GetData(string name)
			{
				ImageFormat format = Format(name);
				if (format.Equals(ImageFormat.Png))
					return Png();
				using (Bitmap bitmap = GetBitmap())
				using (MemoryStream ms = new MemoryStream())
				{
					bitmap.Save(ms, format);
					return ms.ToArray();
				}
			}

			/// <summary>
			/// PNG of the Rect, turned back to the unrotated page unless AutoRotate.
			/// </summary>
			public byte[] Png()
			{
				string dir = Tools.NewTempFolder();
				try
				{
					string input = Path.Combine(dir, "page.pdf"), output = Path.Combine(dir, "page");
					File.WriteAllBytes(input, Pdf);
					string args = string.Format(CultureInfo.InvariantCulture,
						"-png -singlefile -r {0} -f {1} -l {1} -x {2} -y {3} -W {4} -H {5} -aa {6} -aaVector {7}{8} ",
						Dpi, Page, X, Y, W, H, AntiAliasText ? "yes" : "no", AntiAliasImages ? "yes" : "no",
						Mono ? " -mono" : Gray ? " -gray" : "");
					Tools.Run("pdftoppm", "poppler-utils", args + Tools.Quote(input) + " " + Tools.Quote(output), output + ".png");
					byte[] png = File.ReadAllBytes(output + ".png");
					if (Rotate == 0 || AutoRotate)
						return png;
					using (MemoryStream ms = new MemoryStream(png))
					using (Bitmap bitmap = new Bitmap(ms))
					using (MemoryStream turned = new MemoryStream())
					{
						bitmap.RotateFlip(Rotate == 90 ? RotateFlipType.Rotate270FlipNone : Rotate == 180 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate90FlipNone);
						bitmap.Save(turned, ImageFormat.Png);
						return turned.ToArray();
					}
				}
				finally
				{
					Tools.DeleteFolder(dir);
				}
			}
		}

		private static ImageFormat Format(string name)
		{
			switch ((Path.GetExtension(name ?? "") ?? "").ToLowerInvariant())
			{
				case ".jpg":
				case ".jpeg":
					return ImageFormat.Jpeg;
				case ".bmp":
					return ImageFormat.Bmp;
				case ".gif":
					return ImageFormat.Gif;
				case ".tif":
				case ".tiff":
					return ImageFormat.Tiff;
				default:
					return ImageFormat.Png;
			}
		}
	}
}
