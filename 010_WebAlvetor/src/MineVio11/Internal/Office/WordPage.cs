/*
 * Turns one PDF page's geometry into a Word section. The constructor picks a page box, derives a
 * Word page size capped at 1584 points per side, builds a scaling transform and hands the
 * transform, bounding box and margin box back to the PageInfo. SetLayout then takes columns and
 * margins from a PageLayout. Serialize, which needs Parent set, writes a w:sectPr with page size,
 * margins and column layout. The two transforms are created and disposed here.
 */
using System;
using System.Xml;
using WebAlvetor.MineVio11.Exporters;
using WebAlvetor.MineVio11.Objects;
namespace WebAlvetor.MineVio11.Internal.Office
{
	sealed internal class WordPage : IDisposable
	{
        const double	MAX_PAGE_SIZE = 1584.0;
        int			    mPageNo;
        bool		    mLandscape;
        int             mPrinterCode = 1;
        WordCoords      mCoords = new WordCoords();
        XmlElement      mParent;
        XTransform      mTransform;
        XTransform      mExternalTransform;
        XRect	        mMargins = new XRect();
        XRect           mBox = new XRect();
        XRect[]         mColumns;
		/// <summary>
		/// The call order matters: mLandscape must be known before SetPageBox, because GetPageBox
		/// swaps width and height by it. SetPageBox fills mBox, which SetTransform then compares
		/// against the source box.
		/// </summary>
		public WordPage(PageInfo inPage, int inPageNo, double resScaleX, double resScaleY)
		{
            Page	docPage = inPage.Page;
            mPageNo = inPageNo;
            // A page rotated 90 or 270 degrees is treated as landscape, so its PDF width becomes
            // the Word height and vice versa.
            mLandscape = (docPage.Rotation == 90 || docPage.Rotation == 270);
            XRect	pdfBox = SetPageBox(inPage, docPage);
            SetTransform(inPage.Matrix, pdfBox, resScaleX, resScaleY);
            // we store the page logical sizes in the input object before we apply the transform, 
            // cause we're going to need them later
            XRect	pdfBoundingBox = XRect.FromLbwh(mBox.Left, mBox.Bottom, mBox.Width, mBox.Height);
            // we need to do the same for the margins
            XRect	marginsBox = XRect.FromLbwh(mMargins.Left, mMargins.Bottom, mMargins.Width, mMargins.Height);
            // apply transformation and normalize the page
            inPage.Update(mTransform, pdfBoundingBox, marginsBox);
		}

        public void Dispose()
        {
            if (mTransform != null)
                mTransform.Dispose();
            if(mExternalTransform != null)
                mExternalTransform.Dispose();
        }
        /* PAGE BOX */
		private XRect SetPageBox(PageInfo inPage, Page docPage)
        {
            // The coordinate helper is built from the bleed box height if there is one, else the
            // media box height; with neither, the default WordCoords stays.
            if (docPage.BleedBox != null)
                mCoords = new WordCoords(docPage.BleedBox.Height);
            else if (docPage.MediaBox != null)
                mCoords = new WordCoords(docPage.MediaBox.Height);

			// page size can come from three pages boxes	
			XRect	pdfBox = (docPage.CropBox == null) ? docPage.MediaBox : docPage.CropBox;
			// The crop box is preferred over the media box; with neither, the page cannot be
			// converted.
			if (pdfBox == null)
				throw new InvalidOperationException("Cannot extract pdf page box.");
			// Trim and art boxes, when present, are intersected into pdfBox so the page keeps only
			// their common area.
			if (docPage.TrimBox != null)
				pdfBox.Intersect(docPage.TrimBox);
			if (docPage.ArtBox != null)
				pdfBox.Intersect(docPage.ArtBox);
			mBox = GetPageBox(pdfBox, docPage);
			return pdfBox;
		}

