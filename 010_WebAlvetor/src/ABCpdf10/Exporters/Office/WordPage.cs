/*
 * Holds one page's section geometry for the Word output. The constructor picks the innermost PDF
 * page box, scales it by UserUnit, swaps the sides for landscape, caps them at MAX_PAGE_SIZE, and
 * builds a PDF-to-Word transform, which it passes back to the PdfPage. SetLayout later takes the
 * layout's columns and margins and stretches the outer columns to the margins. Serialize writes a
 * w:sectPr with size, margins and columns under Parent, which the exporter must set first. The
 * exporter creates an instance in StartPage, calls SetLayout in EndPage, and serializes it at the
 * next StartPage or at EndDoc.
 */
using System;
using System.Xml;

using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Internal;
using XMatrix = WebAlvetor.ABCpdf10.Objects.XMatrix;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Exporters.Office;

namespace WebAlvetor.ABCpdf10.Exporters.Office
{
internal sealed class WordPage : IDisposable
{
    /// <summary>
    /// Disposes the margin and page boxes, both transforms and the column boxes released from the
    /// layout.
    /// </summary>
    public void Dispose()
    {
        if (mMargins != null) {
            mMargins.Dispose();
        }
        if (mBox != null) {
            mBox.Dispose();
        }
        if (mTransform != null) {
            mTransform.Dispose();
        }

        if (mExternalTransform != null) {
            mExternalTransform.Dispose();
        }
        
        Deserializable.DisposeOfArray<PdfBox>(mColumns);
    }

    public WordPage(PdfPage inPage, int inPageNo, double resScaleX, double resScaleY)
    {
        Page p = inPage.DocPage;
        mPageNo = inPageNo;
        // Only rotations of 90 or 270 count as landscape; this decides whether width and height
        // are swapped.
        mLandscape = p.Rotation == 90 || p.Rotation == 270;

        // The box must be set before SetTransform, which reads mBox; the margins passed to Update
        // are still the defaults because SetMargins runs later, in SetLayout.
        XRect b = SetPageBox(inPage, p);
        SetTransform(inPage.Matrix, b, resScaleX, resScaleY);
        inPage.Update(new PdfMatrix(mTransform), new PdfBox(mBox), new PdfBox(mMargins));
    }

    /// <summary>
    /// Set box and coords.
    /// </summary>
    private XRect SetPageBox(PdfPage inPage, WebAlvetor.ABCpdf10.Objects.Page docPage)
    {
        // set page box and coordinate
        if (docPage.BleedBox != null)
            mCoords = new WordCoords(docPage.BleedBox.Height);
        else if (docPage.MediaBox != null)
            mCoords = new WordCoords(docPage.MediaBox.Height);

        // use the innermost page boundary box
        XRect b = (docPage.CropBox == null ? docPage.MediaBox : docPage.CropBox);
        // With neither a crop box nor a media box there is no page area to export.
        if (b == null)
            throw new InvalidOperationException("Cannot extract pdf page box.");
        // Intersecting with the trim and art boxes narrows the area to the innermost boundary
        // present.
        if (docPage.TrimBox != null) b.Intersect(docPage.TrimBox);
        if (docPage.ArtBox != null) b.Intersect(docPage.ArtBox);
        // The default box from the field initializer is disposed before being replaced.
        mBox.Dispose();
        mBox = GetPageBox(b, docPage);
        return b;
    }

