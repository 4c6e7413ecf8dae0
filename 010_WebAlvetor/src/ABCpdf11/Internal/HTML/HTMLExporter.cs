/*
 * Converts the pages a PDF renderer walks through into one XHTML document, plus a stylesheet, a
 * script file, font files and images written into a folder beside it. StartDoc reads the save
 * options, sets up the writers and leaves the body and an outer div open, and EndDoc closes them.
 * For each page, StartPage sets up the page transforms and clears the per-page caches. The
 * AddText, AddPath and AddImage callbacks then store each object under a hash and tag the layout
 * with a key that joins that hash to a CSS style taken from the shared graphics stack. EndPage
 * walks the finished layout and writes images, text lines and groups of paths into the page in
 * object id order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Internal.HTML.ProxyObjects;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.HTML
{
    internal sealed class HTMLExporter : IExporter, IDisposable
    {
        // --------------------------------------------------------------------------------

        private XSaveOptions mSaveOptions;

        /// <summary>
        /// Flags returned through IExporter.RenderingFlags. They ask the renderer for a page layout
        /// (which EndPage walks) and for text ascent and descent.
        /// </summary>
        private ExporterFlags mTextOpts = ExporterFlags.RequiresPageLayout | ExporterFlags.UseTextAscentDescent;

        private XmlWriter mWriter;
        private TextWriter mStyleWriter;
        private Javascript mJsWriter;

        private Bidi mBidiConverter;

        private string mFolder;
        private string mFolderUrl;
        private string mTitle;

        private const string NO_TITLE_AVAILABLE = "No title available";

        private XSaveOptions.EmbeddedGraphicsType mEmbeddedGraphics;
        private XSaveOptions.FontSubstitutionType mFontSubstitution;
        private Dictionary<string, string> mEmbeddedFonts;

        /// <summary>
        /// Styles for the whole document, keyed by CssStyle.Hash. StartPage does not clear this
        /// map, so a style found on one page is reused on later pages.
        /// </summary>
        private Dictionary<string, CssStyle> mStyles;
        /// <summary>
        /// Objects on the current page, keyed by object hash. Layout keys point back into this map
        /// through GetHashableObject. StartPage disposes and clears it.
        /// </summary>
        private Dictionary<string, HashableObject> mPageObjects;
        /// <summary>
        /// Counts how many times each style hash was requested on the current page.
        /// DefaultPageStyle uses these counts to pick the page's most common class.
        /// </summary>
        private Dictionary<string, int> mPageStyles;
        /// <summary>
        /// Incremented in StartPage, so the first page is numbered 1. The page separator and the
        /// per-page script lookup use it.
        /// </summary>
        private uint mPageNumber;

        private XTransform mTransform;                //  The main PDF transform matrix.
        private XTransform mExternalTransform;        //  Transform applied to path nodes; is
                                                      //  not linked to canvas's internal
                                                      //  transform matrix. 
        private XRect mPdfBox;
        private ImageCache mImages;
        private double mTotalHeight;                  //  keep a running total of the page heights
        /// <summary>
        /// Resolution scale factors set by SetRenderForPage. They become the starting scale of
        /// mTransform for every page.
        /// </summary>
        private double mResScaleX = 1.0;
        private double mResScaleY = 1.0;

        /// <summary>
        /// Paint-order id for page objects. It is reset to 1 at each StartPage and advanced only
        /// when a new object is stored. FlushLowerDrawings relies on these ids to order paths
        /// against text and images.
        /// </summary>
        private uint mPageObjectCounter;

        /// <summary>
        /// Cached result of DefaultPageStyle. StartPage resets it to null so that it is computed
        /// again for each page.
        /// </summary>
        private CssStyle mDefaultPageStyle;

        private GraphicsStack mGraphicsStack;

        /// <summary>
        /// Index passed to CssStyle.Serialize. It grows only when a style with a font size is first
        /// written to the stylesheet.
        /// </summary>
        private uint mStyleCounter;

        /// <summary>
        /// Counter behind NextUniqueCounter. It is pre-incremented, so the first value handed out
        /// is 1.
        /// </summary>
        private uint mUniqueCounter;

        // --------------------------------------------------------------------------------

        public HTMLExporter()
        {
            mEmbeddedFonts = new Dictionary<string, string>();
            mStyles = new Dictionary<string, CssStyle>();
            mPageObjects = new Dictionary<string, HashableObject>();
            mPageStyles = new Dictionary<string, int>();
            mImages = new ImageCache();
            mGraphicsStack = new GraphicsStack();
            mBidiConverter = new Bidi(Bidi.ConversionType.CharsToGlyphs, Bidi.Direction.LeftToRight);
        }

        // --------------------------------------------------------------------------------

        public void Dispose()
        {
            Cleanup();
        }

        // --------------------------------------------------------------------------------

        #region IExporter Members

        ExporterFlags IExporter.RenderingFlags
        {
            get { return mTextOpts; }
        }

        // --------------------------------------------------------------------------------
        void IExporter.StartDoc(Doc inDoc, Stream outputStream)
        {
            // The save options must be stored first, because ProcessSaveOptions and Cleanup read
            // them through mSaveOptions.
            mSaveOptions = inDoc.SaveOptions;

            // This call fills mFolder, mFolderUrl and mTitle. The XML head, the stylesheet name
            // and the script name all depend on those values, so it has to run before the writers
            // are created.
            ProcessSaveOptions(inDoc, outputStream);
            SetRenderForPage(inDoc);
            CreateAndInitXmlWriter(outputStream);
            InitializeStyleSheet();
            InitializeJs();

            // Closes the head element that CreateAndInitXmlWriter left open. The stylesheet link
            // and script tags have been added to it by this point.
            mWriter.WriteFullEndElement();
            mWriter.WriteStartElement("body");  //  Ends in IExporter.EndDoc.

            // Used when rendering pages!
            mWriter.WriteStartElement("div");  //  Ends in IExporter.EndDoc.
            mWriter.WriteAttributeString("style", "margin:1ex;");

            // Registers this exporter with the export arguments so that they can write page
            // separators through it. Cleanup detaches it again.
            if (mSaveOptions.mOptions.ExportArgs != null)
                mSaveOptions.mOptions.ExportArgs.SetExporter(this);
        }

        // --------------------------------------------------------------------------------
        void IExporter.EndDoc()
        {
            // Closes, in order, the outer div, the body and the html element that StartDoc and
            // CreateAndInitXmlWriter opened.
            mWriter.WriteFullEndElement();
            mWriter.WriteFullEndElement();
            mWriter.WriteFullEndElement();

            // The script and style writers are closed before the XML writer. Cleanup then disposes
            // them and drops the references.
            if (mJsWriter != null)
                mJsWriter.Close();
            if (mStyleWriter != null)
                mStyleWriter.Close();
            mWriter.Close();

            Cleanup();
        }

        // --------------------------------------------------------------------------------
        void IExporter.StartPage(PageInfo inPage)
        {
            // SetPage builds a new mPdfBox, mTransform and mExternalTransform for this page, and
            // the steps below depend on all three.
            SetPage(inPage);

            // Ids start again at 1 for each page, so object ids are comparable only within one
            // page.
            mPageObjectCounter = 1;
            // Objects from the previous page may hold disposable resources, so they are released
            // before the map is cleared.
            foreach (HashableObject obj in mPageObjects.Values)
            {
                IDisposable idisposable = obj as IDisposable;
                if (idisposable != null)
                    idisposable.Dispose();
            }
            mPageObjects.Clear();
            mPageStyles.Clear();
            mDefaultPageStyle = null;

            mPageNumber++;

            // Builds the view box from the page box's left, bottom, width and height. It is passed
            // with an empty media box to PageInfo.Update together with the main transform.
            var viewbox = XRect.FromLbwh(mPdfBox.Left, mPdfBox.Bottom, mPdfBox.Width, mPdfBox.Height);
            var mediabox = new XRect();
            inPage.Update(mTransform, viewbox, mediabox);
            // The matrix (1,0,0,-1,0,h) maps (x,y) to (x,h−y). This turns PDF's upward y axis into
            // the downward axis HTML uses. For example, with h = 792 the PDF baseline y = 0 lands
            // at 792pt from the top.
            mTransform.Multiply(1.0, 0.0, 0.0, -1.0, 0.0, mPdfBox.Height);
            mExternalTransform.Multiply(1.0, 0.0, 0.0, -1.0, 0.0, mPdfBox.Height);
            // When a crop box is present, the transform is translated by the box's left and bottom
            // offsets so that its corner lines up with the div origin.
            if (inPage.Page.CropBox != null)
                mTransform.Translate(-mPdfBox.Left, mPdfBox.Bottom);

            // The page info is not needed once the transforms are set, so it is disposed here.
            inPage.Dispose();
        }

        // --------------------------------------------------------------------------------
        void IExporter.EndPage(PageLayout inPageLayout)
        {
            // The export arguments, when given, take over separator output. Otherwise the built-in
            // grey "Page n" bar is written.
            if (mSaveOptions.mOptions.ExportArgs != null)
            {
                mSaveOptions.mOptions.ExportArgs.WritePageSeparator(mPageNumber);
            }
            else
            {
                WriteDefaultPageSeparator(mPageNumber);
            }

            // This relative div is the page container. Its size in points is the page box as
            // adjusted by SetPage, with width and height swapped for 90° and 270° rotation.
            mWriter.WriteStartElement("div");
            mWriter.WriteAttributeString("style", string.Format("position:relative;width:{0}pt;height:{1}pt;",
                                                    TextUtils.MakeString(mPdfBox.Width),
                                                    TextUtils.MakeString(mPdfBox.Height)));

            // Content is written only when a layout with at least one paragraph exists. An empty
            // layout still produces the separator and an empty container.
            if (inPageLayout.HasLayout && inPageLayout.Paragraphs.Length > 0)
            {
                // The CSS clip rectangle runs from (0,0) to (width,height) in points, so anything
                // placed outside the page box is hidden.
                string clipArea = string.Format("rect(0pt,{0}pt,{1}pt,0pt)",
                                                TextUtils.MakeString(mPdfBox.Width),
                                                TextUtils.MakeString(mPdfBox.Height));

                mWriter.WriteStartElement("div");
                mWriter.WriteAttributeString("style", string.Format("position:absolute;left:0pt;top:0pt;width:100%;height:100%;clip:{0};", clipArea));
                // The style used most on this page becomes the class of the content div, so
                // elements that share it can inherit it.
                if (DefaultPageStyle != null)
                    mWriter.WriteAttributeString("class", DefaultPageStyle.ClassName);

                // Path objects are buffered here until FlushLowerDrawings writes them to canvases.
                // pathObjMinId tracks the smallest buffered id, and uint.MaxValue means the buffer
                // is empty.
                var pathObjs = new List<PathObject>();
                uint pathObjMinId = uint.MaxValue;
                // Within each line, drawings are handled before text runs. Images are written at
                // once and paths are buffered until text with a higher id forces them out.
                foreach (LayoutParagraph paragraph in inPageLayout.Paragraphs)
                foreach (LayoutLine line in paragraph.TextLines)
                {
                    if (line.Drawings != null && line.Drawings.Length > 0)
                        AddDrawings(line, pathObjs, ref pathObjMinId);

                    if (line.TextRuns != null && line.TextRuns.Length > 0)
                        AddTextRuns(line, pathObjs, ref pathObjMinId);
                }

                // Passing uint.MaxValue writes every path that is still buffered after the last
                // line.
                FlushLowerDrawings(pathObjs, ref pathObjMinId, uint.MaxValue);

                mWriter.WriteFullEndElement();
            }
            mWriter.WriteFullEndElement();

            // A page script exists only if the Javascript writer registered a function for this
            // page number. The inline script calls that function by name.
            if (mJsWriter != null && mJsWriter.Functions.ContainsKey(PageNumber))
            {
                mWriter.WriteStartElement("script");
                mWriter.WriteAttributeString("type", "text/javascript");
                mWriter.WriteString(String.Format("{0}();", mJsWriter.GetFunctionForPage(PageNumber)));
                mWriter.WriteFullEndElement();
            }
        }

        // --------------------------------------------------------------------------------
        bool IExporter.AddText(TextObject inText)
        {
            // The post-increment gives this text object the current id and moves the counter on
            // for the next object.
            HashableTextObject o = new HashableTextObject(inText, mPageObjectCounter++);

            mPageObjects.Add(o.Hash, o);
            double fontSize;
            // The text matrix is combined with the page transform, and the mapped length of a unit
            // vertical step gives the font size in output units. For example, a text matrix scaled
            // by 12 with an unscaled page transform yields 12.
            using (XTransform mtx = new XTransform(inText.Matrix.Elements))
            {
                mtx.Multiply(this.mTransform);
                fontSize = mtx.MappedDistance(0.0, 1.0);
            }
            // The layout key joins the object hash with the hash of a style built from the current
            // graphics state at this font size. EndPage later resolves the key with
            // GetHashableObject and GetStyle.
            inText.AddToLayout(MakeHash(o.Hash, fontSize));
            return true; //  Return true to say text was used.
        }


        // --------------------------------------------------------------------------------
        void IExporter.AddPath(Exporters.PathObject inPath)
        {
            // With EmbeddedGraphics set to None, paths are neither stored nor added to the layout,
            // so they do not appear in the output.
            if (mEmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.None)
            {
                if (mEmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Image)
                {
                    // In Image mode, the path is rasterised into an image through CreateImage. The
                    // current page counter value is passed in, but it is advanced only if the
                    // image turns out to be new.
                    Style style = AddStyle();
                    HashableImageObject o = new HashableImageObject(style, mTransform, mPageObjectCounter, mImages);

                    string objInfo = o.AddPath(inPath, CreateImage);

                    HashableObject cachedObj;
                    // An image with the same hash already on this page is reused. Only a new image
                    // is embedded, given an id and stored, so repeated shapes are written once.
                    if (mPageObjects.TryGetValue(o.Hash, out cachedObj) == false)
                    {
                        o.Image.Embed();
                        ++mPageObjectCounter;
                        mPageObjects.Add(o.Hash, o);
                    }
                    else
                    {
                        o.Dispose(); //  the image cache will dispose of it
                        o = (HashableImageObject)cachedObj; //  this is discarded shortly thereafter.
                    }

                    // objInfo holds the placement data for this occurrence, so a reused image can
                    // still be drawn at a different position.
                    inPath.AddToLayout(MakeHash(o.Hash, objInfo));

                }
                else if (mEmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Html5Canvas)
                {
                    // In canvas mode every path gets its own id and entry. Both transforms are
                    // passed: the main one and the external one without the page matrix.
                    Style style = AddStyle();
                    PathObject o = new PathObject(style, mTransform, mExternalTransform,
                                                  mPageObjectCounter++, mImages);

                    string objInfo = o.AddPath(inPath, CreateImage);

                    mPageObjects.Add(o.Hash, o);

                    inPath.AddToLayout(MakeHash(o.Hash, objInfo));
                }
            }
        }

        // --------------------------------------------------------------------------------
        void IExporter.AddImage(ImageBitmap inBitmap)
        {
            Style style = AddStyle();
            // As in AddPath, the object takes the current counter value. The counter moves on only
            // if the bitmap's hash is not yet on the page.
            HashableImageObject o = new HashableImageObject(style, mTransform, mPageObjectCounter, mImages);

            // The hash is computed from the bitmap before any image is created. This lets a
            // duplicate bitmap skip AddBitmap and the file output that comes with it.
            o.CreateHash(inBitmap);

            string objInfo;
            HashableObject cachedObj;
            if (mPageObjects.TryGetValue(o.Hash, out cachedObj) == false)
            {
                objInfo = o.AddBitmap(inBitmap, CreateImage);
                o.Image.Embed();
                ++mPageObjectCounter;
                mPageObjects.Add(o.Hash, o);
            }
            else
            {
                o.Dispose(); //  the image cache will dispose of it
                o = (HashableImageObject)cachedObj; //  this is discarded shortly thereafter.
                
                // For a duplicate, only the placement info for this occurrence is computed from
                // the cached object.
                objInfo = o.CreateInfo(inBitmap);
            }

            inBitmap.AddToLayout(MakeHash(o.Hash, objInfo));
        }

        // --------------------------------------------------------------------------------

        void IExporter.AddClip(ClipRegion inRegion)
        {
            // Clips, fills, strokes and fonts are kept on the graphics stack, and every CssStyle
            // is built from its current state. Save and Restore must pair up to scope those
            // changes.
            mGraphicsStack.NewClip(new GeometryProxy(inRegion));
        }

        // --------------------------------------------------------------------------------

        void IExporter.SaveGraphicsState()
        {
            mGraphicsStack.Save();
        }

        // --------------------------------------------------------------------------------

        void IExporter.RestoreGraphicsState()
        {
            mGraphicsStack.Restore();
        }

        // --------------------------------------------------------------------------------
        bool IExporter.SetCurrentFont(Font inFont)
        {
            // Fonts are refused when no stylesheet exists to declare them, when they have no full
            // name, or when they are Type 3. A refused font is disposed, and false is returned to
            // the renderer.
            if (mStyleWriter == null || inFont.FullName == null ||
                inFont.FontType == Font.TFontType.Type3)
            {
                inFont.Dispose();
                return false;
            }

            // Under the Always policy, which is also what ProcessSaveOptions turns Default into,
            // only substitution is tried. Otherwise the font is first converted, with substitution
            // as the fallback.
            if (mFontSubstitution == XSaveOptions.FontSubstitutionType.Always)
            {
                if (inFont.Substitute() != true)
                {
                    inFont.Dispose();
                    return false;
                }
            }
            else
            {
                if (inFont.Convert() != true && inFont.Substitute() != true)
                {
                    inFont.Dispose();
                    return false;
                }
            }

            // Metrics have to load before the font is pushed. A font pushed onto the graphics
            // stack is not disposed here.
            if (inFont.LoadMetrics() != true)
            {
                inFont.Dispose();
                return false;
            }

            mGraphicsStack.NewFont(inFont);

            // A font's data is exported only when it has a stream, is embeddable, and has not been
            // written earlier in the document.
            if (inFont.Stream != null && inFont.IsEmbeddable && !mEmbeddedFonts.ContainsKey(inFont.FullName))
            {
                // The name joins family, font type and the count of fonts embedded so far, then
                // replaces spaces, plus signs and characters invalid in file names. For example,
                // "Times New" as TrueType with 0 fonts embedded becomes
                // "Times_New_TrueType_0.ttf".
                string fontName = string.Format("{0}_{1}_{2}", inFont.FamilyName,
                                                inFont.FontType.ToString(),
                                                TextUtils.MakeString(mEmbeddedFonts.Count));
                fontName = fontName.Replace(' ', '_');
                fontName = fontName.Replace('+', '_');
                fontName = ToFileName(fontName);

                string path = Path.Combine(mFolder, fontName) +
                              (inFont.FontType == Font.TFontType.TrueType? ".ttf" : ".otf");


                // FileMode.Create overwrites any file with the same name already in the output
                // folder.
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    FileUtils.StreamToStream(inFont.Stream, fileStream);
                }

                mStyleWriter.WriteLine("@font-face {");
                mStyleWriter.WriteLine(string.Format("\tfont-family: '{0}';", fontName));
                mStyleWriter.WriteLine(string.Format("\tsrc: local('{0}');", fontName));
                // The url holds only the file name, so it resolves relative to the stylesheet,
                // which is written in the same folder.
                mStyleWriter.WriteLine(string.Format("\tsrc: url('{0}') format('{1}');",
                                        Path.GetFileName(path),
                                        inFont.FontType == Font.TFontType.TrueType ?
                                                "truetype" : "opentype"));
                mStyleWriter.WriteLine("}");
                mStyleWriter.WriteLine();

                mEmbeddedFonts.Add(inFont.FullName, fontName);
            }

            return true;
        }

        // --------------------------------------------------------------------------------

        void IExporter.PaintShade(PatternBitmap pattern)
        {
            return;
        }

        // --------------------------------------------------------------------------------
        void IExporter.SetCurrentColor(Color color)
        {
            // Only fill and stroke colours change the graphics state. A colour with any other
            // purpose is ignored.
            if (color.Purpose == ColorPurpose.Fill)
                mGraphicsStack.NewFill(new ColorProxy(color));
            else if (color.Purpose == ColorPurpose.Stroke)
                mGraphicsStack.NewStroke(new ColorProxy(color));
        }

        // --------------------------------------------------------------------------------
        void IExporter.PushTransparencyGroup(TransparencyGroup group)
        {
            return;
        }

        // --------------------------------------------------------------------------------
        void IExporter.PopTransparencyGroup(BlendInfo blendInfo)
        {
            return;
        }

        #endregion IExporter Members

        // --------------------------------------------------------------------------------

        private void Cleanup()
        {
            // Every field below is checked and nulled, so a second call, for example Dispose after
            // EndDoc, skips what was already released.
            if (mSaveOptions != null)
            {
                if (mSaveOptions.mOptions.ExportArgs != null)
                    mSaveOptions.mOptions.ExportArgs.SetExporter(null);

                mSaveOptions = null;
            }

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
            // The XML writer is closed in EndDoc, so here only its reference is dropped.
            if (mWriter != null)
            {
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

            // Page objects are disposed here as well as in StartPage, so the last page's objects
            // are released.
            foreach (HashableObject obj in mPageObjects.Values)
            {
                IDisposable idisposable = obj as IDisposable;
                if (idisposable != null)
                    idisposable.Dispose();
            }
            mPageObjects.Clear();
            mImages.Clear();
        }

        // --------------------------------------------------------------------------------

        private void CreateAndInitXmlWriter(Stream outputStream)
        {
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Indent = true;
            // The writer indents its output and writes straight into the caller's stream.
            mWriter = XmlWriter.Create(outputStream, xws);
            mWriter.WriteStartDocument();
            mWriter.WriteDocType("html", "-//W3C//DTD XHTML 1.0 Strict//EN",
                                             "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd",
                                             null);
            mWriter.WriteStartElement("html", "http://www.w3.org/1999/xhtml");
            mWriter.WriteAttributeString("xml", "lang", null, "en");
            mWriter.WriteAttributeString("lang", "en");
            // The head element stays open on return. StartDoc adds the stylesheet link and scripts
            // and then closes it.
            mWriter.WriteStartElement("head");
            mWriter.WriteStartElement("meta");
            mWriter.WriteAttributeString("http-equiv", "Content-Style-Type");
            mWriter.WriteAttributeString("content", "text/css");
            mWriter.WriteEndElement();
            mWriter.WriteStartElement("title");
            mWriter.WriteString(mTitle);
            mWriter.WriteFullEndElement();
        }

        // --------------------------------------------------------------------------------

        private void ProcessSaveOptions(Doc inDoc, Stream inStream)
        {
            // Default maps to Html5Canvas. Image, Html5Canvas and None are accepted as given, and
            // any other value throws a PDFException before any output is written.
            if (mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Default)
            {
                 if (mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Image &&
                    mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Html5Canvas &&
                    mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.None)
                {
                    throw PDFException.Create(
                        string.Format("Unsupported path implementation in Html exporter: {0}.",
                                      mSaveOptions.EmbeddedGraphics.ToString()));
                }
                mEmbeddedGraphics = mSaveOptions.EmbeddedGraphics;
                }
            else
            {
                mEmbeddedGraphics = XSaveOptions.EmbeddedGraphicsType.Html5Canvas; //  default
            }
            mFontSubstitution = mSaveOptions.FontSubstitution ==
                                XSaveOptions.FontSubstitutionType.Default
                                ? XSaveOptions.FontSubstitutionType.Always
                                : mSaveOptions.FontSubstitution;

            // The out parameters set the absolute folder for sidecar files and the URL prefix that
            // the HTML uses to reference them.
            String path = ExporterUtils.GetRelativeAndAbsoluteSavePath(inDoc, inStream, out mFolder, out mFolderUrl);
            // The folder is created before the stylesheet, script and font files are written into
            // it.
            ExporterUtils.CheckCreateFolder(mFolder, true);

            // When the document has no title, the save path's file name without its extension is
            // used. For example, "C:\out\report.html" gives "report".
            if (ExporterUtils.GetDocumentTitle(inDoc, out mTitle) == false && path != null)
                mTitle = Path.GetFileNameWithoutExtension(path);
        }

        // --------------------------------------------------------------------------------
        private bool CreateStyleSheet()
        {
            // The stylesheet is created only once, and only when the output folder exists. The
            // return value tells callers whether a style writer is available.
            if (mFolder != null && mStyleWriter == null && Directory.Exists(mFolder))
            {
                string fileName = Path.Combine(mFolder, StyleSheetName);
                mStyleWriter = new StreamWriter(fileName, false, Encoding.UTF8);
            }

            return mStyleWriter != null;
        }

        // --------------------------------------------------------------------------------
        private bool CreateJsWriter()
        {
            // The script file is created the same way as the stylesheet. The shared canvas helper
            // functions are written only in Html5Canvas mode.
            if (mFolder != null && mJsWriter == null && Directory.Exists(mFolder))
            {
                string fileName = Path.Combine(mFolder, JavaScriptName);
                mJsWriter = new Javascript(new StreamWriter(fileName, false, Encoding.UTF8));

                // HTML5 canvas means it is time to write some general javascript functions:
                if (mEmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Html5Canvas)
                    mJsWriter.WriteUtilFunctions();
            }

            return mJsWriter != null;
        }

        // --------------------------------------------------------------------------------
        private void InitializeStyleSheet()
        {
            // The link element is written only if the stylesheet could be opened, so a missing
            // folder gives HTML without a stylesheet link.
            if (CreateStyleSheet())
            {
                mWriter.WriteStartElement("link");
                mWriter.WriteAttributeString("rel", "stylesheet");
                mWriter.WriteAttributeString("type", "text/css");
                mWriter.WriteAttributeString("href", FolderUrl + StyleSheetName);
                mWriter.WriteEndElement();
            }
        }

        // --------------------------------------------------------------------------------
        private void InitializeJs()
        {
            if (CreateJsWriter())
            {
                //  The following copy of explorercanvas is required for IE:
                mWriter.WriteComment(string.Format(
                            "[if IE]><script type=\"text/javascript\" src=\"{0}\"></script><![endif]",
                            FolderUrl + "excanvas-compiled.js"));

                // The helper script is copied from an embedded resource into the output folder on
                // every export, overwriting any older copy.
                File.WriteAllText(Path.Combine(mFolder, "excanvas-compiled.js"), WebAlvetor.ABCpdf.Properties.Resources.excanvas_compiled);

                mWriter.WriteStartElement("script");
                mWriter.WriteAttributeString("type", "text/javascript");
                mWriter.WriteAttributeString("src", FolderUrl + JavaScriptName);
                mWriter.WriteString(" ");  //  Needed to make it an explicit tag pair
                mWriter.WriteFullEndElement();
            }
        }

        // --------------------------------------------------------------------------------
        public void WriteDefaultPageSeparator(uint pageNum)
        {
            // The horizontal rule appears only from page 2 onward, so the first page begins with
            // the "Page n" bar alone.
            mWriter.WriteStartElement("div");
            mWriter.WriteAttributeString("style", "width:100%");
            if (pageNum > 1)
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
            mWriter.WriteString(String.Format("Page {0}",pageNum));
            // These seven closes match b, font, td, tr, tbody, table and div, in that order. The
            // hr is closed on its own above.
            mWriter.WriteFullEndElement();
            mWriter.WriteFullEndElement();
            mWriter.WriteFullEndElement();
            mWriter.WriteFullEndElement();
            mWriter.WriteFullEndElement();
            mWriter.WriteFullEndElement();
            mWriter.WriteFullEndElement();
        }

        // --------------------------------------------------------------------------------

        private void SetRenderForPage(Doc inDoc)
        {
            // The scale is 72 / DPI, so a scale of 1 means 72 DPI. For example, 144 DPI gives 0.5.
            mResScaleX = 1d;
            double dotsPerInchX = inDoc.Rendering.DotsPerInchX;
            if (dotsPerInchX != 72d)
            {
                // The test lets 72 / DPI through only when the quotient stays within range. DPI
                // values below 1 must still multiply past 72, and larger values must not be huge.
                // Zero, negative and NaN values fail both branches and leave the scale at 1.
                if (dotsPerInchX < 1d ? dotsPerInchX * double.MaxValue > 72d : dotsPerInchX * 2.220446049250313e-16 < 72d)
                    mResScaleX = 72d / dotsPerInchX;
            }
            mResScaleY = 1d;
            double dotsPerInchY = inDoc.Rendering.DotsPerInchY;
            if (dotsPerInchY != 72d)
            {
                if (dotsPerInchY < 1d ? dotsPerInchY * double.MaxValue > 72d : dotsPerInchY * 2.220446049250313e-16 < 72d)
                    mResScaleY = 72d / dotsPerInchY;
            }
        }

        // --------------------------------------------------------------------------------
        private void SetPage(PageInfo inPage)
        {
            Page page = inPage.Page;

            // Get PDF box size.
            XRect pdfBox = page.CropBox ?? page.MediaBox;
            if (pdfBox == null)
                throw new InvalidOperationException("Cannot extract pdf page box.");

            mPdfBox = new XRect();
            mPdfBox.SetRect(ExporterUtils.CheckRect(pdfBox));
            // The box is narrowed to its intersection with the trim box and the art box, when
            // either exists.
            pdfBox = page.TrimBox;
            if (pdfBox != null)
                mPdfBox.Intersect(pdfBox);
            pdfBox = page.ArtBox;
            if (pdfBox != null)
                mPdfBox.Intersect(pdfBox);

            // The size before the user unit is applied is kept, so the ratio of the two sizes can
            // later scale the transform.
            double pdfBoxWidth = mPdfBox.Width;
            double pdfBoxHeight = mPdfBox.Height;

            // Adjust system mediabox size, apply user unit.
            if (mPdfBox.Width > 0.0 && mPdfBox.Height > 0.0)
            {
                // The user unit scales both sides. For example, a 612×792 box with a user unit of
                // 2 becomes 1224×1584, and the transform below is then magnified by 2 on each
                // axis.
                double userUnit = (double)page.UserUnit;
                mPdfBox.Magnify(userUnit, userUnit);
            }

            // Set up transform matrix with possible zoom for pdf box width & height change.
            this.mTransform = new XTransform(this.mResScaleX, 0.0, 0.0, this.mResScaleY, 0.0, 0.0);
            if (pdfBoxWidth != mPdfBox.Width || pdfBoxHeight != mPdfBox.Height)
                mTransform.Magnify(this.mPdfBox.Width / pdfBoxWidth, this.mPdfBox.Height / pdfBoxHeight, 0.0, 0.0);

            this.mExternalTransform = new XTransform();
            // The external transform is copied before the page matrix is multiplied in. Path nodes
            // therefore get the scaling and the later y flip, but not the page's own matrix.
            this.mExternalTransform.SetTransform(this.mTransform);

            // Only the linear part of the page matrix is kept here. The translation is rebuilt
            // below from the page box size mapped through that linear part.
            var effMatrix = new XTransform(inPage.Matrix.Elements[0], inPage.Matrix.Elements[1],
                                           inPage.Matrix.Elements[2], inPage.Matrix.Elements[3],
                                           0.0, 0.0);
            double mw, mh;
            effMatrix.Map(mPdfBox.Width, mPdfBox.Height, out mw, out mh);

            // Dividing the offset e by |e / mw| leaves the mapped width, carrying the sign of e.
            // For example, e = 500 and mw = 612 give a shift of 612, and e = 0 gives a shift of 0.
            double keepWdth = System.Math.Abs(inPage.Matrix.Elements[4] / mw);
            double keepHgt = System.Math.Abs(inPage.Matrix.Elements[5] / mh);
            
            double shiftX = keepWdth != 0 ? inPage.Matrix.Elements[4] / keepWdth : 0;
            double shiftY = keepHgt != 0 ? inPage.Matrix.Elements[5] / keepHgt : 0;

            effMatrix.Translate(shiftX, shiftY);

            // Multiply the page's transformation matrix into the underlying global one for the page.
            this.mTransform.Multiply(effMatrix);

            // For 90° and 270° rotation, width and height are swapped after the transform is
            // built. The container size and the y flip in StartPage then use the rotated size.
            bool rotate = (page.Rotation == 90) || (page.Rotation == 270);
            if (rotate)
            {
                double tmp = mPdfBox.Width;
                mPdfBox.Width = mPdfBox.Height;
                mPdfBox.Height = tmp;
            }

            // Add passed page size to running total
            this.mTotalHeight += mPdfBox.Height;
        }

        // --------------------------------------------------------------------------------
        private void AddTextRuns(LayoutLine inLine, List<PathObject> inPathObjs, ref uint inPathObjMinId)
        {
            TextLine line = null;
            TextRun[] runs = new TextRun[inLine.TextRuns.Length];
            try
            {
                // Each layout run is wrapped in a TextRun that maps its geometry through the
                // current page transform.
                for (int r = 0; r < inLine.TextRuns.Length; ++r)
                    runs[r] = new TextRun(inLine.TextRuns[r], this, mTransform);
                
                line = new TextLine(this, runs);
                // Paths with ids up to this line's id are flushed first, so shapes painted before
                // the text come before it in the HTML.
                FlushLowerDrawings(inPathObjs, ref inPathObjMinId, line.Id);
                line.Write();
                // The line builds its own XHTML fragment, which is written unescaped into the
                // page.
                mWriter.WriteRaw(line.XmlText.ToString());
            }
            finally
            {
                // The runs and the line are disposed even if writing throws. Runs that were never
                // built are null array slots.
                DisposeHelper.DisposeOfArray(runs);
                if (line != null)
                    line.Dispose();
            }
        }

        // --------------------------------------------------------------------------------
        private void AddDrawings(LayoutLine inLine, List<PathObject> inPathObjs, ref uint inPathObjMinId)
        {
            foreach (GraphicalLayoutInfo info in inLine.Drawings)
            {
                // The layout id is the composite key from MakeHash. Its first component selects
                // the stored page object.
                HashableObject cachedObj = this.GetHashableObject(info.LayoutID);

                HashableImageObject cacheObj_Image = cachedObj as HashableImageObject;
                if (cacheObj_Image != null)
                {
                    // The info component carries this occurrence's placement, which is decoded
                    // onto the shared image object before it is written.
                    cacheObj_Image.DecodeInfo(this.GetObjectInfo(info.LayoutID));
                    // Any buffered path with an id up to the image's id is written first, which
                    // keeps paint order.
                    FlushLowerDrawings(inPathObjs, ref inPathObjMinId, cacheObj_Image.Id);
                    HTMLImage image = (HTMLImage)cacheObj_Image.Image;
                    image.Write(cacheObj_Image, mWriter, FolderUrl);
                }
                else
                {
                    PathObject cacheObj_Path = cachedObj as PathObject;
                    if (cacheObj_Path != null)
                    {
                        // An empty buffer may still hold an old minimum, so the first added path
                        // always resets it.
                        if (inPathObjs.Count == 0 || cacheObj_Path.Id < inPathObjMinId)
                            inPathObjMinId = cacheObj_Path.Id;
                        
                        inPathObjs.Add(cacheObj_Path);
                    }
                }
            }
        }

        // --------------------------------------------------------------------------------

        private sealed class PathObjectIdComparer : System.Collections.Generic.IComparer<PathObject>
        {
            /// <summary>
            /// Orders paths by ascending id, which is paint order within the page.
            /// </summary>
            public int Compare(PathObject x, PathObject y)
            {
                return _comparer.Compare(x.Id, y.Id);
            }

            private System.Collections.Generic.IComparer<UInt32> _comparer
                = System.Collections.Generic.Comparer<UInt32>.Default;
        }

        // --------------------------------------------------------------------------------
        private void FlushLowerDrawings(List<PathObject> inPathObjs, ref uint inPathObjMinId, uint inEndId)
        {
            // When even the lowest buffered id is above the limit, there is nothing to write. An
            // empty buffer has a minimum of uint.MaxValue and returns here unless the limit is
            // also uint.MaxValue.
            if (inEndId < inPathObjMinId)
                return;

            bool needsSorting = false;
            uint newMinId = uint.MaxValue;

            int removeCount = 0;
            // A limit of uint.MaxValue takes the whole buffer. Sorting is needed only if the
            // buffer holds more than one path.
            if (inEndId >= uint.MaxValue)
            {
                removeCount = inPathObjs.Count;
                if (removeCount > 1)
                    needsSorting = true;
            }
            else
            {
                // This loop moves paths with id ≤ inEndId to the front of the list by swapping. It
                // also tracks the lowest id among the paths that stay, and marks the prefix for
                // sorting if a moved id is lower than the one moved before it.
                for (int index = 0; index < inPathObjs.Count; ++index)
                {
                    PathObject cacheObj_Path = inPathObjs[index];
                    if (cacheObj_Path.Id <= inEndId)
                    {
                        if (index != removeCount)
                        {
                            PathObject tmp = inPathObjs[index];
                            inPathObjs[index] = inPathObjs[removeCount];
                            inPathObjs[removeCount] = tmp;
                        }
                        if (needsSorting == false
                            && removeCount > 0
                            && cacheObj_Path.Id < inPathObjs[removeCount - 1].Id)
                        {
                            needsSorting = true;
                        }
                        ++removeCount;
                    }
                    else if (cacheObj_Path.Id < newMinId)
                    {
                        newMinId = cacheObj_Path.Id;
                    }
                }
            }

            if (removeCount > 0)
            {
                if (needsSorting)
                    inPathObjs.Sort(0, removeCount, new PathObjectIdComparer()); //  slow, but rarely comes in

                int start = 0;
                for (int index = 0; index < removeCount; ++index)
                {
                    // After sorting, each run of consecutive ids becomes one canvas. For example,
                    // ids 3, 4, 5 and 8 give one canvas for 3–5 and one for 8. Ids are ascending,
                    // so the unsigned difference cannot underflow.
                    if (index >= removeCount - 1
                        || inPathObjs[index + 1].Id - inPathObjs[index].Id > 1)
                    {
                        Canvas canvas = new Canvas(inPathObjs, start, index + 1 - start, this.FolderUrl);
                        canvas.Write(this);
                        start = index + 1;
                    }
                }

                // Written paths are removed from the front. The new minimum is the lowest
                // remaining id, or uint.MaxValue if every path was flushed.
                inPathObjs.RemoveRange(0, removeCount);
            }

            inPathObjMinId = newMinId;
        }

        // --------------------------------------------------------------------------------
        private CssStyle AddStyle(double inFontSize)
        {
            // Styles are deduplicated across the document by hash. A new style with a font size is
            // written to the stylesheet at once under the next counter value. Both branches count
            // one use for the page.
            CssStyle style = new CssStyle(mGraphicsStack.Current, inFontSize);
            CssStyle cachedStyle;
            if (mStyles.TryGetValue(style.Hash, out cachedStyle) == false)
            {
                mStyles.Add(style.Hash, style);
                style.Serialize(mStyleWriter, mStyleCounter++, this);

                AddStyleToPageStyles(style);

                return style;
            }
           
            AddStyleToPageStyles(style);

            return cachedStyle;
        }

        // --------------------------------------------------------------------------------
        private CssStyle AddStyle()
        {
            // Styles without a font size, used for images and paths, are stored and counted but
            // not written to the stylesheet here.
            CssStyle style = new CssStyle(mGraphicsStack.Current);
            CssStyle cachedStyle;
            if (mStyles.TryGetValue(style.Hash, out cachedStyle) == false)
            {
                mStyles.Add(style.Hash, style);

                AddStyleToPageStyles(style);
                
                return style;
            }

            AddStyleToPageStyles(style);

            return cachedStyle;
        }

        // --------------------------------------------------------------------------------
        private void AddStyleToPageStyles(CssStyle inStyle)
        {
            // Counts are keyed by hash, so a new style and an equal cached style add to the same
            // count.
            int count;
            if (mPageStyles.TryGetValue(inStyle.Hash, out count) == false)
                mPageStyles.Add(inStyle.Hash, 1);
            else
                ++mPageStyles[inStyle.Hash];
        }

        // --------------------------------------------------------------------------------
        private string MakeHash(string inObjectHash, double fontSize)
        {
            // Text keys carry no object info, so only the object and style components are present.
            return HashUtils.MakeHash(inObjectHash, AddStyle(fontSize), null);
        }

        // --------------------------------------------------------------------------------
        private string MakeHash(string inObjectHash, string inObjectInfo)
        {
            return HashUtils.MakeHash(inObjectHash, AddStyle(), inObjectInfo);
        }

        // --------------------------------------------------------------------------------
        public HashableObject GetHashableObject(string inHash)
        {
            // Component 0 of a two-part key is the object hash. The map indexer throws if the
            // object is not on the current page.
            string objectHash = HashUtils.GetHashComponent(inHash, 0, 2);
            return objectHash != null ? mPageObjects[objectHash] : null;
        }

        // --------------------------------------------------------------------------------
        public CssStyle GetStyle(string inHash)
        {
            // Component 1 is the style hash, which is looked up in the document-wide style map.
            string styleHash = HashUtils.GetHashComponent(inHash, 1, 2);
            return styleHash != null ? mStyles[styleHash] : null;
        }

        // --------------------------------------------------------------------------------
        public string GetObjectInfo(string inHash)
        {
            // Object info is read as component 2 of a three-part key. This key form is produced
            // only by the image and path calls.
            return HashUtils.GetHashComponent(inHash, 2, 3);
        }

        // --------------------------------------------------------------------------------

        private IEmbeddedImage CreateImage(
            System.Windows.Media.Imaging.BitmapSource inBitmap, string inHash,
            Style inStyle, XTransform inMatrix, bool isTransparent)
        {
            // Passed as a callback to AddPath and AddBitmap. It places the bitmap with its own
            // matrix and the page transform, and the resulting HTML image is stored in the output
            // folder.
            TransformedImage transformedImage = new TransformedImage(inStyle, inBitmap,
                                                inMatrix, this.mTransform, isTransparent, false);

            return new HTMLImage(transformedImage, inHash, mFolder);
        }

        // --------------------------------------------------------------------------------

        public uint NextUniqueCounter()
        {
            return ++mUniqueCounter;
        }

        // --------------------------------------------------------------------------------

        public XmlWriter Writer
        {
            get { return mWriter; }
        }

        // --------------------------------------------------------------------------------

        public TextWriter StyleWriter
        {
            get { return mStyleWriter; }
        }

        // --------------------------------------------------------------------------------

        public Javascript JsWriter
        {
            get { return mJsWriter; }
        }

        // --------------------------------------------------------------------------------

        public Bidi BidiConverter
        {
            get { return mBidiConverter; }
        }

        // --------------------------------------------------------------------------------

        public uint PageNumber
        {
            get { return mPageNumber; }
        }

        // --------------------------------------------------------------------------------

        public Dictionary<string, string> EmbeddedFonts
        {
            get { return mEmbeddedFonts; }
        }

        // --------------------------------------------------------------------------------

        private string Title
        {
            get { return mTitle; }
        }

        // --------------------------------------------------------------------------------

        private string FolderUrl
        {
            get { return mFolderUrl; }
        }

        // --------------------------------------------------------------------------------

        private string StyleSheetName
        {
            // The stylesheet is named after the title, falling back to DefaultStyle.css when there
            // is no title. ToFileName makes it a valid file name.
            get { return ToFileName((mTitle == NO_TITLE_AVAILABLE ? "DefaultStyle" : mTitle) + ".css"); }
        }

        // --------------------------------------------------------------------------------

        private string JavaScriptName
        {
            get { return ToFileName((mTitle == NO_TITLE_AVAILABLE ? "DefaultCode" : mTitle) + ".js"); }
        }

        // --------------------------------------------------------------------------------

        private static string ToFileName(string inName)
        {
            // Every character that is invalid in a file name becomes an underscore. For example,
            // "Q3: Report" becomes "Q3_ Report" on Windows.
            StringBuilder sb = new StringBuilder(inName);
            foreach (char c in Path.GetInvalidFileNameChars())
                sb.Replace(c, '_');
            return sb.ToString();
        }

        // --------------------------------------------------------------------------------
        public CssStyle DefaultPageStyle
        {
            // This getter is first read in EndPage, after all of the page's objects have been
            // added, and its result is cached until the next StartPage.
            get 
            {
                if (mDefaultPageStyle != null)
                    return mDefaultPageStyle;

                int max = 0;
                foreach (string hash in mPageStyles.Keys)
                {
                    // Only a strictly higher count replaces the current pick, so on a tie the
                    // style enumerated first is kept. Styles without a class name are skipped.
                    if (mPageStyles[hash] > max)
                    {
                        CssStyle tmp = mStyles[hash];
                        
                        if (tmp.ClassName != null)
                        {
                            max = mPageStyles[hash];
                            mDefaultPageStyle = tmp;
                        }
                    }
                }

                // Null when the page requested no style with a class name. EndPage then writes the
                // content div without a class attribute.
                return mDefaultPageStyle;
            }
        }
    }
}