		/// <summary>
		/// Returns null for a missing box or one with no positive area. Sizes are scaled by
		/// UserUnit, swapped for landscape and capped. For example, 612x792 at UserUnit 1 in
		/// landscape gives 792x612, while UserUnit 3 gives 1836x2376, capped to 1584x1584. Left and
		/// bottom are scaled but not capped.
		/// </summary>
		XRect	GetPageBox(XRect pdfBox, Page pdfPage)
		{
			if (pdfBox!=null && pdfBox.Width > 0.0 && pdfBox.Height > 0.0)
			{
                double   userUnitScale = pdfPage.UserUnit;
				// magnification
				double	pdfWidth = pdfBox.Width * userUnitScale;
				double	pdfHeight = pdfBox.Height * userUnitScale;
                // size can never be larger than 1584 x 1584
                double  docWidth = Math.Min(MAX_PAGE_SIZE, mLandscape ? pdfHeight : pdfWidth);
                double  docHeight = Math.Min(MAX_PAGE_SIZE, mLandscape ? pdfWidth : pdfHeight);
                return XRect.FromLbwh(pdfBox.Left * userUnitScale, pdfBox.Bottom * userUnitScale, docWidth, docHeight);
			}
            return null;
		}


		/// <summary>
		/// Builds the resolution scale first; if capping or UserUnit changed the size, it adds a
		/// per-axis magnification. For example, a 612x792 box with mBox 1584x1584 is magnified by
		/// about 2.588 horizontally and by 2.0 vertically.
		/// </summary>
		void SetTransform(XTransform pageMatrix, XRect pdfBox, double resScaleX, double resScaleY)
		{
			mTransform = new XTransform(resScaleX, 0, 0, resScaleY, 0, 0);
            double srcWidth = mLandscape ? pdfBox.Height : pdfBox.Width;
            double srcHeight = mLandscape ? pdfBox.Width : pdfBox.Height;
            if (srcWidth != mBox.Width || srcHeight != mBox.Height)
                mTransform.Magnify(mBox.Width/srcWidth, mBox.Height/srcHeight, 0.0, 0.0);

            // The external transform copies the scaling before the page matrix is multiplied in,
            // so it holds only the resolution and size scaling.
            mExternalTransform = new XTransform();
            mExternalTransform.SetTransform(mTransform);
			mTransform.Multiply(pageMatrix);
		}


		/// <summary>
		/// Margins are set before SetColumns because column edges are placed from the margin
		/// properties.
		/// </summary>
		public void SetLayout(PageLayout inPageLayout)
		{
            mColumns = inPageLayout.ReleaseColumns();
            SetMargins(inPageLayout.MarginTop, inPageLayout.MarginBottom, inPageLayout.MarginLeft, inPageLayout.MarginRight);
            SetColumns();
		}
        /* SERIALIZATION */

        private void SetMargins(double top, double bottom, double left, double right)
        {
            // the width is drawn symmetrically, a margin overlaps by half in Word
            right *= 0.5;
            // Only right and bottom are halved, before rounding.
            bottom *= 0.5;
            // ignore small margins
            if(top > 18.0)
                mMargins.Top = Math.Min(((int)(top / 18.0))*18.0,72.0);
            if(left > 18.0)
                mMargins.Left = Math.Min(((int)(left / 18.0))*18.0,72.0);
            if(right > 18.0)
                mMargins.Right =  Math.Min(((int)(right / 18.0))*18.0,72.0);
            if(bottom > 18.0)
                mMargins.Bottom =  Math.Min(((int)(bottom / 18.0))*18.0,72.0);
        }

