/*
 * Implements an exporter that turns a rendered PDF into a Word (WordprocessingML) package written
 * to the output stream. StartDoc opens the package, creates the main document and settings parts,
 * and builds an in-memory XML tree rooted at w:document/w:body. For each page, StartPage creates a
 * WordPage and the Add methods register text, paths and bitmaps in a per-page dictionary keyed by
 * hash. Each incoming PDF object is then stamped with a combined hash built from its object hash,
 * the current Style and optional info; GetHashableObject, GetStyle and GetObjectInfo split that
 * hash back apart. EndPage turns the layout into WordParagraph output, and EndDoc writes the XML
 * into the parts and closes the package, so calls must run as StartDoc, then StartPage/Add/EndPage
 * per page, then EndDoc.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO.Packaging;

using WebAlvetor.ABCpdf10;
using System.IO;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Exporters.Office;
using XRect = WebAlvetor.ABCpdf10.Objects.XRect;
using WebAlvetor.ABCpdf10.Atoms;

namespace WebAlvetor.ABCpdf10.Exporters.Office
{

internal sealed class WordExporter : IExporter
{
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

    /// <summary>
    /// Releases everything without writing any XML to the parts; after a normal EndDoc the page,
    /// font table and package fields are already null, so only the collections are cleared here.
    /// </summary>
    public void Dispose()
    {
        if (mWordPage != null) {
            mWordPage.Dispose();
            mWordPage = null;
        }
        if (mFonts != null) {
            mFonts.Dispose();
            mFonts = null;
        }
        if (mXmlPackage != null) {
            mXmlPackage.Close();
            mXmlPackage = null;
        }
        foreach (HashableObject o in mPageObjects.Values) {
            var disposableObject = o as IDisposable;
            if (disposableObject != null) {
                disposableObject.Dispose();
            }
        }
        mPageObjects.Clear();
        mImages.Clear();
    }

    #region IExporter

    int IExporter.RequiredRuntimeVersion { get { return 3; } }

    /// <summary>
    /// Tells the caller to run text layout and supply ascent/descent metrics, which EndPage relies
    /// on through PdfPageLayout paragraphs.
    /// </summary>
    ETextRenderFlags IExporter.TextRenderingOptions { get { return mTextOpts; } }

    void IExporter.StartDoc(Doc inDoc, Stream outputStream)
    {
        // Save options must be resolved first, because EmbeddedGraphics and FontSubstitution are
        // read from the fields ProcessSaveOptions sets.
        mSaveOptions = inDoc.SaveOptions;
        ProcessSaveOptions();

        // The scale factors computed here are handed to every WordPage, where they seed the
        // PDF-to-Word transform.
        ExporterUtils.CalculateDocScale(inDoc, out mResScaleX, out mResScaleY);
        mPageNumber = 1;
        mXmlPackage = Package.Open(outputStream, FileMode.OpenOrCreate);

        string mainDocumentPartUri = "/word/document.xml";
        string mainDocumentPartContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
        mMainDocumentPart = mXmlPackage.CreatePart(new Uri(mainDocumentPartUri, System.UriKind.Relative), mainDocumentPartContentType, Compression);
        // Relationship ids come from one shared counter starting at zero, so this package-level
        // officeDocument link gets "rId1" and the settings link below gets "rId2"; Substring(1)
        // drops the leading slash so the target is relative to the package root.
        string rid = string.Format("rId{0}", NextRelIdCounter());
        mXmlPackage.CreateRelationship(new Uri(mainDocumentPartUri.Substring(1), System.UriKind.Relative), System.IO.Packaging.TargetMode.Internal,
        RelationshipsNS + "/officeDocument", rid);

        const string settingsPartUri = "/word/settings.xml";
        const string settingsPartContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml";
        mSettingsPart = mXmlPackage.CreatePart(new Uri(settingsPartUri, System.UriKind.Relative), settingsPartContentType, Compression);
        // The relative target "settings.xml" resolves next to document.xml because the
        // relationship is owned by the main document part.
        mMainDocumentPart.CreateRelationship(new Uri("settings.xml", System.UriKind.Relative), System.IO.Packaging.TargetMode.Internal, RelationshipsNS + "/settings", "rId" + NextRelIdCounter());

        // Reading NameSpaceManager here creates mNamespaceManager, which EndDoc later uses
        // directly for the settings document's name table.
        mDocument = new XmlDocument(NameSpaceManager.NameTable);
        XmlElement doc = mDocument.CreateElement("w:document", WordprocessingNS);
        // Prefix declarations on the root let descendants created in these namespaces serialize
        // with short prefixes; the "w" prefix comes from the element name itself.
        doc.SetAttribute("xmlns:ve", CompatibilityNS);
        doc.SetAttribute("xmlns:o", OfficeNS);
        doc.SetAttribute("xmlns:r", RelationshipsNS);
        doc.SetAttribute("xmlns:m", MathNS);
        doc.SetAttribute("xmlns:v", VmlNS);
        doc.SetAttribute("xmlns:wp", WordDrawingNS);
        doc.SetAttribute("xmlns:w10", WordNS);
        doc.SetAttribute("xmlns:wne", WordmlNamespace);
        mDocument.AppendChild(doc);
        mBody = mDocument.CreateElement("w:body", WordprocessingNS);
        doc.AppendChild(mBody);
        mXmlFactory = new OpenXmlFactory(WordprocessingNS);
        mFonts = new FontTable(this);
    }

    void IExporter.EndDoc()
    {
        // The last page's section properties go directly under w:body, which is where the final
        // section's sectPr belongs, unlike earlier pages whose Parent is set by EndPage.
        if (mWordPage != null) {
            mWordPage.Parent = mBody;
            mWordPage.Serialize(mXmlFactory, mDocument);
            mWordPage.Dispose();
            mWordPage = null;
        }

        if (mFonts != null) {
            mFonts.Dispose();
            mFonts = null;
        }

        // The main document and then a freshly built settings document are written into their
        // parts; closing the package flushes it to the output stream.
        if (mXmlPackage != null) {
            // Write main document xml.
            WriteToPart(mDocument, mMainDocumentPart);

            WriteToPart(CreateOffice2010SettingsXmlI(mNamespaceManager.NameTable, mXmlFactory), mSettingsPart);
            mXmlPackage.Close();
            mXmlPackage = null;
        }

        foreach (HashableObject o in mPageObjects.Values) {
            var disposableObject = o as IDisposable;
            if (disposableObject != null) {
                disposableObject.Dispose();
            }
        }
        mPageObjects.Clear();

        mImages.Clear();
    }

    void IExporter.StartPage(PdfPage inPage)
    {
        // The previous page's sectPr is written into the Parent element that EndPage assigned, so
        // section breaks appear in page order.
        if (mWordPage != null) {
            mWordPage.Serialize(mXmlFactory, mDocument);
            mWordPage.Dispose();
            mWordPage = null;
        }

        // Object numbering restarts at 1 and the object dictionary is emptied, so a page's objects
        // never resolve hashes stamped on another page.
        mPageObjectCounter = 1;

        foreach (HashableObject o in mPageObjects.Values) {
            var disposableObject = o as IDisposable;
            if (disposableObject != null) {
                disposableObject.Dispose();
            }
        }
        mPageObjects.Clear();

        // The page number is post-incremented, so pages are numbered 1, 2, 3 in StartPage order;
        // the exporter disposes the incoming page once WordPage has read it.
        mWordPage = new WordPage(inPage, mPageNumber++, mResScaleX, mResScaleY);
        inPage.Dispose();
    }

    void IExporter.EndPage(PdfPageLayout inPageLayout)
    {
        // A page without layout emits no paragraphs and leaves WordPage.Parent unset.
        if (!inPageLayout.HasLayout) {
            inPageLayout.Dispose();
            return;
        }

        mWordPage.SetLayout(inPageLayout);
        // The array is sized for every layout paragraph, but only the first noWordParagraphs slots
        // are filled, since off-page paragraphs are dropped.
        WordParagraph[] wordParagraphs = new WordParagraph[inPageLayout.Paragraphs.Length];
        WordParagraph wordParagraph = null;
        WordParagraph wordPrevFlow = null;
        int noWordParagraphs = 0;
        try {
            // copy layout
            for (int i = 0; i < inPageLayout.Paragraphs.Length; ++i) {
                wordParagraph = new WordParagraph(this, inPageLayout.Paragraphs[i], inPageLayout);
                // Paragraphs lying wholly above, below, left or right of the page box are
                // discarded.
                if (IsOutside(wordParagraph.Top, wordParagraph.Bottom, mWordPage.Height) || IsOutside(wordParagraph.Left, wordParagraph.Right, mWordPage.Width)) {
                    wordParagraph.Dispose();
                }
                else {
                    wordParagraphs[noWordParagraphs] = wordParagraph;
                    ++noWordParagraphs;

                    // set up next/previous links
                    if (!wordParagraph.Fixed) {
                        // Only flowing paragraphs are chained, and only to the previous flowing
                        // paragraph in the same column; fixed paragraphs are skipped without
                        // breaking the chain, and a column change starts a new chain.
                        if (wordPrevFlow != null && wordPrevFlow.Column == wordParagraph.Column) {
                            wordParagraph.Previous = wordPrevFlow;
                            wordPrevFlow.Next = wordParagraph;
                        }
                        wordPrevFlow = wordParagraph;
                    }
                }
            }

            // Cleared so the finally block does not dispose it a second time: by now it is either
            // in the array or already disposed.
            wordParagraph = null;
            if (noWordParagraphs > 0) {
                // serialise layout
                WordParagraph.PageContext wordPageContext = new WordParagraph.PageContext();
                for (int i = 0; i < noWordParagraphs; ++i) {
                    wordParagraphs[i].Serialize(mXmlFactory, ref wordPageContext);
                }
                // The last kept paragraph, flowing or fixed, becomes the anchor whose LastParPr
                // receives the page's sectPr.
                wordPrevFlow = wordParagraphs[noWordParagraphs - 1];
            }
            else {
                // Empty page.
                wordParagraph = new WordParagraph(this, inPageLayout);
                wordPrevFlow = wordParagraph;
                wordPrevFlow.CreateParagraphElements(mXmlFactory);
            }

            // ensure empty paragraph at end of page
            mWordPage.Parent = wordPrevFlow.LastParPr;
        }
        finally {
            // Runs on success and on exceptions, disposing every WordParagraph wrapper created for
            // this page.
            if (wordParagraph != null)
                wordParagraph.Dispose();
            for (int i = 0; i < noWordParagraphs; ++i)
                wordParagraphs[i].Dispose();
        }

        inPageLayout.Dispose();
    }

    bool IExporter.AddText(PdfText inText)
    {
        // The counter is post-incremented, so the first object on a page gets number 1; the method
        // always reports the text as accepted.
        TextObject o = new TextObject(inText, mPageObjectCounter++);
        mPageObjects.Add(o.Hash, o);
        inText.ManagedInfo.Set(MakeHash(o.Hash, null));
        inText.Dispose();
        return true;
    }

    void IExporter.AddPath(PdfPath inPath)
    {
        Drawing o;
        // Vml draws paths as DrawingPath, Image renders them through DrawingPicture, and None (the
        // default branch) drops the path entirely; Auto never reaches here because
        // ProcessSaveOptions maps it to Vml.
        switch (EmbeddedGraphics)
        {
            case XSaveOptions.EmbeddedGraphicsType.Vml:
                o= new DrawingPath(this, mDocument, mPageObjectCounter);
                break;
            case XSaveOptions.EmbeddedGraphicsType.Image:
                o = new DrawingPicture(this, mDocument, mPageObjectCounter);
                break;
            default:
                inPath.Dispose();
                // do not generate path
                return;
        }

        // The path is added before the lookup, so o.Hash is read after the path content is in
        // place; on a duplicate, the new drawing is disposed and the existing one reused, but the
        // info string from the new one is kept.
        string str = o.AddPath(inPath);
        HashableObject existingHashableObject;
        if (!mPageObjects.TryGetValue(o.Hash, out existingHashableObject))
        {
            // Embedding and the counter increment happen only for new objects, so a duplicate does
            // not consume an object number.
            if (o.Image != null) {
                o.Image.Embed();
            }
            ++mPageObjectCounter;
            mPageObjects.Add(o.Hash, o);
        }
        else
        {
            o.Dispose();
            o = (Drawing)existingHashableObject;
        }
        inPath.ManagedInfo.Set(MakeHash(o.Hash, str));
        inPath.Dispose();
    }

    void IExporter.AddBitmap(PdfBitmap inBitmap)
    {
        DrawingPicture o = new DrawingPicture(this, mDocument, mPageObjectCounter);

        string info;
        HashableObject existingHashableObject;
        // Unlike AddPath, the lookup uses the hash of the freshly constructed picture before any
        // bitmap is added; on a hit, the bitmap is added to the existing picture instead.
        if (!mPageObjects.TryGetValue(o.Hash, out existingHashableObject))
        {
            info = o.AddBitmap(inBitmap);
            if (o.Image != null) {
                o.Image.Embed();
            }
            ++mPageObjectCounter;
            mPageObjects.Add(o.Hash, o);
        }
        else
        {
            o.Dispose();
            o = (DrawingPicture)existingHashableObject;
            info = o.AddBitmap(inBitmap);
        }
        inBitmap.ManagedInfo.Set(MakeHash(o.Hash, info));
        inBitmap.Dispose();
    }

    void IExporter.AddCachedBitmap(PdfCachedBitmap inBitmap)
    {
        DrawingPicture o = new DrawingPicture(this, mDocument, mPageObjectCounter);

        string info;
        HashableObject existingHashableObject;
        if (!mPageObjects.TryGetValue(o.Hash, out existingHashableObject))
        {
            // The cached bitmap is cast directly to PdfRenderedBitmap, so any other subtype throws
            // InvalidCastException.
            info = o.AddBitmap((PdfRenderedBitmap)inBitmap);
            if (o.Image != null) {
                o.Image.Embed();
            }
            ++mPageObjectCounter;
            mPageObjects.Add(o.Hash, o);
        }
        else
        {
            o.Dispose();
            o = (DrawingPicture)existingHashableObject;
            info = o.AddBitmap((PdfRenderedBitmap)inBitmap);
        }
        inBitmap.ManagedInfo.Set(MakeHash(o.Hash, info));
        inBitmap.Dispose();
    }

    void IExporter.AddClip(PdfRegion inRegion)
    {
        // The clip joins the current graphics state and stays in effect until a
        // RestoreGraphicsState pops it.
        mGraphicsStack.NewClip(new RenderUtils.GeometryProxy(inRegion));
        inRegion.Dispose();
    }

    void IExporter.SaveGraphicsState()
    {
        mGraphicsStack.Save();
    }

    void IExporter.RestoreGraphicsState()
    {
        mGraphicsStack.Restore();
    }

    bool IExporter.SetCurrentFont(PdfFont inFont)
    {
        // FontTable may hand back a different, already registered PdfFont, or null to reject the
        // font; the incoming font is disposed unless it becomes the current font itself.
        PdfFont pf = mFonts.AddFont(mXmlFactory, inFont);
        if (pf == null) {
            inFont.Dispose();
            return false;
        }
        mCurrentFont = pf;
        if (mCurrentFont != inFont) {
            inFont.Dispose();
        }
        return true;
    }

    /// <summary>
    /// Shading patterns, transparency groups and blend info produce no output; they are only
    /// disposed.
    /// </summary>
    void IExporter.PaintShade(PdfPatternBitmap pattern)
    {
        pattern.Dispose();
    }

    void IExporter.SetCurrentColor(PdfColor color)
    {
        // Colours go to fill or stroke state by purpose; any other purpose is dropped.
        if (color.Purpose == PdfColorPurpose.Fill) {
            mGraphicsStack.NewFill(new RenderUtils.ColorProxy(color));
        }
        else if (color.Purpose == PdfColorPurpose.Stroke) {
            mGraphicsStack.NewStroke(new RenderUtils.ColorProxy(color));
        }
        color.Dispose();
    }

    void IExporter.PushTransparencyGroup(PdfTransparencyGroup group)
    {
        group.Dispose();
    }

    void IExporter.PopTransparencyGroup(PdfBlendInfo blendInfo)
    {
        blendInfo.Dispose();
    }

    void IExporter.RecycleSoftMask(int softMaskId)
    {
    }

    #endregion

    #region Helpers

    private void ProcessSaveOptions()
    {
        // An explicit Image, Vml or None setting is kept as is, Auto becomes Vml, and any other
        // value throws a PDFException.
        if (mSaveOptions.EmbeddedGraphics != XSaveOptions.EmbeddedGraphicsType.Auto) {
            switch (mSaveOptions.EmbeddedGraphics) {
                case XSaveOptions.EmbeddedGraphicsType.Image:
                case XSaveOptions.EmbeddedGraphicsType.Vml:
                case XSaveOptions.EmbeddedGraphicsType.None:
                    mEmbeddedGraphics = mSaveOptions.EmbeddedGraphics;
                    break;
                default:
                    throw PDFException.Create(string.Format("Unsupported path implementation in Word exporter: {0}.",
                        mSaveOptions.EmbeddedGraphics.ToString()));

            }
        }
        else {
            mEmbeddedGraphics = XSaveOptions.EmbeddedGraphicsType.Vml;
        }

        // Default font substitution is treated as Missing; any other choice passes through
        // unchanged.
        mFontSubstitution = mSaveOptions.FontSubstitution == XSaveOptions.FontSubstitutionType.Default ? XSaveOptions.FontSubstitutionType.Missing : mSaveOptions.FontSubstitution;
    }

    /// <summary>
    /// Builds a standalone settings document with w:settings/w:compat/w:compatSetting declaring
    /// compatibilityMode 14; elements are created with a null parent and appended by hand.
    /// </summary>
    private static XmlDocument CreateOffice2010SettingsXmlI(XmlNameTable nt, OpenXmlFactory f)
    {
        XmlDocument d = new XmlDocument(nt);

        XmlElement settings = f.NewElement(d, null, f.NewParam("w:settings"));
        d.AppendChild(settings);

        XmlElement compat = f.NewElement(d, null, f.NewParam("w:compat"));
        settings.AppendChild(compat);

        XmlElement compatSetting = f.NewElementWithAttributes(d,
            null, 
            f.NewParam("w:compatSetting"), 
            f.NewParam("w:name", "compatibilityMode"),
            f.NewParam("w:uri", "http://schemas.microsoft.com/office/word"),
            f.NewParam("w:val", "14"));
        compat.AppendChild(compatSetting);
        return d;
    }

    /// <summary>
    /// Creates and write a package part's content by serializing specified Xml.
    /// </summary>
    public void WriteToPart(XmlDocument inDocument, PackagePart inPart)
    {
        // FileMode.Create replaces any earlier content of the part; disposing the UTF-8
        // StreamWriter also closes the part stream.
        Stream s = inPart.GetStream(System.IO.FileMode.Create, System.IO.FileAccess.Write);
        using (StreamWriter w = new StreamWriter(s, System.Text.Encoding.UTF8)) {
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = false;
            ws.NewLineOnAttributes = false;
            using (XmlWriter xmlWriter = XmlWriter.Create(w, ws)) {
                inDocument.WriteTo(xmlWriter);
                xmlWriter.Flush();
            }
        }
    }

    private static bool IsOutside(double lower, double upper, double len)
    {
        // True when the span [lower, upper] lies wholly outside [0, len]. With len 792: (-20, -5)
        // is outside because upper < 0; (800, 820) because lower > len; (-10, 0) because upper <=
        // 0; (10, 5) is inverted and kept.
        return upper < 0 || lower > len || (lower < upper && (upper <= 0 || lower >= len));
    }

    public Style AddStyle()
    {
        // Equal styles share one instance: the first Style with a given hash is stored and later
        // equal ones are discarded; mStyles is never cleared, so styles persist for the whole
        // document.
        Style s = CurrentStyle;
        Style existingStyle;
        if (!mStyles.TryGetValue(s.Hash, out existingStyle))
        {
            mStyles.Add(s.Hash, s);
            return s;
        }
        else
        {
            return existingStyle;
        }
    }

    public Style CurrentStyle
    {
        // A new Style is built on each read from the current graphics state and font; it is not
        // registered until AddStyle runs.
        get { return new Style(mGraphicsStack.Current, mCurrentFont); }
    }

    private string MakeHash(string inObjectHash, string inObjectInfo)
    {
        // Calling AddStyle here registers the current style as a side effect of stamping every
        // page object.
        return HashUtils.MakeHash(inObjectHash, AddStyle(), inObjectInfo);
    }

    public HashableObject GetHashableObject(string inHash)
    {
        // The dictionary indexer throws KeyNotFoundException for a key that is not among the
        // current page's objects; a hash without that component yields null.
        string key = HashUtils.GetHashComponent(inHash, WordComponents.objectHash, WordComponents.objectHash + 2);
        if (key != null) {
            return mPageObjects[key];
        }
        else {
            return null;
        }
    }

    public Style GetStyle(string inHash)
    {
        // Styles live for the whole document, so any stamped hash with a style component resolves
        // here.
        string key = HashUtils.GetHashComponent(inHash, WordComponents.styleHash, WordComponents.styleHash + 1);
        if (key != null) {
            return mStyles[key];
        }
        else {
            return null;
        }
    }

    public string GetObjectInfo(string inHash)
    {
        // Returns the optional info part of the hash, for example the string AddPath or AddBitmap
        // produced, or null when absent.
        return HashUtils.GetHashComponent(inHash, WordComponents.objectInfo, WordComponents.objectInfo + 1);
    }

    #endregion

    #region Fields

    public WordPage WordPage { get { return mWordPage; } }
    public XmlDocument Document { get { return mDocument; } }
    public XmlElement Body { get { return mBody; } }
    public XSaveOptions.EmbeddedGraphicsType EmbeddedGraphics { get { return mEmbeddedGraphics; } }
    public XSaveOptions.FontSubstitutionType FontSubstitution { get { return mFontSubstitution; } }
    public Package XmlPackage { get { return mXmlPackage; } }
    public PackagePart MainDocumentPart { get { return mMainDocumentPart; } }
    public ImageCache Images { get { return mImages; } }
    public CompressionOption Compression { get { return mCompression; } }
    public FontTable FontTable { get { return mFonts; } }
    /// <summary>
    /// Pre-incremented and shared by every caller, so the first id is 1 and no number repeats
    /// within one export.
    /// </summary>
    public int NextRelIdCounter()
    {
        return ++mRelIdCounter;
    }

    /// <summary>
    /// Created lazily on first use; the prefixes match those declared on the w:document root, plus
    /// "w".
    /// </summary>
    public XmlNamespaceManager NameSpaceManager
    {
        get
        {
            if (mNamespaceManager == null) {
                NameTable nt = new NameTable();
                mNamespaceManager = new XmlNamespaceManager(nt);
                mNamespaceManager.AddNamespace("ve", CompatibilityNS);
                mNamespaceManager.AddNamespace("o", OfficeNS);
                mNamespaceManager.AddNamespace("r", RelationshipsNS);
                mNamespaceManager.AddNamespace("m", MathNS);
                mNamespaceManager.AddNamespace("v", VmlNS);
                mNamespaceManager.AddNamespace("wp", WordDrawingNS);
                mNamespaceManager.AddNamespace("w10", WordNS);
                mNamespaceManager.AddNamespace("w", WordprocessingNS);
                mNamespaceManager.AddNamespace("wne", WordmlNamespace);
            }
            return mNamespaceManager;
        }
    }

    private XSaveOptions mSaveOptions;
    /// <summary>
    /// Requested through IExporter.TextRenderingOptions.
    /// </summary>
    private ETextRenderFlags mTextOpts = ETextRenderFlags.RequiresTextLayout | ETextRenderFlags.UseTextAscentDescent;
    private Package mXmlPackage;
    private int mPageNumber;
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
    private GraphicsStack mGraphicsStack = new GraphicsStack();
    private PdfFont mCurrentFont;
    /// <summary>
    /// Per-page objects keyed by object hash, emptied by StartPage; disposable entries are disposed
    /// when cleared.
    /// </summary>
    private Dictionary<string, HashableObject> mPageObjects = new Dictionary<string, HashableObject>();
    /// <summary>
    /// Document-wide style registry keyed by Style hash.
    /// </summary>
    private Dictionary<string, Style> mStyles = new Dictionary<string, Style>();
    /// <summary>
    /// Next object number for the current page, reset to 1 in StartPage and advanced only when a
    /// new object is stored.
    /// </summary>
    private uint mPageObjectCounter;
    private ImageCache mImages = new ImageCache();
    private int mRelIdCounter;
    private CompressionOption mCompression = CompressionOption.Normal;
    /// <summary>
    /// Placeholder scales, overwritten by CalculateDocScale in StartDoc.
    /// </summary>
    private double mResScaleX = 1.0;
    private double mResScaleY = 1.0;
    #endregion
}

}
