/*
 * Lays out pages stacked vertically on one tall surface. Each added page box raises the total
 * height by its height plus a fixed separator, and widens the total width to the widest page. The
 * page counter advances separately, through IncrementPage.
 */
using System;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf10.Exporters
{
	//
	// DocData (internal)
	//
	internal class DocData : IDisposable
	{
		public DocData(double pageSeparatorHeight = 0.0)
		{
			mPageBoxes = new List<XRect>();
			mPageSeparatorHeight = pageSeparatorHeight;
		}

		public void Dispose()
		{
			if (mPageBoxes != null)
			{
				mPageBoxes = null;
			}
		}

		public void IncrementPage()
		{
			mCurrentPage++;
		}

		public void AddNewPageBox(XRect pageBox)
		{
			// The offset moves past the previous page, not the new one: with heights 792 and 612
			// and separator 10, the offsets are 0 then 802, and TotalHeight reaches 1424 including
			// a trailing separator.
			if (mPageBoxes.Count > 0) mCurrentPageOffset += mPageBoxes[mPageBoxes.Count - 1].Height + mPageSeparatorHeight;
			mPageBoxes.Add(pageBox);
			mTotalHeight += pageBox.Height + mPageSeparatorHeight;
			if (pageBox.Width > mTotalWidth) mTotalWidth = pageBox.Width;
		}

		public ushort CurrentPage { get { return mCurrentPage; } }

		public double TotalWidth { get { return mTotalWidth; } }

		public double TotalHeight { get { return mTotalHeight; } }

		public double CurrentPageOffset { get { return mCurrentPageOffset; } }

		public List<XRect> PageBoxes { get { return mPageBoxes; } }

		public double PageSeparatorHeight { get { return mPageSeparatorHeight; } }

		ushort		mCurrentPage = 0;
		double		mTotalWidth = 0.0;
		double		mTotalHeight = 0.0;
		double		mCurrentPageOffset = 0.0;
		List<XRect>	mPageBoxes = null;
		double		mPageSeparatorHeight = 0.0;
	}

} // namespace