    private PdfBox GetPageBox(XRect pdfBox, Page pdfPage)
    {
        // Returns null for a missing box or one with zero or negative width or height.
        if (pdfBox != null && pdfBox.Width > 0 && pdfBox.Height > 0) {
            // apply user unit to box
            double uu = pdfPage.UserUnit;
            double width = pdfBox.Width * uu;
            double height = pdfBox.Height * uu;

            // ensure pages are within size limits
            double clippedWidth = Math.Min(MAX_PAGE_SIZE, mLandscape ? height : width);
            // Example: a 612x792 box with UserUnit 1 gives 612x792 in portrait and 792x612 in
            // landscape; a 2000-wide box is capped to 1584, while the left and bottom offsets are
            // only scaled, never capped.
            double clippedHeight = Math.Min(MAX_PAGE_SIZE, mLandscape ? width : height);
            return new PdfBox(pdfBox.Left * uu, pdfBox.Bottom * uu, clippedWidth, clippedHeight);
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Set transform from pdf to word.
    /// </summary>
    private void SetTransform(PdfMatrix pageMatrix, XRect pdfBox, double resScaleX, double resScaleY)
    {
        // calculate a transform from pdf coords to word coords
        mTransform = new XTransform(resScaleX , 0, 0, resScaleY, 0, 0);

        // magnify to page box
        double srcWidth = mLandscape ? pdfBox.Height : pdfBox.Width;
        double srcHeight = mLandscape ? pdfBox.Width : pdfBox.Height;
        // Magnifies only when user units or capping changed the size: UserUnit 2 on a 612 side
        // gives 1224, a factor of 2, while a 2000 side capped to 1584 gives 0.792.
        if (srcWidth != mBox.Width || srcHeight != mBox.Height) {
            mTransform.Magnify(mBox.Width / srcWidth, mBox.Height / srcHeight, 0, 0);
        }

        // create a transform to be used by externals objects
        mExternalTransform = new XTransform();
        // The external transform captures the scaling before the page matrix is multiplied in, so
        // external objects get scaling without the page matrix.
        mExternalTransform.SetTransform(mTransform);

        // apply page matrix
        mTransform.Multiply(pageMatrix.Transform);
    }

    #region Layout

    /// <summary>
    /// Adjust page to fit layout.
    /// </summary>
    public void SetLayout(PdfPageLayout inPageLayout)
    {
        // The page takes over the column array from the layout and disposes it in Dispose.
        mColumns = inPageLayout.ReleaseColumns();

        // get margins
        SetMargins(inPageLayout.MarginTop, inPageLayout.MarginBottom, inPageLayout.MarginLeft, inPageLayout.MarginRight);

        // set margins and columns
        SetColumns();
    }

    /// <summary>
    /// Set section margins.
    /// </summary>
    private void SetMargins(double top, double bottom, double left, double right)
    {
        // NOTE: bottom/right are halved.
	    right *= 0.5;
	    // Bottom and right margins are halved before rounding.
	    bottom *= 0.5;

	    // margins are rounded down to a multiple of 18pt with a maximum of 72pt
	    if (top > 18) mMargins.Top = Math.Min((int)(top / 18) * 18, 72);
	    // Each margin is rounded down to a multiple of 18 and capped at 72: top 200 gives 198,
	    // capped to 72; right 100 halves to 50 and gives 36. A value of 18 or less leaves the
	    // margin at its previous value.
	    if (left > 18) mMargins.Left = Math.Min((int)(left / 18) *18, 72);
	    if (right > 18) mMargins.Right = Math.Min((int)(right / 18) * 18, 72);
	    if (bottom > 18) mMargins.Bottom = Math.Min((int)(bottom / 18) *18, 72);
    }

    /// <summary>
    /// Set section columns.
    /// </summary>
    private void SetColumns()
    {
        // work out columns
        if (mColumns.Length > 0) {
            for (int i = 0; i < mColumns.Length; ++i) {
                // The first column takes the top and left margins; its right edge grows by up to 3
                // but stays at least 1 short of the next column: right 290 with the next left at
                // 300 gives min(299, 293) = 293.
                if (i == 0) {
                    // bottom of inside column
                    mColumns[i].Bottom = MarginTop;
                    mColumns[i].Left = MarginLeft;

                    // set overlap for flowing less text onto the next page
                    if (mColumns.Length > 1)
                        mColumns[i].Right = Math.Min(mColumns[i + 1].Left - 1, mColumns[i].Right + 3);
                }
                // The last column is stretched to the right and bottom margins; a single column
                // gets both the first and the last adjustments.
                if (i == mColumns.Length - 1) {
                    // top of outside column
                    mColumns[i].Right = Width - MarginRight;
                    mColumns[i].Top = Height - MarginBottom;
                }

                // Middle columns get only the right-edge overlap rule used for the first column.
                if (i > 0 && i < mColumns.Length - 1) {
                    // set overlap for flowing less text onto the next page
                    mColumns[i].Right = Math.Min(mColumns[i + 1].Left - 1, mColumns[i].Right + 3);
                }
            }
        }
    }

    #endregion

    #region Serialize

    /// <summary>
    /// Serialize document in Word open format.
    /// </summary>
    public void Serialize(OpenXmlFactory factory, XmlDocument inDoc)
    {
        // Parent must already be set, either a paragraph's properties for an inner page or w:body
        // for the last page.
        XmlElement sectPr = factory.NewElement(
            inDoc, 
            Parent, 
            factory.NewParam("w:sectPr"));

        // add page size
        XmlElement pgSz = factory.NewElementWithAttributes(
            inDoc, 
            sectPr, 
            factory.NewParam("w:pgSz"),
            factory.NewParam("w:w", TextUtils.MakeString((double)WordCoords.ToTwipsU(Width))),
            factory.NewParam("w:h", TextUtils.MakeString((double)WordCoords.ToTwipsU(Height))),
            factory.NewParam("w:code", TextUtils.MakeString(mPrinterCode)));

        if (mLandscape) {
            pgSz.SetAttributeNode(factory.NewAttribute(inDoc, "w:orient", "landscape"));
        }

        // add margins
        factory.NewElementWithAttributes(
            inDoc, 
            sectPr, 
            factory.NewParam("w:pgMar"),
            factory.NewParam("w:top", TextUtils.MakeString((double)WordCoords.ToTwips(MarginTop))),
            factory.NewParam("w:right", TextUtils.MakeString((double)WordCoords.ToTwips(MarginRight))),
            factory.NewParam("w:bottom", TextUtils.MakeString((double)WordCoords.ToTwips(MarginBottom))),
            factory.NewParam("w:left", TextUtils.MakeString((double)WordCoords.ToTwips(MarginLeft))),
            factory.NewParam("w:header", "0"),
            factory.NewParam("w:footer", "0"),
            factory.NewParam("w:gutter", "0"));

        // columns
        SerializeColumns(factory, sectPr, inDoc);
    }

    private void SerializeColumns(OpenXmlFactory factory, XmlElement sectPr, XmlDocument inDoc)
    {
        // With no columns or a single column, no w:cols is written and the section keeps one
        // full-width column.
        if (mColumns == null || mColumns.Length <= 1)
            return;

        XmlElement cols = factory.NewElementWithAttributes(
            inDoc, 
            sectPr, 
            factory.NewParam("w:cols"));
        cols.SetAttributeNode(factory.NewAttribute(inDoc, "w:num", TextUtils.MakeString(mColumns.Length)));
        // Column widths differ, so each w:col carries its own width instead of an equal split.
        cols.SetAttributeNode(factory.NewAttribute(inDoc, "w:equalWidth", "0"));
        for (int i = 0; i < mColumns.Length; ++i) {
            XmlElement col = factory.NewElementWithAttributes(
                inDoc,
                cols, 
                factory.NewParam("w:col"), 
                factory.NewParam("w:w", TextUtils.MakeString((double)WordCoords.ToTwips(mColumns[i].Width))));
            // The last column has no following gap; every other column's space is the distance to
            // the next column's left edge, for example 300 - 293 = 7 points.
            if (i != mColumns.Length - 1)
                col.SetAttributeNode(factory.NewAttribute(
                    inDoc, 
                    "w:space", 
                    TextUtils.MakeString((double)WordCoords.ToTwips(mColumns[i + 1].Left - mColumns[i].Right))));
        }
    }

    #endregion

    #region Fields

    public double MarginLeft { get { return mMargins.Left; } }
    public double MarginRight { get { return mMargins.Right; } }
    public double MarginTop { get { return mMargins.Top; } }
    public double MarginBottom { get { return mMargins.Bottom; } }
    public double Width { get { return mBox.Width; } }
    public double Height { get { return mBox.Height; } }
    public WordCoords Coords { get { return mCoords; } }
    public XmlElement Parent { get { return mParent; } set { mParent = value; } }
    public XTransform Transform { get { return mTransform; } }
    public XTransform ExternalTransform { get { return mExternalTransform; } }
    public PdfBox[] Columns { get { return mColumns; } }

    /// <summary>
    /// Upper limit for either page side after UserUnit scaling, applied in GetPageBox.
    /// </summary>
    private const double MAX_PAGE_SIZE = 1584;

    private int mPageNo;
    private bool mLandscape;
    private int mPrinterCode = 1;
    private XmlElement mParent;
    /// <summary>
    /// Default coordinates remain in use when the page has neither a bleed box nor a media box.
    /// </summary>
    private WordCoords mCoords = new WordCoords();
    private XTransform mTransform;
    private XTransform mExternalTransform;
    /// <summary>
    /// Default margins, replaced edge by edge in SetMargins when a layout margin exceeds 18.
    /// </summary>
    private PdfBox mMargins = new PdfBox();
    private PdfBox mBox = new PdfBox();
    private PdfBox[] mColumns = null;

    #endregion
}

}
