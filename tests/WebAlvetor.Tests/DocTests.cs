using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using WebAlvetor.ABCpdf12;
using WebAlvetor.ABCpdf12.Objects;
using WebAlvetor.ABCpdf6.Internal;
using Xunit;
using Pig = UglyToad.PdfPig.PdfDocument;

namespace WebAlvetor.Tests
{
	public class DocTests : IDisposable
	{
		private readonly string mDir = Path.Combine(Path.GetTempPath(), "WebAlvetor.Tests-" + Guid.NewGuid().ToString("N"));

		public DocTests()
		{
			Directory.CreateDirectory(mDir);
		}

		public void Dispose()
		{
			Directory.Delete(mDir, true);
		}

		private static Doc TextDoc(params string[] pages)
		{
			Doc doc = new Doc();
			foreach (string text in pages)
			{
				doc.Page = doc.AddPage();
				doc.AddText(text);
			}
			return doc;
		}

		private static string Text(byte[] pdf, int page = 1)
		{
			using (Pig pig = Pig.Open(pdf))
				return string.Join(" ", pig.GetPage(page).GetWords().Select(w => w.Text));
		}

		[Fact]
		public void ReadGivesPageCountOfFileMade()
		{
			string path = Path.Combine(mDir, "three.pdf");
			using (Doc doc = TextDoc("one", "two", "three"))
				doc.Save(path);

			using (Doc doc = new Doc())
			{
				doc.Read(path);
				Assert.Equal(3, doc.PageCount);
				Assert.Equal(1, doc.PageNumber);
			}
		}

		[Fact]
		public void AppendAddsPagesInOrderAndInfoIsWritten()
		{
			Doc merged = TextDoc("first");
			using (Doc other = TextDoc("second", "third"))
				merged.Append(other);
			int info = merged.AddObject("<< >>");
			merged.SetInfo(-1, "/Info:Ref", info.ToString());
			merged.SetInfo(info, "/Title:Text", "Batch Documents");
			byte[] pdf = merged.GetData();

			Assert.Equal(3, merged.PageCount);
			Assert.Equal("third", Text(pdf, 3));
			using (Pig pig = Pig.Open(pdf))
				Assert.Equal("Batch Documents", pig.Information.Title);
		}

		[Fact]
		public void TextAndImageAreSavedAndReadBack()
		{
			string path = Path.Combine(mDir, "text.pdf");
			using (Doc doc = new Doc())
			using (Bitmap bitmap = new Bitmap(20, 10))
			{
				doc.Rect.String = "100 600 500 700";
				doc.TextStyle.HPos = 0.5;
				doc.FontSize = 14;
				Assert.NotEqual(0, doc.AddText("Tracking Number: 4711"));
				doc.Rect.String = "100 400 300 500";
				Assert.NotEqual(0, doc.AddImageBitmap(bitmap, false));
				doc.Save(path);
			}

			byte[] pdf = File.ReadAllBytes(path);
			Assert.Equal("Tracking Number: 4711", Text(pdf));
			using (Pig pig = Pig.Open(pdf))
				Assert.Single(pig.GetPage(1).GetImages());
		}

		[Fact]
		public void TextThatDoesNotFitTheRectIsNotDrawn()
		{
			using (Doc doc = new Doc())
			{
				doc.Rect.String = "0 0 300 5";
				doc.FontSize = 20;
				Assert.Equal(0, doc.AddText("too tall"));
			}
		}

		[Fact]
		public void RenderGivesBitmapOfRectAtResolution()
		{
			using (Doc doc = new Doc())
			{
				doc.AddPage();
				doc.Rect.String = "0 0 306 792";
				doc.Color.String = "0 0 0";
				doc.FillRect();
				doc.Rect.String = doc.CropBox.String;
				doc.Rendering.DotsPerInch = 100;

				using (Bitmap bitmap = doc.Rendering.GetBitmap())
				{
					Assert.Equal(850, bitmap.Width);
					Assert.Equal(1100, bitmap.Height);
					Assert.True(bitmap.GetPixel(10, 10).GetBrightness() < 0.1);
					Assert.True(bitmap.GetPixel(840, 10).GetBrightness() > 0.9);
				}
			}
		}

		[Fact]
		public void FieldValueIsStampedIntoThePage()
		{
			using (Doc doc = new Doc())
			{
				doc.Read(FormPdf());
				Field field = doc.Form["Fax.To"];
				Assert.NotNull(field);
				field.Value = "Jane Roe";
				doc.SetInfo(field.ID, "/Q:Num", "1");
				doc.Form.Stamp();
				doc.Flatten();
				byte[] pdf = doc.GetData();

				Assert.Contains("Jane Roe", Text(pdf));
				doc.Read(pdf);
				Assert.Null(doc.Form["Fax.To"]);
			}
		}

