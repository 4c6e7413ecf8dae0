/*
 * Converts rendered PDF pages into one XHTML document and writes a stylesheet, a script file,
 * embedded font files and image files into a side folder. The constructor resolves that folder and
 * the title, then opens the html, head and body elements. The renderer then drives each page
 * through StartPage, the Add and graphics-state callbacks, and EndPage, and Close finishes the
 * markup. While a page is rendered, each text, path and bitmap becomes a page object plus a style,
 * and their keys are stored in the item's ManagedInfo. At EndPage the laid-out lines carry those
 * keys back, so the objects can be found again and written in id order.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf9.Internal.Imaging;
using WebAlvetor.ABCpdf9.Internal.Render;
using WebAlvetor.ABCpdf9.Objects;

namespace WebAlvetor.ABCpdf9.Internal.Exporters.HTML
{
	/// <summary>
	/// Serves both as the exporter handed to the renderer and as the sink that receives each page's
	/// content. Styles and embedded fonts persist across pages, while page objects and page style
	/// counts are reset for every page.
	/// </summary>
	internal sealed class HTMLExporter : IExporter, IPageContentSink, IDisposable
	{
		/// <summary>
		/// Used as the title when neither the document info nor a file name for the output stream
		/// supplies one. StyleSheetName and JavaScriptName compare against it to fall back to
		/// DefaultStyle.css and DefaultCode.js.
		/// </summary>
		private const string NO_TITLE_AVAILABLE = "No title available";
		private readonly NSaveOptions mSaveOptions;
		private XSaveOptions.EmbeddedGraphicsType mEmbeddedGraphics;
		private XSaveOptions.FontSubstitutionType mFontSubstitution;
		/// <summary>
		/// mFolder is the directory on disk that receives the side files. mFolderUrl is the prefix
		/// written into href and src attributes, and every branch that sets it ends it with '/'.
		/// </summary>
		private string mFolder;
		private string mFolderUrl;
		private string mTitle;
		private System.Xml.XmlWriter mWriter;
		private System.IO.TextWriter mStyleWriter;
		private Javascript mJsWriter;
		/// <summary>
		/// mTransform maps page content to output points and includes the page matrix;
		/// mExternalTransform is the same mapping without the page matrix. StartPage flips both so
		/// that y grows downward.
		/// </summary>
		private XTransform mTransform;
		private XTransform mExternalTransform;
		private XRect mPdfBox;
		/// <summary>
		/// Accumulates the height of every page set so far.
		/// </summary>
		private double mTotalHeight;
		private PdfFont mCurrentFont;
		private CssStyle mDefaultPageStyle;
		/// <summary>
		/// Ratio of 72 to the render resolution, reset to 1 whenever SetRenderForPage gets an
		/// unusable resolution.
		/// </summary>
		private double mResScaleX = 1.0;
		private double mResScaleY = 1.0;
		private GraphicsStack mGraphicsStack = new GraphicsStack();
		/// <summary>
		/// Maps a font's FullName to the CSS family name of its written font file, so each font is
		/// written to disk at most once per document.
		/// </summary>
		private Dictionary<string, string> mEmbeddedFonts = new Dictionary<string, string>();
		/// <summary>
		/// Holds every style of the document keyed by its hash; styles that have been serialized
		/// hold a class name.
		/// </summary>
		private Dictionary<string, CssStyle> mStyles = new Dictionary<string, CssStyle>();
		/// <summary>
		/// Holds the current page's objects keyed by hash; the hashes stored in ManagedInfo are
		/// resolved against this map at EndPage.
		/// </summary>
		private Dictionary<string, HashableObject> mPageObjects = new Dictionary<string, HashableObject>();
		/// <summary>
		/// Counts how often each style hash was requested on the current page; DefaultPageStyle
		/// picks from these counts.
		/// </summary>
		private Dictionary<string, int> mPageStyles = new Dictionary<string, int>();
		/// <summary>
		/// Restarts at 1 on each page and gives objects ids in order of arrival; FlushLowerDrawings
		/// uses these ids to keep canvases and text in drawing order.
		/// </summary>
		private uint mPageObjectCounter;
		private uint mStyleCounter;
		private uint mPageNumber;
		private uint mUniqueCounter;
		private ImageCache mImages = new ImageCache();

		/// <summary>
		/// ProcessSaveOptions has to run first, because the title, the folder and the folder URL it
		/// sets are written into the head below.
		/// </summary>
		public HTMLExporter(System.IO.Stream inStream, NDoc inDoc, NSaveOptions inSaveOptions)
		{
			mSaveOptions = inSaveOptions;

			ProcessSaveOptions(inDoc, inStream);

			// Indent only affects layout; AddTextRuns bypasses the writer with WriteRaw for text
			// lines.
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			settings.Indent = true;

			mWriter = System.Xml.XmlWriter.Create(inStream, settings);
			mWriter.WriteStartDocument();
			mWriter.WriteDocType("html", "-//W3C//DTD XHTML 1.0 Strict//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd", null);
			mWriter.WriteStartElement("html", "http://www.w3.org/1999/xhtml");
			mWriter.WriteAttributeString("xml", "lang", null, "en");
			mWriter.WriteAttributeString("lang", "en");

			mWriter.WriteStartElement("head");

			mWriter.WriteStartElement("meta");
			mWriter.WriteAttributeString("http-equiv", "Content-Style-Type");
			mWriter.WriteAttributeString("content", "text/css");
			mWriter.WriteEndElement();

			mWriter.WriteStartElement("title");
			mWriter.WriteString(Title);
			mWriter.WriteFullEndElement();

			// The stylesheet link and the script elements are written only when the side folder
			// exists, and they must come before the head element is closed.
			InitializeStyleSheet();
			InitializeJs();
			mWriter.WriteFullEndElement();

			// The body and this outer div stay open for all pages; Close writes their end tags.
			mWriter.WriteStartElement("body");
			mWriter.WriteStartElement("div");
			mWriter.WriteAttributeString("style", "margin:1ex;");
		}

		bool IExporter.TransferPageData
		{
			get { return false; }
		}
		bool IExporter.RequiresTextLayout
		{
			get { return true; }
		}

		/// <summary>
		/// Closes the script and style writers, ends the div, body and html elements, and then
		/// releases the transforms, the font, the page objects and the image cache. Each field is
		/// nulled, so a later Dispose skips what was already done.
		/// </summary>
		public void Close()
		{
			{
				if (mJsWriter != null)
				{
					mJsWriter.Close();
					mJsWriter = null;
				}
				if (mStyleWriter != null)
				{
					mStyleWriter.Close();
					mStyleWriter = null;
				}
				if (mWriter != null)
				{
					mWriter.WriteFullEndElement();	// div 
					mWriter.WriteFullEndElement();	// body
					mWriter.WriteFullEndElement();	// html
					mWriter.Close();
					mWriter = null;
				}
				if (mTransform != null)
				{
					mTransform.Dispose();
					mTransform = null;
				}
				if (mExternalTransform != null)
				{
					mExternalTransform.Dispose();
					mExternalTransform = null;
				}
				if (mPdfBox != null)
				{
					mPdfBox.Dispose();
					mPdfBox = null;
				}
				if (mCurrentFont != null)
				{
					mCurrentFont.Dispose();
					mCurrentFont = null;
				}
				foreach (HashableObject entry in mPageObjects.Values)
				{
					IDisposable disposable = entry as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
				mPageObjects.Clear();
				mImages.Clear();
			}
		}

		/// <summary>
		/// Releases the same resources as Close, but closes the XML writer without writing the div,
		/// body and html end tags; Close has to run first for the markup to be complete.
		/// </summary>
		public void Dispose()
		{
			{
				if (mJsWriter != null)
				{
					mJsWriter.Dispose();
					mJsWriter = null;
				}
				if (mStyleWriter != null)
				{
					mStyleWriter.Dispose();
					mStyleWriter = null;
				}
				if (mWriter != null)
				{
					mWriter.Close();
					mWriter = null;
				}
				if (mTransform != null)
				{
					mTransform.Dispose();
					mTransform = null;
				}
				if (mExternalTransform != null)
				{
					mExternalTransform.Dispose();
					mExternalTransform = null;
				}
				if (mPdfBox != null)
				{
					mPdfBox.Dispose();
					mPdfBox = null;
				}
				if (mCurrentFont != null)
				{
					mCurrentFont.Dispose();
					mCurrentFont = null;
				}
				foreach (HashableObject entry in mPageObjects.Values)
				{
					IDisposable disposable = entry as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
				mPageObjects.Clear();
				mImages.Clear();
			}
		}

		int IPageContentSink.RequiredRuntimeVersion
		{
			get { return 3; }
		}

		/// <summary>
		/// Turns the render resolution into a scale factor; for example, 144 dpi gives 72 / 144 =
		/// 0.5, while exactly 72 dpi or a rejected value leaves 1.
		/// </summary>
		void IPageContentSink.SetRenderForPage(NRenderOpts inOptions)
		{
			{
				mResScaleX = 1.0;
				double dotsPerInchX = inOptions.DotsPerInchX;
				if (dotsPerInchX != 72.0)
				{
					// Accepts a value below 1 only if multiplying it by double.MaxValue still
					// exceeds 72, so zero is rejected. A larger value is accepted only if its
					// product with machine epsilon stays under 72, so absurdly large values are
					// rejected and the division cannot degenerate.
					if (((dotsPerInchX < 1.0) ? dotsPerInchX * double.MaxValue > 72.0 : dotsPerInchX * 2.2204460492503131E-16 < 72.0))
					{
						mResScaleX = 72.0 / dotsPerInchX;
					}
				}
				mResScaleY = 1.0;
				double dotsPerInchY = inOptions.DotsPerInchY;
				if (dotsPerInchY != 72.0)
				{
					if (((dotsPerInchY < 1.0) ? dotsPerInchY * double.MaxValue > 72.0 : dotsPerInchY * 2.2204460492503131E-16 < 72.0))
					{
						mResScaleY = 72.0 / dotsPerInchY;
					}
				}
			}
		}

		/// <summary>
		/// SetPage creates fresh page boxes and transforms. The previous page's objects are then
		/// disposed and the per-page style counts and the cached default style are cleared before
		/// the page number advances.
		/// </summary>
		void IPageContentSink.StartPage(PdfPage inPdfPage)
		{
			{
				SetPage(inPdfPage);

				mPageObjectCounter = 1;
				foreach (HashableObject entry in mPageObjects.Values)
				{
					IDisposable disposable = entry as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}

				mPageObjects.Clear();
				mPageStyles.Clear();
				mDefaultPageStyle = null;
				mPageNumber++;
				// The page receives the transform before the y-flip below. Only afterwards are
				// both transforms flipped.
				inPdfPage.Update(new PdfMatrix(mTransform), new PdfBox(mPdfBox), new PdfBox());
				// Mirrors y about the page height; for a 792 pt high page, PDF y = 0 at the bottom
				// maps to HTML top = 792.
				mTransform.Multiply(1, 0, 0, -1, 0, mPdfBox.Height);
				mExternalTransform.Multiply(1, 0, 0, -1, 0, mPdfBox.Height);
				inPdfPage.Dispose();
			}
		}

		/// <summary>
		/// Writes the page separator and a positioned div sized to the page box, then walks the
		/// laid-out lines. Each line's drawings and text are emitted so that canvases appear before
		/// any text drawn after them.
		/// </summary>
		void IPageContentSink.EndPage(PdfPageLayout inPageLayout)
		{
			{
				WritePageSeparator();
				mWriter.WriteStartElement("div");
				mWriter.WriteAttributeString("style", string.Format("position:relative;width:{0}pt;height:{1}pt;", TextUtils.MakeString(mPdfBox.Width), TextUtils.MakeString(mPdfBox.Height)));
				// Without layout paragraphs, only the empty sized div is written.
				if (inPageLayout.HasLayout && inPageLayout.Paragraphs.Length > 0)
				{
					string clip = string.Format("rect(0pt,{0}pt,{1}pt,0pt)", TextUtils.MakeString(mPdfBox.Width), TextUtils.MakeString(mPdfBox.Height));
					mWriter.WriteStartElement("div");
					mWriter.WriteAttributeString("style", string.Format("position:absolute;left:0pt;top:0pt;width:100%;height:100%;clip:{0};", clip));
					// The most-used text style of the page becomes the class of the clip div.
					if (DefaultPageStyle != null)
						mWriter.WriteAttributeString("class", DefaultPageStyle.ClassName);

					// Path objects waiting to be drawn into canvases, and the smallest id among
					// them; FlushLowerDrawings writes those that precede each text line.
					List<PathObject> pathObjs = new List<PathObject>();
					uint pathObjMinId = uint.MaxValue;
					foreach (PdfParagraph paragraph in inPageLayout.Paragraphs)
					{
						foreach (PdfLine line in paragraph.TextLines)
						{
							if (line.Drawings != null && line.Drawings.Length > 0)
								AddDrawings(line, pathObjs, ref pathObjMinId);
							if (line.TextRuns != null && line.TextRuns.Length > 0)
								AddTextRuns(line, pathObjs, ref pathObjMinId);
						}
					}
					// uint.MaxValue flushes every remaining path object after the last line.
					FlushLowerDrawings(pathObjs, ref pathObjMinId, uint.MaxValue);
					mWriter.WriteFullEndElement();
				}
				mWriter.WriteFullEndElement();
				// A page script function is called only if the Javascript writer registered one
				// for this page number.
				if (mJsWriter != null && mJsWriter.Functions.ContainsKey(PageNumber))
				{
					mWriter.WriteStartElement("script");
					mWriter.WriteAttributeString("type", "text/javascript");
					mWriter.WriteString(string.Format("{0}();", mJsWriter.GetFunctionForPage(PageNumber)));
					mWriter.WriteFullEndElement();
				}
				inPageLayout.Dispose();
			}
		}

		/// <summary>
		/// Chooses, and caches until the next StartPage, the style used most often on the current
		/// page. Only styles with a class name count, so only styles created by AddStyle(double)
		/// and serialized to the stylesheet can win, and only a strictly higher count replaces an
		/// earlier pick.
		/// </summary>
		public CssStyle DefaultPageStyle
		{
			get
			{
				if (mDefaultPageStyle != null)
					return mDefaultPageStyle;
				{
					int maxUsage = 0;
					foreach (string key in mPageStyles.Keys)
					{
						if (mPageStyles[key] > maxUsage)
						{
							CssStyle tmpDefaultPageStyle = mStyles[key];
							if (tmpDefaultPageStyle.ClassName != null)
							{
								maxUsage = mPageStyles[key];
								mDefaultPageStyle = tmpDefaultPageStyle;
							}
						}
					}
				}
				return mDefaultPageStyle;
			}
		}

		/// <summary>
		/// Writes a gray bar labelled with the page number, with a horizontal rule above it from
		/// page 2 on.
		/// </summary>
		private void WritePageSeparator()
		{
			{
				mWriter.WriteStartElement("div");
				mWriter.WriteAttributeString("style", "width:100%");
				if (mPageNumber > 1)
				{
				mWriter.WriteStartElement("hr");
				mWriter.WriteEndElement();
				}

				mWriter.WriteStartElement("table");
				mWriter.WriteAttributeString("style", "border:0;width:100%;");
				mWriter.WriteStartElement("tbody");
				mWriter.WriteStartElement("tr");
				mWriter.WriteStartElement("td");
				mWriter.WriteAttributeString("bgcolor", "eeeeee");
				mWriter.WriteAttributeString("align", "right");
				mWriter.WriteStartElement("font");
				mWriter.WriteAttributeString("face", "arial,sans-serif");
				mWriter.WriteStartElement("b");
				mWriter.WriteString(string.Format("Page {0}", mPageNumber));
				mWriter.WriteFullEndElement();	// b
				mWriter.WriteFullEndElement();	// font
				mWriter.WriteFullEndElement();	// td
				mWriter.WriteFullEndElement();	// tr
				mWriter.WriteFullEndElement();	// tbody
				mWriter.WriteFullEndElement();	// table
				mWriter.WriteFullEndElement();	// div
			}
		}

		/// <summary>
		/// Registers the text as a page object and keys its ManagedInfo with the object hash and a
		/// text style. The font size is the length of a unit vertical step mapped through the text
		/// matrix and the page transform; for example, a 12-unit text matrix at 96 dpi (scale 0.75)
		/// gives 9 pt.
		/// </summary>
		bool IPageContentSink.AddText(PdfText inPdfText)
		{
			PdfText pdfText = inPdfText;
			TextObject textObj = new TextObject(pdfText, mPageObjectCounter++);
			mPageObjects.Add(textObj.Hash, textObj);
			double fontSize;
			using (XTransform invM = inPdfText.Matrix.NewTransform())
			{
				invM.Multiply(mTransform);
				fontSize = invM.MappedDistance(0, 1);
			}
			inPdfText.ManagedInfo.Set(MakeHash(textObj.Hash, fontSize));
			inPdfText.Dispose();
			return true;
		}
		void IPageContentSink.AddPath(PdfPath inPath)
		{
			// With EmbeddedGraphics None, paths are only disposed and produce no output.
			if (mEmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.None)
			{
				// In Image mode, identical paths share one image object; the counter advances only
				// when a new object is added, so ids stay dense.
				if (mEmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Image)
				{
					Style style = AddStyle();
					ImageObject imgObj = new ImageObject(style, mTransform, mPageObjectCounter, mImages);
					string info = imgObj.AddPath(inPath, CreateImage);
					HashableObject obj;
					// On a hash hit, the new object is disposed and the existing one is reused for
					// the ManagedInfo key.
					if (!mPageObjects.TryGetValue(imgObj.Hash, out obj))
					{
						imgObj.Image.Embed();
						mPageObjectCounter++;
						mPageObjects.Add(imgObj.Hash, imgObj);
					}
					else
					{
						imgObj.Dispose();
						imgObj = (ImageObject)obj;
					}
					inPath.ManagedInfo.Set(MakeHash(imgObj.Hash, info));
				}
				else if (mEmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Html5Canvas)
				{
					Style style = AddStyle();
					PathObject pathObj = new PathObject(style, mTransform, mExternalTransform, mPageObjectCounter++, mImages);
					string info = pathObj.AddPath(inPath, CreateImage);
					mPageObjects.Add(pathObj.Hash, pathObj);
					inPath.ManagedInfo.Set(MakeHash(pathObj.Hash, info));
				}
			}
			inPath.Dispose();
		}
		/// <summary>
		/// Deduplicates bitmaps by a hash computed before any image is built. A repeat only
		/// recomputes the placement info against the existing object, so the image file is created
		/// and embedded once per page.
		/// </summary>
		void IPageContentSink.AddBitmap(PdfBitmap inBitmap)
		{
			Style style = AddStyle();
			ImageObject imgObj = new ImageObject(style, mTransform, mPageObjectCounter, mImages);
			imgObj.CreateHash(inBitmap);
			string info;
			HashableObject obj;
			if (!mPageObjects.TryGetValue(imgObj.Hash, out obj))
			{
				info = imgObj.AddBitmap(inBitmap, CreateImage);
				imgObj.Image.Embed();
				mPageObjectCounter++;
				mPageObjects.Add(imgObj.Hash, imgObj);
			}
			else
			{
				imgObj.Dispose();
				imgObj = (ImageObject)obj;
				info = imgObj.CreateInfo(inBitmap);
			}
			inBitmap.ManagedInfo.Set(MakeHash(imgObj.Hash, info));
			inBitmap.Dispose();
		}
		/// <summary>
		/// Same deduplication as AddBitmap, for cached bitmaps.
		/// </summary>
		void IPageContentSink.AddCachedBitmap(PdfCachedBitmap inBitmap)
		{
			Style style = AddStyle();
			ImageObject imgObj = new ImageObject(style, mTransform, mPageObjectCounter, mImages);
			imgObj.CreateHash(inBitmap);
			string info;
			HashableObject obj;
			if (!mPageObjects.TryGetValue(imgObj.Hash, out obj))
			{
				info = imgObj.AddBitmap(inBitmap, CreateImage);
				imgObj.Image.Embed();
				mPageObjectCounter++;
				mPageObjects.Add(imgObj.Hash, imgObj);
			}
			else
			{
				imgObj.Dispose();
				imgObj = (ImageObject)obj;
				info = imgObj.CreateInfo(inBitmap);
			}
			inBitmap.ManagedInfo.Set(MakeHash(imgObj.Hash, info));
			inBitmap.Dispose();
		}
		/// <summary>
		/// Clip, fill and stroke changes feed the graphics stack, whose current snapshot defines
		/// every style created afterwards.
		/// </summary>
		void IPageContentSink.AddClip(PdfRegion inRegion)
		{
			mGraphicsStack.NewClip(new RenderUtils.GeometryProxy(inRegion));
			inRegion.Dispose();
		}
		void IPageContentSink.SaveGraphicsState()
		{
			mGraphicsStack.Save();
		}
		void IPageContentSink.RestoreGraphicsState()
		{
			mGraphicsStack.Restore();
		}
		/// <summary>
		/// Returns false for Type 3 fonts, fonts without a full name, or when no stylesheet is
		/// being written, and disposes the font in those cases. On success the font becomes
		/// mCurrentFont, which text styles then use.
		/// </summary>
		bool IPageContentSink.SubstituteFont(PdfFont inFont)
		{
			mCurrentFont = null;
			if (mStyleWriter == null || inFont.FullName == null || inFont.FontType == PdfFont.TFontType.Type3)
			{
				inFont.Dispose();
				return false;
			}
			// Always only substitutes; any other setting first tries to convert the font and
			// substitutes only if that fails.
			bool substitued = mFontSubstitution == XSaveOptions.FontSubstitutionType.Always ? inFont.Substitute() : (inFont.Convert() || inFont.Substitute());
			if (!substitued || !inFont.GetMetrics())
			{
				inFont.Dispose();
				return false;
			}
			if (mCurrentFont != null)
				mCurrentFont.Dispose();
			mCurrentFont = inFont;
			// A font file is written only if the font has a stream, allows embedding and has not
			// been written before under the same FullName.
			if (inFont.Stream != null && inFont.IsEmbeddable && !mEmbeddedFonts.ContainsKey(inFont.FullName))
			{
				// The count of embedded fonts makes the family name unique; for example, a
				// TrueType family named My Font as the third embedded font becomes
				// My_Font_TrueType_2.
				string fontFamilyName = string.Format("{0}_{1}_{2}", inFont.FamilyName, inFont.FontType.ToString(), TextUtils.MakeString(mEmbeddedFonts.Count));
				fontFamilyName = fontFamilyName.Replace(' ', '_');
				fontFamilyName = fontFamilyName.Replace('+', '_');
				fontFamilyName = MakeFileName(fontFamilyName);
				string filename = System.IO.Path.Combine(mFolder, fontFamilyName) + (inFont.FontType == PdfFont.TFontType.TrueType ? ".ttf" : ".otf");
				using (System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
				{
					FileUtils.StreamToStream(inFont.Stream, fileStream);
				}
				mStyleWriter.WriteLine("@font-face {");
				mStyleWriter.WriteLine(string.Format("\tfont-family: '{0}';", fontFamilyName));
				mStyleWriter.WriteLine(string.Format("\tsrc: local('{0}');", fontFamilyName));
				mStyleWriter.WriteLine(string.Format("\tsrc: url('{0}') format('{1}');", System.IO.Path.GetFileName(filename),
																					(inFont.FontType == PdfFont.TFontType.TrueType ? "truetype" : "opentype")));
				mStyleWriter.WriteLine("}");
				mStyleWriter.WriteLine();
				mEmbeddedFonts.Add(inFont.FullName, fontFamilyName);
			}
			return true;
		}
		/// <summary>
		/// Shadings, transparency groups and soft masks produce no output here; the received
		/// objects are only disposed.
		/// </summary>
		void IPageContentSink.PaintShade(PdfPatternBitmap pattern)
		{
			pattern.Dispose();
		}
		void IPageContentSink.RefreshColor(PdfColor color)
		{
			if (color.Purpose == PdfColorPurpose.Fill)
			{
				mGraphicsStack.NewFill(new RenderUtils.ColorProxy(color));
			}
			else if (color.Purpose == PdfColorPurpose.Stroke)
			{
				mGraphicsStack.NewStroke(new RenderUtils.ColorProxy(color));
			}
			color.Dispose();
		}
		void IPageContentSink.PushTransparencyGroup(PdfTransparencyGroup group)
		{
			group.Dispose();
		}

		void IPageContentSink.PopTransparencyGroup(PdfBlendInfo blendInfo)
		{
			blendInfo.Dispose();
		}

		void IPageContentSink.RecycleSoftMask(Int32 softMaskId)
		{ }

		private string Title
		{
			get { return mTitle; }
		}
		private string FolderUrl
		{
			get { return mFolderUrl; }
		}
		/// <summary>
		/// Derived from the title, so a title of Report gives Report.css, with invalid file-name
		/// characters replaced.
		/// </summary>
		private string StyleSheetName
		{
			get { return (mTitle == NO_TITLE_AVAILABLE ? "DefaultStyle" : MakeFileName(mTitle)) + ".css"; }
		}
		private string JavaScriptName
		{
			get { return (mTitle == NO_TITLE_AVAILABLE ? "DefaultCode" : MakeFileName(mTitle)) + ".js"; }
		}
		/// <summary>
		/// Replaces every character the file system rejects in a file name with '_'; for example,
		/// a/b becomes a_b on systems where '/' is invalid.
		/// </summary>
		private static string MakeFileName(string inName)
		{
			System.Text.StringBuilder name = new System.Text.StringBuilder(inName);
			foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
				name.Replace(invalidChar, '_');
			return name.ToString();
		}
		/// <summary>
		/// Creates the stylesheet only once and only inside an existing folder; the return value
		/// says whether a stylesheet writer exists.
		/// </summary>
		private bool CreateStyleSheet()
		{
			if (mFolder != null && mStyleWriter == null)
			{
				if (System.IO.Directory.Exists(mFolder))
				{
					string path = System.IO.Path.Combine(mFolder, StyleSheetName);
					mStyleWriter = new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8);
				}
			}
			return mStyleWriter != null;
		}
		private bool CreateJsWriter()
		{
			if (mFolder != null && mJsWriter == null)
			{
				if (System.IO.Directory.Exists(mFolder))
				{
					string path = System.IO.Path.Combine(mFolder, JavaScriptName);
					mJsWriter = new Javascript(new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8));
				}
			}
			return mJsWriter != null;
		}
		private void InitializeStyleSheet()
		{
			if (CreateStyleSheet())
			{
				mWriter.WriteStartElement("link");
				mWriter.WriteAttributeString("rel", "stylesheet");
				mWriter.WriteAttributeString("type", "text/css");
				mWriter.WriteAttributeString("href", FolderUrl + StyleSheetName);
				mWriter.WriteEndElement();
			}
		}
		private void InitializeJs()
		{
			if (CreateJsWriter())
			{
				// The canvas helper script is written to the folder and referenced inside an
				// IE-only conditional comment, and the page script follows; the single space keeps
				// the script element from being written as self-closing.
				mWriter.WriteComment(string.Format("[if IE]><script type=\"text/javascript\" src=\"{0}\"></script><![endif]", FolderUrl + "excanvas-compiled.js"));
				System.IO.File.WriteAllText(System.IO.Path.Combine(mFolder, "excanvas-compiled.js"), WebAlvetor.ABCpdf.Properties.Resources.excanvas_compiled);
				mWriter.WriteStartElement("script");
				mWriter.WriteAttributeString("type", "text/javascript");
				mWriter.WriteAttributeString("src", FolderUrl + JavaScriptName);
				mWriter.WriteString(" ");
				mWriter.WriteFullEndElement();
			}
		}
		/// <summary>
		/// Empties the side folder, deleting all its files and subfolders, or creates it if it is
		/// missing. It leaves the folder alone when it is the current directory.
		/// </summary>
		private void SanitizeFolder()
		{
			{
				if (XPath.GetFullPath(mFolder) != XPath.GetFullPath(System.IO.Directory.GetCurrentDirectory()))
				{
					if (System.IO.Directory.Exists(mFolder))
					{
						System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(mFolder);
						foreach (System.IO.DirectoryInfo subDirectory in directory.GetDirectories())
						{
							subDirectory.Delete(true);
						}
						foreach (System.IO.FileInfo file in directory.GetFiles())
						{
							file.Delete();
						}
					}
					else
					{
						System.IO.Directory.CreateDirectory(mFolder);
					}
				}
			}
		}
		/// <summary>
		/// Validates the graphics mode and font substitution mode and fills in their defaults, then
		/// resolves the side folder, its URL and the title. Any graphics mode other than Image,
		/// Html5Canvas or None throws.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		[System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Assert, AllFiles = System.Security.Permissions.FileIOPermissionAccess.PathDiscovery)]
		private void ProcessSaveOptions(NDoc inDoc, System.IO.Stream inStream)
		{
			{
				if (mSaveOptions.EmbeddedGraphics != default(XSaveOptions.EmbeddedGraphicsType))
				{
					if (mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Image &&
						mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Html5Canvas &&
						mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.None)
					{
						throw PDFException.Create(string.Format("Unsupported path implementation in Html exporter: {0}.", mSaveOptions.EmbeddedGraphics.ToString()));
					}
					mEmbeddedGraphics = mSaveOptions.EmbeddedGraphics;
				}
				else
				{
					mEmbeddedGraphics = XSaveOptions.EmbeddedGraphicsType.Html5Canvas;
				}

				// The enum default means unset and becomes Always.
				mFontSubstitution = (mSaveOptions.FontSubstitution == default(XSaveOptions.FontSubstitutionType)) ? XSaveOptions.FontSubstitutionType.Always : mSaveOptions.FontSubstitution;

				// A path counts as input only for a FileStream whose name refers to an existing
				// file.
				string inputPath = null;
				System.IO.FileStream fileStream = inStream as System.IO.FileStream;
				if (fileStream != null)
				{
					inputPath = fileStream.Name;
					if (inputPath.Length <= 0 || !System.IO.File.Exists(inputPath))
						inputPath = null;
				}

				// A rooted Folder is used as given, without trailing separators. A relative Folder
				// sits beside the output file or under the current directory. With no Folder, the
				// output file's name without extension is used, so report.html gets the sibling
				// folder report.
				string folder = ((mSaveOptions.Folder == null || mSaveOptions.Folder.Length == 0) ? null : mSaveOptions.Folder);
				if (folder != null && System.IO.Path.IsPathRooted(folder))
				{
					mFolder = folder.TrimEnd(new char[]
				{
					'/',
					'\\'
				});
				}
				else
				{
					mFolder = System.IO.Path.Combine((inputPath != null) ? System.IO.Path.GetDirectoryName(inputPath) : System.IO.Directory.GetCurrentDirectory(), (folder != null) ? folder.TrimEnd(new char[]
				{
					'/',
					'\\'
				}) : ((inputPath != null) ? System.IO.Path.GetFileNameWithoutExtension(inputPath) : ""));
				}
				// Runs before any side file is written, so output from an earlier export into the
				// same folder is removed.
				SanitizeFolder();
				if (folder != null)
				{
					if (System.IO.Path.IsPathRooted(folder))
					{
						// A rooted folder is linked through its file URI, so the page refers to it
						// by absolute location.
						mFolderUrl = new Uri(mFolder).ToString() + "/";
					}
					else
					{
						// A relative Folder becomes a URL-encoded relative URL with forward
						// slashes; for example, img\big gives ./img/big/.
						mFolderUrl = "./" + HttpUtils.UrlPathEncode(folder.Replace('\\', '/')) + '/';
					}
				}
				else
				{
					mFolderUrl = (inputPath != null) ? ("./" + HttpUtils.UrlPathEncode(System.IO.Path.GetFileNameWithoutExtension(inputPath)) + '/') : "./";
				}

				// The title comes from the document info, then from the output file name, then
				// from the fixed fallback text.
				mTitle = inDoc.GetInfo(0, "Title");
				if (mTitle == null || mTitle.Length == 0)
				{
					if (inputPath != null)
						mTitle = System.IO.Path.GetFileNameWithoutExtension(inputPath);
					else
						mTitle = NO_TITLE_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// Builds the visible page box from the crop box, or the media box if there is none,
		/// intersected with the trim box and the art box and scaled by UserUnit. It then builds the
		/// output transforms.
		/// </summary>
		private void SetPage(PdfPage inPage)
		{
			{
				Page docPage = inPage.DocPage;

				XRect cropBox = docPage.CropBox ?? docPage.MediaBox;
				if (cropBox == null) { throw new InvalidOperationException("Cannot extract pdf page box."); }
				mPdfBox = new XRect();
				mPdfBox.SetRect(cropBox);
				XRect trimBox = docPage.TrimBox;
				if (trimBox != null) { mPdfBox.Intersect(trimBox); }
				XRect artBox = docPage.ArtBox;
				if (artBox != null) { mPdfBox.Intersect(artBox); }
				double originalWidth = mPdfBox.Width;
				double originalHeight = mPdfBox.Height;
				// Boxes with zero or negative size skip the UserUnit scaling.
				if (mPdfBox.Width > 0.0 && mPdfBox.Height > 0.0) { double userUnit = docPage.UserUnit; mPdfBox.Magnify(userUnit, userUnit); }

				mTransform = new XTransform(mResScaleX, 0, 0, mResScaleY, 0, 0);
				// Reapplies the UserUnit scaling to the transform; for example, UserUnit 2 doubles
				// the box, so content is magnified by 2 in each direction.
				if (originalWidth != mPdfBox.Width || originalHeight != mPdfBox.Height)
					mTransform.Magnify(mPdfBox.Width / originalWidth, mPdfBox.Height / originalHeight, 0, 0);
				// The external transform copies the state before the page matrix is applied.
				mExternalTransform = new XTransform();
				mExternalTransform.SetTransform(mTransform);
				mTransform.Multiply(inPage.Matrix.Transform);

				// Rotation 90 or 270 swaps width and height, so the HTML page div takes the
				// rotated shape.
				bool isLandscape = ((docPage.Rotation == 90 || docPage.Rotation == 270));
				if (isLandscape)
				{
					double temporaryValue = mPdfBox.Width;
					mPdfBox.Width = mPdfBox.Height;
					mPdfBox.Height = temporaryValue;
				}
				mTotalHeight += mPdfBox.Height;
			}
		}

		/// <summary>
		/// Text styles are keyed by graphics state, font and size. A new style is serialized at
		/// once with the next class number, while a known one returns the stored instance; both
		/// paths count one page use.
		/// </summary>
		private CssStyle AddStyle(double inFontSize)
		{
			{
				CssStyle style = new CssStyle(mGraphicsStack.Current, mCurrentFont, inFontSize);
				CssStyle existingStyle;
				if (!mStyles.TryGetValue(style.Hash, out existingStyle))
				{
					mStyles.Add(style.Hash, style);
					style.Serialize(mStyleWriter, mStyleCounter++, this);
					AddStyleToPageStyles(style);
					return style;
				}
				else
				{
					AddStyleToPageStyles(style);
					return existingStyle;
				}
			}
		}
		/// <summary>
		/// Graphics styles are registered but never serialized, so their class name stays null and
		/// DefaultPageStyle ignores them.
		/// </summary>
		private CssStyle AddStyle()
		{
			CssStyle style = new CssStyle(mGraphicsStack.Current);
			CssStyle existingStyle;
			if (!mStyles.TryGetValue(style.Hash, out existingStyle))
			{
				mStyles.Add(style.Hash, style);
				AddStyleToPageStyles(style);
				return style;
			}
			else
			{
				AddStyleToPageStyles(style);
				return existingStyle;
			}
		}
		private void AddStyleToPageStyles(CssStyle inStyle)
		{
			int styleUsage;
			if (!mPageStyles.TryGetValue(inStyle.Hash, out styleUsage))
				mPageStyles.Add(inStyle.Hash, 1);
			else
				mPageStyles[inStyle.Hash] = styleUsage + 1;
		}
		/// <summary>
		/// Builds the ManagedInfo key as object hash, space, style hash; for example, T1 S7. The
		/// parsing methods below split this key on spaces.
		/// </summary>
		private string MakeHash(string inObjectHash, double fontSize)
		{
			{
				Style style = AddStyle(fontSize);
				return string.Format("{0} {1}", inObjectHash, style.Hash);
			}
		}
		/// <summary>
		/// Adds the object's placement info as a third part, or an empty part when the info is
		/// null, giving keys such as I3 S2 info.
		/// </summary>
		private string MakeHash(string inObjectHash, string inObjectInfo)
		{
			{
				Style style = AddStyle();
				return string.Format("{0} {1} {2}", inObjectHash, style.Hash, inObjectInfo == null ? "" : inObjectInfo);
			}
		}
		/// <summary>
		/// Looks up the first part of a key among the current page's objects; a key with one part
		/// gives null, and a hash not on this page throws from the dictionary lookup.
		/// </summary>
		public HashableObject GetHashableObject(string inHash)
		{
			string[] hashInfo = inHash.Split(' ');
			if (hashInfo.Length >= 2)
				return mPageObjects[hashInfo[0]];
			return null;
		}
		/// <summary>
		/// Resolves the second part of a key against the styles of the whole document.
		/// </summary>
		public CssStyle GetStyle(string inHash)
		{
			string[] hashInfo = inHash.Split(' ');
			if (hashInfo.Length >= 2)
				return mStyles[hashInfo[1]];
			return null;
		}
		/// <summary>
		/// Only three-part keys, as made for paths and bitmaps, carry object info.
		/// </summary>
		public string GetObjectInfo(string inHash)
		{
			string[] hashInfo = inHash.Split(' ');
			if (hashInfo.Length == 3)
				return hashInfo[2];
			return null;
		}
		/// <summary>
		/// Passed as the factory to image and path objects, so every image they create is written
		/// into the side folder with the page transform.
		/// </summary>
		private IEmbeddedImage CreateImage(System.Windows.Media.Imaging.BitmapSource inBitmap, string inHash, Style inStyle, XTransform inMatrix, bool isTransparent)
		{
			return new HTMLImage(new TranformedImage(inStyle, inBitmap, inMatrix, mTransform, isTransparent, false), inHash, mFolder);
		}
		/// <summary>
		/// Converts the line's runs, writes any pending canvases whose ids do not exceed the line's
		/// id, and then writes the line's markup raw. The runs and the line are disposed even if
		/// writing fails.
		/// </summary>
		private void AddTextRuns(PdfLine inLine, List<PathObject> inPathObjs, ref uint inPathObjMinId)
		{
			TextLine textLine = null;
			TextRun[] runs = new TextRun[inLine.TextRuns.Length];
			try
			{
				for (int i = 0; i < inLine.TextRuns.Length; ++i)
				{
					runs[i] = new TextRun(inLine.TextRuns[i], this, mTransform);
				}
				textLine = new TextLine(this, runs);
				FlushLowerDrawings(inPathObjs, ref inPathObjMinId, textLine.Id);
				textLine.Write();
				mWriter.WriteRaw(textLine.XmlText.ToString());
			}
			finally
			{
				WebAlvetor.ABCpdf9.Internal.Render.Deserializable.DisposeOfArray(runs);
				if (textLine != null)
					textLine.Dispose();
			}
		}
		/// <summary>
		/// Images are written in place as soon as they are met, after any pending canvases with
		/// lower ids. Path objects are only queued, and the smallest queued id is tracked for
		/// FlushLowerDrawings.
		/// </summary>
		private void AddDrawings(PdfLine inLine, List<PathObject> inPathObjs, ref uint inPathObjMinId)
		{
			foreach (PdfDrawing drawing in inLine.Drawings)
			{
				HashableObject obj = GetHashableObject(drawing.ManagedInfo.Info);
				ImageObject imgObj = obj as ImageObject;
				if (imgObj != null)
				{
					imgObj.DecodeInfo(GetObjectInfo(drawing.ManagedInfo.Info));
					FlushLowerDrawings(inPathObjs, ref inPathObjMinId, imgObj.Id);
					HTMLImage image = (HTMLImage)imgObj.Image;
					image.Write(imgObj, mWriter, FolderUrl);
				}
				else
				{
					PathObject pathObj = obj as PathObject;
					if (pathObj != null)
					{
						// When the queue is empty the min id may hold a stale value, so it is
						// replaced rather than compared.
						if (inPathObjs.Count <= 0 || pathObj.Id < inPathObjMinId)
							inPathObjMinId = pathObj.Id;
						inPathObjs.Add(pathObj);
					}
				}
			}
		}
		/// <summary>
		/// Orders path objects by their id, that is by the order in which they arrived on the page.
		/// </summary>
		private sealed class PathObjectIdComparer : IComparer<PathObject>
		{
			public int Compare(PathObject x, PathObject y)
			{
				return _comparer.Compare(x.Id, y.Id);
			}
			private IComparer<uint> _comparer = Comparer<uint>.Default;
		}
		/// <summary>
		/// Writes every queued path object whose id is at most inEndId, grouping runs of
		/// consecutive ids into a single canvas. The written objects are removed, and the min id is
		/// reset to that of what remains; for example, with ids 3, 4 and 6 and an end id of 5,
		/// objects 3 and 4 share one canvas and the min id becomes 6.
		/// </summary>
		private void FlushLowerDrawings(List<PathObject> inPathObjs, ref uint inPathObjMinId, uint inEndId)
		{
			// Nothing queued lies at or below the end id, so the queue is left untouched.
			if (inEndId < inPathObjMinId)
				return;
			bool sortPathObjs = false;
			uint pathObjMinId = uint.MaxValue;
			int canvasItems = 0;
			// uint.MaxValue takes everything; sorting is needed only when more than one object is
			// queued.
			if (inEndId >= uint.MaxValue)
			{
				canvasItems = inPathObjs.Count;
				if (canvasItems > 1)
					sortPathObjs = true;
			}
			else
			{
				// Swaps each selected object into the front block in place, and notes whether that
				// block arrived out of id order.
				for (int i = 0; i < inPathObjs.Count; ++i)
				{
					PathObject drawing = inPathObjs[i];
					if (drawing.Id <= inEndId)
					{
						if (i != canvasItems)
						{
							inPathObjs[i] = inPathObjs[canvasItems];
							inPathObjs[canvasItems] = drawing;
						}
						if (!sortPathObjs &&
							canvasItems > 0 && drawing.Id < inPathObjs[canvasItems - 1].Id)
						{
							sortPathObjs = true;
						}
						++canvasItems;
					}
					else if (drawing.Id < pathObjMinId)
						pathObjMinId = drawing.Id;
				}
			}
			if (canvasItems > 0)
			{
				if (sortPathObjs)
					inPathObjs.Sort(0, canvasItems, new PathObjectIdComparer());
				int curItem = 0;
				for (int i = 0; i < canvasItems; ++i)
				{
					// A gap in the ids means another object was drawn in between, so a new canvas
					// starts; 3, 4, 7 gives canvases for 3 and 4 and for 7.
					if (i >= canvasItems - 1 ||
						inPathObjs[i + 1].Id - inPathObjs[i].Id > 1)
					{
						Canvas canvas = new Canvas(inPathObjs, curItem, i + 1 - curItem, FolderUrl);
						canvas.Write(this);
						curItem = i + 1;
					}
				}
				// After a full flush the min id stays uint.MaxValue, which matches the now empty
				// queue.
				inPathObjs.RemoveRange(0, canvasItems);
			}
			inPathObjMinId = pathObjMinId;
		}

		/// <summary>
		/// Pre-increment, so the first value returned is 1.
		/// </summary>
		public uint NextUniqueCounter()
		{
			return ++mUniqueCounter;
		}

		public System.Xml.XmlWriter Writer
		{
			get { return mWriter; }
		}

		public System.IO.TextWriter StyleWriter
		{
			get { return mStyleWriter; }
		}

		public Javascript JsWriter
		{
			get { return mJsWriter; }
		}

		public uint PageNumber
		{
			get { return mPageNumber; }
		}

		public Dictionary<string, string> EmbeddedFonts
		{
			get { return mEmbeddedFonts; }
		}

		//--- Nested class ---------------------------------------------------
		internal sealed class CssStyle : Style
		{
			/// <summary>
			/// The class name stays null until Serialize runs, which only happens for styles
			/// created through AddStyle(double).
			/// </summary>
			private string mClassName;
			private double mFontSize;
			public CssStyle(GraphicsStack.Snapshot inGraphicsStack)
				: base()
			{
				mGraphicsStack = new GraphicsStack.Snapshot(inGraphicsStack);
				CreateHash();
			}
			/// <summary>
			/// Keeps a copy of the graphics snapshot, so later stack changes do not alter this
			/// style.
			/// </summary>
			public CssStyle(GraphicsStack.Snapshot inGraphicsStack, PdfFont inFont, double inFontSize)
				: base()
			{
				mGraphicsStack = new GraphicsStack.Snapshot(inGraphicsStack);
				mFont = inFont;
				mFontSize = inFontSize;
				CreateHash();
			}
			/// <summary>
			/// Joins font name, graphics state and font size; a size of zero or less leaves the
			/// last part empty.
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0},{1},{2}", mFont == null ? "" : mFont.FullName, mGraphicsStack.ToString(), mFontSize <= 0 ? "" : TextUtils.MakeString(mFontSize));
			}
			/// <summary>
			/// Writes one CSS class using the embedded family name, or the font name if none is
			/// embedded, followed by a cleaned fallback name.
			/// </summary>
			public void Serialize(System.IO.TextWriter inWriter, uint inCounter, HTMLExporter inExporter)
			{
				{
					string tmpFontName;
					if (!inExporter.EmbeddedFonts.TryGetValue(mFont.FullName, out tmpFontName))
						tmpFontName = mFont.Name;
					string substituteFontName = (mFont.IsSubstituted ? mFont.FamilyName : mFont.Name);
					if (!mFont.IsSubstituted)
					{
						// For a font that was not substituted, the text before '+' and anything
						// from '#' on are dropped; for example, ABCDEF+Helvetica becomes
						// Helvetica.
						if (substituteFontName.Contains("+"))
							substituteFontName = substituteFontName.Substring(substituteFontName.IndexOf('+') + 1);
						if (substituteFontName.Contains("#"))
							substituteFontName = substituteFontName.Substring(0, substituteFontName.IndexOf('#'));
					}
					string fontFamilyName = string.Format("{0},{1}", tmpFontName, substituteFontName);
					// The counter passed by AddStyle increases once per serialized style, giving
					// class names fmt-0, fmt-1 and so on.
					mClassName = string.Format("fmt-{0}", TextUtils.MakeString((double)inCounter));
					// Bold is written only for substituted fonts, and the fill color is written as
					// a hex color value.
					inWriter.WriteLine(string.Format(".{0}{{font-style:{1};font-weight:{2};font-family:{3},serif;color:#{4};font-size:{5}pt;}}",
													mClassName,
													mFont.Italic ? "italic" : "normal",
													mFont.Bold && mFont.IsSubstituted ? "bold" : "normal",
													fontFamilyName,
													TextUtils.MakeString(Fill),
													TextUtils.MakeString(mFontSize)));
					inWriter.WriteLine();
				}
			}
			public string ClassName
			{
				get { return mClassName; }
			}
			public double FontSize
			{
				get { return mFontSize; }
			}
		}
	}
}
