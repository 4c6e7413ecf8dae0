using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using WebAlvetor.ABCpdf6.Internal;
using WebAlvetor.ABCpdf12.Internal;
using WebAlvetor.ABCpdf12.Objects;
using PdfXRect = PdfSharp.Drawing.XRect;
using PdfXImage = PdfSharp.Drawing.XImage;

namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// A PDF document with a current page and a drawing state (Rect, Color, FontSize, TextStyle,
	/// TopDown) that the Add methods draw with. Objects are known by their object numbers (IDs).
	/// The PDF objects are held by PDFsharp; page rendering is done by poppler's pdftoppm and HTML
	/// layout by wkhtmltopdf.
	/// </summary>
	public class Doc : IDisposable
	{
		internal PdfDocument mDoc;
		private int mPageIndex = -1;
		private readonly XRect mMediaBox = new XRect("0 0 612 792");
		private readonly XRect mCropBox = new XRect();
		private readonly XRect mRect = new XRect("0 0 612 792");
		private readonly HashSet<int> mInfoIDs = new HashSet<int>();
		private readonly Dictionary<string, string> mSettings = new Dictionary<string, string>();
		private readonly Dictionary<int, HtmlChain> mChains = new Dictionary<int, HtmlChain>();
		private byte[] mSnapshot;

		private sealed class HtmlChain
		{
			public byte[] Pdf;
			public int Next;
			public int Count;
		}

		static Doc()
		{
			FontFiles.Install();
		}

		public Doc()
		{
			mDoc = NewDocument();
			mMediaBox.mChanged = MediaBoxChanged;
			mCropBox.mChanged = CropBoxChanged;
			mRect.mTopDownDoc = this;
			Color = new XColor();
			TextStyle = new XTextStyle();
			FontSize = 10;
			Rendering = new XRendering(this);
			Encryption = new XEncryption();
			Form = new XForm(this);
			HtmlOptions = new XHtmlOptions();
			ObjectSoup = new ObjectSoup(this);
		}

		public XColor Color { get; }
		public double FontSize { get; set; }
		public XTextStyle TextStyle { get; }
		public XRendering Rendering { get; }
		public XEncryption Encryption { get; }
		public XForm Form { get; }
		public XHtmlOptions HtmlOptions { get; }
		public ObjectSoup ObjectSoup { get; }

		/// <summary>
		/// Whether the y values of Rect count down from the top of the page.
		/// </summary>
		public bool TopDown { get; set; }

		public int PageCount { get { return mDoc.PageCount; } }

		/// <summary>
		/// The current page, counted from 1; 0 when the document has no page.
		/// </summary>
		public int PageNumber
		{
			get { return mPageIndex + 1; }
			set
			{
				if (value < 1 || value > PageCount)
					throw new ArgumentOutOfRangeException(nameof(value), "Page number out of range.");
				mPageIndex = value - 1;
			}
		}

		/// <summary>
		/// The ID of the current page; 0 when the document has no page.
		/// </summary>
		public int Page
		{
			get { return CurrentPage == null ? 0 : PdfInternals.GetObjectNumber(CurrentPage); }
			set
			{
				for (int i = 0; i < PageCount; i++)
					if (PdfInternals.GetObjectNumber(mDoc.Pages[i]) == value)
					{
						mPageIndex = i;
						return;
					}
				throw PDFException.Create("No page has ID " + value);
			}
		}

		/// <summary>
		/// The media box of the current page. Setting it changes the current page and every page
		/// added after.
		/// </summary>
		public XRect MediaBox
		{
			get
			{
				PdfPage page = CurrentPage;
				if (page != null)
					Load(mMediaBox, page.MediaBox);
				return mMediaBox;
			}
		}

		/// <summary>
		/// The crop box of the current page (its media box where it has none).
		/// </summary>
		public XRect CropBox
		{
			get
			{
				PdfPage page = CurrentPage;
				if (page != null)
					Load(mCropBox, page.Elements.ContainsKey("/CropBox") ? page.CropBox : page.MediaBox);
				else
					mCropBox.Load(mMediaBox.mL, mMediaBox.mB, mMediaBox.mR, mMediaBox.mT);
				return mCropBox;
			}
		}

		/// <summary>
		/// The rectangle the Add methods and the rendering work in.
		/// </summary>
		public XRect Rect { get { return mRect; } }

		/// <summary>
		/// Adds a page, sized as the MediaBox, at the end. It becomes the current page only when
		/// there was none.
		/// </summary>
		public int AddPage()
		{
			Modified();
			PdfPage page = mDoc.AddPage();
			page.MediaBox = Box(mMediaBox);
			if (mPageIndex < 0)
				mPageIndex = PageCount - 1;
			return PdfInternals.GetObjectNumber(page);
		}

		public void Read(string path)
		{
			Read(path, null);
		}

		public void Read(string path, XReadOptions options)
		{
			byte[] data;
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (Exception ex)
			{
				throw PDFException.Create("Unable to read file '" + path + "'. " + ex.Message, ex);
			}
			Read(data, options);
		}

		public void Read(byte[] data)
		{
			Read(data, null);
		}

		/// <summary>
		/// Reads a PDF, replacing the document. A wrong or missing password gives "PDF password is
		/// incorrect."; a document that may not be modified without its owner password is read
		/// page by page.
		/// </summary>
		public void Read(byte[] data, XReadOptions options)
		{
			if (options != null && options.ExtraChecks)
				data = SkipToHeader(data);
			PdfDocument doc = Open(data, options?.Password);
			mDoc?.Dispose();
			mDoc = doc;
			mSnapshot = null;
			mInfoIDs.Clear();
			mChains.Clear();
			mPageIndex = PageCount > 0 ? 0 : -1;
		}

		public void Save(string path)
		{
			File.WriteAllBytes(path, GetData());
		}

		public void Save(Stream stream)
		{
			byte[] data = GetData();
			stream.Write(data, 0, data.Length);
		}

		/// <summary>
		/// The document as a PDF file, encrypted as Encryption says.
		/// </summary>
		public byte[] GetData()
		{
			byte[] data = Snapshot();
			if (Encryption.Type == 0)
				return data;
			PdfDocument doc = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Modify);
			PdfSharp.Pdf.Security.PdfSecuritySettings s = doc.SecuritySettings;
			s.UserPassword = Encryption.Password ?? "";
			s.OwnerPassword = Encryption.OwnerPassword ?? "";
			s.PermitPrint = Encryption.CanPrint;
			s.PermitFullQualityPrint = Encryption.CanPrint;
			s.PermitModifyDocument = Encryption.CanChange;
			s.PermitAssembleDocument = Encryption.CanChange;
			s.PermitExtractContent = Encryption.CanCopy && Encryption.CanExtract;
			s.PermitAnnotations = Encryption.CanEdit;
			s.PermitFormsFill = Encryption.CanEdit;
			switch (Encryption.Type)
			{
				case 1: doc.SecurityHandler.SetEncryptionToV1(); break;
				case 2: doc.SecurityHandler.SetEncryptionToV2With128Bits(); break;
				case 3: doc.SecurityHandler.SetEncryptionToV4UsingAES(false); break;
				case 4: doc.SecurityHandler.SetEncryptionToV5(false); break;
				default: throw PDFException.Create("Unknown encryption type " + Encryption.Type);
			}
			using (MemoryStream ms = new MemoryStream())
			{
				doc.Save(ms, false);
				return ms.ToArray();
			}
		}

		public void Clear()
		{
			mDoc?.Dispose();
			mDoc = NewDocument();
			mSnapshot = null;
			mPageIndex = -1;
			mInfoIDs.Clear();
			mChains.Clear();
		}

		public void Dispose()
		{
			Clear();
		}

		/// <summary>
		/// Adds the pages of the other document at the end.
		/// </summary>
		public void Append(Doc doc)
		{
			if (doc.PageCount == 0)
				return;
			byte[] data = doc.Snapshot();
			Modified();
			using (PdfDocument source = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Import))
				foreach (PdfPage page in source.Pages)
					mDoc.AddPage(page);
			if (mPageIndex < 0 && PageCount > 0)
				mPageIndex = 0;
		}

		/// <summary>
		/// Draws a page of another document into the Rect, scaled to fit it and centered.
		/// </summary>
		public int AddImageDoc(Doc doc, int page, XRect rect)
		{
			using (XPdfForm form = XPdfForm.FromStream(new MemoryStream(doc.Snapshot())))
			{
				form.PageNumber = page;
				return Draw((g, area) =>
				{
					double scale = Math.Min(area.Width / form.PointWidth, area.Height / form.PointHeight);
					double w = form.PointWidth * scale, h = form.PointHeight * scale;
					g.DrawImage(form, area.X + (area.Width - w) / 2, area.Y + (area.Height - h) / 2, w, h);
				});
			}
		}

		/// <summary>
		/// Draws the current frame of the image to fill the Rect.
		/// </summary>
		public int AddImageObject(XImage image, bool transparent)
		{
			return AddImageData(image.GetFrameData(transparent));
		}

		/// <summary>
		/// Draws the bitmap to fill the Rect.
		/// </summary>
		public int AddImageBitmap(Bitmap bitmap, bool transparent)
		{
			return AddImageData(XImage.EncodePng(bitmap, transparent));
		}

		/// <summary>
		/// Lays HTML out to the size of the Rect and draws its first page there. While Chainable
		/// says there is more, AddImageToChain draws the next part.
		/// </summary>
		public int AddImageHtml(string html)
		{
			string dir = Tools.NewTempFolder();
			try
			{
				string file = Path.Combine(dir, "page.html");
				File.WriteAllText(file, html);
				return AddHtmlChain(file, dir);
			}
			finally
			{
				Tools.DeleteFolder(dir);
			}
		}

		public int AddImageUrl(string url)
		{
			string dir = Tools.NewTempFolder();
			try
			{
				return AddHtmlChain(url, dir);
			}
			finally
			{
				Tools.DeleteFolder(dir);
			}
		}

		public bool Chainable(int id)
		{
			HtmlChain chain;
			return mChains.TryGetValue(id, out chain) && chain.Next <= chain.Count;
		}

		public int AddImageToChain(int id)
		{
			HtmlChain chain;
			if (!Chainable(id) || !mChains.TryGetValue(id, out chain))
				throw PDFException.Create("ID " + id + " has nothing more to chain");
			int newId = DrawHtmlPage(chain);
			mChains.Remove(id);
			return newId;
		}

		/// <summary>
		/// Draws text in the Rect with the Color, FontSize and TextStyle. Returns 0 when the text
		/// does not fit.
		/// </summary>
		public int AddText(string text)
		{
			return AddRuns(TextLayout.Plain(text, FontSize, TextStyle.Underline));
		}

		/// <summary>
		/// Like AddText for text with HTML-like tags (br, p, h1..h6, b, u).
		/// </summary>
		public int AddTextStyled(string text)
		{
			return AddRuns(TextLayout.Styled(text, FontSize, TextStyle.Underline));
		}

		/// <summary>
		/// Paints the Rect with the Color.
		/// </summary>
		public int FillRect()
		{
			return Draw((g, area) => g.DrawRectangle(Color.Brush, area));
		}

		/// <summary>
		/// Adds an object given in PDF syntax; only an empty dictionary ("&lt;&lt; &gt;&gt;").
		/// </summary>
		public int AddObject(string text)
		{
			string body = (text ?? "").Trim();
			if (!body.StartsWith("<<") || !body.EndsWith(">>") || body.Substring(2, body.Length - 4).Trim().Length > 0)
				throw PDFException.Create("Only an empty dictionary can be added");
			Modified();
			PdfDictionary dict = new PdfDictionary(mDoc);
			mDoc.Internals.AddObject(dict);
			return PdfInternals.GetObjectNumber(dict);
		}

		/// <summary>
		/// Sets an entry of an object: type is "/Key:Text", "/Key:Num", "/Key:Name", "/Key:Bool" or
		/// "/Key:Ref" (value an ID). An empty Num removes the entry. ID -1 is the trailer, where
		/// "/Info:Ref" makes an object the document information; ID 0 holds settings of the Doc by
		/// name (EmfDeviceName).
		/// </summary>
		public void SetInfo(int id, string type, string value)
		{
			if (id == 0)
			{
				mSettings[type] = value;
				return;
			}
			string key, kind;
			SplitType(type, out key, out kind);
			Modified();
			if (id == -1)
			{
				if (key != "/Info" || kind != "Ref")
					throw PDFException.Create("Unsupported trailer entry " + type);
				MakeInfo(int.Parse(value, CultureInfo.InvariantCulture));
				return;
			}
			PdfDictionary dict = GetDictionary(id);
			switch (kind)
			{
				case "Text":
					dict.Elements[key] = new PdfString(value ?? "");
					break;
				case "Num":
					if (string.IsNullOrEmpty(value))
						dict.Elements.Remove(key);
					else
					{
						double d = double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
						dict.Elements[key] = d == Math.Floor(d) && Math.Abs(d) < int.MaxValue ? (PdfItem)new PdfInteger((int)d) : new PdfReal(d);
					}
					break;
				case "Name":
					dict.Elements[key] = new PdfName("/" + (value ?? "").TrimStart('/'));
					break;
				case "Bool":
					dict.Elements[key] = new PdfBoolean(bool.Parse(value));
					break;
				case "Ref":
					dict.Elements[key] = GetDictionary(int.Parse(value, CultureInfo.InvariantCulture)).Reference;
					break;
				default:
					throw PDFException.Create("Unsupported entry type " + type);
			}
		}

		/// <summary>
		/// Reads an entry written as for SetInfo; "" where it is missing.
		/// </summary>
		public string GetInfo(int id, string type)
		{
			if (id == 0)
			{
				string setting;
				return mSettings.TryGetValue(type, out setting) ? setting : "";
			}
			string key, kind;
			SplitType(type, out key, out kind);
			PdfItem item = GetDictionary(id).Elements[key];
			if (item is PdfReference)
				item = ((PdfReference)item).Value;
			if (item == null)
				return "";
			switch (kind)
			{
				case "Num":
					if (item is PdfInteger) return ((PdfInteger)item).Value.ToString(CultureInfo.InvariantCulture);
					if (item is PdfReal) return ((PdfReal)item).Value.ToString(CultureInfo.InvariantCulture);
					return "";
				case "Text":
					return item is PdfString ? ((PdfString)item).Value : item.ToString();
				case "Ref":
					return item is PdfObject && ((PdfObject)item).IsIndirect ? PdfInternals.GetObjectNumber((PdfObject)item).ToString(CultureInfo.InvariantCulture) : "";
				default:
					return item.ToString();
			}
		}

		/// <summary>
		/// Joins the content streams of the current page into one.
		/// </summary>
		public void Flatten()
		{
			PdfPage page = CurrentPage;
			if (page != null && page.Contents.Elements.Count > 1)
			{
				Modified();
				page.Contents.CreateSingleContent();
			}
		}

		#region Internal

		internal PdfPage CurrentPage { get { return mPageIndex >= 0 && mPageIndex < PageCount ? mDoc.Pages[mPageIndex] : null; } }

		/// <summary>
		/// The top of the current page's media box, from which TopDown values count.
		/// </summary>
		internal double PageTop { get { return MediaBox.mT; } }

		/// <summary>
		/// The document saved to a PDF file. PDFsharp saves a document once only, so the document is
		/// read back from that file to stay open for changes; IDs may change on the way.
		/// </summary>
		internal byte[] Snapshot()
		{
			if (mSnapshot != null)
				return mSnapshot;
			byte[] data;
			using (MemoryStream ms = new MemoryStream())
			{
				try
				{
					mDoc.Save(ms, false);
				}
				catch (Exception ex)
				{
					throw PDFException.Create("Unable to save the document. " + ex.Message, ex);
				}
				data = ms.ToArray();
			}
			bool info = mInfoIDs.Count > 0;
			mDoc.Dispose();
			mDoc = Open(data, null);
			if (info)
			{
				mInfoIDs.Clear();
				mInfoIDs.Add(PdfInternals.GetObjectNumber(mDoc.Info));
			}
			mSnapshot = data;
			return data;
		}

		/// <summary>
		/// Drops the saved copy that Snapshot keeps while the document is unchanged.
		/// </summary>
		internal void Modified()
		{
			mSnapshot = null;
		}

		internal PdfObject GetObject(int id)
		{
			if (mInfoIDs.Contains(id))
				return mDoc.Info;
			return mDoc.Internals.GetObject(new PdfObjectID(id, 0));
		}

		internal PdfPage EnsurePage()
		{
			if (CurrentPage == null)
			{
				if (PageCount == 0)
					AddPage();
				mPageIndex = Math.Max(0, Math.Min(mPageIndex, PageCount - 1));
			}
			return CurrentPage;
		}

		/// <summary>
		/// Draws on the current page (added when there is none) in the Rect. The page is drawn on
		/// unrotated; XGraphics puts the PDF origin at its bottom left and counts y down from the
		/// height of the media box. Returns the ID of the content that was added.
		/// </summary>
		internal int Draw(Action<XGraphics, PdfXRect> draw)
		{
			PdfPage page = EnsurePage();
			Modified();
			return DrawOnPage(page, mRect.mL, mRect.mB, mRect.mR, mRect.mT, draw);
		}

		internal static int DrawOnPage(PdfPage page, double l, double b, double r, double t, Action<XGraphics, PdfXRect> draw)
		{
			int rotate = page.Rotate;
			if (rotate != 0)
				page.Rotate = 0;
			try
			{
				PdfRectangle box = page.MediaBox;
				using (XGraphics g = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
					draw(g, new PdfXRect(l, box.Height - t, r - l, t - b));
			}
			finally
			{
				if (rotate != 0)
					page.Rotate = rotate;
			}
			PdfReference content = page.Contents.Elements[page.Contents.Elements.Count - 1] as PdfReference;
			return content == null ? 0 : content.ObjectNumber;
		}

		private int AddRuns(List<TextRun> runs)
		{
			bool drawn = false;
			int id = Draw((g, area) => drawn = TextLayout.Draw(g, area, runs, TextStyle.HPos, TextStyle.VPos, Color.Brush));
			return drawn ? id : 0;
		}

		private int AddImageData(byte[] data)
		{
			using (PdfXImage image = PdfXImage.FromStream(new MemoryStream(data)))
				return Draw((g, area) => g.DrawImage(image, area));
		}

		private int AddHtmlChain(string source, string dir)
		{
			EnsurePage();
			string output = Path.Combine(dir, "page.pdf");
			string size = string.Format(CultureInfo.InvariantCulture, "--page-width {0:0.###}mm --page-height {1:0.###}mm",
				mRect.Width * 25.4 / 72, mRect.Height * 25.4 / 72);
			Tools.Run("wkhtmltopdf", "wkhtmltopdf", "--quiet --enable-local-file-access -T 0 -B 0 -L 0 -R 0 " + size + " "
				+ Tools.Quote(source) + " " + Tools.Quote(output), output);
			HtmlChain chain = new HtmlChain { Pdf = File.ReadAllBytes(output), Next = 1 };
			using (PdfDocument laid = PdfReader.Open(new MemoryStream(chain.Pdf), PdfDocumentOpenMode.Import))
				chain.Count = laid.PageCount;
			return DrawHtmlPage(chain);
		}

		private int DrawHtmlPage(HtmlChain chain)
		{
			int id;
			using (XPdfForm form = XPdfForm.FromStream(new MemoryStream(chain.Pdf)))
			{
				form.PageNumber = chain.Next++;
				id = Draw((g, area) => g.DrawImage(form, area.X, area.Y, form.PointWidth, form.PointHeight));
			}
			mChains[id] = chain;
			return id;
		}

		private void MakeInfo(int id)
		{
			PdfDictionary dict = GetDictionary(id);
			PdfDictionary info = mDoc.Info;
			if (!ReferenceEquals(dict, info))
			{
				foreach (string key in new List<string>(info.Elements.Keys))
					info.Elements.Remove(key);
				foreach (KeyValuePair<string, PdfItem> entry in dict.Elements)
					info.Elements[entry.Key] = entry.Value;
				mDoc.Internals.RemoveObject(dict);
			}
			mInfoIDs.Add(id);
		}

		private PdfDictionary GetDictionary(int id)
		{
			PdfDictionary dict = GetObject(id) as PdfDictionary;
			if (dict == null)
				throw PDFException.Create("No dictionary has ID " + id);
			return dict;
		}

		private static void SplitType(string type, out string key, out string kind)
		{
			int colon = (type ?? "").LastIndexOf(':');
			key = colon < 0 ? type : type.Substring(0, colon);
			kind = colon < 0 ? "" : type.Substring(colon + 1);
			if (!key.StartsWith("/"))
				key = "/" + key;
		}

		private void MediaBoxChanged()
		{
			PdfPage page = CurrentPage;
			if (page != null)
			{
				Modified();
				page.MediaBox = Box(mMediaBox);
			}
		}

		private void CropBoxChanged()
		{
			PdfPage page = CurrentPage;
			if (page != null)
			{
				Modified();
				page.CropBox = Box(mCropBox);
			}
		}

		private static PdfRectangle Box(XRect rect)
		{
			return new PdfRectangle(new XPoint(rect.mL, rect.mB), new XPoint(rect.mR, rect.mT));
		}

		private static void Load(XRect rect, PdfRectangle box)
		{
			rect.Load(Math.Min(box.X1, box.X2), Math.Min(box.Y1, box.Y2), Math.Max(box.X1, box.X2), Math.Max(box.Y1, box.Y2));
		}

		private static PdfDocument NewDocument()
		{
			PdfDocument doc = new PdfDocument();
			doc.Options.CompressContentStreams = true;
			return doc;
		}

		private static PdfDocument Open(byte[] data, string password)
		{
			try
			{
				PdfDocument doc = PdfReader.Open(new MemoryStream(data), password, PdfDocumentOpenMode.Modify);
				if (doc.SecuritySettings.IsEncrypted)
					doc.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
				return doc;
			}
			catch (PdfReaderException ex) when (ex.Message.Contains("owner password"))
			{
				// Opened with the user password: the pages are copied into a new document.
				PdfDocument doc = NewDocument();
				using (PdfDocument source = PdfReader.Open(new MemoryStream(data), password, PdfDocumentOpenMode.Import))
					foreach (PdfPage page in source.Pages)
						doc.AddPage(page);
				return doc;
			}
			catch (PdfReaderException ex) when (ex.Message.Contains("password"))
			{
				throw PDFException.Create("PDF password is incorrect", ex);
			}
			catch (Exception ex)
			{
				throw PDFException.Create("Unable to read PDF. " + ex.Message, ex);
			}
		}

		private static byte[] SkipToHeader(byte[] data)
		{
			byte[] header = { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' };
			for (int i = 0; i + header.Length <= data.Length; i++)
			{
				int j = 0;
				while (j < header.Length && data[i + j] == header[j])
					j++;
				if (j == header.Length && i == 0)
					return data;
				if (j == header.Length)
				{
					byte[] rest = new byte[data.Length - i];
					Array.Copy(data, i, rest, 0, rest.Length);
					return rest;
				}
			}
			return data;
		}

		#endregion
	}
}