		[Fact]
		public void EncryptedFileNeedsItsPassword()
		{
			byte[] pdf;
			using (Doc doc = TextDoc("secret"))
			{
				doc.Encryption.Type = 2;
				doc.Encryption.Password = "user";
				doc.Encryption.OwnerPassword = "owner";
				doc.Encryption.CanCopy = false;
				pdf = doc.GetData();
			}

			using (Doc doc = new Doc())
			{
				PDFException ex = Assert.Throws<PDFException>(() => doc.Read(pdf));
				Assert.Equal("pdf password is incorrect.", ex.Message.ToLower());
				doc.Read(pdf, new XReadOptions { Password = "user" });
				Assert.Equal(1, doc.PageCount);
			}
		}

		[Fact]
		public void CorruptFileIsRefused()
		{
			string path = Path.Combine(mDir, "corrupt.pdf");
			File.WriteAllText(path, "%PDF-1.4 this is no PDF");
			using (Doc doc = new Doc())
				Assert.Throws<PDFException>(() => doc.Read(path, new XReadOptions { ExtraChecks = true }));
		}

		[Fact]
		public void HtmlIsChainedOverPages()
		{
			StringBuilder html = new StringBuilder("<html><body>");
			for (int i = 1; i <= 120; i++)
				html.Append("<p>Paragraph ").Append(i).Append("</p>");
			html.Append("</body></html>");

			using (Doc doc = new Doc())
			{
				doc.Rect.Inset(5, 60);
				int id = doc.AddImageHtml(html.ToString());
				while (doc.Chainable(id))
				{
					doc.Page = doc.AddPage();
					id = doc.AddImageToChain(id);
				}
				byte[] pdf = doc.GetData();

				Assert.True(doc.PageCount > 1);
				Assert.Contains("Paragraph 120", Text(pdf, doc.PageCount));
			}
		}

		[Fact]
		public void ImageFramesBecomePages()
		{
			string path = Path.Combine(mDir, "two.tif");
			File.WriteAllBytes(path, GrayTiff.White(300, 150, 150, 2));

			using (XImage image = new XImage())
			using (Doc doc = new Doc())
			{
				image.SetFile(path);
				for (int frame = 1; frame <= image.FrameCount; frame++)
				{
					image.Frame = frame;
					doc.MediaBox.Height = image.Height * 72 / image.VRes;
					doc.MediaBox.Width = image.Width * 72 / image.HRes;
					doc.Page = doc.AddPage();
					doc.Rect.SetRect(doc.MediaBox);
					doc.AddImageObject(image, true);
				}
				Assert.Equal(2, doc.PageCount);
				Assert.Equal("0 0 144 72", doc.MediaBox.String);
			}
		}

		[Fact]
		public void PngOfOneBitPerSampleIsDrawn()
		{
			using (XImage image = new XImage())
			using (Doc doc = new Doc())
			{
				image.SetData(OneBitPng(40, 20));
				doc.Page = doc.AddPage();
				Assert.NotEqual(0, doc.AddImageObject(image, true));
				using (Pig pig = Pig.Open(doc.GetData()))
					Assert.Equal(40, pig.GetPage(1).GetImages().Single().WidthInSamples);
			}
		}

		/// <summary>
		/// A 1-bit gray PNG, as scanners write them: black on the left half, white on the right.
		/// </summary>
		private static byte[] OneBitPng(int width, int height)
		{
			int stride = (width + 7) / 8 + 1;
			byte[] raw = new byte[stride * height];
			for (int y = 0; y < height; y++)
				for (int x = width / 2; x < width; x++)
					raw[y * stride + 1 + x / 8] |= (byte)(0x80 >> x % 8);
			uint a = 1, b = 0;
			foreach (byte c in raw)
			{
				a = (a + c) % 65521;
				b = (b + a) % 65521;
			}
			MemoryStream idat = new MemoryStream();
			idat.Write(new byte[] { 0x78, 0x01 }, 0, 2);
			using (DeflateStream z = new DeflateStream(idat, CompressionMode.Compress, true))
				z.Write(raw, 0, raw.Length);
			idat.Write(BigEndian(b << 16 | a), 0, 4);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			PngChunk(png, "IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 1, 0, 0, 0, 0 }).ToArray());
			PngChunk(png, "IDAT", idat.ToArray());
			PngChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void PngChunk(MemoryStream png, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte c in body)
			{
				crc ^= c;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			png.Write(BigEndian((uint)data.Length), 0, 4);
			png.Write(body, 0, body.Length);
			png.Write(BigEndian(~crc), 0, 4);
		}

		private static byte[] BigEndian(uint value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		/// <summary>
		/// A one-page PDF with a text field "To" under a parent field "Fax".
		/// </summary>
		private static byte[] FormPdf()
		{
			string[] objects =
			{
				"<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [4 0 R] /DA (/Helv 0 Tf 0 g) >> >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Annots [5 0 R] >>",
				"<< /T (Fax) /Kids [5 0 R] >>",
				"<< /Type /Annot /Subtype /Widget /FT /Tx /T (To) /Parent 4 0 R /P 3 0 R /Rect [100 600 400 630] /DA (/Helv 12 Tf 0 g) >>",
			};
			StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
			List<int> offsets = new List<int>();
			for (int i = 0; i < objects.Length; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
			}
			int xref = pdf.Length;
			pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
			foreach (int offset in offsets)
				pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}
	}
}
