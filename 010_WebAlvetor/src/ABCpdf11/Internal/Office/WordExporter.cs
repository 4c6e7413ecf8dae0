/*
 * Exports a rendered document to a .docx package through IExporter callbacks, which must arrive as
 * StartDoc, then for each page StartPage, drawing calls and EndPage, then EndDoc. Drawing calls
 * store texts, paths and images in a per-page dictionary and hand the layout a combined key made
 * from the object hash, a deduplicated style taken from the graphics stack, and optional info.
 * EndPage turns the page layout into WordParagraphs, which the Get methods let resolve those keys.
 * Each page is serialized when the next page starts or at EndDoc, which then writes document.xml
 * and settings.xml and closes the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Xml;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.ProxyObjects;
namespace WebAlvetor.ABCpdf11.Internal.Office
{
	internal sealed class WordExporter : IExporter, IDisposable
	{
		private XSaveOptions mSaveOptions;
		private ExporterFlags mTextOpts;
		private Package mXmlPackage;
		/// <summary>
		/// Number given to the next WordPage: StartDoc sets it to 1 and StartPage post-increments
		/// it.
		/// </summary>
		private int mPageNumber;
		public const string MainXmlNS = "http://www.w3.org/XML/1998/namespace";
		public const string CompatibilityNS = "http://schemas.openxmlformats.org/markup-compatibility/2006";
		public const string OfficeNS = "urn:schemas-microsoft-com:office:office";
		public const string RelationshipsNS = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
		public const string MathNS = "http://schemas.openxmlformats.org/officeDocument/2006/math";
		public const string VmlNS = "urn:schemas-microsoft-com:vml";
		public const string WordDrawingNS = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
		public const string WordNS = "urn:schemas-microsoft-com:office:word";
		public const string WordprocessingNS = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
		public const string WordmlNamespace = "http://schemas.microsoft.com/office/word/2006/wordml";
		private XSaveOptions.EmbeddedGraphicsType mEmbeddedGraphics;
		private XSaveOptions.FontSubstitutionType mFontSubstitution;
		private WordPage mWordPage;
		private PackagePart mMainDocumentPart;
		private PackagePart mSettingsPart;
		private XmlDocument mDocument;
		private XmlElement mBody;
		private OpenXmlFactory mXmlFactory;
		private FontTable mFonts;
		private XmlNamespaceManager mNamespaceManager;
		/// <summary>
		/// Document resolution scale from ExporterUtils.CalculateDocScale, passed to each WordPage
		/// that StartPage creates.
		/// </summary>
		private double mResScaleX = 1.0;
		private double mResScaleY = 1.0;
		private GraphicsStack mGraphicsStack;
		/// <summary>
		/// Objects added on the current page, keyed by hash; they are disposed and cleared at each
		/// StartPage and at EndDoc or Dispose.
		/// </summary>
		private Dictionary<string, HashableObject> mPageObjects;
		/// <summary>
		/// Styles keyed by hash; unlike mPageObjects this map is not cleared per page.
		/// </summary>
		private Dictionary<string, Style> mStyles;
		/// <summary>
		/// Numbers objects within a page starting at 1; it advances for every text and for each
		/// newly stored drawing or image, but not for reused ones.
		/// </summary>
		private uint mPageObjectCounter;
		private ImageCache mImages;
		private int mRelIdCounter;
		private CompressionOption mCompression;
		ExporterFlags IExporter.RenderingFlags
		{
			get
			{
				return this.mTextOpts;
			}
		}
		public WordPage WordPage
		{
			get
			{
				return this.mWordPage;
			}
		}
		public XmlDocument Document
		{
			get
			{
				return this.mDocument;
			}
		}
		public XmlElement Body
		{
			get
			{
				return this.mBody;
			}
		}
		public XSaveOptions.EmbeddedGraphicsType EmbeddedGraphics
		{
			get
			{
				return this.mEmbeddedGraphics;
			}
		}
		public XSaveOptions.FontSubstitutionType FontSubstitution
		{
			get
			{
				return this.mFontSubstitution;
			}
		}
		public Package XmlPackage
		{
			get
			{
				return this.mXmlPackage;
			}
		}
		public PackagePart MainDocumentPart
		{
			get
			{
				return this.mMainDocumentPart;
			}
		}
		public ImageCache Images
		{
			get
			{
				return this.mImages;
			}
		}
		public CompressionOption Compression
		{
			get
			{
				return this.mCompression;
			}
		}
		public FontTable FontTable
		{
			get
			{
				return this.mFonts;
			}
		}
		/// <summary>
		/// Pre-increments, so the first call returns 1: StartDoc's package link to document.xml
		/// gets rId1 and the settings link gets rId2, and later callers continue from there.
		/// </summary>
		public int NextRelIdCounter()
		{
			this.mRelIdCounter = this.mRelIdCounter + 1;
			return this.mRelIdCounter;
		}
		public XmlNamespaceManager NameSpaceManager
		{
			get
			{
				// Built lazily once: StartDoc creates mDocument on this NameTable and EndDoc
				// reuses the same table for settings.xml.
				if (this.mNamespaceManager == null)
				{
					NameTable nameTable = new NameTable();
					this.mNamespaceManager = new XmlNamespaceManager(nameTable);
					this.mNamespaceManager.AddNamespace("ve", "http://schemas.openxmlformats.org/markup-compatibility/2006");
					this.mNamespaceManager.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
					this.mNamespaceManager.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
					this.mNamespaceManager.AddNamespace("m", "http://schemas.openxmlformats.org/officeDocument/2006/math");
					this.mNamespaceManager.AddNamespace("v", "urn:schemas-microsoft-com:vml");
					this.mNamespaceManager.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
					this.mNamespaceManager.AddNamespace("w10", "urn:schemas-microsoft-com:office:word");
					this.mNamespaceManager.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					this.mNamespaceManager.AddNamespace("wne", "http://schemas.microsoft.com/office/word/2006/wordml");
				}
				return this.mNamespaceManager;
			}
		}
		public WordExporter()
		{
			// Requests page layout and text ascent/descent from the renderer; EndPage returns
			// early when a page has no layout.
			this.mTextOpts = (ExporterFlags.RequiresPageLayout | ExporterFlags.UseTextAscentDescent);
			this.mGraphicsStack = new GraphicsStack();
			this.mPageObjects = new Dictionary<string, HashableObject>();
			this.mStyles = new Dictionary<string, Style>();
			this.mImages = new ImageCache();
			this.mCompression = CompressionOption.Normal;
		}
		/// <summary>
		/// Releases the current page, fonts, package and page objects; unlike EndDoc it closes the
		/// package without serializing the page or writing document.xml or settings.xml.
		/// </summary>
		public void Dispose()
		{
			if (this.mWordPage != null)
			{
				this.mWordPage.Dispose();
				this.mWordPage = null;
			}
			if (this.mFonts != null)
			{
				this.mFonts.Dispose();
				this.mFonts = null;
			}
			if (this.mXmlPackage != null)
			{
				this.mXmlPackage.Close();
				this.mXmlPackage = null;
			}
			foreach (HashableObject current in this.mPageObjects.Values)
			{
				IDisposable disposable = current as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			this.mPageObjects.Clear();
			this.mImages.Clear();
		}
		private void ProcessSaveOptions()
		{
			// Automatic graphics resolve to Vml; Image, Vml and None pass through, and any other
			// value throws; Automatic font substitution resolves to Missing.
			if (this.mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Automatic)
			{
				if (this.mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Image && this.mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Vml && this.mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.None)
				{
					throw PDFException.Create(string.Format("Unsupported path implementation in Word exporter: {0}.", this.mSaveOptions.EmbeddedGraphics.ToString()));
				}
				this.mEmbeddedGraphics = this.mSaveOptions.EmbeddedGraphics;
			}
			else
			{
				this.mEmbeddedGraphics = XSaveOptions.EmbeddedGraphicsType.Vml;
			}
			this.mFontSubstitution = ((this.mSaveOptions.FontSubstitution == XSaveOptions.FontSubstitutionType.Automatic) ? XSaveOptions.FontSubstitutionType.Missing : this.mSaveOptions.FontSubstitution);
		}
		private static XmlDocument CreateOffice2010SettingsXmlI(XmlNameTable nt, OpenXmlFactory f)
		{
			XmlDocument xmlDocument = new XmlDocument(nt);
			// AppendChild returns the node it appended, so the chain nests settings > compat >
			// compatSetting, declaring compatibility mode 14.
			xmlDocument.AppendChild(f.NewElement(xmlDocument, null, f.NewParam("w:settings"))).AppendChild(f.NewElement(xmlDocument, null, f.NewParam("w:compat"))).AppendChild(f.NewElementWithAttributes(xmlDocument, null, f.NewParam("w:compatSetting"), new OpenXmlFactory.XmlParam[]
			{
				f.NewParam("w:name", "compatibilityMode"),
				f.NewParam("w:uri", "http://schemas.microsoft.com/office/word"),
				f.NewParam("w:val", "14")
			}));
			return xmlDocument;
		}
		void IExporter.StartDoc(Doc inDoc, Stream outputStream)
		{
			// Must run before the other callbacks: it opens the package, creates the main and
			// settings parts, and builds the empty w:document/w:body tree that pages are
			// serialized into.
			this.mSaveOptions = inDoc.SaveOptions;
			this.ProcessSaveOptions();
			ExporterUtils.CalculateDocScale(inDoc, out this.mResScaleX, out this.mResScaleY);
			this.mPageNumber = 1;
			this.mXmlPackage = Package.Open(outputStream, FileMode.OpenOrCreate);
			string text = "/word/document.xml";
			string contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
			this.mMainDocumentPart = this.mXmlPackage.CreatePart(new Uri(text, UriKind.Relative), contentType, this.Compression);
			string id = string.Format("rId{0}", this.NextRelIdCounter());
			// Package-level relationships take a target without the leading slash, so
			// "word/document.xml" is linked from the package root as the officeDocument.
			this.mXmlPackage.CreateRelationship(new Uri(text.Substring(1), UriKind.Relative), TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", id);
			this.mSettingsPart = this.mXmlPackage.CreatePart(new Uri("/word/settings.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml", this.Compression);
			// This relationship hangs off the main part, so its target settings.xml resolves
			// relative to /word/.
			this.mMainDocumentPart.CreateRelationship(new Uri("settings.xml", UriKind.Relative), TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings", string.Concat(new object[]
			{
				"rId",
				this.NextRelIdCounter()
			}));
			this.mDocument = new XmlDocument(this.NameSpaceManager.NameTable);
			XmlElement xmlElement = this.mDocument.CreateElement("w:document", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// Prefix declarations are set as plain attributes on the root; the w prefix comes from
			// the element's own namespace.
			xmlElement.SetAttribute("xmlns:ve", "http://schemas.openxmlformats.org/markup-compatibility/2006");
			xmlElement.SetAttribute("xmlns:o", "urn:schemas-microsoft-com:office:office");
			xmlElement.SetAttribute("xmlns:r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			xmlElement.SetAttribute("xmlns:m", "http://schemas.openxmlformats.org/officeDocument/2006/math");
			xmlElement.SetAttribute("xmlns:v", "urn:schemas-microsoft-com:vml");
			xmlElement.SetAttribute("xmlns:wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			xmlElement.SetAttribute("xmlns:w10", "urn:schemas-microsoft-com:office:word");
			xmlElement.SetAttribute("xmlns:wne", "http://schemas.microsoft.com/office/word/2006/wordml");
			this.mDocument.AppendChild(xmlElement);
			this.mBody = this.mDocument.CreateElement("w:body", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			xmlElement.AppendChild(this.mBody);
			this.mXmlFactory = new OpenXmlFactory("http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.mFonts = new FontTable(this);
		}
		void IExporter.EndDoc()
		{
			if (this.mWordPage != null)
			{
				// Unlike StartPage, this points the last page at the body before serializing, so
				// its output goes directly under w:body instead of under the paragraph properties
				// EndPage chose.
				this.mWordPage.Parent = this.mBody;
				this.mWordPage.Serialize(this.mXmlFactory, this.Document);
				this.mWordPage.Dispose();
				this.mWordPage = null;
			}
			if (this.mFonts != null)
			{
				this.mFonts.Dispose();
				this.mFonts = null;
			}
			if (this.mXmlPackage != null)
			{
				// The page must already be serialized above, because document.xml is written from
				// mDocument at this point.
				this.WriteToPart(this.mDocument, this.mMainDocumentPart);
				this.WriteToPart(WordExporter.CreateOffice2010SettingsXmlI(this.mNamespaceManager.NameTable, this.mXmlFactory), this.mSettingsPart);
				this.mXmlPackage.Close();
				this.mXmlPackage = null;
			}
			foreach (HashableObject current in this.mPageObjects.Values)
			{
				IDisposable disposable = current as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			this.mPageObjects.Clear();
			this.mImages.Clear();
		}
		void IExporter.StartPage(PageInfo inPage)
		{
			// Finishes the previous page by serializing it under the Parent that EndPage gave it,
			// then drops that page's objects; the counter reset makes object numbering restart per
			// page.
			if (this.mWordPage != null)
			{
				this.mWordPage.Serialize(this.mXmlFactory, this.Document);
				this.mWordPage.Dispose();
				this.mWordPage = null;
			}
			this.mPageObjectCounter = 1u;
			foreach (HashableObject current in this.mPageObjects.Values)
			{
				IDisposable disposable = current as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			this.mPageObjects.Clear();
			this.mWordPage = new WordPage(inPage, this.mPageNumber++, this.mResScaleX, this.mResScaleY);
			inPage.Dispose();
		}
		void IExporter.EndPage(PageLayout inPageLayout)
		{
			// A page without layout adds nothing to the body here.
			if (!inPageLayout.HasLayout)
			{
				return;
			}
			this.mWordPage.SetLayout(inPageLayout);
			WordParagraph[] array = new WordParagraph[inPageLayout.Paragraphs.Length];
			WordParagraph wordParagraph = null;
			WordParagraph wordParagraph2 = null;
			int num = 0;
			try
			{
				for (int i = 0; i < inPageLayout.Paragraphs.Length; i++)
				{
					wordParagraph = new WordParagraph(this, inPageLayout.Paragraphs[i], inPageLayout);
					// Paragraphs lying wholly outside the page in either direction are disposed
					// and skipped, e.g. top -30 and bottom -5 are dropped on any page height
					// because bottom < 0.
					if (!WordExporter.IsOutside(wordParagraph.Top, wordParagraph.Bottom, this.mWordPage.Height) && !WordExporter.IsOutside(wordParagraph.Left, wordParagraph.Right, this.mWordPage.Width))
					{
						array[num] = wordParagraph;
						num++;
						// Only flowing (non-fixed) paragraphs are chained, and only to the
						// previous flowing one in the same column; a column change starts a new
						// chain, while fixed paragraphs are kept but neither link nor break the
						// chain.
						if (!wordParagraph.Fixed)
						{
							if (wordParagraph2 != null && wordParagraph2.Column == wordParagraph.Column)
							{
								wordParagraph.Previous = wordParagraph2;
								wordParagraph2.Next = wordParagraph;
							}
							wordParagraph2 = wordParagraph;
						}
					}
					else
					{
						wordParagraph.Dispose();
					}
				}
				// Every constructed paragraph is now either in the array or already disposed, so
				// clearing this keeps finally from disposing it again.
				wordParagraph = null;
				if (num > 0)
				{
					// One PageContext is passed by reference through all serializations in page
					// order, so each paragraph sees the state left by earlier ones.
					WordParagraph.PageContext pageContext = default(WordParagraph.PageContext);
					for (int i = 0; i < num; i++)
					{
						array[i].Serialize(this.mXmlFactory, ref pageContext);
					}
					// wordParagraph2 now becomes the last kept paragraph, fixed or not.
					wordParagraph2 = array[num - 1];
				}
				else
				{
					// With no visible paragraph an empty one is created, so the page still has a
					// paragraph whose properties can host it.
					wordParagraph = new WordParagraph(this, inPageLayout);
					wordParagraph2 = wordParagraph;
					wordParagraph2.CreateParagraphElements(this.mXmlFactory);
				}
				// The page is serialized into this properties element at the next StartPage;
				// EndDoc overrides the Parent for the final page.
				this.mWordPage.Parent = wordParagraph2.LastParPr;
			}
			finally
			{
				if (wordParagraph != null)
				{
					wordParagraph.Dispose();
				}
				for (int i = 0; i < num; i++)
				{
					array[i].Dispose();
				}
			}
		}
		bool IExporter.AddText(WebAlvetor.ABCpdf11.Exporters.TextObject inText)
		{
			// Every text gets its own counter value and entry; Dictionary.Add throws if the hash
			// is already present.
			HashableTextObject hashableTextObject = new HashableTextObject(inText, this.mPageObjectCounter++);
			this.mPageObjects.Add(hashableTextObject.Hash, hashableTextObject);
			// Text keys carry no object info.
			inText.AddToLayout(this.MakeHash(hashableTextObject.Hash, null));
			return true;
		}
		void IExporter.AddPath(PathObject inPath)
		{
			Drawing drawing;
			// None drops the path entirely, so it is neither stored nor added to the layout; Image
			// renders paths as pictures and Vml as drawing paths.
			if (this.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Image)
			{
				if (this.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Vml)
				{
					return;
				}
				drawing = new DrawingPath(this, this.Document, this.mPageObjectCounter);
			}
			else
			{
				drawing = new DrawingPicture(this, this.Document, this.mPageObjectCounter);
			}
			string text = drawing.AddPath(inPath);
			HashableObject hashableObject;
			// A drawing whose hash is already stored is discarded in favour of the stored one, but
			// the info string from the new drawing's AddPath is still used in the key.
			if (!this.mPageObjects.TryGetValue(drawing.Hash, out hashableObject))
			{
				// Only newly stored drawings embed their image and advance the counter.
				if (drawing.Image != null)
				{
					drawing.Image.Embed();
				}
				this.mPageObjectCounter += 1u;
				this.mPageObjects.Add(drawing.Hash, drawing);
			}
			else
			{
				drawing.Dispose();
				drawing = (Drawing)hashableObject;
			}
			inPath.AddToLayout(this.MakeHash(drawing.Hash, text));
		}
		void IExporter.AddImage(ImageBitmap inBitmap)
		{
			DrawingPicture drawingPicture = new DrawingPicture(this, this.Document, this.mPageObjectCounter);
			string text;
			HashableObject hashableObject;
			// The hash is looked up before AddBitmap here; on a match the stored picture is reused
			// and AddBitmap runs on it to produce this image's info string.
			if (!this.mPageObjects.TryGetValue(drawingPicture.Hash, out hashableObject))
			{
				text = drawingPicture.AddBitmap(inBitmap);
				if (drawingPicture.Image != null)
				{
					drawingPicture.Image.Embed();
				}
				this.mPageObjectCounter += 1u;
				this.mPageObjects.Add(drawingPicture.Hash, drawingPicture);
			}
			else
			{
				drawingPicture.Dispose();
				drawingPicture = (DrawingPicture)hashableObject;
				text = drawingPicture.AddBitmap(inBitmap);
			}
			inBitmap.AddToLayout(this.MakeHash(drawingPicture.Hash, text));
		}
		void IExporter.AddClip(ClipRegion inRegion)
		{
			this.mGraphicsStack.NewClip(new GeometryProxy(inRegion));
		}
		void IExporter.SaveGraphicsState()
		{
			this.mGraphicsStack.Save();
		}
		void IExporter.RestoreGraphicsState()
		{
			this.mGraphicsStack.Restore();
		}
		bool IExporter.SetCurrentFont(WebAlvetor.ABCpdf11.Exporters.Font inFont)
		{
			// The font table may return a different font object than the one given; a null result
			// means the font was not accepted, so the input is disposed and false returned.
			WebAlvetor.ABCpdf11.Exporters.Font font = this.mFonts.AddFont(this.mXmlFactory, inFont);
			if (font == null)
			{
				inFont.Dispose();
				return false;
			}
			this.mGraphicsStack.NewFont(font);
			return true;
		}
		void IExporter.PaintShade(PatternBitmap pattern)
		{
		}
		void IExporter.SetCurrentColor(WebAlvetor.ABCpdf11.Exporters.Color color)
		{
			if (color.Purpose == WebAlvetor.ABCpdf11.Exporters.ColorPurpose.Fill)
			{
				this.mGraphicsStack.NewFill(new ColorProxy(color));
				return;
			}
			// Colors with any other purpose are ignored.
			if (color.Purpose == WebAlvetor.ABCpdf11.Exporters.ColorPurpose.Stroke)
			{
				this.mGraphicsStack.NewStroke(new ColorProxy(color));
			}
		}
		void IExporter.PushTransparencyGroup(TransparencyGroup group)
		{
		}
		void IExporter.PopTransparencyGroup(BlendInfo blendInfo)
		{
		}
		private static bool IsOutside(double lower, double upper, double len)
		{
			// Treats [lower, upper] as outside [0, len] when it ends below 0 or starts past len,
			// or when it is non-empty and only touches an edge; e.g. lower 792, upper 800, len 792
			// is outside, while an inverted range such as 500 to 100 is not.
			return upper < 0.0 || lower > len || (lower < upper && (upper <= 0.0 || lower >= len));
		}
		public Style AddStyle()
		{
			// Snapshots the graphics state as a Style and keeps the first Style stored under each
			// hash, so equal states share one instance.
			Style currentStyle = this.CurrentStyle;
			Style result;
			if (!this.mStyles.TryGetValue(currentStyle.Hash, out result))
			{
				this.mStyles.Add(currentStyle.Hash, currentStyle);
				return currentStyle;
			}
			return result;
		}
		public Style CurrentStyle
		{
			get
			{
				return new Style(this.mGraphicsStack.Current);
			}
		}
		private string MakeHash(string inObjectHash, string inObjectInfo)
		{
			// The key is built from the object hash, the deduplicated style and optional info,
			// passed in that order; the Get methods below read the parts back by index.
			return HashUtils.MakeHash(inObjectHash, this.AddStyle(), inObjectInfo);
		}
		public HashableObject GetHashableObject(string inHash)
		{
			// Reads component 0; the indexer throws if that hash is not in mPageObjects, which
			// holds only the current page's objects.
			string hashComponent = HashUtils.GetHashComponent(inHash, 0, 2);
			if (hashComponent != null)
			{
				return this.mPageObjects[hashComponent];
			}
			return null;
		}
		public Style GetStyle(string inHash)
		{
			// Reads component 1 and looks it up in the document-wide style map, whose indexer
			// throws on an unknown hash.
			string hashComponent = HashUtils.GetHashComponent(inHash, 1, 2);
			if (hashComponent != null)
			{
				return this.mStyles[hashComponent];
			}
			return null;
		}
		public string GetObjectInfo(string inHash)
		{
			// Reads component 2, the slot for the info argument given to MakeHash.
			return HashUtils.GetHashComponent(inHash, 2, 3);
		}
		public void WriteToPart(XmlDocument inDocument, PackagePart inPart)
		{
			// FileMode.Create replaces any earlier content of the part; the XML is written as
			// UTF-8 without indentation.
			using (StreamWriter streamWriter = new StreamWriter(inPart.GetStream(FileMode.Create, FileAccess.Write), Encoding.UTF8))
			{
				XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
				xmlWriterSettings.Indent = false;
				xmlWriterSettings.NewLineOnAttributes = false;
				using (XmlWriter w = XmlWriter.Create(streamWriter, xmlWriterSettings))
				{
					inDocument.WriteTo(w);
					w.Flush();
				}
			}
		}
	}
}
