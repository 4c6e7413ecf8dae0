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
			using (MemoryStream ms = new MemoryStream(Render()))
			using (Image image = Image.FromStream(ms))
			{
				Bitmap bitmap = new Bitmap(image);
				bitmap.SetResolution((float)DotsPerInch, (float)DotsPerInch);
				return bitmap;
			}
		}

		/// <summary>
		/// The image in the format of the name's extension (.png, .jpg, .bmp, .gif, .tif); .emf
		/// and other names give PNG.
		/// </summary>
		public byte[] GetData(string name)
		{
			ImageFormat format = Format(name);
			if (format.Equals(ImageFormat.Png))
				return Render();
			using (Bitmap bitmap = GetBitmap())
			using (MemoryStream ms = new MemoryStream())
			{
				bitmap.Save(ms, format);
				return ms.ToArray();
			}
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
		/// PNG of the Rect of the current page, with the page's rotation applied when AutoRotate.
		/// </summary>
		internal byte[] Render()
		{
			PdfPage page = mDoc.CurrentPage;
			if (page == null)
				throw PDFException.Create("The document has no page to render");
			int number = mDoc.PageNumber;
			int rotate = ((page.Rotate % 360) + 360) % 360;
			XRect box = mDoc.MediaBox, rect = mDoc.Rect;
			double scale = DotsPerInch / 72.0;

			// The page is rendered unrotated, so that the Rect is cut from it as drawn.
			if (rotate != 0)
				page.Rotate = 0;
			byte[] pdf;
			try
			{
				pdf = mDoc.Snapshot();
			}
			finally
			{
				if (rotate != 0)
					mDoc.CurrentPage.Rotate = rotate;
			}

			string dir = Tools.NewTempFolder();
			try
			{
				string input = Path.Combine(dir, "page.pdf"), output = Path.Combine(dir, "page");
				File.WriteAllBytes(input, pdf);
				bool gray = ColorSpace == ColorSpaceType.DeviceGray;
				string args = string.Format(CultureInfo.InvariantCulture,
					"-png -singlefile -r {0} -f {1} -l {1} -x {2} -y {3} -W {4} -H {5} -aa {6} -aaVector {7}{8} ",
					DotsPerInch, number,
					(int)Math.Round((rect.mL - box.mL) * scale), (int)Math.Round((box.mT - rect.mT) * scale),
					(int)Math.Round((rect.mR - rect.mL) * scale), (int)Math.Round((rect.mT - rect.mB) * scale),
					AntiAliasText ? "yes" : "no", AntiAliasImages ? "yes" : "no",
					gray ? (BitsPerChannel == 1 ? " -mono" : " -gray") : "");
				Tools.Run("pdftoppm", "poppler-utils", args + Tools.Quote(input) + " " + Tools.Quote(output), output + ".png");
				byte[] png = File.ReadAllBytes(output + ".png");
				if (rotate == 0 || !AutoRotate)
					return png;
				using (MemoryStream ms = new MemoryStream(png))
				using (Bitmap bitmap = new Bitmap(ms))
				using (MemoryStream rotated = new MemoryStream())
				{
					bitmap.RotateFlip(rotate == 90 ? RotateFlipType.Rotate90FlipNone : rotate == 180 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone);
					bitmap.Save(rotated, ImageFormat.Png);
					return rotated.ToArray();
				}
			}
			finally
			{
				Tools.DeleteFolder(dir);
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
