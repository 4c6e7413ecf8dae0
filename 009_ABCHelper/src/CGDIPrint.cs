/*
 * Prints a document's pre-rendered pages with GDI+. DoWork applies the command settings (copies,
 * collation, paper size, orientation, duplex and paper tray) to a shared PrintDocument and
 * captures page size and hard margins in a CRenderingPageSettings. It then has CMTProcessing
 * render the pages with CGDIRenderingWorker into a list. PrintDocument.Print raises PrintPage once
 * per page; each call draws the current list item, an EMF or PNG file, into its target rectangle
 * and advances the list position until the last item. Static helpers build, wrap, measure and
 * place page-number stamps and draw cut marks. DoWork returns the number of drawn pages times the
 * copy count.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using ABCHelper;
using System.Collections.Generic;

namespace ABCHelper
{
    /// <summary>
    /// Page geometry read once from PageSettings for rendering: paper width and height as seen in
    /// the chosen orientation, the four unprintable margins and the printer resolution in dots per
    /// inch. Sizes and margins stay in PageSettings units, hundredths of an inch.
    /// </summary>
    public class CRenderingPageSettings
    {
        public double dWidth;
        public double dHeight;
        public double dHardMarginXLeft;
        public double dHardMarginXRight;
        public double dHardMarginYTop;
        public double dHardMarginYBottom;
        public int nResolutionX;
        public int nResolutionY;

        /// <summary>
        /// Null settings leave everything zero. The right and bottom margins are whatever paper
        /// remains after the left or top margin and the printable area: portrait paper 850 wide
        /// with HardMarginX 25 and a printable width of 800 gives a right margin of 25.
        /// </summary>
        public CRenderingPageSettings(ref PageSettings pageSettings)
        {
            dWidth = 0.0d;
            dHeight = 0.0d;
            dHardMarginXLeft = 0.0d;
            dHardMarginXRight = 0.0d;
            dHardMarginYTop = 0.0d;
            dHardMarginYBottom = 0.0d;
            nResolutionX = 0;
            nResolutionY = 0;

            if ( !Information.IsNothing(pageSettings) )
            {
                // Mono reports an empty printable area; the paper less the hard margins is
                // printable then.
                RectangleF printableArea = pageSettings.PrintableArea;
                if ( printableArea.IsEmpty )
                {
                    printableArea = new RectangleF(pageSettings.HardMarginX, pageSettings.HardMarginY, pageSettings.PaperSize.Width - 2 * pageSettings.HardMarginX, pageSettings.PaperSize.Height - 2 * pageSettings.HardMarginY);
                }

                // In landscape the paper is turned, so paper height becomes the width and the
                // printable area's height is measured against it. HardMarginX and HardMarginY
                // serve as left and top margins unchanged.
                if ( pageSettings.Landscape )
                {
                    dWidth = pageSettings.PaperSize.Height;
                    dHeight = pageSettings.PaperSize.Width;
                    dHardMarginXLeft = pageSettings.HardMarginX;
                    dHardMarginXRight = dWidth - printableArea.Height - dHardMarginXLeft;
                    dHardMarginYTop = pageSettings.HardMarginY;
                    dHardMarginYBottom = dHeight - printableArea.Width - dHardMarginYTop;
                }
                else
                {
                    dWidth = pageSettings.PaperSize.Width;
                    dHeight = pageSettings.PaperSize.Height;
                    dHardMarginXLeft = pageSettings.HardMarginX;
                    dHardMarginXRight = dWidth - printableArea.Width - dHardMarginXLeft;
                    dHardMarginYTop = pageSettings.HardMarginY;
                    dHardMarginYBottom = dHeight - printableArea.Height - dHardMarginYTop;
                }

                nResolutionX = pageSettings.PrinterResolution.X;
                nResolutionY = pageSettings.PrinterResolution.Y;
            }
        }
    }


    public class CGDIPrint
    {
        /// <summary>
        /// Run context shared with the rest of the helper: logging, the command set, and helper
        /// variables including the PrintDocument and the previous default printer name.
        /// </summary>
        public CABCHelperData m_Data;
        private CRenderingPageSettings m_renderingPageSettings;
        /// <summary>
        /// Pages rendered by the last DoWork; PrintPage reads and advances its m_nActualItemPos, so
        /// it must be filled before Print is called.
        /// </summary>
        private CListOfRenderedPages m_listOfRenderedPages;
        /// <summary>
        /// Set to zero by the constructor and when a DoWork print fails; PrintPage adds the copy
        /// count for each page actually drawn, and DoWork returns it.
        /// </summary>
        private int m_nProcessedPagesCounter;

        // ############################ CGDIPrint ########################################

        public CGDIPrint(ref CABCHelperData data)
        {
            m_Data = null;
            m_renderingPageSettings = null;
            m_listOfRenderedPages = null;
            m_nProcessedPagesCounter = 0;

            m_Data = data;
        }


        // #############################################################################
        // #############################################################################
        // #############################################################################

        // ############################# String2Multiline ####################################

        public static string String2Multiline(string str, int nMaxCharsPerLine)
        {
            // Cuts str into pieces of nMaxCharsPerLine characters, the last holding the rest, and
            // joins them with Environment.NewLine: 'abcdefg' with 3 gives 'abc', 'def' and 'g' on
            // three lines. An empty str or a limit of zero or less gives ''.
            List<string> lstStrings = new List<string>();
            int nStartPos = 0;
            int nCurrPos = 0;
            int nLineLen;

            while ( true )
            {
                nStartPos = nCurrPos;
                nLineLen = Math.Min(nMaxCharsPerLine, str.Length - nStartPos);

                if ( nLineLen <= 0 )
                {
                    break;
                }

                nCurrPos = checked(nCurrPos + nLineLen);

                lstStrings.Add(str.Substring(nStartPos, nLineLen));

            }

            string sRc = "";
            foreach ( var s in lstStrings )
            {
                // sRc.Any() is true once something has been added, so no newline comes before the
                // first piece.
                if ( sRc.Any() )
                {
                    sRc += Environment.NewLine;
                }
                sRc += s;
            }

            return sRc;
        }


        // ############################# GetStampText ####################################

        public static string GetStampText(int nPage, int nPageQty, string sDocName, CPageNumber pn)
        {
            // Fills the placeholders of pn.m_sTemplate from the page numbers, the document path
            // and the current local time. Time is 24-hour hh:mm:ss and the date uses the current
            // culture's short format.
            System.DateTime dtmNow = DateTime.Now;

            // GetFileExt returns null for a name without an extension, and Replace with null
            // removes %SFEXT% outright; %SFNAME% is the name without its extension.
            return pn.m_sTemplate
                .Replace("%PAGENO%", nPage.ToString())
                .Replace("%SFNAME%", CFileTools2.GetFileName(ref sDocName))
                .Replace("%SFEXT%", CFileTools2.GetFileExt(ref sDocName))
                .Replace("%PRNTIME%", dtmNow.TimeOfDay.ToString(@"hh\:mm\:ss"))
                .Replace("%PRNDATE%", dtmNow.Date.ToShortDateString())
                .Replace("%PAGESQTY%", nPageQty.ToString())
                .Replace("%SFPATH%", sDocName);
        }


        // ############################# MeasureStamp ####################################

        public static SizeF MeasureStamp(Graphics g, int nPage, int nPageQty, string sDocName, CPageNumber pn, int nPageWidth, ref string sMultilinedTextStamp)
        {
            // A font size of 0 disables the stamp: a 0×0 size is returned and sMultilinedTextStamp
            // is left unchanged.
            if ( pn.m_nFontSize == 0 )
            {
                return new SizeF(0f, 0f);
            }

            string sTextStamp;
            SizeF szeTextSize;
            int nSymPerLineQty;
            SizeF szeOneSymSize;

            sTextStamp = GetStampText(nPage, nPageQty, sDocName, pn);

            using ( Font fnt = new Font(pn.m_sFontName, pn.m_nFontSize) )
            {
                szeTextSize = g.MeasureString(sTextStamp, fnt);
                // Text narrower than the page is returned on one line with its measured size.
                if ( nPageWidth > szeTextSize.Width )
                {
                    sMultilinedTextStamp = sTextStamp;
                    return szeTextSize;
                }
                nSymPerLineQty = 2;     // Calculation fairly will be done in the loop below
                string sOneSymbolsString;
                // Looks for the least number of lines n, from 2 up, at which the text split into
                // pieces of about length/n characters measures narrower than the page.
                while ( true )
                {
                    sOneSymbolsString = String2Multiline(sTextStamp, (int)Math.Round((double)sTextStamp.Length / (double)nSymPerLineQty + 0.5d));
                    szeOneSymSize = g.MeasureString(sOneSymbolsString, fnt);
                    if ( nPageWidth <= szeOneSymSize.Width )
                    {
                        nSymPerLineQty = checked(nSymPerLineQty + 1);
                    }
                    else
                    {
                        break;
                    }
                }
                // n times the width of one piece estimates the single-line width. E.g. 120
                // characters on a 500-wide page: 2 lines of 60 measure about 600, too wide; 3
                // lines of 40 measure about 400, so the estimate is 3 × 400 = 1200 and the lines
                // below get round(120 × 500 / 1200) = 50 characters.
                szeTextSize.Width = nSymPerLineQty * szeOneSymSize.Width;

                // Divide text characters into rows of length 'nRowLength' each.
                // Such row length is intended to fit width of the page.
                sMultilinedTextStamp = String2Multiline(sTextStamp, (int)Math.Round(sTextStamp.Length * nPageWidth / szeTextSize.Width));
                // The returned size is measured on the final wrapped text, so its height grows
                // with the number of lines.
                return g.MeasureString(sMultilinedTextStamp, fnt);
            }
        }


        // ############################# AddPageNumber ####################################

        public static void AddPageNumber(Graphics g, string sMultilinedTextStamp, CPageNumber pn, RectangleF outRect)
        {
            // Places the already wrapped stamp at a corner, edge midpoint or centre of outRect,
            // chosen by pn's horizontal and vertical positions; near alignment on both axes makes
            // the computed point the text block's top-left corner.
            StringFormat sf = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Near
            };
            SizeF szeTxt;
            int nTargetX = default, nTargetY = default;

            using ( Font fnt = new Font(pn.m_sFontName, pn.m_nFontSize) )
            {
                szeTxt = g.MeasureString(sMultilinedTextStamp, fnt);

                object horPosition = pn.m_nHorPosition;
                // The position fields are compared as objects against Position values; a value
                // matching no branch leaves that coordinate at 0, the page origin rather than
                // outRect's edge. With outRect.Left 100, width 600 and text 200 wide, left gives
                // 100, center 300 and right 500.
                if ( Operators.ConditionalCompareObjectEqual(horPosition, Position.left, false) )
                {
                    nTargetX = checked((int)Math.Round((double)outRect.Left));
                }
                else if ( Operators.ConditionalCompareObjectEqual(horPosition, Position.center, false) )
                {
                    nTargetX = checked((int)Math.Round(outRect.Left + ((outRect.Width - szeTxt.Width) / 2f)));
                }
                else if ( Operators.ConditionalCompareObjectEqual(horPosition, Position.right, false) )
                {
                    nTargetX = checked((int)Math.Round(outRect.Left + (outRect.Width - szeTxt.Width)));
                }

                object vertPosition = pn.m_nVertPosition;
                if ( Operators.ConditionalCompareObjectEqual(vertPosition, Position.top, false) )
                {
                    nTargetY = checked((int)Math.Round((double)outRect.Top));
                }
                else if ( Operators.ConditionalCompareObjectEqual(vertPosition, Position.center, false) )
                {
                    nTargetY = checked((int)Math.Round(outRect.Top + ((outRect.Height - szeTxt.Height) / 2f)));
                }
                else if ( Operators.ConditionalCompareObjectEqual(vertPosition, Position.bottom, false) )
                {
                    nTargetY = checked((int)Math.Round(outRect.Top + (outRect.Height - szeTxt.Height)));
                }

                CUtilites.DrawPrinterString(g, sMultilinedTextStamp, fnt, (Brush)pn.m_FontBrush, new PointF(nTargetX, nTargetY), sf);
            }
        }


        // ############################# DrawCutMarks ####################################
        public static void DrawCutMarks(Graphics g, Pen p, RectangleF outRect)
        {
            // Two marks per corner of outRect, each 21 units long and starting 9 units outside it.
            // The horizontal ones continue the top and bottom edges outward to the left and right,
            // and the vertical ones continue the left and right edges up and down, so no mark
            // touches the rectangle. Units follow g.PageUnit.
            g.DrawLine(p, outRect.X - 9 - 21f, outRect.Y, outRect.X - 9, outRect.Y);
            g.DrawLine(p, outRect.X - 9 - 21f, outRect.Y + outRect.Height, outRect.X - 9, outRect.Y + outRect.Height);
            g.DrawLine(p, outRect.X + outRect.Width + 9 + 21f, outRect.Y, outRect.X + outRect.Width + 9, outRect.Y);
            g.DrawLine(p, outRect.X + outRect.Width + 9 + 21f, outRect.Y + outRect.Height, outRect.X + outRect.Width + 9, outRect.Y + outRect.Height);
            g.DrawLine(p, outRect.X, outRect.Y - 9 - 21f, outRect.X, outRect.Y - 9);
            g.DrawLine(p, outRect.X, outRect.Y + outRect.Height + 9 + 21f, outRect.X, outRect.Y + outRect.Height + 9);
            g.DrawLine(p, outRect.X + outRect.Width, outRect.Y - 9 - 21f, outRect.X + outRect.Width, outRect.Y - 9);
            g.DrawLine(p, outRect.X + outRect.Width, outRect.Y + outRect.Height + 9 + 21f, outRect.X + outRect.Width, outRect.Y + outRect.Height + 9);
        }


        // ############################# PrintPage ####################################

        public void PrintPage(object sender, PrintPageEventArgs ev)
        {
            // PrintDocument raises this once per page; the page drawn is the item at
            // m_nActualItemPos, which the end of this method advances. A missing item logs and
            // cancels the whole job.
            CRenderedPageData rpd = m_listOfRenderedPages.GetItem(m_listOfRenderedPages.m_nActualItemPos);
            if ( Information.IsNothing(rpd) )
            {
                string sMsg = "PrintPage() failed, because rpd = Nothing";
                m_Data.ErrorMsgToLog(ref sMsg);
                ev.Cancel = true;
                return;
            }

            bool bPageWasLoaded = false;
            Graphics g = ev.Graphics;
            g.PageUnit = GraphicsUnit.Display;  // Ensure we draw in pixels

            Matrix oldMatrix = default;
            // The page's own transform is applied on top of the current one, then disposed and
            // cleared on the item so it is used once; oldMatrix restores the previous transform at
            // the end.
            if ( Information.IsNothing(rpd.m_Transform) == false )
            {
                oldMatrix = g.Transform;
                g.MultiplyTransform(rpd.m_Transform);
                rpd.m_Transform.Dispose();
                rpd.m_Transform = null;
            }

            // Clipping keeps the image inside m_outRect; it is reset below before the cut marks
            // are drawn, because those lie outside the rectangle.
            g.SetClip(rpd.m_outRect);

            // dynamic because CMetaFileObject and CBitmapObject are used through the same GetImage
            // and Dispose calls, bound at run time. Formats other than EMF and PNG leave it null,
            // so nothing is drawn and the page is not counted, though the list still advances.
            dynamic gdiPage = default;
            try
            {
                if ( Information.IsNothing(rpd.m_sPagePath) == false )
                {
                    switch ( rpd.m_nFileFmt )
                    {
                        case FileFormat.EMF:
                            {
                                gdiPage = new CMetaFileObject(rpd.m_sPagePath);
                                break;
                            }

                        case FileFormat.PNG:
                            {
                                gdiPage = new CBitmapObject(rpd.m_sPagePath);
                                break;
                            }
                    }

                    if ( !Information.IsNothing(gdiPage) )
                    {
                        var imgCurr = gdiPage.GetImage();
                        if ( !Information.IsNothing(imgCurr) )
                        {
                            g.DrawImage((Image)imgCurr, rpd.m_outRect);
                            bPageWasLoaded = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Load and draw errors are logged, not rethrown, so one bad page does not stop the
                // job.
                string sMsg = "PrintPage() error: 'g.DrawImage(gdiPage.GetImage(), theRect)' failed on '" + CFileTools2.GetFileNameExt(ref rpd.m_sPagePath) + "' Exception message: " + ex.Message;
                m_Data.ErrorMsgToLog(ref sMsg);
            }

            try
            {
                // Disposed in its own try, so a dispose failure is logged separately and the clip
                // and transform are still restored.
                if ( !Information.IsNothing(gdiPage) )
                {
                    gdiPage.Dispose();
                    gdiPage = null;
                }
            }
            catch (Exception ex)
            {
                string sMsg = "PrintPage() error: 'gdiPage.Dispose()' failed on '" + CFileTools2.GetFileNameExt(ref rpd.m_sPagePath) + "' Exception message: " + ex.Message;
                m_Data.ErrorMsgToLog(ref sMsg);
            }

            g.ResetClip();

            // The frame, the cut marks and the count only follow a page that was actually drawn.
            if ( bPageWasLoaded )
            {
                try
                {
                    if ( Conversions.ToBoolean(m_Data.m_cmdSet.m_bDisplayPrintArea) )
                    {
                        g.DrawRectangle(new Pen(Color.Red), rpd.m_outRect.X, rpd.m_outRect.Y, rpd.m_outRect.Width, rpd.m_outRect.Height);
                    }

                    if ( m_Data.m_cmdSet.m_bPrintCutMarks )
                    {
                        DrawCutMarks(g, new Pen(Color.Black), rpd.m_outRect);
                    }

                    // Each drawn page counts once per copy; with 3 pages and 2 copies DoWork
                    // returns 6.
                    m_nProcessedPagesCounter += m_Data.m_cmdSet.m_nCopiesToPrint;
                }
                catch (Exception ex)
                {
                    string sMsg = "PrintPage() error: 'AddPageNumber()' or 'g.DrawRectangle()' failed on '" + CFileTools2.GetFileNameExt(ref rpd.m_sPagePath) + "' Exception message: " + ex.Message;
                    m_Data.ErrorMsgToLog(ref sMsg);
                }
            }

            if ( !Information.IsNothing(oldMatrix) )
            {
                g.Transform = oldMatrix;
                oldMatrix.Dispose();
                oldMatrix = null;
            }

            // Advances to the next item while one remains; with 3 items the calls draw positions
            // 0, 1 and 2, and the third sets HasMorePages false to end the job.
            if ( m_listOfRenderedPages.m_nActualItemPos < checked(m_listOfRenderedPages.GetItemsCount() - 1) )
            {
                m_listOfRenderedPages.m_nActualItemPos = checked(m_listOfRenderedPages.m_nActualItemPos + 1);
                ev.HasMorePages = true;
            }
            else
            {
                ev.HasMorePages = false;
            }
        }


        // ############################# DoWork ####################################
        public int DoWork(ref CABCListItem abcItem, ref CListOfPages listOfPages)
        {
            // Configures the shared PrintDocument, renders the pages, prints them through
            // PrintPage and returns m_nProcessedPagesCounter. A print exception or an empty render
            // result logs an error and makes it return 0.
            string sMsg = "CGDIPrint::DoWork() entry point";
            m_Data.SpannedMsgToLog(ref sMsg);

            PrintDocument pd = m_Data.m_hlpVars.m_PD;
            string sOldPrinterName = m_Data.m_hlpVars.m_sOldPrinterName;

            // StandardPrintController prints without the progress dialog that PrintDocument shows
            // by default.
            pd.PrintController = new StandardPrintController();
            pd.DocumentName = CFileTools2.GetFileNameExt(ref abcItem.m_sLoadedFilePath);
            // The checked cast throws OverflowException for a copy count above short.MaxValue.
            pd.PrinterSettings.Copies = checked((short)m_Data.m_cmdSet.m_nCopiesToPrint);
            pd.PrinterSettings.Collate = m_Data.m_cmdSet.m_bCollatePrintedCopies;

            // -1 keeps the printer's current paper size. Otherwise the first size whose RawKind
            // equals the ID is used, and an ID the printer lacks also leaves the size unchanged.
            if ( m_Data.m_cmdSet.m_nPaperSizeID != -1 )
            {
                foreach ( PaperSize szPaper in pd.PrinterSettings.PaperSizes )
                {
                    if ( szPaper.RawKind == m_Data.m_cmdSet.m_nPaperSizeID )
                    {
                        pd.DefaultPageSettings.PaperSize = szPaper;
                        break;
                    }
                }
            }

            // Only the two listed orientations change Landscape; any other value keeps the current
            // setting.
            switch ( m_Data.m_cmdSet.m_nPageOrientation )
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

            // Duplex is set only on printers that report duplex support; the integer mode is cast
            // straight to the Duplex enum.
            if ( pd.PrinterSettings.CanDuplex )
            {
                pd.PrinterSettings.Duplex = (Duplex)m_Data.m_cmdSet.m_nDuplexMode;
            }

            // The paper source gets restored to default after the first print in a batch.
            // Before a print job is sent, the desired paper source is restored here.
            m_Data.m_hlpVars.SetPageSource(m_Data.m_cmdSet.m_nPaperSourceTray, abcItem.m_PapSize);

            // Paper size and orientation are set before the page geometry is captured, so
            // rendering uses the sizes the job will print with; the settings object goes back
            // through ref into DefaultPageSettings.
            PageSettings pageSettings = pd.DefaultPageSettings;
            m_renderingPageSettings = new CRenderingPageSettings(ref pageSettings);
            pd.DefaultPageSettings = pageSettings;

            // The delegate is kept so the same one can be detached after printing; pd is shared
            // through m_hlpVars, and leaving the handler attached would let it run again for later
            // jobs printed with the same document.
            var ppeh = new PrintPageEventHandler(PrintPage);
            pd.PrintPage += ppeh;

            CMTProcessing mtProcessing = new CMTProcessing(ref m_Data, ref m_renderingPageSettings);
            // Rendering has finished when this returns, so PrintPage only loads the files named in
            // the list.
            m_listOfRenderedPages = mtProcessing.CallMTProcessing<CGDIRenderingWorker>(ref abcItem, ref listOfPages);

            if ( m_listOfRenderedPages.GetItemsCount() > 0 )
            {
                try
                {
                    pd.Print();
                }  // it will call 'PrintPage()' - the event procedure for each page to be printed)
                catch (Exception ex)
                {
                    sMsg = "DoWork() error: document processing in '" + abcItem.m_sSrcFilePath + "'. Exception message: " + ex.Message;
                    m_Data.ErrorMsgToLog(ref sMsg);
                    // A failed print discards the pages already counted, so the call reports 0.
                    m_nProcessedPagesCounter = 0;
                }
            }
            else
            {
                sMsg = "DoWork() error: CallMTProcessing() failed for '" + abcItem.m_sSrcFilePath + "'";
                m_Data.ErrorMsgToLog(ref sMsg);
                m_nProcessedPagesCounter = 0;
            }

            pd.PrintPage -= ppeh;

            // Makes sOldPrinterName, read from m_hlpVars at the start, the default printer again,
            // after success and failure alike.
            CUtilites.SetDefaultPrinter(sOldPrinterName);

            return m_nProcessedPagesCounter;
        }

    }
}
