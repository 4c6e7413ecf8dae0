/*
 * Converts a PDF document into an XPS package, driven by a renderer that calls the IExporter
 * members in a fixed order: StartDoc once, then for each page StartPage, a stream of drawing calls
 * (text, paths, images, clips, colours, graphics-state saves and restores, transparency groups)
 * and EndPage, and finally EndDoc. Each drawing call maps PDF-space geometry into XPS markup
 * elements through a transform rebuilt for every page. The element then goes to one of three
 * places: the innermost open transparency group, the current clip canvas, or directly to the fixed
 * page's XML writer. Fonts, images, colour profiles and keyed brushes are registered with a shared
 * resource collection and a per-page dictionary, so repeated uses share one resource, and the font
 * data itself is written only at EndDoc. Dispose releases the package, colour pipes, groups and
 * fonts, and EndDoc ends by calling it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using System.Security;
using System.Security.Cryptography;
using WebAlvetor.ABCpdf11;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Internal.Xps.Markup;
using WebAlvetor.ABCpdf11.Objects;
using Element = WebAlvetor.ABCpdf11.Internal.Xps.Markup.Element;
using Path = WebAlvetor.ABCpdf11.Internal.Xps.Markup.Path;
using Matrix = WebAlvetor.ABCpdf11.Internal.Xps.Markup.Matrix;
using Brush = WebAlvetor.ABCpdf11.Internal.Xps.Markup.Brush;
using SolidColorBrush = WebAlvetor.ABCpdf11.Internal.Xps.Markup.SolidColorBrush;
using ImageBrush = WebAlvetor.ABCpdf11.Internal.Xps.Markup.ImageBrush;
using Color = WebAlvetor.ABCpdf11.Exporters.Color;
using PathPointType = System.Drawing.Drawing2D.PathPointType;

namespace WebAlvetor.ABCpdf11.Internal.Xps
{
    /// <summary>
    /// Holds per-document and per-page state in its fields, so the renderer's calls must follow the
    /// StartDoc, StartPage, drawing calls, EndPage, EndDoc sequence; drawing calls made outside a
    /// page have no fixed page writer or page dictionary to work with.
    /// </summary>
    [SecuritySafeCritical]
    internal sealed class XpsDocumentExporter : IExporter, IDisposable
    {
        /// <summary>
        /// Set once in the constructor and handed back to the renderer through
        /// IExporter.RenderingFlags.
        /// </summary>
        private ExporterFlags mRenderFlags;

        // constants

        // xps 96 dpi vs pdf 72 dpi
        private const double PDF_2_XPS = 96d / 72;

        // render images at higher resolution when needed
        private const int DEFAULT_IMAGE_DPI = 96;

        // rescale images so they can be rasterized at a higher pixel size
        private const int IMAGE_SCALE_FACTOR = 1;

        // data members

        private bool _disposed = false;
        /// <summary>
        /// A fresh GUID per instance gives each exporter its own key in PackageStore, so several
        /// exports can run side by side; CreateDocument registers the package under this URI and
        /// Dispose removes it.
        /// </summary>
        private Uri _packageUri = new Uri(string.Format("urn:x-webalvetor:xpspackage:{0}.xps", Guid.NewGuid()));
        /// <summary>
        /// Created lazily by GetCmykToRgbPipe and deleted at every EndPage and in Dispose, because
        /// the pipe is built from the current page.
        /// </summary>
        private NColorPipeMap _pipeMap;
        /// <summary>
        /// Lives inside _pipeMap, so it is reset to an empty pipe whenever the map is deleted;
        /// GetCmykToRgbPipe returns it while it is not null.
        /// </summary>
        private NColorPipe _cmykToRgbPipe;
        /// <summary>
        /// Shared across all pages: images, fonts and colour profiles are added here and linked
        /// into each page, then CommitAll writes them out at EndDoc.
        /// </summary>
        private XpsDocumentResources _resources = new XpsDocumentResources();
        /// <summary>
        /// Top-level graphics state stack used when no transparency group is open;
        /// PageOrGroupGraphicsStack picks between this and the innermost group's stack.
        /// </summary>
        private XpsGraphicsStack _graphicsStack = new XpsGraphicsStack();
        /// <summary>
        /// Open transparency groups; while any is open, AddElementToPage puts new elements into the
        /// top group instead of the page.
        /// </summary>
        private Stack<XpsTransparency> _transparencyStack = new Stack<XpsTransparency>();
        /// <summary>
        /// Finished soft-mask groups keyed by their SoftMaskID, filled by PopTransparencyGroup and
        /// read by SetOpacity; sorted by ID and cleared at each EndPage, so masks never carry over
        /// to the next page.
        /// </summary>
        private SortedDictionary<int, XpsTransparency> _opacityMasks = new SortedDictionary<int, XpsTransparency>();
        /// <summary>
        /// The page detached from the current PageInfo in StartPage, used for boxes, rotation,
        /// annotations and colour pipes until EndPage releases it through DisposeOfDocPage.
        /// </summary>
        private Page _docPage;
        /// <summary>
        /// Horizontal and vertical resolution scales from ExporterUtils.CalculateDocScale,
        /// pre-applied to the page matrix in CreatePageTransform.
        /// </summary>
        private double _resScaleX = 1;
        private double _resScaleY = 1;
        /// <summary>
        /// The package is opened over the caller's stream in StartDoc; the document, sequence
        /// writer and fixed document writer are created once from it in CreateDocument.
        /// </summary>
        private Package _package;
        private XpsDocument _document;
        private IXpsFixedDocumentSequenceWriter _documentSequenceWriter;
        private IXpsFixedDocumentWriter _fixedDocumentWriter;
        /// <summary>
        /// Replaced by a new writer for every page in StartPage and committed in EndPage; every
        /// element that reaches the page is written through its XmlWriter.
        /// </summary>
        private IXpsFixedPageWriter _fixedPageWriter;
        /// <summary>
        /// Per-page dictionary of keyed brushes (colour, image and pattern brushes), created in
        /// StartPage and committed and dropped in EndPage.
        /// </summary>
        private XpsPageResourceDictionary _pageDictionary;
        /// <summary>
        /// Page matrix with the resolution scale, still in PDF units; SetStrokeInfo uses it to
        /// measure how much line widths are scaled.
        /// </summary>
        private Markup.Matrix _pageTransform = new Markup.Matrix ();
        /// <summary>
        /// _pageTransform extended with the 96/72 unit scale, the Y flip and the crop offset; all
        /// page geometry is mapped through it into XPS page coordinates.
        /// </summary>
        private Markup.Matrix _xpsTransform = new Markup.Matrix ();
        /// <summary>
        /// True when the page rotation is 90 or 270, which makes XpsBox swap box width and height.
        /// </summary>
        private bool _landscape = false;
        /// <summary>
        /// Media box in XPS units; its height is the flip distance used by CreatePageTransform and
        /// FlipY.
        /// </summary>
        private Rect _bleedBox;
        /// <summary>
        /// Crop box in XPS units, or the bleed box when the crop box is missing or empty; it sets
        /// the FixedPage width and height.
        /// </summary>
        private Rect _pageBox;
        private Rect _contentBox;
        /// <summary>
        /// Visible content area in PDF units (crop or media box, intersected with trim and art
        /// boxes); AddClip uses it to spot clips that cover the whole page.
        /// </summary>
        private XRect _pdfContent;
        private Doc _pdfDoc;
        /// <summary>
        /// Fonts keyed by FullName; a null value records a font that could neither be converted nor
        /// substituted, so later SetCurrentFont calls for that name fail without trying again.
        /// </summary>
        private Dictionary<string, Font> _fonts = new Dictionary<string, Font>();
        /// <summary>
        /// Maps the SHA-1 digest of an inline image's pixel buffer to the first resource name used
        /// for it; ByteArrayComparer makes equal digests match as keys even when they are different
        /// array instances.
        /// </summary>
        private Dictionary<byte[], string> _inlineImages = new Dictionary<byte[], string>(new ByteArrayComparer());
        /// <summary>
        /// Shift applied to _xpsTransform when the crop box differs from the media box, so the crop
        /// box's top-left corner lands at the page origin.
        /// </summary>
        private double _offsetX, _offsetY;

        /// <summary>
        /// Constructor
        /// </summary>
        public XpsDocumentExporter()
        {
            // render with fonts, enable vertical text and ignore pattern alpha
            mRenderFlags = ExporterFlags.TransferPageData | ExporterFlags.AllowVerticalTextRuns | ExporterFlags.IgnorePatternAlpha;
        }

        // IDisposable interface

        /// <summary>
        /// Release all resources
        /// </summary>
        public void Dispose()
        {
            // Guards against running the release steps twice, since EndDoc calls Dispose and a
            // caller may call it again.
            if (_disposed) return;

            // clear pipemap
            if (!_pipeMap.IsNull)
            {
                // The pipe is cleared before its map is deleted because the pipe belongs to the
                // map; a new empty map lets GetCmykToRgbPipe rebuild both later.
                _cmykToRgbPipe = new NColorPipe();
                _pipeMap.Delete();
                _pipeMap = new NColorPipeMap();
            }

            // clear package
            if (_package != null)
            {
                // Closing the package flushes it to the output stream; nulling it stops a second
                // close.
                _package.Close();
                _package = null;
            }

            // clear data members
            try { PackageStore.RemovePackage(PackageUri); }
            catch { }

            // free transparency stack
            while (_transparencyStack.Count > 0)
                _transparencyStack.Pop().Dispose();

            // free opacity masks
            ClearOpacityMasks();

            // free page dictionaries
            if (_pageDictionary != null)
            {
                // The page dictionary only survives here if a page was started but EndPage never
                // ran.
                _pageDictionary.Dispose();
                _pageDictionary = null;
            }
            // Cached null entries mark fonts that were rejected, so they are skipped.
            foreach (var font in _fonts.Values)
            {
                if (font != null)
                    font.Dispose();
            }
            _fonts.Clear();

            // Releases a page still held when EndPage did not run.
            DisposeOfDocPage(_docPage);
            _docPage = null;

            // Set last, so an exception thrown by an earlier step leaves the object open for
            // another Dispose attempt.
            _disposed = true;
        }

        #region IExporter Interface

        /// <summary>
        /// Exposes the flags chosen in the constructor to the renderer.
        /// </summary>
        ExporterFlags IExporter.RenderingFlags
        {
            get { return mRenderFlags; }
        }

        /// <summary>
        /// The resolution scale is computed first because every page transform uses it; the package
        /// must be open before CreateDocument, which only builds the document once a package
        /// exists.
        /// </summary>
        void IExporter.StartDoc(Doc inDoc, Stream outputStream)
        {
            ExporterUtils.CalculateDocScale(inDoc, out _resScaleX, out _resScaleY);
            _package = Package.Open(outputStream, FileMode.OpenOrCreate);
            _pdfDoc = inDoc;
            CreateDocument();
        }

        /// <summary>
        /// Fonts are written before CommitAll because WriteFont hands their data to the shared
        /// resources; the fixed document is committed before its sequence, the document is closed,
        /// and Dispose then closes the package itself.
        /// </summary>
        [SecuritySafeCritical]
        void IExporter.EndDoc()
        {
            WriteFonts();
            _resources.CommitAll();
            _fixedDocumentWriter.Commit();
            _documentSequenceWriter.Commit();
            _document.Close();
            Dispose();
        }

        /// <summary>
        /// Sets up one XPS fixed page per PDF page: detaches the page, works out the boxes and
        /// transform, opens the FixedPage element and saves a base graphics state so EndPage can
        /// unwind everything left open.
        /// </summary>
        [SecuritySafeCritical]
        void IExporter.StartPage(PageInfo inPage)
        {
            // Any page still held is released before the new one is taken.
            DisposeOfDocPage(_docPage);
            _docPage = inPage.DetachPage();

            // Starts per-page resource tracking so later AddResource and AddImage calls are linked
            // to this page.
            _resources.BeginPage();

            // figure our whether landscape
            double rotation = _docPage.Rotation;
            // Only quarter turns of 90 or 270 count as landscape; 0 and 180 keep the portrait
            // width and height.
            _landscape = rotation == 90 || rotation == 270;

            // create page boxes
            CreatePageBoxes();
            // Page boxes must exist first, because the FixedPage width and height come from
            // _pageBox.
            _fixedPageWriter = _fixedDocumentWriter.AddFixedPage ();
            _fixedPageWriter.XmlWriter.WriteStartElement ("FixedPage", "http://schemas.microsoft.com/xps/2005/06");
            _fixedPageWriter.XmlWriter.WriteAttributeString ("Width", StringHelper.MakeString (_pageBox.Width));
            _fixedPageWriter.XmlWriter.WriteAttributeString ("Height", StringHelper.MakeString (_pageBox.Height));

            // Values are rounded so the bleed test and attributes work on the numbers actually
            // written. With a 612x792 media box and crop box 18 18 594 774 (user unit 1), the page
            // box is (24,24,768,1008) and the bleed box is (0,0,816,1056), giving X=-24, Y=-24,
            // W=816, H=1056, PW=768, PH=1008.
            var pageTrimRound = new
            {
                X = -StringHelper.Round(_pageBox.X),
                Y = -StringHelper.Round(_pageBox.Y),
                W = StringHelper.Round(_bleedBox.Width),
                H = StringHelper.Round(_bleedBox.Height),
                PW = StringHelper.Round(_pageBox.Width),
                PH = StringHelper.Round(_pageBox.Height)
            };


            // When the crop box equals the media box in size, there is nothing outside the page
            // area and no box attributes are written.
            if (_bleedBox.Size != _pageBox.Size)
            {
                // Requires the bleed area to stick out past the page on all four sides; in the
                // example above -24<0, -24<0, -24+816=792>768 and -24+1056=1032>1008, so BleedBox
                // "-24,-24,816,1056" and ContentBox "0,0,768,1008" are written.
                if (pageTrimRound.X < 0 && pageTrimRound.Y < 0 && pageTrimRound.X + pageTrimRound.W > pageTrimRound.PW && pageTrimRound.Y + pageTrimRound.H > pageTrimRound.PH)
                {
                    // don't set the bleed box/content box unless they actually bleed
                    _fixedPageWriter.XmlWriter.WriteAttributeString("BleedBox", 
                        string.Format("{0},{1},{2},{3}", 
                            StringHelper.MakeString(pageTrimRound.X), 
                            StringHelper.MakeString(pageTrimRound.Y), 
                            StringHelper.MakeString(pageTrimRound.W), 
                            StringHelper.MakeString(pageTrimRound.H)));
                    _fixedPageWriter.XmlWriter.WriteAttributeString("ContentBox", 
                        string.Format("0,0,{0},{1}", 
                            StringHelper.MakeString(pageTrimRound.PW), 
                            StringHelper.MakeString(pageTrimRound.PH)));
                }
            }

            // The attributes must be written before any child element, because XmlWriter cannot
            // add attributes once content has started.
            _fixedPageWriter.XmlWriter.WriteAttributeString ("xml", "lang", null, "en-US");

            // Created before any drawing call because SetCurrentColor, CreateBrush and
            // CreateImagePath add keyed brushes to it.
            _pageDictionary = new XpsPageResourceDictionary (_fixedPageWriter);
            // Builds both _pageTransform and _xpsTransform from the renderer's page matrix.
            CreatePageTransform (inPage.Matrix);
            // This base save is what FinalRestore unwinds in EndPage.
            PageOrGroupGraphicsStack.Save ();

            // The page was detached above, so disposing the PageInfo here leaves _docPage usable
            // until EndPage.
            inPage.Update();
            inPage.Dispose();
        }

        [SecuritySafeCritical]
        void IExporter.EndPage(PageLayout inPageLayout)
        {
            // Links are added while the page's clips are still open, so they go into whatever clip
            // canvas is current and are written together with it by FinalRestore.
            AddLinksToPage();
            // FinalRestore unwinds all saved states and returns any clip canvas still holding
            // elements, which must be written before the FixedPage element closes.
            Canvas remainingClip = PageOrGroupGraphicsStack.FinalRestore ();
            if (remainingClip != null)
                remainingClip.Add (_resources, _fixedPageWriter.XmlWriter);

            // Closes the FixedPage element opened in StartPage.
            _fixedPageWriter.XmlWriter.WriteEndElement ();

            // The dictionary is committed after the page content is written and then dropped, so
            // the next page starts with an empty one.
            _pageDictionary.Commit ();
            _pageDictionary  = null;
            _fixedPageWriter.Commit ();
            _resources.EndPage ();
            // Flushing after each page pushes the finished page into the output stream rather than
            // holding the whole document.
            _package.Flush ();

            // Colour pipes are built from the current page, so they are dropped before the next
            // page.
            if (!_pipeMap.IsNull)
            {
                _cmykToRgbPipe = new NColorPipe();
                _pipeMap.Delete();
                _pipeMap = new NColorPipeMap();
            }

            DisposeOfDocPage(_docPage);
            _docPage = null;

            // Soft masks are only valid on the page that defined them.
            ClearOpacityMasks();
        }
        /// <summary>
        /// Returning false tells the renderer the run was not drawn as glyphs; empty runs count as
        /// success with nothing drawn.
        /// </summary>
        [SecuritySafeCritical]
        bool IExporter.AddText(TextObject inText)
        {
            // bail early
            if (inText.Text.Length == 0 && inText.Indexes.Length == 0)
                return true;

            // check if we've got a valid xps font
            string xpsFontName = PageOrGroupGraphicsStack.FontName;
            // FontName is null when the last SetCurrentFont call was rejected, so there is no XPS
            // font to reference.
            if (xpsFontName == null)
                return false;

            // create glyphs
            var glyphs = new Glyphs(xpsFontName, 1) 
            {
                RenderTransform = CreateXpsMatrixForText(inText.Matrix, inText.IsVertical ? 90 : 0),
                IsSideways = inText.IsVertical,
                UnicodeString = inText.Text,
                Widths = inText.Widths,
                Advances = inText.Advances,
                AddOffsets = inText.AddOffsets,
                Indexes = inText.Indexes,
                Clusters = inText.Clusters,
                Origin = new System.Windows.Point (0, 0),
                Fill = PageOrGroupGraphicsStack.Fill
            };

            // set advances if we've got a substituted font
            Font font;
            // Only fonts that were replaced by a substitute need their glyph widths adjusted to
            // keep the PDF's spacing.
            if (_fonts.TryGetValue(xpsFontName, out font))
            {
                // set custom widths to fix substituted font spacing differences
                if (font != null && font.IsSubstituted)
                    AdjustAdvancesForSubsituteFont(glyphs, font, inText);
            }

            // set opacity
            double alpha = inText.Alpha;
            // For a solid brush, alpha is folded into the brush colour and the element opacity is
            // left at 1, so the alpha is not applied twice; other brushes keep alpha for
            // SetOpacity.
            SolidColorBrush solidColor = glyphs.Fill as SolidColorBrush;
            if (solidColor != null)
            {
                solidColor.color.Alpha = alpha;
                alpha = 1d;
            }
            // A soft mask registered under SoftMaskID takes precedence over plain opacity.
            SetOpacity(glyphs, alpha, inText.SoftMaskID, false);

            // add glyphs to page
            AddElementToPage(glyphs);
            // Links the font resource to the current page so the page can reference it.
            _resources.AddResource (_fixedPageWriter, xpsFontName);

            // overall success
            return true;
        }

        /// <summary>
        /// Flattens the path into absolute vertices with per-vertex flags, writes them as
        /// abbreviated XPS geometry, and applies fill, stroke, blend and opacity before routing the
        /// element.
        /// </summary>
        void IExporter.AddPath(PathObject inPath)
        {
            PathTessellation geo;
            // Lines geometry with vertex flags gives the Start/Line/Bezier and close markers that
            // CreateAbbreviatedPathGeometry reads.
            var settings = new PathObject.TessellationSettings(PathObject.GeometryType.Lines, PathObject.TessellationFlags.UseVertexFlags, 0);
            inPath.GenerateTessellation(settings, out geo);

            // A tessellation of type None has nothing to draw, so no element is added.
            if (geo.Type == PathType.None)
                return;

            var path = new Path();

            // Stroked paths use the stroke's own line matrix combined with the page transform;
            // fill-only paths use the page transform directly.
            if (inPath.StrokeInfo != null)
            {
                SetStrokeInfo(inPath.StrokeInfo, path);
                path.AbbreviatedData = CreateAbbreviatedPathGeometry(geo, CreateXpsMatrix(inPath.StrokeInfo.LineMatrix));
            }
            else
            {
                path.AbbreviatedData = CreateAbbreviatedPathGeometry(geo, _xpsTransform);
            }

            if (inPath.Fill != null)
                path.Fill = CreateBrush(inPath.Fill, BrushPurpose.Fill);

            if (inPath.Stroke != null)
                path.Stroke = CreateBrush(inPath.Stroke, BrushPurpose.Stroke);

            // For non-Normal blend modes this may replace the solid fill or stroke brush with a
            // blended colour and return a different alpha.
            double alpha = BlendedAlpha(path, inPath.BlendInfo);

            SolidColorBrush fillColor = path.Fill as SolidColorBrush;
            SolidColorBrush strokeColor = path.Stroke as SolidColorBrush;
            // True when each brush is either solid or absent. Then alpha goes into both brush
            // colours and the element opacity stays 1. If either brush is an image brush, colour
            // alphas are reset to 1 and the element opacity carries alpha instead; for example, a
            // solid fill with an image stroke takes the else branch.
            if (fillColor == path.Fill && strokeColor == path.Stroke)
            {
                if (fillColor != null)
                    fillColor.color.Alpha = alpha;
                if (strokeColor != null)
                    strokeColor.color.Alpha = alpha;
                alpha = 1d;
            }
            else
            {
                if (fillColor != null)
                    fillColor.color.Alpha = 1d;
                if (strokeColor != null)
                    strokeColor.color.Alpha = 1d;
            }

            // useOpacityBBox is true here, unlike text and images.
            SetOpacity (path, alpha, inPath.SoftMaskID, true);
            AddElementToPage (path);


        }

        /// <summary>
        /// Encodes the bitmap as a shared image resource (once per name), writes a CMYK profile
        /// when needed, and draws it as a rectangle filled with an image brush; stencil masks
        /// instead paint their fill brush through the image used as an opacity mask.
        /// </summary>
        [SecuritySafeCritical]
        void IExporter.AddImage(ImageBitmap inBitmap)
        {
            bool resourceAvailable, isMask;
            string bmpName, iccProfileName;
            Path path;
            XpsImageType imageType;
            ColorSpaceType colorSpaceType = inBitmap.ColorSpace.ColorSpaceType;
            BitmapPixels scanInfo = null;
            double alpha;

            // read bitmap in original format (not possibly scaled by PageInfo.GetImage())
            inBitmap.DisableScanMasking();

            // create image resource
            bmpName = inBitmap.Name;
            // Inline images have no shared PDF object, so identical ones are matched by a SHA-1 of
            // their pixel data and reuse the first one's resource name.
            if (inBitmap.Name.StartsWith("InlineImage", StringComparison.Ordinal))
            {
                scanInfo = inBitmap.Pixels;
                byte[] hash;
                using (var sha1 = new SHA1Managed())
                    hash = sha1.ComputeHash(scanInfo.Buffer);

                // reuse bitmap if it's already in the resource list
                string existingName = null;
                if (!_inlineImages.TryGetValue(hash, out existingName))
                {
                    _inlineImages.Add(hash, bmpName);
                }
                else
                {
                    bmpName = existingName;
                }

                // A stencil version is encoded differently (as alpha only), so it needs its own
                // name; "InlineImage7" becomes "InlineMaskImage7".
                if (inBitmap.StencilFillBrush != null)
                    bmpName = "InlineMaskImage" + bmpName.Substring("InlineImage".Length);
            }
            else if (inBitmap.StencilFillBrush != null)
            {
                // Keeps a stencil encoding of a named image apart from its plain encoding.
                bmpName = "Mask" + bmpName;
            }

            // True when the named image is already in the shared resources; it is then linked to
            // this page and the encoding below is skipped.
            resourceAvailable = _resources.AddExistingResource (_fixedPageWriter, bmpName);
            if (resourceAvailable == false)
            {
                // Colour spaces XPS cannot take directly, and non-RGB images with alpha, are
                // switched to DeviceRGB before encoding.
                colorSpaceType = ConvertIfNeeded (inBitmap.ColorSpace, inBitmap.HasEmbeddedAlpha);
                // Only images that were lossily or JBIG2 compressed in the PDF pick up the
                // document's save quality; all others stay at 100, which ChooseBitmapEncoder
                // treats as lossless.
                int compression = 100; // lossless by default
                foreach (var filter in inBitmap.Filters)
                {
                    if (filter.Equals("DCTDecode", StringComparison.Ordinal) || filter.Equals("JPXDecode", StringComparison.Ordinal) || filter.Equals("JBIG2Decode", StringComparison.Ordinal))
                    {
                        compression = _pdfDoc.GetInfoInt(0, "SaveOptionsSaveQuality");
                        break;
                    }
                }

                // The pixels read for hashing are reused, so the buffer is not fetched a second
                // time.
                var paletteRGBA = inBitmap.GetPaletteRGBA();
                var encoder = ScanBitmap(scanInfo ?? inBitmap.Pixels,
                                         paletteRGBA,
                                         inBitmap.Width, inBitmap.Height,
                                         ref colorSpaceType,
                                         inBitmap.Name,
                                         DEFAULT_IMAGE_DPI * IMAGE_SCALE_FACTOR,
                                         inBitmap.IsMask,
                                         inBitmap.StencilFillBrush != null,
                                         compression,
                                         out imageType);

                _resources.AddImage (_fixedPageWriter, bmpName, imageType, encoder);
            }

            // for CMYK bitmaps write the icc profile
            iccProfileName = "";
            // colorSpaceType is read after any conversion, so only images still in DeviceCMYK need
            // a colour profile attached.
            if (colorSpaceType == ColorSpaceType.DeviceCMYK)
            {
                using (var iccProfile = inBitmap.ColorSpace.GetIccProfile())
                {
                    if (iccProfile == null)
                        throw new InvalidOperationException("Could not get icc profile for DeviceCMYK.");

                    iccProfileName = iccProfile.Name;
                    // Registers the profile as a colour context for this page; its name is then
                    // set on the image brush.
                    _resources.AddColorContext(_fixedPageWriter, iccProfile.Name, iccProfile.Stream);
                }
            }

            // Only a stencil with a known brush type draws with pre-transformed corners and no
            // render transform.
            isMask = inBitmap.StencilFillBrush != null && inBitmap.StencilFillBrush.TypeOfBrush != BrushInfo.BrushType.Unknown;

            // create image path
            path = CreateImagePath(inBitmap.Transform, inBitmap.Width, inBitmap.Height, bmpName, DEFAULT_IMAGE_DPI, iccProfileName, isMask, IMAGE_SCALE_FACTOR);

            // For a stencil, the image brush becomes the opacity mask and the stencil's own brush
            // provides the colour.
            if (inBitmap.StencilFillBrush != null)
            {
                path.OpacityMask = path.Fill;
                path.Fill = CreateBrush(inBitmap.StencilFillBrush, BrushPurpose.Fill);
                alpha = BlendedAlpha(path, inBitmap.StencilBlendInfo);
                SolidColorBrush solidColor = path.Fill as SolidColorBrush;
                if (solidColor != null)
                {
                    solidColor.color.Alpha = alpha;
                    alpha = 1d;
                }
                // Soft mask ID 0 is passed here, so only an entry stored under 0 could replace the
                // plain opacity.
                SetOpacity(path, alpha, 0, false);
            }
            // set bitmap alpha
            else if (!inBitmap.HasEmbeddedAlpha)
                SetOpacity(path, inBitmap.Alpha, inBitmap.SoftMaskID, false);

            // add image to page using the transform for all content items from toplevel
            AddElementToPage (path);
        }


        /// <summary>
        /// Turns a clip region into a Canvas with an abbreviated clip and pushes it onto the
        /// current graphics stack; later elements go into that canvas.
        /// </summary>
        void IExporter.AddClip(ClipRegion inRegion)
        {
            // discard clip if it specifies the page size
            if (inRegion.Points.Length == 4)
            {
                // Computes the bounding box of the four points to test whether the clip covers the
                // whole content area.
                double minX = inRegion.Points[0].X;
                double maxX = minX;
                double minY = inRegion.Points[0].Y;
                double maxY = minY;

                for (int index = 1; index < inRegion.Points.Length; index++)
                {
                    var point = inRegion.Points[index];
                    if (point.X < minX)
                        minX = point.X;
                    if (point.X > maxX)
                        maxX = point.X;

                    if (point.Y < minY)
                        minY = point.Y;
                    if (point.Y > maxY)
                        maxY = point.Y;
                }

                // A four-point clip reaching or passing every edge of the content box cuts nothing
                // away, so no clip canvas is created.
                if (minX <= _pdfContent.Left && maxX >= _pdfContent.Right && minY <= _pdfContent.Bottom && maxY >= _pdfContent.Top)
                    return;
            }

            // create clip data
            string clipString = CreateAbbreviatedPathGeometry (inRegion, _xpsTransform);
            // No points, or every subpath removed, means there is no clip geometry to apply.
            if (string.IsNullOrEmpty (clipString))
                return;

            // create clip element
            Canvas clipElem = new Canvas ();
            clipElem.AbbreviatedClip = clipString;
            // NewClip attaches the canvas to the current state, and a later Restore hands it back
            // for writing.
            PageOrGroupGraphicsStack.NewClip(clipElem);
        }

        void IExporter.SaveGraphicsState()
        {
            // Pushes onto the innermost open group's stack when one exists, otherwise onto the
            // page stack.
            PageOrGroupGraphicsStack.Save ();
        }

        [SecuritySafeCritical]
        void IExporter.RestoreGraphicsState()
        {
            // A restore can close a clip canvas; its collected elements are written to the page
            // writer here.
            Canvas remainingClip = PageOrGroupGraphicsStack.Restore ();
            if (remainingClip != null)
                remainingClip.Add (_resources, _fixedPageWriter.XmlWriter);
        }

        /// <summary>
        /// Accepts a font only if it can be embedded in XPS; takes ownership of inFont and disposes
        /// it whenever it is not kept.
        /// </summary>
        [SecuritySafeCritical]
        bool IExporter.SetCurrentFont(Font inFont)
        {
            // Fonts with no name, Type 3 fonts, and OpenType fonts with no stream or with
            // embedding not allowed are rejected at once.
            if (inFont.FullName == null || inFont.FontType == Font.TFontType.Type3
                || (inFont.FontType == Font.TFontType.OpenType && (inFont.Stream == null || !inFont.IsEmbeddable)))
            {
                inFont.Dispose();
                return false;
            }

            Font f;
            // On a font's first use it is converted, or else substituted; success caches it and
            // registers it with the page, failure caches null.
            if (!_fonts.TryGetValue(inFont.FullName, out f))
            {
                if (inFont.Convert() || inFont.Substitute())
                {
                    f = inFont;
                    _resources.AddFont(_fixedPageWriter, inFont.FullName);
                }

                _fonts.Add(inFont.FullName, f);
            }

            // Later calls with the same name get a new instance, which is disposed in favour of
            // the cached one; a cached null means the font was rejected before.
            if (f != inFont)
            {
                inFont.Dispose();

                if (f == null)
                    return false;
            }

            // The name is stored on the current stack so AddText can find the font and its cached
            // entry.
            PageOrGroupGraphicsStack.FontName = inFont.FullName;
            return true;
        }

        /// <summary>
        /// Moves the shading bitmap to its left edge and bottom (top minus height) and draws it as
        /// an image path with no size tweak.
        /// </summary>
        void IExporter.PaintShade(PatternBitmap pattern)
        {
            pattern.Transform.Translate(pattern.Left, pattern.Top - pattern.Height);
            AddRenderedBitmap(pattern, false, true, 0);
        }

        /// <summary>
        /// Colours with a key (CMYK and ICC-based) are added to the page dictionary once as keyed
        /// brushes; a colour whose purpose flags include both fill and stroke sets both brushes to
        /// the same instance.
        /// </summary>
        void IExporter.SetCurrentColor(Color color)
        {
            SolidColorBrush solidBrush = new SolidColorBrush(CreateColor (color));
            if (solidBrush.color.Key != null)
            {
                solidBrush.Key = solidBrush.color.Key;
                if (!_pageDictionary.Contains(solidBrush.Key))
                    _pageDictionary.Add(_resources, solidBrush);
            }
            if ((color.Purpose & ColorPurpose.Fill) == ColorPurpose.Fill)
                PageOrGroupGraphicsStack.NewFillBrush (solidBrush);
            if ((color.Purpose & ColorPurpose.Stroke) == ColorPurpose.Stroke)
                PageOrGroupGraphicsStack.NewStrokeBrush (solidBrush);
        }

        /// <summary>
        /// New elements and graphics state now go to this group until it is popped.
        /// </summary>
        void IExporter.PushTransparencyGroup(TransparencyGroup group)
        {
            XpsTransparency xpsGroup = new XpsTransparency(group, this);
            _transparencyStack.Push (xpsGroup);
        }

        /// <summary>
        /// A group marked as a soft mask is kept as an opacity mask for later elements; any other
        /// group is drawn as one canvas with the group's blended opacity.
        /// </summary>
        void IExporter.PopTransparencyGroup(BlendInfo blendInfo)
        {
            if (_transparencyStack.Count > 0)
            {
                bool curGroupDisposed = true;
                var xpsGroup = _transparencyStack.Pop ();

                // if group is a soft mask make opacity brush
                if (xpsGroup.PdfGroup.SoftMaskID >= 0)
                {
                    // A mask is only stored when its ID is new and it holds at least one element;
                    // otherwise the group is disposed, so a repeated ID keeps the first mask.
                    if (!_opacityMasks.ContainsKey (xpsGroup.PdfGroup.SoftMaskID) && xpsGroup.TopCanvas.Elements.Count > 0)
                    {
                        // add opacity mask to list
                        xpsGroup.CreateSoftMask (blendInfo);
                        _opacityMasks.Add (xpsGroup.PdfGroup.SoftMaskID, xpsGroup);
                        curGroupDisposed = false;
                    }
                }
                else
                {
                    // set opacity or brush
                    SetOpacity (xpsGroup.TopCanvas, BlendedAlpha (xpsGroup.TopPath, blendInfo), blendInfo.SoftMaskID, true);

                    // add canvas to page if it's not a soft mask
                    AddElementToPageNoTransparency (xpsGroup.TopCanvas);
                }

                // clean up group
                if (curGroupDisposed)
                    xpsGroup.Dispose ();
            }
        }
        #endregion

        // opacity helpers
        private void ClearOpacityMasks()
        {
            // Disposes each stored mask group before the map is cleared, since the map owns them.
            foreach (var mask in _opacityMasks.Values)
                mask.Dispose();
            _opacityMasks.Clear();
        }

        /// <summary>
        /// Runs only once, with a package present; the package must be in PackageStore under
        /// PackageUri before XpsDocument is built with that URI.
        /// </summary>
        internal void CreateDocument()
        {
            if (_package != null && _document == null)
            {

                PackageStore.AddPackage (PackageUri, _package);
                _document = new XpsDocument (_package, CompressionOption.Normal, PackageUri.AbsoluteUri);
                _documentSequenceWriter = _document.AddFixedDocumentSequence ();
                _fixedDocumentWriter = _documentSequenceWriter.AddFixedDocument ();
            }
        }

        /// <summary>
        /// Null entries are fonts that were rejected, so nothing is written for them.
        /// </summary>
        private void WriteFonts()
        {
            foreach (var font in _fonts.Values)
            {
                if (font != null)
                    WriteFont(font);
            }
        }

        /// <summary>
        /// Converted fonts and embeddable OpenType fonts write their own stream; substituted fonts
        /// write a subset when Subset succeeds, or else the whole substitute font file from disk.
        /// </summary>
        private void WriteFont(Font inFont)
        {
            if (inFont.IsConverted || (inFont.FontType == Font.TFontType.OpenType && inFont.Stream != null && inFont.IsEmbeddable))
                _resources.WriteFont (inFont.FullName, inFont.Stream);
            else if (inFont.SubstituteFont != null && File.Exists(inFont.SubstituteFont))
            {
                if (inFont.Subset())
                    _resources.WriteFont (inFont.FullName, inFont.Stream);
                else
                {
                    using (var fileStream = new FileStream (inFont.SubstituteFont, FileMode.Open, FileAccess.Read))
                        _resources.WriteFont (inFont.FullName, fileStream);
                }
            }
        }

        /// <summary>
        /// Derives the XPS bleed, page and content boxes from the PDF boxes; for the default
        /// 612x792 media box the bleed box becomes 816x1056 XPS units.
        /// </summary>
        private void CreatePageBoxes()
        {
            XRect pdfMediaBox = ExporterUtils.CheckRect(_docPage.MediaBox);
            XRect pdfCropBox = ExporterUtils.CheckRect(_docPage.CropBox);
            XRect pdfTrimBox = ExporterUtils.CheckRect(_docPage.TrimBox);
            XRect pdfArtBox = ExporterUtils.CheckRect(_docPage.ArtBox);

            // use a default media box if none specified
            if (pdfMediaBox == null)
                pdfMediaBox = new XRect("0 0 612 792");

            // The media box gives the bleed box; the page box starts as a copy and is replaced by
            // the crop box only when XpsBox accepts it.
            XpsBox(pdfMediaBox, pdfMediaBox.Height, ref _bleedBox);
            _pageBox = _bleedBox;
            XpsBox(pdfCropBox, pdfMediaBox.Height, ref _pageBox);
            // content box
            _pdfContent = new XRect(pdfCropBox == null ? pdfMediaBox.String : pdfCropBox.String);
            // Trim and art boxes only narrow the content area; missing boxes are skipped.
            if (pdfTrimBox != null)
                _pdfContent.Intersect(pdfTrimBox);
            if (pdfArtBox != null)
                _pdfContent.Intersect(pdfArtBox);
            // An empty or invalid content rectangle makes XpsBox leave _contentBox unchanged.
            XpsBox(_pdfContent, pdfMediaBox.Height, ref _contentBox);
        }

        /// <summary>
        /// Builds the page-level transforms. With an identity page matrix on a 612x792 page, the
        /// PDF point (0,792) scales to (0,1056), flips to (0,-1056) and shifts by the 1056 bleed
        /// height to (0,0), the XPS top-left.
        /// </summary>
        private void CreatePageTransform (XTransform pageMatrix)
        {
            // The resolution scale is pre-applied, so it acts in PDF space before the page matrix.
            _pageTransform = new Matrix (pageMatrix.Elements);
            _pageTransform.PreScale (_resScaleX, _resScaleY);

            // _pageTransform moves us to an intermediate coordinate system where
            // (0,0) is at the *top-left hand corner* of the cropbox/page size
            _xpsTransform = new Matrix (_pageTransform);

            // Scale from PDF (72dpi) to XPS (96dpi) 
            _xpsTransform.Scale (PDF_2_XPS, PDF_2_XPS);

            // Flip Y values because PDF is origin at bottom and XPS is top
            _xpsTransform.Scale (1, -1);

            // Translate offset from flipping Y
            _xpsTransform.Translate (0, _bleedBox.Height);

            // Only a crop box that differs from the media box in size shifts the content; equal
            // sizes keep the media-box origin.
            if (_bleedBox.Size != _pageBox.Size)
            {
                if (_landscape)
                {
                    // In landscape the page box's X and Y swap roles against the media box's left
                    // and bottom.
                    _offsetX = _pageBox.Y + PDF_2_XPS * _docPage.MediaBox.Left;
                    _offsetY = _pageBox.X - PDF_2_XPS * _docPage.MediaBox.Bottom;
                }
                else
                {
                    // With crop 18 18 594 774 on a 0 0 612 792 media box, offsetX = 24 - 0 = 24
                    // and offsetY = 24 + 0 = 24, so translating by (-24,-24) puts the crop corner
                    // at the origin.
                    _offsetX = _pageBox.X - PDF_2_XPS * _docPage.MediaBox.Left;
                    _offsetY = _pageBox.Y + PDF_2_XPS * _docPage.MediaBox.Bottom;
                }

                // shift transform for artbox/trimbox/cropbox
                _xpsTransform.Translate(-_offsetX, -_offsetY);
            }
        }

        /// <summary>
        /// Returns false and leaves xpsBox untouched for a null box or one with zero or negative
        /// size, so callers keep their previous value.
        /// </summary>
        private bool XpsBox(XRect pdfBox, double height, ref Rect xpsBox)
        {
            if (pdfBox != null && pdfBox.Width > 0 && pdfBox.Height > 0)
            {
                // UserUnit scales the PDF box into points before converting to XPS units.
                var pdfUnitSize = _docPage.UserUnit;

                double pdfWidth = pdfBox.Width * pdfUnitSize;
                double pdfHeight = pdfBox.Height * pdfUnitSize;
                // In landscape the width and height are swapped; the X and Y origins are not.
                double width = _landscape ? pdfHeight : pdfWidth;
                double height2 = _landscape ? pdfWidth : pdfHeight;

                // Y is measured down from the top by subtracting the box top from the given
                // height; a crop top of 774 under a height of 792 gives 18 points, that is 24 XPS
                // units.
                xpsBox = new Rect(
                    XpsUnit(pdfBox.Left * pdfUnitSize),
                    XpsUnit(height - pdfBox.Top * pdfUnitSize),
                    XpsUnit(width),
                    XpsUnit(height2));
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds each URI link annotation as an invisible rectangle with NavigateUri, so the link
        /// can be clicked in XPS viewers.
        /// </summary>
        private void AddLinksToPage()
        {
            var rectLinkList = new List<XRect>();
            var urlLinkList = new List<string>();
            // An exception while reading annotations stops collecting, but the links gathered so
            // far are still added below.
            try
            {
                var annots = _docPage.GetAnnotations();
                foreach (var annot in annots)
                {
                    // Only Link annotations are read; each URI is taken from the URI entry of the
                    // annotation's A entry.
                    if (annot == null || annot.SubType != "Link") continue;
                    var linkAnnot = annot.Resolve(Atom.GetItem(annot.Atom, "A"));
                    var uriObj = annot.Resolve(Atom.GetItem(linkAnnot, "URI"));
                    string uri = Atom.GetText(uriObj);
                    // Links without a URI, such as links to another page, are skipped.
                    if (string.IsNullOrEmpty(uri)) continue;
                    rectLinkList.Add(annot.Rect);
                    urlLinkList.Add(uri);
                }
            }
            catch { }   // just in case

            // add links as a transparent rectangle with NavigateUri
            for (int index = 0; index < rectLinkList.Count; index++)
            {
                Path path = new Path();
                path.NavigateUri = urlLinkList[index];
                // Starts at the transformed top-left corner and uses relative h/v moves for width
                // and height, which are only unit-scaled, not passed through the full page
                // transform.
                path.AbbreviatedData = " M " + StringHelper.MakeString(XpsPoint(rectLinkList[index].Left, rectLinkList[index].Top))
                                     + " h " + StringHelper.MakeString(XpsUnit(rectLinkList[index].Width))
                                     + " v " + StringHelper.MakeString(XpsUnit(rectLinkList[index].Height))
                                     + " h " + StringHelper.MakeString(-XpsUnit(rectLinkList[index].Width))
                                     + " Z";
                // A fill with zero alpha keeps the rectangle invisible while giving it an area to
                // click.
                path.Fill = new SolidColorBrush(System.Drawing.Color.FromArgb(0, 0, 0, 0));
                AddElementToPage(path);
            }
        }

        /// <summary>
        /// Works on a copy, so box1 itself is not changed.
        /// </summary>
        private Rect Intersect (Rect box1, Rect box2)
        {
            Rect a = new Rect(box1.TopLeft, box1.Size);
            a.Intersect(box2);
            return a;
        }
        
        /// <summary>
        /// Mirrors an XPS Y value about the bleed box height; used to place pattern viewboxes.
        /// </summary>
        private double FlipY (double y)
        {
            return _bleedBox.Height - y;
        }


        /// <summary>
        /// One PDF point is 96/72 XPS units, so 72 points become 96.
        /// </summary>
        private double XpsUnit (double pdfUnit)
        {
            return pdfUnit * PDF_2_XPS;
        }

        /// <summary>
        /// Applies _xpsTransform in row-vector form: x' = m11*x + m21*y + tx, y' = m12*x + m22*y +
        /// ty.
        /// </summary>
        private Point XpsPoint(double x, double y)
        {
            return new Point(_xpsTransform.m11 * x + _xpsTransform.m21 * y + _xpsTransform.tx,
                             _xpsTransform.m12 * x + _xpsTransform.m22 * y + _xpsTransform.ty);
        }

        /// <summary>
        /// Same affine mapping as XpsPoint but with any matrix.
        /// </summary>
        private Point TransformPoint (double x, double y, Matrix inMatrix)
        {
            return new Point (inMatrix.m11 * x + inMatrix.m21 * y + inMatrix.tx,
                              inMatrix.m12 * x + inMatrix.m22 * y + inMatrix.ty);
        }

        /// <summary>
        /// An open transparency group takes the element first; otherwise the current clip canvas
        /// collects it; with neither, the element is written straight to the page.
        /// </summary>
        private void AddElementToPage(Element element)
        {
            if (_transparencyStack.Count > 0)
            {
                _transparencyStack.Peek ().Add (element);
            }
            else
            {
                // apply to current clip if set
                if (PageOrGroupGraphicsStack.Clip != null)
                {
                    PageOrGroupGraphicsStack.Clip.Elements.Add (element);
                }
                else // output
                    element.Add (_resources, _fixedPageWriter.XmlWriter);
            }
        }

        /// <summary>
        /// Used when a group is closed: the group's canvas goes into the parent group, or into the
        /// page stack's clip rather than the popped group's stack.
        /// </summary>
        private void AddElementToPageNoTransparency(Element element)
        {
            // apply to current clip if set
            if (_transparencyStack.Count > 0)
                _transparencyStack.Peek ().Add (element);
            else if (_graphicsStack.Clip != null)
            {
                _graphicsStack.Clip.Elements.Add (element);
            }
            else // output
                element.Add (_resources, _fixedPageWriter.XmlWriter);
        }

        /// <summary>
        /// A null input matrix gives null, which CreateImagePath treats as having no transform.
        /// </summary>
        private Matrix CreateXpsMatrix (XTransform inMatrix)
        {
            if (inMatrix != null)
            {
                // The element matrix is applied first and the page transform after, so the
                // element's coordinates end up in XPS page space.
                Matrix transform = new Matrix (inMatrix.Elements);
                transform.Multiply (_xpsTransform);
                return transform;
            }

            return null;
        }

        /// <summary>
        /// A Y flip is applied before the text matrix because the page flip would otherwise draw
        /// glyphs upside down; vertical runs are also rotated 90 degrees before the flip.
        /// </summary>
        private Matrix CreateXpsMatrixForText (XTransform inMatrix, double inRotation)
        {
            Matrix transform;

            // create transform
            if (inMatrix == null)
                transform = new Matrix (1.0, 0.0, 0.0, -1.0, 0.0, 0.0);
            else
            {
                transform = new Matrix (inMatrix.Elements);
                transform.PreScale (1.0, -1.0);
            }

            // apply rotation
            if (inRotation != 0d)
                transform.PreRotate (inRotation * Math.PI / 180);

            // post multiply xps matrix
            transform.Multiply(_xpsTransform);
            return transform;
        }

        /// <summary>
        /// When a substitute font replaces the PDF font, its own glyph widths are used to spread
        /// the PDF's advance widths, so the text keeps its PDF length but takes the substitute's
        /// proportions.
        /// </summary>
        private static void AdjustAdvancesForSubsituteFont(Glyphs glyphs, Font font, TextObject pdfText)
        {
            int[] subWidths = font.SubstituteWidths;
            if (subWidths == null)
                return;

            // Needs one width per character; runs built from glyph indexes or ligature clusters
            // are left as they are.
            if (glyphs.UnicodeString.Length != glyphs.Widths.Length)
                return;

            int count = glyphs.UnicodeString.Length;
            if (count <= 0)
                return;

            // Character and word spacing expressed in thousandths of the text matrix's horizontal
            // scale; CharSpacing 0.5 with a scale of 10 gives tc = 50.
            double tc = pdfText.CharSpacing / pdfText.Matrix.Elements[0] * 1000.0d;
            double tw = pdfText.WordSpacing / pdfText.Matrix.Elements[0] * 1000.0d;
            // Runs with large spacing are only adjusted when they contain only spaces, and a large
            // Tw only when they contain no spaces; otherwise the method returns without changing
            // anything.
            if (tc > 10 || tc < -10)
            {
                // a large Tc is only handled for runs made up of spaces
                var str = glyphs.UnicodeString;
                for (int index = 0; index < str.Length; index++)
                {
                    var ch = str[index];
                    if (ch != ' ')
                        return;
                }
            }
            if (tw > 10 || tw < -10)
            {
                // a large Tw is only handled for runs without spaces
                var str = glyphs.UnicodeString;
                for (int index = 0; index < str.Length; index++)
                {
                    var ch = str[index];
                    if (ch == ' ')
                        return;
                }
            }

            // Advances may be null or shorter than the run; missing entries count as 0.
            int advCount = glyphs.Advances == null ? 0 : glyphs.Advances.Length;

            // Each character's substitute width plus spacing, divided by 10, is its share weight;
            // characters beyond the width table give -1 and stop the adjustment.
            double[] scaledstates = new double[count];
            for (int i = 0; i < count; i++)
            {
                char c = glyphs.UnicodeString[i];
                double xpsWidth = c < subWidths.Length ? subWidths[c] : -1;
                if (xpsWidth < 0)
                    return;     // can't do anything

                xpsWidth += c == ' ' ? tw : tc;
                scaledstates[i] = (double)xpsWidth / 10.0d;
            }

            // go through all glyphs in glyphs.UnicodeString and adjust advance to width ratio
            double totalWidth = 0, totalState = 0;
            // Groups of glyphs are separated by glyphs with their own advance offset; the loop
            // runs to count inclusive so the last group is flushed.
            int prevState = 0;
            for (int i = 0; i < count + 1; i++)
            {
                double adv = i < advCount ? glyphs.Advances[i] : 0;
                // A group closes at a glyph with an advance offset beyond 0.01, or at the end, but
                // only when it holds some weight.
                if ((adv > 0.01 || adv < -0.01 || i == count) && totalState > 0.01)
                {
                    // new mark
                    double unifiedWidthState = totalWidth / totalState;

                    // Only the glyphs before the one carrying the new offset are respread. The
                    // loop stops before i, so every glyph of the group is respread.
                    for (int j = prevState; j < i; j++)
                        glyphs.Widths[j] = unifiedWidthState * scaledstates[j];

                    // Each group's original widths total is kept: widths 50 and 50 with weights 60
                    // and 40 give a ratio of 100/100 = 1 and new widths 60 and 40.
                    totalWidth = totalState = 0;
                    prevState = i;
                }

                if (i < count)
                {
                    totalWidth += glyphs.Widths[i];
                    totalState += scaledstates[i];
                }
            }
        }

        /// <summary>
        /// A stored soft mask takes precedence; an unknown mask ID falls back to plain opacity, and
        /// alpha 1 leaves the element untouched.
        /// </summary>
        private void SetOpacity(Element element, double alpha, int softMaskId, bool useOpacityBBox)
        {
            XpsTransparency transparencyGroup = null;
            if (softMaskId >= 0 && _opacityMasks.TryGetValue(softMaskId, out transparencyGroup))
            {
                element.OpacityMask = transparencyGroup.SoftMask(useOpacityBBox);
            }
            else if (alpha != 1d)
            {
                // just use the opacity attribute
                element.Opacity = alpha;
            }
        }

        /// <summary>
        /// Copies line width, miter limit, caps, join and dash pattern into XPS stroke attributes.
        /// </summary>
        private void SetStrokeInfo(StrokeInfo strokeInfo, Path path)
        {
            // scale line width
            Matrix scaleMatrix = new Matrix(strokeInfo.LineMatrix.Elements);
            // The line matrix is combined with the page transform so the width reflects every
            // scale applied before the unit conversion.
            scaleMatrix.Multiply(_pageTransform);
            // The square root of the absolute determinant averages the two axis scales: scaling x
            // by 2 and y by 0.5 gives 1, while a uniform 2 gives 2, so width 1 becomes 2 * 96/72,
            // about 2.67.
            double scale = Math.Sqrt(Math.Abs(scaleMatrix.m11 * scaleMatrix.m22 - scaleMatrix.m12 * scaleMatrix.m21));

            // set line width
            path.StrokeThickness = XpsUnit(strokeInfo.LineWidth * scale);

            // miter limit
            path.StrokeMiterLimit = strokeInfo.MiterLimit;

            // line cap
            path.StrokeStartLineCap = CreateLineCap(strokeInfo.LineCap);
            path.StrokeEndLineCap = CreateLineCap(strokeInfo.LineCap);

            // join
            path.StrokeLineJoin = CreateLineJoin(strokeInfo.LineJoin);

            // dash array and dash cap, xps spec has dashcap set to same values as startlinecap and endlinecap
            if (strokeInfo.DashArray.Length > 0)
            {
                // XPS dash lengths are in multiples of the stroke thickness, so each PDF dash
                // length is divided by the line width.
                int length = strokeInfo.DashArray.Length;
                // if array length is odd, xps requires it to double up
                path.StrokeDashArray = new double[length + (length % 2)];
                // An odd-length array gets one extra slot holding its first entry; PDF dash [3]
                // with width 2 becomes [1.5, 1.5].
                for (int index = 0; index < length; ++index)
                {
                    double dashSize = strokeInfo.DashArray[index];
                    path.StrokeDashArray[index] = strokeInfo.LineWidth != 0 ? dashSize / strokeInfo.LineWidth : dashSize;
                }
                if (length < path.StrokeDashArray.Length)
                    path.StrokeDashArray[length] = path.StrokeDashArray[0];
                // The phase is scaled the same way; a zero line width yields infinity or NaN,
                // which is replaced by 0.
                double offset = strokeInfo.DashPhase / strokeInfo.LineWidth;
                path.StrokeDashOffset = double.IsInfinity(offset) || double.IsNaN(offset) ? 0 : offset;
                path.StrokeDashCap = CreateLineCap(strokeInfo.LineCap);
            }
            else if (path.StrokeThickness < 0.1)
            {
                // when the stroke thickness is 0, xps sometimes skips the path, so we use the PDF specification instead
                // for such cases (0.1 proved empirically to be the minimal stroke size where it works on a .NET 4.0 system)
                path.StrokeDashArray = new double[] { 1, 0 };
                path.StrokeDashOffset = -2.0;
            }
        }

        /// <summary>
        /// Maps PDF caps to XPS caps, with Butt becoming Flat; any other value throws.
        /// </summary>
        private Path.ELineCap CreateLineCap(PathObject.LineCapType lineCap)
        {
            switch (lineCap)
            {
            case PathObject.LineCapType.Butt:
                return Path.ELineCap.Flat;
            case PathObject.LineCapType.Round:
                return Path.ELineCap.Round;
            case PathObject.LineCapType.Square:
                return Path.ELineCap.Square;
            default:
                throw new InvalidOperationException ("Invalid PDF line cap.");
            }
        }

        /// <summary>
        /// Maps PDF line joins one to one; any other value throws.
        /// </summary>
        private Path.ELineJoin CreateLineJoin(PathObject.LineJoinType lineJoin)
        {
            switch (lineJoin)
            {
            case PathObject.LineJoinType.Bevel:
                return Path.ELineJoin.Bevel;
            case PathObject.LineJoinType.Miter:
                return Path.ELineJoin.Miter;
            case PathObject.LineJoinType.Round:
                return Path.ELineJoin.Round;
            default:
                throw new InvalidOperationException ("Invalid PDF line join.");
            }
        }

        /// <summary>
        /// Writes clip points as abbreviated XPS geometry, first collapsing closed subpaths that
        /// only go back and forth along one segment.
        /// </summary>
        private string CreateAbbreviatedPathGeometry(ClipRegion region, Matrix inMatrix)
        {
            int count = region.Points.Length;
            string[] path = new string[count];

            // blitz weird line segments, so that we don't lock up printing in xps
            // https://support.microsoft.com/en-us/kb/2803718

            PathPointType[] baseTypes = new PathPointType[count];
            // Marks points that close their subpath; cleared for collapsed subpaths so no "z" is
            // written.
            bool[] exitsOrEnters = new bool[count];

            for (int index = 0; index < region.Points.Length; ++index)
            {
                var tpt = NewPoint(region.Points[index].X, region.Points[index].Y, inMatrix);
                path[index] = StringHelper.MakeString(tpt);

                // The low seven bits of each point type hold the segment kind; the Closed flag is
                // tested separately.
                baseTypes[index] = (PathPointType)((byte)region.PointTypes[index] & 0x7F);
                exitsOrEnters[index] = (region.PointTypes[index] & ClipRegion.PointType.Closed) == ClipRegion.PointType.Closed;
            }

            // replace line segments with 0 length
            int linelen = 0;
            // Points are compared as formatted strings, so two points that format alike count as
            // the same point.
            string lineStartPath = null, lineDedupePath = null;
            var isLineValid = true;
            for (int index = 0; index < count; ++index)
            {
                var type = baseTypes[index];
                // A new subpath resets the count, remembers its start point and assumes it is
                // degenerate until shown otherwise.
                if (type == PathPointType.Start)
                {
                    linelen = 1;
                    lineStartPath = path[index];
                    lineDedupePath = null;
                    isLineValid = true;
                }
                else if (type == PathPointType.Line)
                {
                    ++linelen;

                    // The first point differing from the start becomes the only other point
                    // allowed in a degenerate subpath.
                    if (path[index] != lineStartPath && lineDedupePath == null)
                       lineDedupePath = path[index];

                    // Reaching a third distinct point means the subpath has real area and is kept
                    // as it is.
                    if (path[index] != lineStartPath && path[index] != lineDedupePath)
                        isLineValid = false;
                }
                else if (type == PathPointType.Bezier)
                {
                    // Curves always keep the subpath; the index skips the two remaining control
                    // points so the close flag is read on the last one.
                    isLineValid = false;
                    index += 2;
                }

                // For a closed degenerate subpath, its points are cleared and only the start and
                // the other point are written, with no close: M(1,1) L(5,5) L(1,1) z becomes M 1,1
                // L 5,5.
                if (exitsOrEnters[index] && isLineValid && lineStartPath != null)
                {
                    for (int i = 0; i < linelen; ++i)
                        path[index - i] = null;

                    path[index - linelen + 1] = lineStartPath;
                    path[index] = lineDedupePath != null ? lineDedupePath : lineStartPath;


                    exitsOrEnters[index] = false;
                }
            }

            // Nonzero filling needs "F 1"; even-odd is XPS's default and needs no prefix, and an
            // empty region gives an empty string.
            string data = region.EvenOdd || count == 0 ? "" : "F 1 ";
            for (int index = 0; index < count; ++index)
            {
                // Cleared entries belong to collapsed subpaths and are left out.
                if (path[index] == null) continue;

                var type = baseTypes[index];
                if (type == PathPointType.Start)
                    data += "M " + path[index];
                else if (type == PathPointType.Line)
                    data += " L " + path[index];
                else if (type == PathPointType.Bezier)
                {
                    // A curve takes this point and the next two as its three control points.
                    data += " C " + path[index] + " " + path[index + 1] + " " + path[index + 2];
                    index += 2;
                }

                // The index points at the last point of the segment here, so curves are closed by
                // their final control point's flag.
                if (exitsOrEnters[index]) data += " z";
            }
            return data;
        }

        /// <summary>
        /// Writes tessellated vertices as absolute M, L and C commands, with "z" after any vertex
        /// whose flag has bit 0x80 set.
        /// </summary>
        private string CreateAbbreviatedPathGeometry(PathTessellation geo, Matrix inMatrix)
        {
            // some PDFs can break the link between the vertices and the vertex flags, so we protect against that
            if (geo.Flags.Length != geo.Vertices.Length)
                return "";

            var builder = new StringBuilder();

            // XPS fills even-odd by default, so only nonzero fill needs the "F 1" prefix.
            if (!geo.EvenOdd)
                builder.Append("F 1 ");

            for (int index = 0; index < geo.Vertices.Length; index++)
            {
                var pointType = geo.Flags[index];

                // we convert everything to an absolute path, but we want to keep the closed flag
                var type = (PathPointType)(pointType & ~0x80);
                // Bit 0x80 marks the point that closes the subpath, independent of the segment
                // kind in the other bits.
                var isClosed = (pointType & 0x80) != 0;

                if (type == PathPointType.Start)
                {
                    var pt = NewPoint(geo.Vertices[index].X, geo.Vertices[index].Y, inMatrix);
                    builder.AppendFormat("M {0}", StringHelper.MakeString(pt));
                }
                else if (type == PathPointType.Line)
                {
                    var pt = NewPoint(geo.Vertices[index].X, geo.Vertices[index].Y, inMatrix);
                    builder.AppendFormat(" L {0}", StringHelper.MakeString(pt));
                }
                else if (type == PathPointType.Bezier)
                {
                    var pt0 = NewPoint(geo.Vertices[index].X, geo.Vertices[index].Y, inMatrix);
                    var pt1 = NewPoint(geo.Vertices[index + 1].X, geo.Vertices[index + 1].Y, inMatrix);
                    var pt2 = NewPoint(geo.Vertices[index + 2].X, geo.Vertices[index + 2].Y, inMatrix);
                    index += 2;
                    builder.AppendFormat(" C {0} {1} {2}", StringHelper.MakeString(pt0), StringHelper.MakeString(pt1), StringHelper.MakeString(pt2));
                    // For a curve the close flag is read from its last control point, since the
                    // index has moved past the first two.
                    isClosed = (geo.Flags[index] & 0x80) != 0;
                }

                if (isClosed)
                    builder.Append(" z ");
            }
            return builder.ToString();
        }

        /// <summary>
        /// A null matrix leaves the point unchanged.
        /// </summary>
        private System.Windows.Point NewPoint (double x, double y, Matrix inMatrix)
        {
            if (inMatrix != null)
                return TransformPoint (x, y, inMatrix);
            
            return new System.Windows.Point (x, y);
        }

        /// <summary>
        /// Unknown brushes fall back to the current fill or stroke of the active graphics state;
        /// pattern brushes become shared image brushes keyed by the pattern name; any other brush
        /// type gives null.
        /// </summary>
        private Brush CreateBrush (BrushInfo brush, BrushPurpose purpose)
        {
            if (brush.TypeOfBrush == BrushInfo.BrushType.Unknown)
            {
                if (purpose == BrushPurpose.Fill)
                    return PageOrGroupGraphicsStack.Fill;
                else if (purpose == BrushPurpose.Stroke)
                    return PageOrGroupGraphicsStack.Stroke;
                else
                    throw new InvalidOperationException ("Unrecognized brush purpose.");
            }
            else if (brush.TypeOfBrush == BrushInfo.BrushType.Pattern)
            {
                if (brush.Pattern != null)
                {
                    double bitWidth = brush.Pattern.Width;
                    double bitHeight = brush.Pattern.Height;
                    // Setting Flip makes ScanBitmap read FlippedBuffer instead of Buffer.
                    brush.Pattern.Pixels.Flip = true;
                    // Only the image resource is created here; the tweak argument only matters
                    // when a path is drawn.
                    AddRenderedBitmap(brush.Pattern, false, false, 1);

                    ImageBrush imageBrush;
                    Element imgBrushElem;

                    // add shared brush resource
                    if (!_pageDictionary.TryGetValue (brush.Pattern.Name, out imgBrushElem))
                    {
                        // The brush maps the bitmap's full pixel area onto a viewbox placed at the
                        // pattern's position in XPS page units, Y flipped from the bottom.
                        Rect box = new Rect (0, 0, bitWidth, bitHeight);
                        Rect viewbox = new Rect (
                            XpsUnit (brush.Pattern.Left),
                            FlipY (XpsUnit (brush.Pattern.Top)),
                            XpsUnit (bitWidth),
                            XpsUnit (bitHeight));

                        imageBrush = new ImageBrush (brush.Pattern.Name, box, viewbox);
                        imageBrush.Key = brush.Pattern.Name;
                        _pageDictionary.Add (_resources, imageBrush);
                    }
                    else
                    {
                        imageBrush = imgBrushElem as ImageBrush;
                    }

                    return imageBrush;
                }
            }

            return null;
        }

        /// <summary>
        /// Approximates PDF blend modes that XPS lacks by swapping the solid brush for an scRGB
        /// colour and returning a new opacity; Normal mode, a null path or a non-solid brush return
        /// the blend alpha unchanged.
        /// </summary>
        private double BlendedAlpha (Path inPath, BlendInfo inBlendInfo)
        {
            if (inBlendInfo.BlendingMode == BlendMode.Normal || inPath == null)
                return inBlendInfo.Alpha;

            // The fill is used when present, otherwise the stroke, and the result is written back
            // to the same one.
            SolidColorBrush brush = (inPath.Fill ?? inPath.Stroke) as SolidColorBrush;
            if (brush == null)
                return inBlendInfo.Alpha;

            Markup.Color color = brush.color;
            double alpha = inBlendInfo.Alpha;
            // CMYK colours need a CMYK-to-RGB pipe for luminosity and RGB channels; the delegate
            // builds it only on first use.
            var fnGetPipe = new GetCmykToRgbPipeMethod(GetCmykToRgbPipe);

            double colorLum = color.GetLuminosity(fnGetPipe);
            double[] rgbChannels = color.GetRgbChannels(fnGetPipe);
            // Slot 0 is the alpha channel (fixed at 1) followed by RGB, starting as the original
            // colour so modes that only change alpha keep it.
            double[] blender = new double[rgbChannels.Length + 1];
            blender[0] = 1.0;
            blender[1] = rgbChannels[0];
            blender[2] = rgbChannels[1];
            blender[3] = rgbChannels[2];

            // http://www.w3.org/TR/2003/CR-SVG11-20030114/rendering.html#Blend
            // http://www.w3.org/TR/2009/WD-SVGCompositing-20090430/#blendingseparablecompositingoperators
            // specification states that white should be used as blend color for Bitmap and Nonseparable modes, but Photoshop
            // appears to use whatever color was already there. We follow photoshop here.
            switch (inBlendInfo.BlendingMode)
            {
            // Separable Blend Modes
            case BlendMode.Multiply:
            // Darkening modes use darkness as opacity: with luminosity 0.7, alpha is 0.3, a
            // channel of 1 gives (0.3-0)/0.6 = 0.5 and a channel of 0 gives 0.
            case BlendMode.Darken:
                alpha = 1d - colorLum;
                if (alpha > 0)
                {
                    int offset = 1;
                    foreach (var channel in rgbChannels)
                    {
                        double blended = alpha - (1d - channel);
                        blender[offset++] = (blended <= 0) ? 0 : blended / (alpha * 2d);
                    }
                }
                break;
            // Lightening modes use luminosity as opacity: with luminosity 0.4, a channel of 0.2
            // gives 0.6/0.8 = 0.75, and sums above 1 clamp to 1.
            case BlendMode.Screen:
            case BlendMode.Lighten:
                alpha = colorLum;
                if (alpha > 0)
                {
                    int offset = 1;
                    foreach (var channel in rgbChannels)
                    {
                        double blended = alpha + channel;
                        blender[offset++] = (blended > 1) ? 1 : blended / (alpha * 2);
                    }
                }
                break;
            // Channels at or below 0.5 burn fully (1); brighter ones use 1/c - 1, so 0.8 gives
            // 0.25. The luminosity of these values is the opacity and each channel is clamped to
            // 0..1.
            case BlendMode.ColorBurn:
                double[] burnChannels = new double[] {
                                rgbChannels[0] <= 0.5 ? 1.0 : 1.0 / rgbChannels[0] - 1.0,
                                rgbChannels[1] <= 0.5 ? 1.0 : 1.0 / rgbChannels[1] - 1.0,
                                rgbChannels[2] <= 0.5 ? 1.0 : 1.0 / rgbChannels[2] - 1.0
                            };
                alpha = Markup.Color.GetLuminosity(burnChannels);
                if (alpha > 0)
                {
                    int offset = 1;
                    foreach (var channel in burnChannels)
                    {
                        double blended = alpha - channel;
                        blender[offset] = blended / (alpha * 2d);
                        if (blender[offset] > 1)
                            blender[offset] = 1;
                        else if (blender[offset] < 0)
                            blender[offset] = 0;
                        offset++;
                    }
                }
                break;
            // Channels at or above 0.5 dodge fully (1); darker ones use c/(1-c), so 0.25 gives
            // about 0.333, and the luminosity of these values is the opacity.
            case BlendMode.ColorDodge:
                double[] dodgeChannels = new double[] {
                                rgbChannels[0] >= 0.5 ? 1.0 : rgbChannels[0] / (1.0 - rgbChannels[0]),
                                rgbChannels[1] >= 0.5 ? 1.0 : rgbChannels[1] / (1.0 - rgbChannels[1]),
                                rgbChannels[2] >= 0.5 ? 1.0 : rgbChannels[2] / (1.0 - rgbChannels[2])
                            };
                alpha = Markup.Color.GetLuminosity(dodgeChannels);
                if (alpha > 0)
                {
                    int offset = 1;
                    foreach (var channel in dodgeChannels)
                    {
                        double blended = alpha - channel;
                        blender[offset++] = (blended <= 0) ? 1 : 1 - blended / (alpha * 2);
                    }
                }
                break;
            // SoftLight, Difference, Overlay and unlisted modes all keep the original colour at
            // half opacity.
            case BlendMode.SoftLight:
                // unsupported, use half opacity
                alpha = 0.5;
                break;
            // Below half luminosity this works like Multiply with opacity 1 - 2L; above it like
            // Screen with opacity 2L - 1. With L = 0.75 the opacity is 0.5 and a channel of 0.5
            // gives (0.25+0.5-0.5)/0.5 = 0.5.
            case BlendMode.HardLight:
                if (colorLum <= 0.5)
                {
                    alpha = Math.Max(0d, Math.Min(1d, 1d - 2d * colorLum));
                    if (alpha > 0)
                    {
                        int offset = 1;
                        foreach (var channel in rgbChannels)
                        {
                            double blended = alpha - (1d - channel);
                            blender[offset++] = (blended <= 0) ? 0 : blended / (alpha * 2d);
                        }
                    }
                }
                else
                {
                    alpha = Math.Max(0d, Math.Min(1d, 1d - 2d * (1d - colorLum)));
                    if (alpha > 0)
                    {
                        int offset = 1;
                        foreach (var channel in rgbChannels)
                        {
                            double blended = alpha / 2d + channel - 0.5d;
                            blender[offset++] = (blended <= 0) ? 0 : blended /alpha;
                        }
                    }
                }
                break;
            case BlendMode.Difference:
                // unsupported, use half opacity
                alpha = 0.5;
                break;
            // Opacity grows with luminosity at twice the rate, capped at 1, and the channels are
            // mixed as in Screen.
            case BlendMode.Exclusion:
                alpha = Math.Min (1, 2 * colorLum);
                if (alpha > 0)
                {
                    int offset = 1;
                    foreach (var channel in rgbChannels)
                    {
                        double blended = alpha + channel;
                        blender[offset++] = (blended > 1) ? 1 : blended / (alpha * 2);
                    }
                }
                break;
            case BlendMode.Overlay:
                // unsupported, use half opacity
                alpha = 0.5;
                break;
            // Nonseparable Blend Modes
            case BlendMode.Hue:
                // Non-separable modes keep the blend alpha and only change the colour, here
                // removing saturation and setting luminosity to 0.5.
                var bSat = color.SetSat(fnGetPipe, 0);
                var bLum = bSat.SetLum(fnGetPipe, 0.5);
                int index = 1;
                foreach (var channel in bLum.GetRgbChannels(fnGetPipe))
                    blender[index++] = channel;
                break;
            // Saturation keeps the colour's own saturation and moves luminosity to 0.5.
            case BlendMode.Saturation:
                var aSat = color.SetSat(fnGetPipe, color.GetSaturation(fnGetPipe));
                var aLum = aSat.SetLum(fnGetPipe, 0.5);
                index = 1;
                foreach (var channel in aLum.GetRgbChannels(fnGetPipe))
                    blender[index++] = channel;
                break;
            // Color mode only moves the luminosity to 0.5.
            case BlendMode.Color:
                var cLum = color.SetLum(fnGetPipe, 0.5);
                index = 1;
                foreach (var channel in cLum.GetRgbChannels(fnGetPipe))
                    blender[index++] = channel;
                break;
            // Luminosity mode resets the colour to its own luminosity.
            case BlendMode.Luminosity:
                var lLum = color.SetLum(fnGetPipe, colorLum);
                index = 1;
                foreach (var channel in lLum.GetRgbChannels(fnGetPipe))
                    blender[index++] = channel;
                break;
            // everything else falls here
            default:
                alpha = 0.5;
                break;
            }

            // The new brush has no colour profile and is written in scRGB, since the channels are
            // linear values in 0..1.
            brush = new SolidColorBrush (Markup.Color.New (blender, null, Markup.Color.TColorType.scRGB));

            // The path is changed in place; the caller then reads the brushes back to decide where
            // alpha goes.
            if (inPath.Fill != null)
                inPath.Fill = brush;
            else
                inPath.Stroke = brush;

            return alpha;
        }

        /// <summary>
        /// Encodes a rendered bitmap (shading or pattern) losslessly at 96 dpi once per name, then
        /// adds it as an image path when asked.
        /// </summary>
        private void AddRenderedBitmap(Bitmap inBitmap, bool isMask, bool createAndAddPath, double tweak)
        {
            // add image resource
            if (_resources.AddExistingResource(_fixedPageWriter, inBitmap.Name) == false)
            {
                // get image data in context
                XpsImageType imageType;
                // Passed by reference because ScanBitmap can change it, though this value is not
                // used afterwards.
                ColorSpaceType colorSpaceType = inBitmap.ColorSpaceType;
                var encoder = ScanBitmap(inBitmap.Pixels,
                                         inBitmap.GetPaletteRGBA(),
                                         inBitmap.Width, inBitmap.Height,
                                         ref colorSpaceType,
                                         inBitmap.Name,
                                         DEFAULT_IMAGE_DPI,
                                         isMask,
                                         false,
                                         100,
                                         out imageType);

                _resources.AddImage (_fixedPageWriter, inBitmap.Name, imageType, encoder);
            }

            // add to page
            if (createAndAddPath)
            {
                var imageElem = CreateImagePath(inBitmap.Transform, inBitmap.Width, inBitmap.Height, inBitmap.Name, DEFAULT_IMAGE_DPI, "", false, tweak);
                AddElementToPage(imageElem);
            }
        }

        /// <summary>
        /// Builds a WPF bitmap from the raw scan buffer, turns stencil masks into alpha-only
        /// images, and returns an encoder holding one frame, ready for
        /// XpsDocumentResources.AddImage.
        /// </summary>
        private BitmapEncoder ScanBitmap(BitmapPixels scanInfo, PaletteRGBA palette, int bitmapWidth, int bitmapHeight, ref ColorSpaceType cs, string bmpName, double dpi, bool isMask, bool isStencilMask, int compression, out XpsImageType imageType)
        {
            // Get the palette
            BitmapPalette bmpPal = null;
            // PDF palette entries are copied into WPF colours, so indexed images keep their
            // palette in the encoded file.
            if (palette != null)
            {
                System.Windows.Media.Color[] cols = new System.Windows.Media.Color[palette.Count];
                for (int index = 0; index < palette.Count; ++index)
                {
                    var pal = palette[index];
                    cols[index].A = pal.A;
                    cols[index].R = pal.R;
                    cols[index].G = pal.G;
                    cols[index].B = pal.B;
                }

                bmpPal = new BitmapPalette(cols);
            }

            // Starts from the scan data, but a stencil conversion always produces alpha.
            bool hasAlpha = scanInfo.HasAlpha;

            // Create the bitmap
            var bEncodedBitmap = BitmapSource.Create
                (
                    bitmapWidth, // Pixel width
                    bitmapHeight, // Pixel height
                    dpi, // DPI-X
                    dpi, // DPI-Y
                    CreatePixelFormat (cs, palette, scanInfo.HasAlpha), // Format
                    bmpPal, // Palette
                    scanInfo.Flip ? scanInfo.FlippedBuffer : scanInfo.Buffer, // Buffer
                    scanInfo.Stride // Stride
                );

            // if it's Stencil Mask convert the image to Alpha only
            if (isStencilMask)
            {
                // Luminosity becomes alpha, so the mask is drawn by the brush's colour and not by
                // the image's colour.
                PixelFormat format;
                int stride;
                byte[] data = XpsTransparency.CreateLuminosityToAlphaBitmapData(bEncodedBitmap, out format, out stride);
                bmpPal = null;
                bEncodedBitmap = BitmapSource.Create(bitmapWidth, // Pixel width
                                                     bitmapHeight, // Pixel height
                                                     dpi, // DPI-X
                                                     dpi, // DPI-Y
                                                     format, // Format
                                                     bmpPal, // Palette
                                                     data, // Buffer
                                                     stride); // Stride
                // The rebuilt bitmap is RGB with alpha and has no palette, so ChooseBitmapEncoder
                // treats it as such.
                cs = ColorSpaceType.DeviceRGB;
                hasAlpha = true;
            }

            // The document setting XPSExportWMPImages, when 0, steers lossy images with alpha to
            // PNG instead of WMP.
            var bitmapEncoder = ChooseBitmapEncoder (isMask, bmpPal, compression, cs, hasAlpha, _pdfDoc.GetInfoInt(0, "XPSExportWMPImages") == 0, out imageType);
            bitmapEncoder.Frames.Add (BitmapFrame.Create (bEncodedBitmap));
            return bitmapEncoder;
        }

        /// <summary>
        /// Chooses the WPF pixel format matching the scan buffer layout; unsupported layouts throw
        /// instead of producing misread pixels.
        /// </summary>
        private PixelFormat CreatePixelFormat(ColorSpaceType cs, PaletteRGBA palette, bool hasAlpha)
        {
            if (palette != null)
            {
                // Only palettes of 2, 4, 16 or 256 entries map to an indexed format; 16 entries
                // gives Indexed4.
                switch (palette.Count)
                {
                case 2 :
                    return PixelFormats.Indexed1;
                case 4 :
                    return PixelFormats.Indexed2;
                case 16 :
                    return PixelFormats.Indexed4;
                case 256 :
                    return PixelFormats.Indexed8;
                default:
                    throw new InvalidOperationException ("Invalid palette count: " + palette.Count);
                }
            }

            switch (cs)
            {
            case ColorSpaceType.DeviceCMYK :
                return PixelFormats.Cmyk32;
            case ColorSpaceType.DeviceRGB :
                // RGB buffers with alpha are read as four bytes per pixel in BGRA order, and
                // without alpha as three bytes in BGR order.
                return hasAlpha ? PixelFormats.Bgra32 : PixelFormats.Bgr24;
            case ColorSpaceType.DeviceGray :
                return PixelFormats.Gray8;
            default:
                throw new InvalidOperationException ("Unsupported color space in CreatePixelFormat: " + cs);
            }
        }

        /// <summary>
        /// Draws a bitmap as a rectangle filled with an image brush. A bitmap of 100 by 50 pixels
        /// with tweak 1 gives corners (0,0), (101,0), (101,51) and (0,51) and a 102 by 52 viewbox.
        /// </summary>
        private Path CreateImagePath (XTransform bmpMatrix, double bmpWidth, double bmpHeight, string bmpName, double dpi, string iccProfileName, bool noRenderTransform, double tweak)
        {
            // the tweak enlarges the image slightly to avoid "gaps" between images
            double w = bmpWidth * IMAGE_SCALE_FACTOR, h = bmpHeight * IMAGE_SCALE_FACTOR;

            Path bmpPath = new Path ();
            // Null when the bitmap has no transform; the rectangle is then drawn in raw pixel
            // units.
            Matrix xpsMatrix = CreateXpsMatrix (bmpMatrix);
            Point pt0 = new Point(0, 0), pt1 = new Point(w + tweak, 0), pt2 = new Point(0, h + tweak), pt3 = new Point(w + tweak, h + tweak);
            // For stencil masks the corners are moved into page space directly, and the brush gets
            // the transform, instead of using a render transform on the path.
            if (noRenderTransform && xpsMatrix != null)
            {
                pt0 = TransformPoint(pt0.X, pt0.Y, xpsMatrix);
                pt1 = TransformPoint(pt1.X, pt1.Y, xpsMatrix);
                pt2 = TransformPoint(pt2.X, pt2.Y, xpsMatrix);
                pt3 = TransformPoint(pt3.X, pt3.Y, xpsMatrix);
            }
            bmpPath.AbbreviatedData = "M " + StringHelper.MakeString(pt0)
                                      + " L " + StringHelper.MakeString(pt1)
                                      + " L " + StringHelper.MakeString(pt3)
                                      + " L " + StringHelper.MakeString(pt2) + " z";

            // add image brush
            Element imageBrushElem;
            // With a render transform the brush is identical for every use of the bitmap on this
            // page, so it is shared through the dictionary; pre-transformed paths need their own
            // brush because the transform is set on it.
            if (noRenderTransform || !_pageDictionary.TryGetValue (bmpName, out imageBrushElem))
            {
                // fixed coordinate system from 0 to bmp.Width/Height;
                // ie, Maps page coordinate system to bitmap resource pixel coordinates
                Rect box = new Rect (0, 0, w, h);
                // Displayed coordinates, before the render transform is applied
                Rect viewbox = new Rect (
                    0,
                    0,
                    w + tweak + tweak,
                    h + tweak + tweak);
                ImageBrush imageBrush = new ImageBrush (bmpName, box, viewbox);
                if (iccProfileName.Length > 0)
                    imageBrush.ColorProfile = iccProfileName;
                // Only shared brushes get a key and go into the page dictionary.
                if (!noRenderTransform)
                {
                    imageBrush.Key = bmpName;
                    _pageDictionary.Add (_resources, imageBrush);
                }

                imageBrushElem = imageBrush;
            }

            // A shared dictionary entry that is not a Brush would leave the fill null here.
            bmpPath.Fill = imageBrushElem as Brush;
            if (!noRenderTransform)
                bmpPath.RenderTransform = xpsMatrix;
            else if (!(bmpPath.Fill is SolidColorBrush))
            {
                // The brush carries the transform for the pre-transformed case, so the image
                // follows the transformed rectangle.
                bmpPath.Fill.Transform = xpsMatrix;
            }
            return bmpPath;
        }

        /// <summary>
        /// Picks the image format. Masks always go to PNG and palette images to TIFF. RGB or gray
        /// images without alpha that may be lossy go to JPEG at the given quality, and lossless RGB
        /// or gray images go to PNG. Everything else ends up as WMP, including CMYK and lossy
        /// images with alpha unless WMP is to be avoided.
        /// </summary>
        private static BitmapEncoder ChooseBitmapEncoder(bool isMask, BitmapPalette palette, int compression, ColorSpaceType cs, bool hasAlpha, bool tryNotToUseWmp, out XpsImageType imageType)
        {
            if (isMask)
            {
                imageType = XpsImageType.PngImageType;
                return new PngBitmapEncoder();
            }

            if (palette != null)
            {
                imageType = XpsImageType.TiffImageType;
                return new TiffBitmapEncoder();
            }

            if (cs == ColorSpaceType.DeviceRGB || cs == ColorSpaceType.DeviceGray)
            {
                // JPEG has no alpha channel, so lossy images with alpha cannot take this branch.
                if (!hasAlpha && compression < 100)
                {
                    var enc = new JpegBitmapEncoder();
                    enc.QualityLevel = compression;
                    imageType = XpsImageType.JpegImageType;
                    return enc;
                }
                else if (compression >= 100)
                {
                    imageType = XpsImageType.PngImageType;
                    return new PngBitmapEncoder();
                }
                else if (tryNotToUseWmp)
                {
                    imageType = XpsImageType.PngImageType;
                    return new PngBitmapEncoder();
                }
            }

            var enc2 = new WmpBitmapEncoder();
            // Compression 100 means lossless. Otherwise quality maps to QualityLevel = 255 -
            // (q*254+49)/100 with integer division: 75 gives 255-190 = 65, 99 gives 4, and 0 gives
            // 255.
            if (compression >= 100)
                enc2.Lossless = true;
            else
                enc2.QualityLevel = (byte)(255 - (compression * 254 + 49) / 100);
            imageType = XpsImageType.WdpImageType;
            return enc2;
        }

        /// <summary>
        /// Indexed, DeviceCMYK, DeviceGray and DeviceRGB pass through; anything else, or any
        /// non-RGB image with alpha, is switched to DeviceRGB.
        /// </summary>
        private ColorSpaceType ConvertIfNeeded(ColorSpace colorSpace, bool hasAlpha)
        {
            var type = colorSpace.ColorSpaceType;

            // only these color spaces are written as they are, the rest is converted to rgb
            bool supported = type == ColorSpaceType.Indexed || type == ColorSpaceType.DeviceCMYK
                || type == ColorSpaceType.DeviceGray || type == ColorSpaceType.DeviceRGB;

            // images with alpha must be rgb
            if (!supported || (type != ColorSpaceType.DeviceRGB && hasAlpha))
            {
                // Assigning the type asks the colour space to convert; reading it back shows
                // whether that worked, and any other result throws.
                colorSpace.ColorSpaceType = ColorSpaceType.DeviceRGB;
                type = colorSpace.ColorSpaceType;
                if (type != ColorSpaceType.DeviceRGB)
                    throw new InvalidOperationException ("Failed to convert color space to DeviceRGB.");
            }

            return type;
        }

        /// <summary>
        /// Turns a PDF colour into XPS colour markup: RGB and gray become ARGB in 0..255, while
        /// CMYK and ICC-based colours keep their components with a colour profile and get a key for
        /// sharing.
        /// </summary>
        private Markup.Color CreateColor(Color color)
        {
            Markup.Color mColor = null;
            // Alpha is passed as false, so only unsupported colour spaces are switched to RGB
            // here.
            ColorSpaceType cs = ConvertIfNeeded(color.ColorSpace, false);
            // An indexed colour is resolved to its RGB entry, since brush colours cannot refer to
            // a palette.
            if (cs == ColorSpaceType.Indexed)
            {
                color.ColorSpace.ColorSpaceType = ColorSpaceType.DeviceRGB;
                cs = color.ColorSpace.ColorSpaceType;
            }
            // Profile-based colours get a generated key so SetCurrentColor can share one brush per
            // distinct colour on a page.
            if (cs == ColorSpaceType.DeviceCMYK)
            {
                mColor = CreateColorWithIccProfile(color, Markup.Color.TColorType.CMYK);
                mColor.Key = mColor.GenerateKey();
            }
            else if (cs == ColorSpaceType.DeviceRGB)
            {
                // Alpha comes first, then RGB, each scaled to 0..255.
                var components = color.Components;
                var fullColor = new double[components.Length + 1];
                int offset = 0;
                fullColor[offset++] = color.Transparency.Alpha * 255;
                foreach (var channel in components)
                    fullColor[offset++] = channel * 255;
                mColor = Markup.Color.New(fullColor);
            }
            else if (cs == ColorSpaceType.DeviceGray)
            {
                // Gray is copied into all three channels: gray 0.5 with alpha 1 gives [255, 127.5,
                // 127.5, 127.5].
                var gray = color.Components;
                var rgba = new double[4];
                rgba[0] = color.Transparency.Alpha * 255;
                rgba[1] = gray[0] * 255;
                rgba[2] = rgba[1];
                rgba[3] = rgba[1];
                mColor = Markup.Color.New(rgba);
            }
            else if (cs == ColorSpaceType.ICCBased)
            {
                mColor = CreateColorWithIccProfile(color, Markup.Color.TColorType.NChannel);
                mColor.Key = mColor.GenerateKey ();
            }
            else
                throw new InvalidOperationException ("Unsupported color space in CreateColor() " + cs.ToString());

            return mColor;
        }

        /// <summary>
        /// Registers the colour space's profile on the page and builds a colour whose components
        /// stay in 0..1, led by alpha.
        /// </summary>
        private Markup.Color CreateColorWithIccProfile(Color color, Markup.Color.TColorType xpsColorType)
        {
            string iccProfileName;
            // The profile object is disposed once its name is taken and it has been handed to the
            // page's resources.
            using (var icc = color.ColorSpace.GetIccProfile())
            {
                if (icc == null)
                    throw new InvalidOperationException("Expected icc profile for cs " + color.ColorSpace.ColorSpaceType.ToString());
                _resources.AddColorContext(_fixedPageWriter, icc.Name, icc.Stream);
                iccProfileName = icc.Name;
            }

            var pdfComp = color.Components;
            // At least three components are written; a one-component colour of 0.4 becomes [alpha,
            // 0.4, 0, 0].
            int compLength = pdfComp.Length < 3 ? 3 : pdfComp.Length;
            double[] comp = new double[compLength + 1];

            comp[0] = color.Transparency.Alpha;
            for (int i = 1; i <= compLength; i++)
                comp[i] = i - 1 < pdfComp.Length ? pdfComp[i - 1] : 0;

            return Markup.Color.New(comp, iccProfileName, xpsColorType);
        }

        /// <summary>
        /// Releases a page obtained from PageInfo.DetachPage.
        /// </summary>
        private void DisposeOfDocPage(Page docPage)
        {
            // ensure page indirect object reference is nulled without it being decremented
            if (docPage != null)
            {
                docPage.mIndirectObject = new NIndirectObject();
                docPage.Dispose();
            }
        }

        /// <summary>
        /// Returns the cached CMYK-to-RGB pipe or builds it from the current page on first use;
        /// with no page, or if the map cannot be created, an empty pipe is returned.
        /// </summary>
        private NColorPipe GetCmykToRgbPipe()
        {
            if (!_cmykToRgbPipe.IsNull)
                return _cmykToRgbPipe;

            // create cmyk to rgb pipe, create pipe hashmap
            if (_pipeMap.IsNull && _docPage != null)
            {
                _pipeMap = NColorPipeMap.New();
                // A failed map is left empty, so a later call tries again.
                if (_pipeMap.IsNull)
                    return new NColorPipe();

                // Converts from the default device CMYK to default device RGB with relative
                // colorimetric intent, and is kept until the next EndPage.
                _cmykToRgbPipe = _docPage.GetColorPipe(_pipeMap, 0, RenderingIntent.RelativeColorimetric, GraphicsState.DefaultDeviceCmyk, GraphicsState.DefaultDeviceRgb);
            }

            return _cmykToRgbPipe;
        }
        #region Properties
        public Package ThePackage
        {
            get {return _package;}
        }

        /// <summary>
        /// Key under which the package is registered in PackageStore.
        /// </summary>
        public Uri PackageUri
        {
            get {return _packageUri;}
        }

        public XpsDocument Document
        {
            get {return _document;}
        }

        public XpsDocumentResources Resources
        {
            get {return _resources;}
        }
        #endregion

        #region ExportXpsTest Helpers
        public IXpsFixedDocumentSequenceWriter DocumentSequenceWriter
        {
            get { return _documentSequenceWriter; }
        }

        public IXpsFixedDocumentWriter FixedDocumentWriter
        {
            get { return _fixedDocumentWriter; }
        }

        public IXpsFixedPageWriter FixedPageWriter
        {
            get { return _fixedPageWriter; }
        }

        /// <summary>
        /// The innermost open transparency group's stack, or the page stack when no group is open;
        /// every state change and brush lookup goes through this.
        /// </summary>
        public XpsGraphicsStack PageOrGroupGraphicsStack
        {
            get {return _transparencyStack.Count > 0 ? _transparencyStack.Peek().GraphicsStack : _graphicsStack;}
        }

        /// <summary>
        /// Always the page-level stack, regardless of open groups.
        /// </summary>
        public XpsGraphicsStack GraphicsStack
        {
            get {return _graphicsStack;}
        }

        /// <summary>
        /// Null between pages, since EndPage drops it.
        /// </summary>
        public XpsPageResourceDictionary PageDictionary
        {
            get { return _pageDictionary; }
        }

        public bool Landscape
        {
            get { return _landscape; }
        }

        public Rect BleedBox
        {
            get { return _bleedBox; }
        }

        public Rect PageBox
        {
            get { return _pageBox; }
        }

        public Rect ContentBox
        {
            get { return _contentBox; }
        }

        public XRect PdfContent
        {
            get { return _pdfContent; }
        }

        #endregion
    }
}
