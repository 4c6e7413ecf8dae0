/*
 * Converts a rendered PDF document into one XHTML stream plus companion files in a folder: a CSS
 * style sheet, a JavaScript file, an excanvas script, font files and images. A caller drives it
 * through IExporter, calling StartDoc, then for each page StartPage, the Add and graphics-state
 * calls and EndPage, and finally EndDoc. During a page, the Add methods register text, paths and
 * bitmaps as hashable page objects and stamp each with a hash that joins the object, its CSS style
 * and extra info. EndPage then reads those hashes back from the laid-out lines and writes
 * absolutely positioned HTML. Styles last for the whole document, while page objects, per-page
 * style counts and the object counter reset at each page.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;
using WebAlvetor.ABCpdf10.Exporters.HTML;

namespace WebAlvetor.ABCpdf10.Exporters.HTML {
	/// <summary>
	/// Dispose and EndDoc both run Cleanup, which nulls each field it releases, so a second call
	/// skips those fields.
	/// </summary>
	internal sealed class HTMLExporter : IExporter, IDisposable
	{
		public 	HTMLExporter() {
			// TextRenderingOptions reports these flags unchanged; EndPage writes page content only
			// from the layout's paragraphs.
			mTextOpts = ETextRenderFlags.RequiresTextLayout | ETextRenderFlags.UseTextAscentDescent;
			mEmbeddedFonts = new Dictionary<string, string>();
			mStyles = new Dictionary<string, CssStyle>();
			mPageObjects = new Dictionary<string, HashableObject>();
			mPageStyles = new Dictionary<string, int>();
			mImages = new ImageCache();
			mGraphicsStack = new GraphicsStack();
		}

		public void Dispose() {
			Cleanup();
		} // Dispose

		#region IExporter Implementation

		int IExporter.RequiredRuntimeVersion { get { return 3; } }

		ETextRenderFlags IExporter.TextRenderingOptions { get { return mTextOpts; } }

		/// <summary>
		/// ProcessSaveOptions must run first, because it sets mFolder, mTitle and
		/// mEmbeddedGraphics, which the title element, the style sheet and the JavaScript writer
		/// all depend on.
		/// </summary>
		void IExporter.StartDoc(Doc inDoc, Stream outputStream) {
			mSaveOptions = inDoc.SaveOptions;
			ProcessSaveOptions(inDoc, outputStream);
			SetRenderForPage(inDoc);
			CreateAndInitXmlWriter(outputStream);
			InitializeStyleSheet();
			InitializeJs();
			// This closes the head element opened in CreateAndInitXmlWriter. The body and margin
			// div opened next stay open until EndDoc.
			mWriter.WriteFullEndElement();
			mWriter.WriteStartElement("body");
			mWriter.WriteStartElement("div");
			mWriter.WriteAttributeString("style", "margin:1ex;");
			if (mSaveOptions.mOptions.ExportArgs != null) {
				mSaveOptions.mOptions.ExportArgs.SetExporter(this);
			}
		} // StartDoc

		/// <summary>
		/// The three end elements close the margin div, body and html opened by StartDoc. The side
		/// writers are closed before the XML writer, and then Cleanup releases everything else.
		/// </summary>
		void IExporter.EndDoc() {
			mWriter.WriteFullEndElement();
			mWriter.WriteFullEndElement();
			mWriter.WriteFullEndElement();
			if (mJsWriter != null) {
				mJsWriter.Close();
			}
			if (mStyleWriter != null) {
				mStyleWriter.Close();
			}
			mWriter.Close();
			Cleanup();
		} // EndDoc

		/// <summary>
		/// SetPage builds mPdfBox and mTransform for this page before the transform is reported to
		/// the page and flipped below.
		/// </summary>
		void IExporter.StartPage(PdfPage inPage) {
			SetPage(inPage);
			// Object Ids restart at 1 on each page, and the previous page's objects are disposed,
			// so hashes from an earlier page no longer resolve.
			mPageObjectCounter = 1;
			foreach (HashableObject obj in mPageObjects.Values) {
				IDisposable d = obj as IDisposable;
				if (d != null) {
					d.Dispose();
				}
			}
			mPageObjects.Clear();
			mPageStyles.Clear();
			mDefaultPageStyle = null;
			mPageNumber++;
			inPage.Update(new PdfMatrix(mTransform), new PdfBox(mPdfBox), new PdfBox());
			// Combines a vertical flip about the page height, (x, y) to (x, H - y), so PDF's
			// bottom-up y becomes HTML's top-down y; with H = 792, y = 0 maps to 792.
			mTransform.Multiply(1, 0, 0, -1, 0, mPdfBox.Height);
			mExternalTransform.Multiply(1, 0, 0, -1, 0, mPdfBox.Height);
			// The box's left and bottom offsets are applied only when the page has an explicit
			// crop box.
			if (inPage.DocPage.CropBox != null) {
				mTransform.Translate(-mPdfBox.Left, mPdfBox.Bottom);
			}
			inPage.Dispose();
		} // StartPage

		/// <summary>
		/// The page separator, whether custom or default, is written before the page's own sized
		/// div.
		/// </summary>
		void IExporter.EndPage(PdfPageLayout inPageLayout) {
			if (mSaveOptions.mOptions.ExportArgs != null) {
				mSaveOptions.mOptions.ExportArgs.WritePageSeparator(mPageNumber);
			}
			else {
				WriteDefaultPageSeparator(mPageNumber);
			}
			mWriter.WriteStartElement("div");
			mWriter.WriteAttributeString("style", String.Format("position:relative;width:{0}pt;height:{1}pt;",
				TextUtils.MakeString(mPdfBox.Width), TextUtils.MakeString(mPdfBox.Height)));
			// A page without a layout, or with no paragraphs, produces only an empty div of the
			// page size.
			if (inPageLayout.HasLayout && inPageLayout.Paragraphs.Length > 0) {
				string clipRect = String.Format("rect(0pt,{0}pt,{1}pt,0pt)",
					TextUtils.MakeString(mPdfBox.Width), TextUtils.MakeString(mPdfBox.Height));
				mWriter.WriteStartElement("div");
				mWriter.WriteAttributeString("style", String.Format(
					"position:absolute;left:0pt;top:0pt;width:100%;height:100%;clip:{0};", clipRect));
				if (DefaultPageStyle != null) {
					mWriter.WriteAttributeString("class", DefaultPageStyle.ClassName);
				}
				// Drawings and bitmaps come as part of a line along with other text;
				// we need to check if there are multiple consecutive lines each containing drawings,
				// and if so, combine them into one HTML5 canvas object
				List<PathObject> pathObjs = new List<PathObject>();
				// This holds the lowest Id in the queue of pending canvas paths. It stays
				// uint.MaxValue while the queue is empty, so flushes against a text line do
				// nothing until a path is queued.
				uint pathObjsMinId = uint.MaxValue;
				// Write Paragraphs and TextLines
				foreach (PdfParagraph para in inPageLayout.Paragraphs) {
					foreach (PdfLine line in para.TextLines) {
						if (line.Drawings != null && line.Drawings.Length > 0) {
							AddDrawings(line, pathObjs, ref pathObjsMinId);
						}
						if (line.TextRuns != null && line.TextRuns.Length > 0) {
							AddTextRuns(line, pathObjs, ref pathObjsMinId);
						}
					}
				}
				// An end Id of uint.MaxValue flushes every path still queued for this page.
				FlushLowerDrawings(pathObjs, ref pathObjsMinId, uint.MaxValue);
				mWriter.WriteFullEndElement();
			}
			mWriter.WriteFullEndElement();
			// The page-load call is emitted only if the Javascript writer registered a function
			// for this page number.
			if (mJsWriter != null && mJsWriter.Functions.ContainsKey(PageNumber)) {
				mWriter.WriteStartElement("script");
				mWriter.WriteAttributeString("type", "text/javascript");
				mWriter.WriteString(String.Format("{0}();",
					mJsWriter.GetFunctionForPage(PageNumber)));
				mWriter.WriteFullEndElement();
			}
			inPageLayout.Dispose();
		} // EndPage

		/// <summary>
		/// Each text item becomes a new page object. No deduplication is done, so the counter
		/// always advances.
		/// </summary>
		bool IExporter.AddText(PdfText inText) {
			PdfText lText = inText;
			TextObject txObj = new TextObject(lText, mPageObjectCounter++);
			mPageObjects.Add(txObj.Hash, txObj);
			XTransform ctm = inText.Matrix.NewTransform();
			using (ctm) {
				ctm.Multiply(mTransform);
				// The unit vertical vector is mapped through the text matrix combined with the
				// page transform, giving the font size in output units. For example, a text matrix
				// scaled by 12 on a page transform scaled by 0.5 gives 6.
				double scale = ctm.MappedDistance(0, 1);
				inText.ManagedInfo.Set(MakeHash(txObj.Hash, scale));
			}
			inText.Dispose();
			return true;
		} // AddText

		/// <summary>
		/// In Image mode, identical path images are deduplicated by hash and only a new object
		/// advances the counter and is embedded. In Html5Canvas mode, each path gets its own object
		/// and Id for FlushLowerDrawings to group. In None mode, the path is dropped.
		/// </summary>
		void IExporter.AddPath(PdfPath inPath) {
			if (mEmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.None) {
				if (mEmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Image) {
					Style ownerStyle = AddStyle();
					ImageObject pathObj = new ImageObject(ownerStyle, mTransform, mPageObjectCounter, mImages);
					string pathInfo = pathObj.AddPath(inPath, CreateImage);
					HashableObject existingObj;
					if (mPageObjects.TryGetValue(pathObj.Hash, out existingObj)) {
						pathObj.Dispose();
						pathObj = (ImageObject)existingObj;
					}
					else {
						pathObj.Image.Embed();
						mPageObjectCounter++;
						mPageObjects.Add(pathObj.Hash, pathObj);
					}
					// The hash stored on the path is what AddDrawings later splits back into page
					// object, style and info.
					inPath.ManagedInfo.Set(MakeHash(pathObj.Hash, pathInfo));
				}
				else if (mEmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Html5Canvas) {
					Style ownerStyle = AddStyle();
					PathObject pathObj = new PathObject(ownerStyle, mTransform, mExternalTransform, mPageObjectCounter++, mImages);
					string pathInfo = pathObj.AddPath(inPath, CreateImage);
					mPageObjects.Add(pathObj.Hash, pathObj);
					inPath.ManagedInfo.Set(MakeHash(pathObj.Hash, pathInfo));
				}
			}
			inPath.Dispose();
		} // AddPath

		/// <summary>
		/// CreateHash runs before any rendering, so a bitmap already on this page is found by hash
		/// and only needs fresh placement info from CreateInfo, not a second image file.
		/// </summary>
		void IExporter.AddBitmap(PdfBitmap inBitmap) {
			Style ownerStyle = AddStyle();
			ImageObject imgObj = new ImageObject(ownerStyle, mTransform, mPageObjectCounter, mImages);
			imgObj.CreateHash(inBitmap);
			string bmpInfo;
			HashableObject existingObj;
			if (!mPageObjects.TryGetValue(imgObj.Hash, out existingObj)) {
				bmpInfo = imgObj.AddBitmap(inBitmap, CreateImage);
				imgObj.Image.Embed();
				mPageObjectCounter++;
				mPageObjects.Add(imgObj.Hash, imgObj);
			}
			else {
				imgObj.Dispose();
				imgObj = (ImageObject)existingObj;
				bmpInfo = imgObj.CreateInfo(inBitmap);
			}
			inBitmap.ManagedInfo.Set(MakeHash(imgObj.Hash, bmpInfo));
			inBitmap.Dispose();
		} // AddBitmap

		/// <summary>
		/// This follows the same deduplicate-or-embed steps as AddBitmap, for cached bitmaps.
		/// </summary>
		void IExporter.AddCachedBitmap(PdfCachedBitmap inBitmap) {
			Style ownerStyle = AddStyle();
			ImageObject imgObj = new ImageObject(ownerStyle, mTransform, mPageObjectCounter, mImages);
			imgObj.CreateHash(inBitmap);
			string bmpInfo;
			HashableObject existingObj;
			if (!mPageObjects.TryGetValue(imgObj.Hash, out existingObj)) {
				bmpInfo = imgObj.AddBitmap(inBitmap, CreateImage);
				imgObj.Image.Embed();
				mPageObjectCounter++;
				mPageObjects.Add(imgObj.Hash, imgObj);
			}
			else {
				imgObj.Dispose();
				imgObj = (ImageObject)existingObj;
				bmpInfo = imgObj.CreateInfo(inBitmap);
			}
			inBitmap.ManagedInfo.Set(MakeHash(imgObj.Hash, bmpInfo));
			inBitmap.Dispose();
		} // AddCachedBitmap

		void IExporter.AddClip(PdfRegion inRegion) {
			// Clip, fill and stroke state live on mGraphicsStack, and AddStyle turns its Current
			// entry into a CSS style.
			mGraphicsStack.NewClip(new RenderUtils.GeometryProxy(inRegion));
			inRegion.Dispose();
		} // AddClip

		void IExporter.SaveGraphicsState() {
			mGraphicsStack.Save();
		} // SaveGraphicsState

		void IExporter.RestoreGraphicsState() {
			mGraphicsStack.Restore();
		} // RestoreGraphicsState

		/// <returns>true when font matches and was set</returns>
		bool IExporter.SetCurrentFont(PdfFont inFont) {
			// Every false return leaves no current font and disposes inFont. Fonts are refused
			// when there is no style sheet, the font has no full name, or the font is Type3.
			mCurrentFont = null;
			if (mStyleWriter == null || inFont.FullName == null || inFont.FontType == PdfFont.TFontType.Type3) {
				inFont.Dispose();
				return false;
			}
			else {
				// The Always policy goes straight to substitution; any other policy tries Convert
				// first and falls back to substitution.
				if (mFontSubstitution == XSaveOptions.FontSubstitutionType.Always) {
					if (!inFont.SetOrSubstitute()) {
						inFont.Dispose();
						return false;
					}
				}
				else if (!inFont.Convert() && !inFont.SetOrSubstitute()) {
					inFont.Dispose();
					return false;
				}
				if (!inFont.GetMetrics()) {
					inFont.Dispose();
					return false;
				}
				if (mCurrentFont != null) {
					mCurrentFont.Dispose();
				}
				mCurrentFont = inFont;
				// A font file is written at most once for each full name, and mEmbeddedFonts maps
				// that full name to the CSS family name.
				if (inFont.Stream != null && inFont.IsEmbeddable && !mEmbeddedFonts.ContainsKey(inFont.FullName)) {
					// The name is built as family, type and the count of fonts embedded so far.
					// For example, family "Times New", type TrueType and 0 earlier fonts give
					// Times_New_TrueType_0, saved as Times_New_TrueType_0.ttf.
					string fontName = String.Format("{0}_{1}_{2}",
						inFont.FamilyName, inFont.FontType.ToString(), TextUtils.MakeString(mEmbeddedFonts.Count));
					fontName = fontName.Replace(' ', '_');
					fontName = fontName.Replace('+', '_');
					fontName = SafeFileName(fontName);
					// TrueType fonts get .ttf and every other type gets .otf, matching the
					// truetype or opentype format named in the @font-face rule.
					string fontFilePath = Path.Combine(mFolder, fontName) + (inFont.FontType == PdfFont.TFontType.TrueType ? ".ttf" : ".otf");
					using (FileStream outStream = new FileStream(fontFilePath, FileMode.Create, FileAccess.Write)) {
						FileUtils.StreamToStream(inFont.Stream, outStream);
					}
					mStyleWriter.WriteLine("@font-face {");
					mStyleWriter.WriteLine(String.Format("\tfont-family: '{0}';", fontName));
					mStyleWriter.WriteLine(String.Format("\tsrc: local('{0}');", fontName));
					mStyleWriter.WriteLine(String.Format("\tsrc: url('{0}') format('{1}');",
						Path.GetFileName(fontFilePath), (inFont.FontType == PdfFont.TFontType.TrueType ? "truetype" : "opentype")));
					mStyleWriter.WriteLine("}");
					mStyleWriter.WriteLine();
					mEmbeddedFonts.Add(inFont.FullName, fontName);
				}
				return true;
			}
		} // SetCurrentFont

		/// <summary>
		/// Shadings and transparency groups are disposed and add nothing to the HTML.
		/// </summary>
		void IExporter.PaintShade(PdfPatternBitmap pattern) {
			pattern.Dispose();
		} // PaintShade

		void IExporter.SetCurrentColor(PdfColor color) {
			// Colors whose purpose is neither Fill nor Stroke are ignored.
			if (color.Purpose == PdfColorPurpose.Fill) {
				mGraphicsStack.NewFill(new RenderUtils.ColorProxy(color));
			}
			else if (color.Purpose == PdfColorPurpose.Stroke) {
				mGraphicsStack.NewStroke(new RenderUtils.ColorProxy(color));
			}
		} // SetCurrentColor

		void IExporter.PushTransparencyGroup(PdfTransparencyGroup group) {
			group.Dispose();
		} // PushTransparencyGroup

		void IExporter.PopTransparencyGroup(PdfBlendInfo blendInfo) {
			blendInfo.Dispose();
		} // PopTransparencyGroup

		void IExporter.RecycleSoftMask(int softMaskId) {
		} // RecycleSoftMask

		#endregion // IExporter Implementation

		#region Cleanup & Capabilities

		private void Cleanup() {
			if (mSaveOptions != null) {
				if (mSaveOptions.mOptions.ExportArgs != null) {
					mSaveOptions.mOptions.ExportArgs.SetExporter(null);
				}
				mSaveOptions = null;
			}
			if (mJsWriter != null) {
				mJsWriter.Dispose();
				mJsWriter = null;
			}
			if (mStyleWriter != null) {
				mStyleWriter.Dispose();
				mStyleWriter = null;
			}
			// The XML writer is only dropped here; EndDoc closes it before calling Cleanup.
			if (mWriter != null) {
				mWriter = null;
			}
			if (mTransform != null) {
				mTransform.Dispose();
				mTransform = null;
			}
			if (mExternalTransform != null) {
				mExternalTransform.Dispose();
				mExternalTransform = null;
			}
			if (mPdfBox != null) {
				mPdfBox.Dispose();
				mPdfBox = null;
			}
			if (mCurrentFont != null) {
				mCurrentFont.Dispose();
				mCurrentFont = null;
			}
			foreach (HashableObject obj in mPageObjects.Values) {
				IDisposable d = obj as IDisposable;
				if (d != null) {
					d.Dispose();
				}
			}
			mPageObjects.Clear();
			mImages.Clear();
		} // Cleanup

		#endregion // Cleanup & Capabilities

		#region Init Writers

		/// <summary>
		/// Writes the XHTML Strict prolog and leaves html and head open, so StartDoc can add the
		/// stylesheet link and scripts before closing head.
		/// </summary>
		private void CreateAndInitXmlWriter(Stream outputStream) {
			XmlWriterSettings readerSettings = new XmlWriterSettings();
			readerSettings.Indent = true;
			mWriter = XmlWriter.Create(outputStream, readerSettings);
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
			mWriter.WriteString(mTitle);
			mWriter.WriteFullEndElement();
		} // CreateAndInitXmlWriter

		private void ProcessSaveOptions(Doc inDoc, Stream inStream) {
			// Default becomes Html5Canvas. Any value other than Image, Html5Canvas or None is
			// rejected with an exception before any output is written.
			if (mSaveOptions.EmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Default) {
				mEmbeddedGraphics = XSaveOptions.EmbeddedGraphicsType.Html5Canvas;
			}
			else if (mSaveOptions.EmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Image ||
				mSaveOptions.EmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Html5Canvas ||
				mSaveOptions.EmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.None) {
				mEmbeddedGraphics = mSaveOptions.EmbeddedGraphics;
			}
			else {
				throw PDFException.Create(String.Format(
					"Unsupported path implementation in Html exporter: {0}.", mSaveOptions.EmbeddedGraphics.ToString()));
			}
			// A Default font policy is treated as Always, so fonts are substituted rather than
			// converted.
			mFontSubstitution = (mSaveOptions.FontSubstitution == XSaveOptions.FontSubstitutionType.Default) ?
				XSaveOptions.FontSubstitutionType.Always : mSaveOptions.FontSubstitution;
			
			// mFolder receives the companion files, and mFolderUrl prefixes every href and src
			// written into the HTML.
			string savePath = ExporterUtils.GetRelativeAndAbsoluteSavePath(inDoc, inStream, out mFolder, out mFolderUrl);
			ExporterUtils.CheckCreateFolder(mFolder, true);

			// When the document has no title, the save file name without its extension is used if
			// there is one.
			if (!ExporterUtils.GetDocumentTitle(inDoc, out mTitle) && savePath != null) {
				mTitle = Path.GetFileNameWithoutExtension(savePath);
			}
		} // ProcessSaveOptions

		private bool CreateStyleSheet() {
			// No style sheet is created unless the folder exists. A false result makes
			// SetCurrentFont refuse every font.
			if (mFolder != null && mStyleWriter == null && Directory.Exists(mFolder)) {
				string ff = Path.Combine(mFolder, StyleSheetName);
				mStyleWriter = new StreamWriter(ff, false, Encoding.UTF8);
			}
			return (mStyleWriter != null);
		} // CreateStyleSheet

		private bool CreateJsWriter() {
			if (mFolder != null && mJsWriter == null && Directory.Exists(mFolder)) {
				mJsWriter = new Javascript(new StreamWriter(Path.Combine(mFolder, JavaScriptName), false, Encoding.UTF8));
				// The canvas helper functions are written only in Html5Canvas mode.
				if (mEmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Html5Canvas) {
					mJsWriter.WriteUtilFunctions();
				}
			}
			return (mJsWriter != null);
		} // CreateJsWriter

		private void InitializeStyleSheet() {
			if (CreateStyleSheet()) {
				mWriter.WriteStartElement("link");
				mWriter.WriteAttributeString("rel", "stylesheet");
				mWriter.WriteAttributeString("type", "text/css");
				mWriter.WriteAttributeString("href", FolderUrl + StyleSheetName);
				mWriter.WriteEndElement();
			}
		} // InitializeStyleSheet

		private void InitializeJs() {
			if (CreateJsWriter()) {
				mWriter.WriteComment(String.Format(
					"[if IE]><script type=\"text/javascript\" src=\"{0}\"></script><![endif]", FolderUrl + "excanvas-compiled.js"));
				File.WriteAllText(Path.Combine(mFolder, "excanvas-compiled.js"), WebAlvetor.ABCpdf.Properties.Resources.excanvas_compiled);
				mWriter.WriteStartElement("script");
				mWriter.WriteAttributeString("type", "text/javascript");
				mWriter.WriteAttributeString("src", FolderUrl + JavaScriptName);
				mWriter.WriteString(" ");
				mWriter.WriteFullEndElement();
			}
		} // InitializeJs

		#endregion // Init Writers

		#region HTML Output

		/// <summary>
		/// Writes a full-width bar with a bold, right-aligned "Page N" label. A horizontal rule
		/// comes before it only from page 2 onward.
		/// </summary>
		public void WriteDefaultPageSeparator(uint pageNum) {
			mWriter.WriteStartElement("div");
			mWriter.WriteAttributeString("style", "width:100%");
			if (pageNum > 1) {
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
			mWriter.WriteString(String.Format("Page {0}", pageNum));
			mWriter.WriteFullEndElement();
			mWriter.WriteFullEndElement();
			mWriter.WriteFullEndElement();
			mWriter.WriteFullEndElement();
			mWriter.WriteFullEndElement();
			mWriter.WriteFullEndElement();
			mWriter.WriteFullEndElement();
		} // WriteDefaultPageSeparator

		#endregion // HTML Output

		#region Page Setup

		/// <summary>
		/// Converts rendering DPI into a scale relative to 72 points per inch. For example, 144 DPI
		/// gives 72 / 144 = 0.5, and 72 DPI leaves the scale at 1.
		/// </summary>
		private void SetRenderForPage(Doc inDoc) {
			mResScaleX = 1.0;
			double value = inDoc.Rendering.DotsPerInchX;
			if (value != 72) {
				// The scale is kept only if 72 / value stays finite and above machine epsilon
				// (2.220446049250313e-16). Zero, negative and NaN values fail the test, so the
				// scale stays 1.
				if (value < 1 ? value * Double.MaxValue > 72 :
					value * 2.220446049250313e-16 < 72) {
					mResScaleX = 72 / value;
				}// else ignore, value is out of limits
			}
			mResScaleY = 1.0;
			value = inDoc.Rendering.DotsPerInchY;
			if (value != 72) {
				if (value < 1 ? value * Double.MaxValue > 72 :
					value * 2.220446049250313e-16 < 72) {
					mResScaleY = 72 / value;
				}// else ignore, value is out of limits
			}
		} // SetRenderForPage

		private void SetPage(PdfPage inPage) {
			Page page = inPage.DocPage;
			// The crop box is used if present, otherwise the media box; the result is then
			// narrowed by the trim and art boxes.
			XRect cropRect = page.CropBox ?? page.MediaBox;
			if (cropRect == null) {
				throw new InvalidOperationException("Cannot extract pdf page box.");
			}
			mPdfBox = new XRect();
			mPdfBox.SetRect(ExporterUtils.CheckRect(cropRect));
			XRect box = page.TrimBox;
			if (box != null) {
				mPdfBox.Intersect(box);
			}
			box = page.ArtBox;
			if (box != null) {
				mPdfBox.Intersect(box);
			}
			double origWidth = mPdfBox.Width;
			double origHeight = mPdfBox.Height;
			// UserUnit magnification is skipped for an empty box, so the ratios below never divide
			// by zero.
			if (mPdfBox.Width > 0 && mPdfBox.Height > 0) {
				double magnifier = page.UserUnit;
				mPdfBox.Magnify(magnifier, magnifier);
			}
			mTransform = new XTransform(mResScaleX, 0, 0, mResScaleY, 0, 0);
			if (origWidth != mPdfBox.Width || origHeight != mPdfBox.Height) {
				mTransform.Magnify(mPdfBox.Width / origWidth, mPdfBox.Height / origHeight, 0, 0);
			}
			// mExternalTransform copies the resolution and UserUnit scaling before the viewer
			// matrix is applied, so it never carries the page's rotation or offset; it is handed
			// to PathObject.
			mExternalTransform = new XTransform();
			mExternalTransform.SetTransform(mTransform);
			XTransform viewerMatrix = new XTransform(inPage.Matrix.Vals[0], inPage.Matrix.Vals[1], inPage.Matrix.Vals[2],
				inPage.Matrix.Vals[3], 0, 0);
			double mappedWidth;
			double mappedHeight;
			viewerMatrix.Map(mPdfBox.Width, mPdfBox.Height, out mappedWidth, out mappedHeight);
			// Any nonzero translation becomes the mapped page extent carrying the translation's
			// sign. For example, tx = 10 with a mapped width of 612 gives offsetX = 10 / 612 and
			// offsetSign1 = 612.
			double offsetX = Math.Abs(inPage.Matrix.Vals[4] / mappedWidth);
			double offsetY = Math.Abs(inPage.Matrix.Vals[5] / mappedHeight);
			double offsetSign1 = offsetX != 0 ? inPage.Matrix.Vals[4] / offsetX : 0;
			double offsetSign2 = offsetY != 0 ? inPage.Matrix.Vals[5] / offsetY : 0;
			viewerMatrix.Translate(offsetSign1, offsetSign2); 
			mTransform.Multiply(viewerMatrix);
			// swap width and height
			bool rotatesBox = (page.Rotation == 90 || page.Rotation == 270);
			if (rotatesBox) {
				double temp = mPdfBox.Width;
				mPdfBox.Width = mPdfBox.Height;
				mPdfBox.Height = temp;
			}
			mTotalHeight += mPdfBox.Height;
		} // SetPage

		#endregion // Page Setup

		#region Text, Images, and Drawings

		/// <summary>
		/// Queued paths with Ids up to the text line's Id are flushed first, so they come before
		/// the text in the HTML. The finally block disposes the runs and the line even if writing
		/// throws.
		/// </summary>
		private void AddTextRuns(PdfLine inLine, List<PathObject> inPathObjs, ref uint inPathObjMinId) {
			TextLine textLine = null;
			TextRun[] runs = new TextRun[inLine.TextRuns.Length];
			try {
				for (int i = 0; i < inLine.TextRuns.Length; i++) {
					runs[i] = new TextRun(inLine.TextRuns[i], this, mTransform);
				}
				textLine = new TextLine(this, runs);
				FlushLowerDrawings(inPathObjs, ref inPathObjMinId, textLine.Id);
				textLine.Write();
				mWriter.WriteRaw(textLine.XmlText.ToString());
			}
			finally {
				Deserializable.DisposeOfArray(runs);
				if (textLine != null) {
					textLine.Dispose();
				}
			}
		} // AddTextRuns

		/// <summary>
		/// Image objects are written immediately, after lower paths are flushed. Path objects are
		/// only queued, and inPathObjMinId tracks the smallest queued Id.
		/// </summary>
		private void AddDrawings(PdfLine inLine, List<PathObject> inPathObjs, ref uint inPathObjMinId) {
			foreach (PdfDrawing drawing in inLine.Drawings) {
				HashableObject graphObj = GetHashableObject(drawing.ManagedInfo.Info);
				ImageObject imgObj = graphObj as ImageObject;
				if (imgObj != null) {
					imgObj.DecodeInfo(GetObjectInfo(drawing.ManagedInfo.Info));
					FlushLowerDrawings(inPathObjs, ref inPathObjMinId, imgObj.Id);
					HTMLImage img = (HTMLImage)imgObj.Image;
					img.Write(imgObj, mWriter, FolderUrl);
				}
				else {
					PathObject pathObj = graphObj as PathObject;
					if (pathObj != null) {
						if (inPathObjs.Count > 0) {
							if (pathObj.Id < inPathObjMinId) {
								inPathObjMinId = pathObj.Id;
							}
						}
						else {
							inPathObjMinId = pathObj.Id;
						}
						inPathObjs.Add(pathObj);
					}
				}
			}
		} // AddDrawings

		/// <summary>
		/// Writes queued paths with Id at most inEndId to canvases, one canvas per run of
		/// consecutive Ids. For example, with queue [5,3,9,4] and end 6: 5, 3 and 4 are swapped to
		/// the front, sorted to [3,4,5] and written as one canvas. Only [9] stays queued, so the
		/// minimum becomes 9.
		/// </summary>
		private void FlushLowerDrawings(List<PathObject> inPathObjs, ref uint inPathObjMinId, uint inEndId) {
			if (inEndId >= inPathObjMinId) {
				// an id is needed because HashableObject itself is not IComparable
				bool sortNeeded = false;
				uint newMinId = uint.MaxValue;
				int canvasGroupId = 0;
				if (inEndId >= uint.MaxValue) {
					// flush all objects to a single canvas, no sorting needed
					canvasGroupId = inPathObjs.Count;
					if (canvasGroupId > 1) {
						sortNeeded = true;
					}
				}
				else {
					// selecively flush HTML canvases, swap any array elements that fall below inEndId to the end of
					// the list, and compute a new min Id for the remaining, higher elements
					for (int ii = 0; ii < inPathObjs.Count; ii++) {
						PathObject pathObj = inPathObjs[ii];
						if (pathObj.Id <= inEndId) {
							if (ii != canvasGroupId) {
								inPathObjs[ii] = inPathObjs[canvasGroupId];
								inPathObjs[canvasGroupId] = pathObj;
							}
							if (!sortNeeded && canvasGroupId > 0 && pathObj.Id < inPathObjs[canvasGroupId - 1].Id) {
								sortNeeded = true;
							}
							canvasGroupId++;
						}
						else if (pathObj.Id < newMinId) {
							newMinId = pathObj.Id;
						}
					}
				}
				if (canvasGroupId > 0) {
					if (sortNeeded) {
						// swappping destroyed the ordering, so re-sort the first portion of the list
						inPathObjs.Sort(0, canvasGroupId, new PathObjectIdComparer());
					}
					// do final checks and sorting, split into contiguous groups, and flush the groups to separate canvases
					int start = 0;
					for (int ic = 0; ic < canvasGroupId; ic++) {
						// A canvas closes at the last flushed element, or wherever the next Id is
						// not exactly one higher.
						if (ic >= canvasGroupId - 1 || inPathObjs[ic + 1].Id - inPathObjs[ic].Id > 1) {
							Canvas canvas = new Canvas(inPathObjs, start, ic + 1 - start, FolderUrl);
							canvas.Write(this);
							start = ic + 1;
						}
					}
					// The flushed objects have been written, so they leave the queue; the
					// remaining ones keep their relative order.
					inPathObjs.RemoveRange(0, canvasGroupId);
				}
				inPathObjMinId = newMinId;
			}
		} // FlushLowerDrawings

		/// <summary>
		/// Only the first occurrence of a style is serialized to the style sheet, numbered by
		/// mStyleCounter. Every call, new or repeated, adds one to this page's usage count.
		/// </summary>
		private CssStyle AddStyle(double inFontSize) {
			CssStyle newStyle = new CssStyle(mGraphicsStack.Current, mCurrentFont, inFontSize);
			CssStyle existingStyle;
			if (!mStyles.TryGetValue(newStyle.Hash, out existingStyle)) {
				// new styles always go to the top-level style sheet
				mStyles.Add(newStyle.Hash, newStyle);
				newStyle.Serialize(mStyleWriter, mStyleCounter++, this);
				AddStyleToPageStyles(newStyle);
				return newStyle;
			}
			else {
				AddStyleToPageStyles(newStyle);
				return existingStyle;
			}
		} // AddStyle

		/// <summary>
		/// Styles without a font are registered and counted but never serialized here.
		/// </summary>
		private CssStyle AddStyle() {
			CssStyle newStyle = new CssStyle(mGraphicsStack.Current);
			CssStyle existingStyle;
			if (!mStyles.TryGetValue(newStyle.Hash, out existingStyle)) {
				mStyles.Add(newStyle.Hash, newStyle);
				AddStyleToPageStyles(newStyle);
				return newStyle;
			}
			else {
				AddStyleToPageStyles(newStyle);
				return existingStyle;
			}
		} // AddStyle

		private void AddStyleToPageStyles(CssStyle inStyle) {
			int count;
			if (!mPageStyles.TryGetValue(inStyle.Hash, out count)) {
				mPageStyles.Add(inStyle.Hash, 1);
			}
			else {
				mPageStyles[inStyle.Hash] = count + 1;
			}
		} // AddStyleToPageStyles

		/// <summary>
		/// The returned string joins the object hash, the style and optional info;
		/// GetHashableObject, GetStyle and GetObjectInfo each read one component back.
		/// </summary>
		private string MakeHash(string inObjectHash, double fontSize) {
			return HashUtils.MakeHash(inObjectHash, AddStyle(fontSize), null);
		} // MakeHash

		private string MakeHash(string inObjectHash, string inObjectInfo) {
			return HashUtils.MakeHash(inObjectHash, AddStyle(), inObjectInfo);
		} // MakeHash

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException if the object is not among the
		/// current page's objects.
		/// </summary>
		public HashableObject GetHashableObject(string inHash) {
			string comp = HashUtils.GetHashComponent(inHash, 0, 2);
			return comp != null ? mPageObjects[comp] : null;
		} // GetHashableObject

		public CssStyle GetStyle(string inHash) {
			string comp = HashUtils.GetHashComponent(inHash, 1, 2);
			return comp != null ? mStyles[comp] : null;
		} // GetStyle

		public string GetObjectInfo(string inHash) {
			return HashUtils.GetHashComponent(inHash, 2, 3);
		} // GetObjectInfo

		/// <summary>
		/// Passed as a callback to AddPath and AddBitmap, so each rendered bitmap becomes an
		/// HTMLImage stored in mFolder under its hash.
		/// </summary>
		private IEmbeddedImage CreateImage(System.Windows.Media.Imaging.BitmapSource inBitmap, string inHash, Style inStyle, XTransform inMatrix, bool isTransparent) {
			return new HTMLImage(new TransformedImage(inStyle, inBitmap,
				inMatrix, mTransform, isTransparent, false), inHash, mFolder);
		} // CreateImage

		#endregion // Text, Images, and Drawings

		#region Properties

		public uint NextUniqueCounter() {
			return ++mUniqueCounter;
		} // NextUniqueCounter

		public XmlWriter Writer { get { return mWriter; } }

		public TextWriter StyleWriter { get { return mStyleWriter; } }

		public Javascript JsWriter { get { return mJsWriter; } }

		public uint PageNumber { get { return mPageNumber; } }

		public Dictionary<string, string> EmbeddedFonts { get { return mEmbeddedFonts; } }

		private string Title { get { return mTitle; } }

		private string FolderUrl { get { return mFolderUrl; } }

		/// <summary>
		/// When the title equals NO_TITLE_AVAILABLE, a fixed default name is used; otherwise
		/// invalid file name characters in the title become underscores.
		/// </summary>
		private string StyleSheetName { get { return SafeFileName(mTitle == NO_TITLE_AVAILABLE ? "DefaultStyle" : mTitle) + ".css"; } }

		private string JavaScriptName { get { return SafeFileName(mTitle == NO_TITLE_AVAILABLE ? "DefaultCode" : mTitle) + ".js"; } }

		private static string SafeFileName(string inName) {
			if (inName == null) {
				return inName;
			}
			foreach (char c in Path.GetInvalidFileNameChars()) {
				inName = inName.Replace(c, '_');
			}
			return inName;
		} // SafeFileName

		public CssStyle DefaultPageStyle {
			// The result is cached until StartPage clears it. The style used most often on this
			// page that has a class name wins, and on a tie the first one in enumeration order is
			// kept.
			get {
				if (mDefaultPageStyle != null) {
					return mDefaultPageStyle;
				}
				int max = 0;
				foreach (string hash in mPageStyles.Keys) {
					if (mPageStyles[hash] > max) {
						CssStyle style = mStyles[hash];
						if (style.ClassName != null) {
							max = mPageStyles[hash];
							mDefaultPageStyle = style;
						}
					}
				}
				return mDefaultPageStyle;
			}
		}

		/// <summary>
		/// Sort path objects based on Id
		/// </summary>
		private sealed class PathObjectIdComparer : IComparer<PathObject> {
			/// <summary>
			/// Used by FlushLowerDrawings to restore ascending Id order after swapping.
			/// </summary>
			public int Compare(PathObject x, PathObject y) {
				return _comparer.Compare(x.Id, y.Id);
			}
			IComparer<uint> _comparer = Comparer<uint>.Default;
		}

		#endregion // Properties

		#region Class Fields

		private const string NO_TITLE_AVAILABLE = "No title available";

		private XSaveOptions mSaveOptions;
		private ETextRenderFlags mTextOpts;
		private XmlWriter mWriter;
		private TextWriter mStyleWriter;
		private Javascript mJsWriter;
		private string mFolder;
		private string mFolderUrl;
		private string mTitle;

		private XSaveOptions.EmbeddedGraphicsType mEmbeddedGraphics;
		private XSaveOptions.FontSubstitutionType mFontSubstitution;
		private Dictionary<string, string> mEmbeddedFonts;
		private Dictionary<string, CssStyle> mStyles;
		/// <summary>
		/// Page objects are keyed by hash. They are disposed and cleared at each StartPage, while
		/// mStyles keeps its entries for the whole document.
		/// </summary>
		private Dictionary<string, HashableObject> mPageObjects;
		/// <summary>
		/// Counts how many times each style hash was requested on the current page;
		/// DefaultPageStyle reads these counts.
		/// </summary>
		private Dictionary<string, int> mPageStyles;
		private uint mPageNumber;
		private double mResScaleX = 1;
		private double mResScaleY = 1;
		private XTransform mTransform;
		private XTransform mExternalTransform;
		private XRect mPdfBox;
		private PdfFont mCurrentFont;
		private ImageCache mImages;
		private double mTotalHeight;
		/// <summary>
		/// Starts at 1 on each page and gives Ids that FlushLowerDrawings compares with text line
		/// Ids.
		/// </summary>
		private uint mPageObjectCounter;

		private CssStyle mDefaultPageStyle;

		private GraphicsStack mGraphicsStack;
		private uint mStyleCounter;
		private uint mUniqueCounter;

		#endregion // Class Fields
	} // HTMLExporter
} // WebAlvetor.ABCpdf10.Exporters.HTML