        /// <summary>
        /// The first column starts at the left and top margins, and the last column is stretched to
        /// the right and bottom margins; a single column gets both. Every column but the last has
        /// its right edge widened by up to 3 points while staying at least 1 point left of the next
        /// column. For example, right 200 with the next left at 202 becomes 201.
        /// </summary>
        private void SetColumns()
        {
            if (mColumns.Length > 0)
            {
                for (int j = 0; j < mColumns.Length; j++)
                {
                    // first
                    if (j == 0)
                    {
                        mColumns[j].Bottom = MarginTop;
                        mColumns[j].Left = MarginLeft;
                        if (mColumns.Length > 1)
                            mColumns[j].Right = Math.Min(mColumns[j + 1].Left - 1.0, mColumns[j].Right + 3.0);
                    }
                    // last
                    if (j == (mColumns.Length - 1))
                    {
                        mColumns[j].Right = Width - MarginRight;
                        mColumns[j].Top = Height - MarginBottom;
                    }
                    // middle
                    if (j > 0 && j < (mColumns.Length - 1))
                        mColumns[j].Right = Math.Min(mColumns[j + 1].Left - 1.0, mColumns[j].Right + 3.0);
                }
            }

        }
        /// <summary>
        /// Page width and height use ToTwipsU while margins use ToTwips. Header, footer and gutter
        /// are written as zero.
        /// </summary>
        public void Serialize(OpenXmlFactory factory, XmlDocument inDoc)
        {

            // create sections
            XmlElement sectPr = factory.NewElement(inDoc, Parent,
                                                    factory.NewParam("w:sectPr"));
            // size
            XmlElement pgSz = factory.NewElementWithAttributes(inDoc, sectPr,
                                                    factory.NewParam("w:pgSz"),
                                                    factory.NewParam("w:w", TextUtils.MakeString(WordCoords.ToTwipsU(Width))),
                                                    factory.NewParam("w:h", TextUtils.MakeString(WordCoords.ToTwipsU(Height))),
                                                    factory.NewParam("w:code", TextUtils.MakeString(mPrinterCode)));
            // Width and height are already swapped in mBox, so only the orientation flag is added
            // here.
            if (mLandscape)
                pgSz.SetAttributeNode(factory.NewAttribute(inDoc, "w:orient", "landscape"));
            // margins
            XmlElement pgMargins = factory.NewElementWithAttributes(inDoc, sectPr,
                                                    factory.NewParam("w:pgMar"),
                                                    factory.NewParam("w:top", TextUtils.MakeString(WordCoords.ToTwips(MarginTop))),
                                                    factory.NewParam("w:right", TextUtils.MakeString(WordCoords.ToTwips(MarginRight))),
                                                    factory.NewParam("w:bottom", TextUtils.MakeString(WordCoords.ToTwips(MarginBottom))),
                                                    factory.NewParam("w:left", TextUtils.MakeString(WordCoords.ToTwips(MarginLeft))),
                                                    factory.NewParam("w:header", "0"),
                                                    factory.NewParam("w:footer", "0"),
                                                    factory.NewParam("w:gutter", "0"));
            // columns
            SerializeColumns(factory, sectPr, inDoc);
        }

        private void SerializeColumns(OpenXmlFactory factory, XmlElement sectPr, XmlDocument inDoc)
        {
            // With no column or just one, no w:cols element is written.
            if (mColumns == null || mColumns.Length <= 1)
                return;

            XmlElement cols = factory.NewElementWithAttributes(inDoc, sectPr,
                                                    factory.NewParam("w:cols"));
            cols.SetAttributeNode(factory.NewAttribute(inDoc, "w:num", TextUtils.MakeString(mColumns.Length)));
            // Unequal widths make Word use each column's own w:w value.
            cols.SetAttributeNode(factory.NewAttribute(inDoc, "w:equalWidth", "0"));

            for (int i = 0; i < mColumns.Length; i++)
            {
                XmlElement col = factory.NewElementWithAttributes(inDoc, cols,
                                                    factory.NewParam("w:col"),
                                                    factory.NewParam("w:w", TextUtils.MakeString(WordCoords.ToTwips(mColumns[i].Width))));
                // Spacing is the gap from this column's right edge to the next column's left edge;
                // for example, 201 and 220 give 19 points. The last column has no following gap.
                if (i != mColumns.Length - 1)
                    col.SetAttributeNode(factory.NewAttribute(inDoc, "w:space", TextUtils.MakeString(WordCoords.ToTwips(mColumns[i + 1].Left - mColumns[i].Right))));
            }
        }
        public double MarginLeft {
            get {
                return mMargins.Left;
            }
        }
        public double MarginRight {
            get {
                return mMargins.Right;
            }
        }
        public double MarginTop {
            get {
                return mMargins.Top;
            }
        }
        public double MarginBottom {
            get {
                return mMargins.Bottom;
            }
        }
        public double Width {
            get {
                return mBox.Width;
            }
        }
        public double Height {
            get {
                return mBox.Height;
            }
        }
        public WordCoords Coords {
            get {
                return mCoords;
            }
        }

        /// <summary>
        /// This must be set before Serialize, which appends the section properties under it.
        /// </summary>
        public XmlElement Parent
        {
            get { return mParent; }
            set { mParent = value; }
        }

        /// <summary>
        /// Holds the resolution and size scaling combined with the page matrix.
        /// </summary>
        public XTransform Transform
        {
            get { return mTransform; }
        }

        public XTransform ExternalTransform
        {
            get { return mExternalTransform; }
        }

        public XRect[] Columns
        {
            get { return mColumns; }
        }
    }
}
