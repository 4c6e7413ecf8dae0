/*
 * Prints a list of PDF pages through a System.Drawing PrintDocument, rendering each page in memory
 * as EMF or PNG instead of to files. DoWork configures the shared PrintDocument from the command
 * settings (copies, collation, paper, orientation, duplex, tray). It then records the page
 * settings, attaches PrintPage and calls Print. For each page the print system requests, PrintPage
 * reads the page number at the list cursor and applies the rendering settings to the shared
 * document. It then calls RenderPage2Stream to measure the page-number stamp, compute placement
 * and fetch the image bytes. Finally it draws the image clipped and optionally rotated, adds the
 * stamp, print-area rectangle and cut marks, and advances the cursor. Fields carry state from
 * DoWork into the event handler and from PrintPage into RenderPage2Stream.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Drawing.Printing;
using System.Drawing;
using WebAlvetor.ABCpdf12;
using WebAlvetor.ABCpdf12.Objects;
using WebAlvetor.ABCpdf12.Operations;
using WebAlvetor.ABCpdf7.Objects;
using System.IO;

namespace ABCHelper
{
	public class CGDISTREAMPrint
	{
		public CABCHelperData m_Data;

		/// <summary>
		/// Built from the printer's default page settings in DoWork; supplies margins, paper size
		/// and resolution to every PrintPage call.
		/// </summary>
		private CRenderingPageSettings m_renderingPageSettings;

		/// <summary>
		/// Pages to print; its m_nActualItemPos cursor is read and advanced by PrintPage and is not
		/// reset by DoWork.
		/// </summary>
		private CListOfPages m_listOfPages;

		/// <summary>
		/// Grows by the copy count for each page drawn with its extras; DoWork sets it to 0 when
		/// the list is empty or Print throws, and returns it.
		/// </summary>
		private int m_nProcessedPagesCounter;

		private CABCListItem m_abcItem;

		/// <summary>
		/// Crop box of the current page, set in PrintPage and read by RenderPage2Stream.
		/// </summary>
		private WebAlvetor.ABCpdf12.XRect m_CropBox;

		private int m_ABCRotationInfo;

		public int m_nPageNum;

		/// <summary>
		/// Stamp text produced by MeasureStamp (passed by ref) in RenderPage2Stream and later drawn
		/// by AddPageNumber in PrintPage.
		/// </summary>
		string m_sMultilinedTextStamp;

		public CGDISTREAMPrint(ref CABCHelperData data)
		{
			m_Data = null;
			m_renderingPageSettings = null;
			m_listOfPages = null;
			m_nProcessedPagesCounter = 0;
			m_abcItem = null;
			m_CropBox = null;
			m_ABCRotationInfo = 0;
			m_nPageNum = 0;
			m_sMultilinedTextStamp = null;

			m_Data = data;
		}

		public int DoWork(ref CABCListItem abcItem, ref CListOfPages listOfPages)
		{
			string sMsg = "CGDISTREAMPrint::DoWork() entry point";
			m_Data.SpannedMsgToLog(ref sMsg);
			PrintDocument pd = m_Data.m_hlpVars.m_PD;

			string sOldPrinter = m_Data.m_hlpVars.m_sOldPrinterName;

			pd.PrintController = new StandardPrintController();
			pd.DocumentName = CFileTools2.GetFileNameExt(ref abcItem.m_sLoadedFilePath);
			// The checked cast throws OverflowException for copy counts above short.MaxValue, and
			// this happens outside the try.
			pd.PrinterSettings.Copies = checked((short)m_Data.m_cmdSet.m_nCopiesToPrint);
			pd.PrinterSettings.Collate = m_Data.m_cmdSet.m_bCollatePrintedCopies;

			// -1 keeps the printer's default paper; otherwise the first paper size with a matching
			// RawKind is used, and if none matches the default stays.
			if (-1 != m_Data.m_cmdSet.m_nPaperSizeID)
			{
				foreach (PaperSize paperSize in pd.PrinterSettings.PaperSizes)
				{
					if (paperSize.RawKind == m_Data.m_cmdSet.m_nPaperSizeID)
					{
						pd.DefaultPageSettings.PaperSize = paperSize;
						break;
					}
				}
			}

			// Only Portright and Landscape change orientation; any other value keeps the printer's
			// setting.
			switch (m_Data.m_cmdSet.m_nPageOrientation)
			{
				case EPageOrientation.Portright:
					{
						pd.DefaultPageSettings.Landscape = false;
						break;
					}
				case EPageOrientation.Landscape:
					{
						pd.DefaultPageSettings.Landscape = true;
						break;
					}
			}

			// Duplex is applied only if the printer reports support; the numeric mode is cast
			// directly to Duplex.
			if (pd.PrinterSettings.CanDuplex)
			{
				pd.PrinterSettings.Duplex = (Duplex)m_Data.m_cmdSet.m_nDuplexMode;
			}

			// The tray is set before the page settings are captured. CRenderingPageSettings
			// receives pageSettings by ref, and whatever it holds afterwards is written back to
			// the document.
			m_Data.m_hlpVars.SetPageSource(m_Data.m_cmdSet.m_nPaperSourceTray, abcItem.m_PapSize);
			PageSettings pageSettings = pd.DefaultPageSettings;
			m_renderingPageSettings = new CRenderingPageSettings(ref pageSettings);
			pd.DefaultPageSettings = pageSettings;

			// The handler is attached for this run only and detached after Print returns or fails,
			// so repeated calls on the shared PrintDocument do not stack handlers.
			PrintPageEventHandler pp = new PrintPageEventHandler(PrintPage);
			pd.PrintPage += pp;

			if (listOfPages.GetItemsCount() > 0)
			{
				try
				{
					// These fields are set just before Print because PrintPage reads them for
					// every page.
					m_abcItem = abcItem;
					m_listOfPages = listOfPages;
					pd.Print();
				}
				catch (Exception ex)
				{
					sMsg = "DoWork() error: document processing in '" + abcItem.m_sSrcFilePath + "'. Exception message: " + ex.Message;
					m_Data.ErrorMsgToLog(ref sMsg);
					m_nProcessedPagesCounter = 0;
				}
			}
			else
			{
				sMsg = "DoWork() error: CallMTProcessing() failed for '" + abcItem.m_sSrcFilePath + "'";
				m_Data.ErrorMsgToLog(ref sMsg);
				m_nProcessedPagesCounter = 0;
			}

			pd.PrintPage -= pp;

			// The previous default printer is restored on every path, including failures.
			CUtilites.SetDefaultPrinter(sOldPrinter);
			return m_nProcessedPagesCounter;
		}

		/// <summary>
		/// Asks the renderer for the current page's bytes by file extension: EMF for
		/// FileFormat.EMF, PNG for any other format. Returns null if no data comes back or the call
		/// throws, and logs only the throw.
		/// </summary>
		public MemoryStream DOCPage2GDIStream(FileFormat fmt)
		{
			try
			{
				byte[] gdiData = null;
				
				switch (fmt)
				{
					case FileFormat.EMF:
						gdiData = m_abcItem.m_abcDoc.Rendering.GetData(".emf");
						break;
					default:
						gdiData = m_abcItem.m_abcDoc.Rendering.GetData(".png");
						break;
				}

				if (Information.IsNothing(gdiData))
				{
					return null;
				}

				return new MemoryStream(gdiData);
			}
			catch (Exception ex)
			{
				string sMsg = "DOCPage2GDIStream() error: m_abcItem.m_abcDoc.Rendering.GetData() failed for page " + m_nPageNum.ToString() + ". Exception message: " + ex.Message;
				m_Data.ErrorMsgToLog(ref sMsg);
			}
			return null;
		}

		public CRenderedPageDataStream RenderPage2Stream(Graphics g, int nPageQty, string sDocName, CPageNumber pn)
		{
			CRenderedPageDataStream rpd = new CRenderedPageDataStream();

			double w = CUtilites.ABC2Point(m_CropBox.Width);
			double h = CUtilites.ABC2Point(m_CropBox.Height);

			double dMarginL = m_renderingPageSettings.dHardMarginXLeft, dMarginT = m_renderingPageSettings.dHardMarginYTop, dMarginR = m_renderingPageSettings.dHardMarginXRight, dMarginB = m_renderingPageSettings.dHardMarginYBottom;
			double dH = m_renderingPageSettings.dHeight, dW = m_renderingPageSettings.dWidth;

			// Measures the page-number stamp against the rounded printable width and stores the
			// wrapped stamp text in m_sMultilinedTextStamp.
			SizeF sz = CGDIPrint.MeasureStamp(g, m_nPageNum, nPageQty, sDocName, pn, checked((int)Math.Round(dW)), ref m_sMultilinedTextStamp);

			//Updating the vertical page margin to make a space for the page number stamp
			Decimal yMMOffset = Convert.ToDecimal(m_Data.m_cmdSet.m_nVerOffset) + CUtilites.Points2MM((Decimal)sz.Height);

			Int32 xMMOffset;
			xMMOffset = m_Data.m_cmdSet.m_nHorOffset;

			// In scale modes 0, 1 and 3, the available area shrinks by the offset on both sides;
			// other modes keep the full printable size.
			switch (m_Data.m_cmdSet.m_nScaleMode)
			{
				case 0:
				case 1:
				case 3:
					dW = dW - 2 * CUtilites.MM2Point(xMMOffset);
					dH = dH - 2 * CUtilites.MM2Point(Convert.ToDouble(yMMOffset));
					break;
			}

			Object bAutoRotate = m_Data.m_cmdSet.m_bAutoRotate;

			// Auto-rotation is dropped when shrinking flips the aspect, e.g. paper 100 wide by 110
			// tall reduced to 100 by 90 is no longer portrait.
			if (((m_renderingPageSettings.dHeight / m_renderingPageSettings.dWidth) > 1.0))
			{
				if (dH / dW < 1.0)
					bAutoRotate = false;
			}
			else
			{
				if (dH / dW > 1.0)
					bAutoRotate = false;
			}

			CPageMetrix PM = CUtilites.GetPrnPageMetrix(
				w, h,
				dMarginL,
				dMarginT,
				dMarginR,
				dMarginB,
				dW,
				dH,
				Convert.ToBoolean(bAutoRotate),
				m_Data.m_cmdSet.m_nScaleMode,
				Convert.ToBoolean(m_Data.m_cmdSet.m_bCenter),
				PagePreprocessingMode.GDI,
				m_ABCRotationInfo);

			double pageRot = PM.m_RotAngle;
			System.Drawing.RectangleF theRect = PM.m_docRect;
			System.Drawing.RectangleF pageRect = PM.m_pageRect;

			// The stamp height is part of yMMOffset, so the image shifts down to leave room for
			// the stamp.
			theRect.X = (float)(theRect.X + CUtilites.MM2Point(xMMOffset));
			theRect.Y = (float)(theRect.Y + CUtilites.MM2Point(Convert.ToDouble(yMMOffset)));

			PointF translateVector = new PointF(theRect.X, theRect.Y);

			w = theRect.Width;
			h = theRect.Height;

			// These are the same rotation matrices as the file renderer uses; angles other than
			// ±90 and ±180 leave m_Transform null.
			if (pageRot != 0.0)
			{
				if (pageRot == 90.0)
					rpd.m_Transform = new System.Drawing.Drawing2D.Matrix(0, 1, -1, 0, (float)(2 * translateVector.Y + h), 0);
				else if (pageRot == -90.0)
					rpd.m_Transform = new System.Drawing.Drawing2D.Matrix(0, -1, 1, 0, 0, (float)(2 * translateVector.X + w));
				else if (pageRot == 180.0 || pageRot == -180.0)
					rpd.m_Transform = new System.Drawing.Drawing2D.Matrix(-1, 0, 0, -1, (float)(2 * translateVector.X + w), (float)(2 * translateVector.Y + h));
			}

			if (m_Data.m_cmdSet.m_nPrintAsImage >= 1)
				rpd.m_nFileFmt = FileFormat.PNG;
			else
				rpd.m_nFileFmt = FileFormat.EMF;

			// On failure, the returned object keeps m_bRendered false and a null stream, which
			// PrintPage then skips when drawing.
			rpd.m_PageStream = DOCPage2GDIStream(rpd.m_nFileFmt);
			if (Information.IsNothing(rpd.m_PageStream))
			{
				string sMsg = "DoRenderPage() failed!";
				m_Data.ErrorMsgToLog(ref sMsg);
			}
			else
			{
				rpd.m_pageRect = pageRect;
				rpd.m_outRect = theRect;
				rpd.m_nPageNum = m_nPageNum;
				rpd.m_bRendered = true;
			}

			return rpd;
		}

		public void PrintPage(System.Object sender, System.Drawing.Printing.PrintPageEventArgs ev)
		{
			// Reads the page number at the cursor. PageNumber must be selected before CropBox and
			// rotation are read, because both come from the current page.
			m_nPageNum = m_listOfPages.GetItem(m_listOfPages.m_nActualItemPos);

			m_abcItem.m_abcDoc.PageNumber = m_nPageNum;
			m_CropBox = new WebAlvetor.ABCpdf12.XRect(m_abcItem.m_abcDoc.CropBox.ToString());
			m_ABCRotationInfo = CUtilites.GetPageRotation(ref m_abcItem.m_abcDoc);

			// Same DPI rule as the file renderer: the larger resolution, 300 when below 72, capped
			// by an m_nPrintAsImage value above 1.
			int nDPI = Conversions.ToInteger(CMath.Maximum(m_renderingPageSettings.nResolutionX, m_renderingPageSettings.nResolutionY));
			if (nDPI < 72)
				nDPI = 300;

			if (m_Data.m_cmdSet.m_nPrintAsImage > 1)
				nDPI = Conversions.ToInteger(CMath.Minimum(m_Data.m_cmdSet.m_nPrintAsImage, nDPI));

			m_abcItem.m_abcDoc.Rendering.DotsPerInch = nDPI;
			m_abcItem.m_abcDoc.Rendering.AutoRotate = false;

			m_abcItem.m_abcDoc.SetInfo(0,
				 "EmfDeviceName",
				 m_Data.m_cmdSet.m_sPrinterName);


			if (-1 == m_Data.m_cmdSet.m_nCS)
				m_abcItem.m_abcDoc.Rendering.ColorSpace = ColorSpaceType.NotSet;
			else
				m_abcItem.m_abcDoc.Rendering.ColorSpace = (ColorSpaceType)m_Data.m_cmdSet.m_nCS;
			
			m_abcItem.m_abcDoc.Rendering.BitsPerChannel = Conversions.ToInteger(m_Data.m_cmdSet.m_nBPC);

			m_abcItem.m_abcDoc.Rect.SetRect(m_CropBox);
			m_abcItem.m_abcDoc.CropBox.SetRect(m_CropBox);

			if (m_Data.m_cmdSet.m_bFlattenPage)
			{
				Page page = (Page)m_abcItem.m_abcDoc.ObjectSoup[m_abcItem.m_abcDoc.Page];
				FlattenTransparencyOperation flattenTransparencyOperation = new FlattenTransparencyOperation();
				flattenTransparencyOperation.DotsPerInch = m_abcItem.m_abcDoc.Rendering.DotsPerInch;

				if (-1 == m_Data.m_cmdSet.m_nCS)
					flattenTransparencyOperation.ColorSpace = ColorSpaceType.NotSet;
				else
					flattenTransparencyOperation.ColorSpace = (ColorSpaceType)m_Data.m_cmdSet.m_nCS;
				
				flattenTransparencyOperation.Flatten(page);
			}

			Graphics g = ev.Graphics;
			g.PageUnit = GraphicsUnit.Display;

			string sMsg;
			CRenderedPageDataStream rpd = RenderPage2Stream(g, m_Data.m_hlpVars.m_nPagesQty, m_Data.m_cmdSet.m_sSrcDocFile, m_Data.m_cmdSet.m_PageNumber);
			if (Information.IsNothing(rpd))
			{
				sMsg = "PrintPage() failed, because rpd = Nothing";
				m_Data.ErrorMsgToLog(ref sMsg);
				ev.Cancel = true;
                return;
			}

			bool bRendered = false;
			System.Drawing.Drawing2D.Matrix savedTransform = null;

			// The current transform is saved so it can be restored after drawing; the rotation
			// matrix is disposed once applied.
			if (!Information.IsNothing(rpd.m_Transform))
			{
				savedTransform = g.Transform;
				g.MultiplyTransform(rpd.m_Transform);
				rpd.m_Transform.Dispose();
				rpd.m_Transform = null;
			}

			// The clip keeps the image inside the output rectangle. It is reset before the stamp
			// and marks, which are drawn relative to the page rectangle.
			g.SetClip(rpd.m_outRect);

			// The wrapper is held as Object, and GetImage and Dispose are called by late binding
			// on whichever wrapper was created.
			System.Object gdiPage = null;
			try
			{
				if (!Information.IsNothing(rpd.m_PageStream))
				{
					switch (rpd.m_nFileFmt)
					{
						// A format other than EMF or PNG leaves gdiPage null, so nothing is drawn
						// and the page is not counted.
						case FileFormat.EMF:
							gdiPage = new CMetaFileObject(rpd.m_PageStream);
							break;
						case FileFormat.PNG:
							gdiPage = new CBitmapObject(rpd.m_PageStream);
							break;
					}

					// The page stream is released right after the wrapper is built; only the
					// wrapper is used from here on.
					rpd.m_PageStream.Dispose();
					 
					if (!Information.IsNothing(gdiPage))
					{
						Object gdiImage = NewLateBinding.LateGet(gdiPage, null, "GetImage", new object[] { }, null, null, null);
						if (!Information.IsNothing(gdiImage))
						{
							g.DrawImage((Image)gdiImage, rpd.m_outRect);
							bRendered = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				sMsg = "PrintPage() error: 'g.DrawImage(gdiPage.GetImage(), theRect)' failed. Exception message: " + ex.Message;
				m_Data.ErrorMsgToLog(ref sMsg);
			}


			// Disposal has its own try, so the wrapper is released even when drawing threw.
			try
			{
				if (!Information.IsNothing(gdiPage))
				{
					NewLateBinding.LateCall(gdiPage, null, "Dispose", new object[] { }, null, null, null, true);
					gdiPage = null;
				}
			}
			catch (Exception ex)
			{
				sMsg = "PrintPage() error: 'gdiPage.Dispose()' failed. Exception message: " + ex.Message;
				m_Data.ErrorMsgToLog(ref sMsg);
			}

			g.ResetClip();

			// Extras are drawn only for a drawn page. Counting comes last in the same try, so an
			// exception in the extras skips counting that page. E.g. 3 copies and 2 drawn pages
			// gives 6.
			if (bRendered)
			{
				try
				{
					// A font size of 0 or less turns the page-number stamp off.
					if (m_Data.m_cmdSet.m_PageNumber.m_nFontSize > 0)
						CGDIPrint.AddPageNumber(g, m_sMultilinedTextStamp, m_Data.m_cmdSet.m_PageNumber, rpd.m_pageRect);
					if (Convert.ToBoolean(m_Data.m_cmdSet.m_bDisplayPrintArea))
						g.DrawRectangle(new Pen(Color.Red), rpd.m_outRect.X, rpd.m_outRect.Y, rpd.m_outRect.Width, rpd.m_outRect.Height);
					if (m_Data.m_cmdSet.m_bPrintCutMarks)
						CGDIPrint.DrawCutMarks(g, new Pen(Color.Black), rpd.m_outRect);
					m_nProcessedPagesCounter = checked(m_nProcessedPagesCounter + m_Data.m_cmdSet.m_nCopiesToPrint);
				}
				catch (Exception ex)
				{
					sMsg = "PrintPage() error: 'AddPageNumber()' or 'g.DrawRectangle()' failed. Exception message: " + ex.Message;
					m_Data.ErrorMsgToLog(ref sMsg);
				}
			}

			//Set transform matrix to the normal state
			if (!Information.IsNothing(savedTransform))
			{
				g.Transform = savedTransform;
				savedTransform.Dispose();
				savedTransform = null;
			}

			// With 3 pages, positions 0 and 1 advance the cursor and request more pages; position
			// 2 ends the job, and the cursor stays on the last item.
			if (m_listOfPages.m_nActualItemPos < checked(m_listOfPages.GetItemsCount() - 1))
			{
				m_listOfPages.m_nActualItemPos = checked(m_listOfPages.m_nActualItemPos + 1);
				// Indicate that this is not the last page
				ev.HasMorePages = true;
			}
			else
				// Indicate this is the last page.
				ev.HasMorePages = false;
		}

		/// <summary>
		/// Holds the result of rendering one page to memory: image stream, format, rotation matrix
		/// and rectangles used for drawing.
		/// </summary>
		public class CRenderedPageDataStream
		{
			public System.IO.Stream m_PageStream;                        //Out: MemoryStream
			public System.Drawing.Drawing2D.Matrix m_Transform;              //Out: GDI Matrix transformation
			public System.Drawing.RectangleF m_outRect;                  //Out: Outut rectangle in GDI+ units selected by user, defined not only via Page Metrix analysis
			public int m_nPageNum;                          //Out: Rendered Page number
			public Object m_bRendered;                           //Out: flag: True if the page has been rendered without errors
			public FileFormat m_nFileFmt;                       //Out: The file format of the reneder result
			public System.Drawing.RectangleF m_pageRect;                 //Out: The page rectangle, -> RightOrient->fBoundAtStart

			public CRenderedPageDataStream()
			{
				m_PageStream = null;
				m_Transform = null;
				m_outRect = new System.Drawing.RectangleF(); ;
				m_nPageNum = 0;
				m_bRendered = false;
				m_nFileFmt = FileFormat.UNKNOWN;
				m_pageRect = new System.Drawing.RectangleF();
			}

			/// <summary>
			/// Copies the fields and shares the same stream reference, but clones the matrix so
			/// disposing one instance's transform leaves the other usable.
			/// </summary>
			public CRenderedPageDataStream(ref CRenderedPageDataStream rpd)
			{
				m_PageStream = null;
				m_Transform = null;
				m_outRect = new System.Drawing.RectangleF();
				m_nPageNum = 0;
				m_bRendered = false;
				m_nFileFmt = FileFormat.UNKNOWN;
				m_pageRect = new System.Drawing.RectangleF();

				m_PageStream = rpd.m_PageStream;
				m_outRect = rpd.m_outRect;
				m_nPageNum = rpd.m_nPageNum;
				m_bRendered = rpd.m_bRendered;
				m_nFileFmt = rpd.m_nFileFmt;
				m_pageRect = rpd.m_pageRect;

				if (!Information.IsNothing(rpd.m_Transform))
				{
					m_Transform = (System.Drawing.Drawing2D.Matrix)rpd.m_Transform.Clone();
				}
			}
		}
	}
}
