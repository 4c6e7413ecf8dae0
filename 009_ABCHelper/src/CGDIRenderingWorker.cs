/*
 * Sets up one PDF page for rendering and saves it to an EMF or PNG file on disk, recording where
 * and how the page should later be placed on paper. SetData must be called first. It selects the
 * page on the shared document, applies the resolution, colour and crop settings, and can flatten
 * transparency. It then appends an empty CRenderedPageData to the shared list and creates the
 * RenderOperation. DoRenderPage computes the placement, builds any rotation matrix and saves the
 * file through DOCPage2GDIFile. It then disposes the RenderOperation, so each SetData supports one
 * DoRenderPage.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Drawing.Printing;
using WebAlvetor.ABCpdf12;
using WebAlvetor.ABCpdf12.Objects;
using WebAlvetor.ABCpdf12.Operations;
using WebAlvetor.ABCpdf7.Objects;
using ABCHelper;

namespace ABCHelper
{
	public class CGDIRenderingWorker : CRenderingWorker
	{
		private string m_sLoadedFilePath;
		private WebAlvetor.ABCpdf12.XRect m_CropBox;
		/// <summary>
		/// Page rotation read from the document in SetData and passed to the page-metrics
		/// calculation in DoRenderPage.
		/// </summary>
		private int m_ABCRotationInfo;
		private RenderOperation m_RenderOperation;
		/// <summary>
		/// Added to the shared list in SetData, before any rendering, so the list holds an entry
		/// even when saving fails; m_bRendered is set only on success.
		/// </summary>
		private CRenderedPageData m_renderedPageData;

		public CGDIRenderingWorker()
		{
			m_sLoadedFilePath = null;
			m_CropBox = null;
			m_ABCRotationInfo = 0;
			m_RenderOperation = null;
			m_renderedPageData = null;
		}

		public override void SetData(ref CABCListItem abcItem, int nPage, ref CABCHelperData data, ref CRenderingPageSettings rps, ref CListOfRenderedPages listOfRenderedPages)
		{
			m_sLoadedFilePath = abcItem.m_sLoadedFilePath;
			m_nPageNum = nPage;
			m_Data = new CABCHelperData(ref data);
			m_RPS = rps;
			m_listOfRenderedPages = listOfRenderedPages;

			// The page number is selected before reading CropBox and rotation, because both are
			// read from the current page.
			abcItem.m_abcDoc.PageNumber = m_nPageNum;
			// Builds a separate XRect from the crop box's string form, so DoRenderPage can use the
			// crop box size after the document moves to another page.
			m_CropBox = new WebAlvetor.ABCpdf12.XRect(abcItem.m_abcDoc.CropBox.ToString());
			m_ABCRotationInfo = CUtilites.GetPageRotation(ref abcItem.m_abcDoc);

			// DPI is the larger printer resolution; below 72 it falls back to 300. A positive
			// m_nPrintAsImage above 1 then caps it, e.g. 600x300 gives 600, and m_nPrintAsImage
			// 150 lowers that to 150.
			int nDPI = Conversions.ToInteger(CMath.Maximum(rps.nResolutionX, rps.nResolutionY));
			if (nDPI < 72)
				nDPI = 300;

			if (m_Data.m_cmdSet.m_nPrintAsImage > 1)
				nDPI = Conversions.ToInteger(CMath.Minimum(m_Data.m_cmdSet.m_nPrintAsImage, nDPI));

			abcItem.m_abcDoc.Rendering.DotsPerInch = nDPI;
			// Renderer auto-rotation is turned off; rotation is applied through the matrix that
			// DoRenderPage builds.
			abcItem.m_abcDoc.Rendering.AutoRotate = false;

			abcItem.m_abcDoc.SetInfo(0,
				 "EmfDeviceName",
				 m_Data.m_cmdSet.m_sPrinterName);

			// -1 means leave the colour space unset; any other value is cast directly to
			// ColorSpaceType.
			if (-1 == m_Data.m_cmdSet.m_nCS)
				abcItem.m_abcDoc.Rendering.ColorSpace = ColorSpaceType.NotSet;
			else
				abcItem.m_abcDoc.Rendering.ColorSpace = (ColorSpaceType)m_Data.m_cmdSet.m_nCS;
			
			abcItem.m_abcDoc.Rendering.BitsPerChannel = Conversions.ToInteger(m_Data.m_cmdSet.m_nBPC);
			
			// Rect and CropBox are both set to the stored crop box, so the rendered area matches
			// the visible page.
			abcItem.m_abcDoc.Rect.SetRect(m_CropBox);
			abcItem.m_abcDoc.CropBox.SetRect(m_CropBox);

			// Flattening uses the same DPI and colour space as rendering and works on the page
			// object itself.
			if (m_Data.m_cmdSet.m_bFlattenPage)
			{
				Page page = (Page)abcItem.m_abcDoc.ObjectSoup[abcItem.m_abcDoc.Page];
				FlattenTransparencyOperation flattenTransparencyOperation = new FlattenTransparencyOperation();
				flattenTransparencyOperation.DotsPerInch = abcItem.m_abcDoc.Rendering.DotsPerInch;
				
				if (-1 == m_Data.m_cmdSet.m_nCS)
					flattenTransparencyOperation.ColorSpace = ColorSpaceType.NotSet;
				else
					flattenTransparencyOperation.ColorSpace = (ColorSpaceType)m_Data.m_cmdSet.m_nCS;
				
				flattenTransparencyOperation.Flatten(page);
			}

			m_renderedPageData = new CRenderedPageData();
			m_listOfRenderedPages.Add(m_renderedPageData);
			m_RenderOperation = new RenderOperation(abcItem.m_abcDoc);
		}

		/// <summary>
		/// Resolves a name template plus the extension for fmt into an output path and saves the
		/// rendered page there; returns null after logging if saving throws.
		/// </summary>
		public string DOCPage2GDIFile(FileFormat fmt)
		{
			string sOut = CUtilites.GenerateOutFileName("%HDIRNAME%\\%SFNAME%-p%PAGENO%" + CFileTools2.GetFileTypeExt(fmt), m_sLoadedFilePath, m_nPageNum, ref m_Data, true);

			try
			{
				m_RenderOperation.Save(sOut);
			}
			catch (Exception ex)
			{
				string sMsg = "DOCPage2GDIFile() error: m_ABCDoc.Rendering.Save() failed on '" + CFileTools2.GetFileNameExt(ref m_sLoadedFilePath) + "' for page " + m_nPageNum.ToString() + ". Exception message: " + ex.Message;
				m_Data.ErrorMsgToLog(ref sMsg);
				return null;
			}

			return sOut;
		}

		public override void DoRenderPage()
		{
			double w = CUtilites.ABC2Point(m_CropBox.Width);
			double h = CUtilites.ABC2Point(m_CropBox.Height);

			CPageMetrix PM = CUtilites.GetPrnPageMetrix(
				w, h,
				m_RPS.dHardMarginXLeft,
				m_RPS.dHardMarginYTop,
				m_RPS.dHardMarginXRight,
				m_RPS.dHardMarginYBottom,
				m_RPS.dWidth,
				m_RPS.dHeight,
				Convert.ToBoolean(m_Data.m_cmdSet.m_bAutoRotate),
				m_Data.m_cmdSet.m_nScaleMode,
				Convert.ToBoolean(m_Data.m_cmdSet.m_bCenter),
				PagePreprocessingMode.GDI,
				m_ABCRotationInfo);

			double pageRot = PM.m_RotAngle;
			System.Drawing.RectangleF theRect = PM.m_docRect;
			System.Drawing.RectangleF pageRect = PM.m_pageRect;

			// User offsets are in millimetres; they are converted to points and added to the
			// origin of the document rectangle.
			theRect.X = (float)(theRect.X + CUtilites.MM2Point(m_Data.m_cmdSet.m_nHorOffset));
			theRect.Y = (float)(theRect.Y + CUtilites.MM2Point(m_Data.m_cmdSet.m_nVerOffset));

			System.Drawing.PointF translateVector = new System.Drawing.PointF(theRect.X, theRect.Y);

			w = theRect.Width;
			h = theRect.Height;

			// For 90 degrees, the matrix maps (x,y) to (2*ty+h-y, x), e.g. ty=20, h=100: y=20 goes
			// to x=120 and y=120 goes to x=20, so the span stays within the same bounds. Angles
			// other than 0, ±90 and ±180 leave no transform.
			if (pageRot != 0.0)
			{
				if (pageRot == 90.0)
					m_renderedPageData.m_Transform = new System.Drawing.Drawing2D.Matrix(0, 1, -1, 0, (float)(2 * translateVector.Y + h), 0);
				else if (pageRot == -90.0)
					m_renderedPageData.m_Transform = new System.Drawing.Drawing2D.Matrix(0, -1, 1, 0, 0, (float)(2 * translateVector.X + w));
				else if (pageRot == 180.0 || pageRot == -180.0)
					m_renderedPageData.m_Transform = new System.Drawing.Drawing2D.Matrix(-1, 0, 0, -1, (float)(2 * translateVector.X + w), (float)(2 * translateVector.Y + h));
			}

			// Any m_nPrintAsImage of 1 or more produces a bitmap (PNG); 0 or less produces a
			// metafile (EMF).
			if (m_Data.m_cmdSet.m_nPrintAsImage >= 1)
				m_renderedPageData.m_nFileFmt = FileFormat.PNG;
			else
				m_renderedPageData.m_nFileFmt = FileFormat.EMF;

			m_renderedPageData.m_sPagePath = DOCPage2GDIFile(m_renderedPageData.m_nFileFmt);
			if (Information.IsNothing(m_renderedPageData.m_sPagePath))
			{
				string sMsg = "DoRenderPage() failed!";
				m_Data.ErrorMsgToLog(ref sMsg);
			}
			else
			{
				m_renderedPageData.m_pageRect = pageRect;
				m_renderedPageData.m_outRect = theRect;
				m_renderedPageData.m_nPageNum = m_nPageNum;
				m_renderedPageData.m_bRendered = true;
			}

			// The RenderOperation is disposed whether or not saving succeeded, so calling again
			// requires a new SetData.
			m_RenderOperation.Dispose();
			m_RenderOperation = null;
		}
	}
}
