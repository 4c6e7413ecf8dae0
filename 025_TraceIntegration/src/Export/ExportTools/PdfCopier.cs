/*
 * Builds a new PDF from chosen pages of a source PDF held in memory, writes it to a destination
 * path and returns its page count. ProcessPdf first stamps any form fields into page content. It
 * then copies each page in the range, either as page content or, when the configured zoom is not
 * 100, as a rendered bitmap scaled onto the page. It adds a one-character text layer and an
 * optional patient footer, and flattens each page. CopyPdfAddFaxConfirmation sets the cover-page
 * state first, so the confirmation page becomes page 1 and document info is written afterwards.
 */
using Trace.Common;
using Trace.Integration.Export.Transactions;
using Trace.Integration.Export.Transactions.DataAccess;
using WebAlvetor.ABCpdf12;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using System;
using System.Drawing;
using System.IO;

namespace Trace.Integration.Export.ExportTools
{
    public class PdfCopier
    {
        /// <summary>
        /// Zoomed pages are laid out against these dimensions, not against the source page's own
        /// size.
        /// </summary>
        private const int PdfHeight = 782;
        private const int PdfWidth = 612;

        private IExportConfiguration Config { get; }
        private string DestinationFileName { get; }
        private string Footer { get; set; }
        private bool NeedsCoverPage { get; set; }
        private bool NeedsFooter { get; }
        private bool NeedsZoom { get; }
        private string PageRange { get; set; }
        private int[] PagesToCopy { get; set; }
        private byte[] SourceFileBytes { get; }
        private TransferPatientInfoItem TransactionPatient { get; }
        /// <summary>
        /// With PdfZoomPercent 90, ZoomedHeight is (int)(0.9 * 782) = 703 and ZoomedWidth is
        /// (int)(0.9 * 612) = 550, truncated rather than rounded.
        /// </summary>
        private int ZoomedHeight => (int)((Config.PdfZoomPercent / 100d) * PdfHeight);
        private int ZoomedWidth => (int)((Config.PdfZoomPercent / 100d) * PdfWidth);

        public PdfCopier(IExportConfiguration config, byte[] sourceFileBytes, string destFileName, string pageRange
            , TransferPatientInfoItem transactionPatient)
        {
            Config = config;

            SourceFileBytes = sourceFileBytes;
            DestinationFileName = destFileName;
            PageRange = pageRange;
            TransactionPatient = transactionPatient;

            NeedsZoom = Config.PdfZoomPercent != 100;
            // A footer needs both a non-blank format and patient data to fill it, so without
            // patient data no footer is drawn even when a format is configured.
            NeedsFooter = !string.IsNullOrWhiteSpace(Config.CustomFooterFormat) && TransactionPatient != null;
        }

        /// <summary>
        /// Forcing the range to "1" keeps only the source's first page. The range and the cover
        /// flag are stored on the instance, where ProcessPdf reads them.
        /// </summary>
        public int CopyPdfAddFaxConfirmation(string trackingNumber, Server currentServer, bool isIncludeOutboundFaxConfirmationAndFirstPageOnly)
        {
            if (isIncludeOutboundFaxConfirmationAndFirstPageOnly)
            {
                PageRange = "1";
            }

            NeedsCoverPage = true;

            Doc coverPageDoc = FileHelper.CreateConfirmationPage(currentServer, trackingNumber, TransactionPatient);
            return ProcessPdf(coverPageDoc);
        }

        public int ProcessPdf(Doc coverPageDoc = null)
        {
            // Any existing file at the destination is removed before the new one is built.
            if (File.Exists(DestinationFileName))
                File.Delete(DestinationFileName);

            if (NeedsFooter)
                Footer = DefineFooter(TransactionPatient, Config.CustomFooterFormat);

            using (var sourceFileDoc = new Doc())
            using (var destinationFileDoc = new Doc())
            {
                sourceFileDoc.Read(SourceFileBytes);

                // Stamping writes the form fields' appearances into page content, so filled-in
                // values survive when pages are drawn or rendered into the new document.
                if (sourceFileDoc.Form != null)
                {
                    sourceFileDoc.Form.GenerateAppearances = true;
                    sourceFileDoc.Form.NeedAppearances = false;
                    sourceFileDoc.Form.Stamp();
                }

                // An empty range means every page, so a 5-page source gives "1-5".
                var pageRange = !string.IsNullOrEmpty(PageRange) ? PageRange : $"1-{sourceFileDoc.PageCount}";
                PagesToCopy = NumUtil.ParsePageRange(pageRange);

                var newPageCounter = 1;

                // With a cover page, the copied pages start at destination page 2.
                if (NeedsCoverPage)
                {
                    CoverSheetPreProcess(destinationFileDoc, coverPageDoc);
                    newPageCounter++;
                }

                foreach (var oldPageNumber in PagesToCopy)
                {
                    ProcessPage(newPageCounter, oldPageNumber, sourceFileDoc, destinationFileDoc);
                    newPageCounter++;
                }

                if (NeedsCoverPage)
                    CoverSheetPostProcess(destinationFileDoc);

                SaveFinalToDestination(destinationFileDoc);

                // The count includes the cover page when one was added.
                return destinationFileDoc.PageCount;
            }
        }

        /// <summary>
        /// Fills each placeholder with patient data, and a missing admit date becomes an empty
        /// string. {PAGE} is left in place here and filled per page by AddFooter.
        /// </summary>
        private static string DefineFooter(TransferPatientInfoItem transactionPatient, string customFooterFormat)
        {
            return customFooterFormat
                .Replace("{NAME}", transactionPatient.PatientName)
                .Replace("{VISIT}", transactionPatient.PatientAccountNumber)
                .Replace("{MRN}", transactionPatient.MedicalRecordNumber)
                .Replace("{ADMITDATE}", transactionPatient.AdmitDate.HasValue
                            ? transactionPatient.AdmitDate.Value.ToString("MM/dd/yyyy")
                            : string.Empty);
        }

        private void AddFooter(int pageNumber, Doc destinationFileDoc)
        {
            // Numbering counts only copied pages: with a cover page, destination page 2 of a
            // 3-page copy shows "1 of 3".
            if (NeedsCoverPage)
                pageNumber--;

            var footerText = Footer.Replace("{PAGE}", ($"{pageNumber} of {PagesToCopy.Length}"));

            destinationFileDoc.Rect.String = "20 20 592 32";
            destinationFileDoc.TextStyle.HPos = 0.5;
            destinationFileDoc.TextStyle.VPos = 1;
            destinationFileDoc.FontSize = 10;

            // A white rectangle is filled first so the footer text does not sit over whatever page
            // content lies in that strip.
            destinationFileDoc.Color.String = "255 255 255";
            destinationFileDoc.FillRect();
            destinationFileDoc.Color.String = "0 0 0";
            destinationFileDoc.AddTextStyled(footerText);
        }

        // Problem with Abc PDF 12... if you don't have a visible text layer, when flattened it doesn't perserve the ability to copy text out
        private void AddTextLayer(Doc destinationFileDoc)
        {
            destinationFileDoc.Rect.String = "100 50 500 150";
            destinationFileDoc.TextStyle.HPos = 1;
            destinationFileDoc.TextStyle.VPos = 0.5;
            destinationFileDoc.FontSize = 10;
            destinationFileDoc.AddText(".");
        }

        private void CoverSheetPostProcess(Doc destinationFileDoc)
        {
            // Creates an empty dictionary object, points the document's Info entry at it and fills
            // its metadata fields; CreationDate uses the form D:yyyyMMdd.
            var theID = destinationFileDoc.AddObject("<< >>");
            destinationFileDoc.SetInfo(-1, "/Info:Ref", theID.ToString());
            destinationFileDoc.SetInfo(theID, "/Title:Text", "");
            destinationFileDoc.SetInfo(theID, "/Author:Text", "Fentelix Medical");
            destinationFileDoc.SetInfo(theID, "/Subject:Text", "");
            destinationFileDoc.SetInfo(theID, "/Creator:Text", "Fentelix Medical");
            destinationFileDoc.SetInfo(theID, "/CreationDate:Text", String.Format("D:{0:yyyyMMdd}", DateTime.Today));
        }

        private void CoverSheetPreProcess(Doc destinationFileDoc, Doc coverPageDoc)
        {
            // The cover's first page is drawn onto destination page 1, and the drawing rectangle
            // is then reset to the full page.
            destinationFileDoc.AddPage();
            destinationFileDoc.PageNumber = 1;
            destinationFileDoc.AddImageDoc(coverPageDoc, 1, null);
            destinationFileDoc.Rect.String = destinationFileDoc.MediaBox.String;
        }

        // ABCPdfRendering doesn't work great in Web environment -- scattered random problems and no fixes available
        // as a web workaround, create a new Doc with setting of PageHeight = 782, and PageWidth = 612, then add renderered image to this new doc
        // use rect setting 'Draw Rectangle'
        // also not supporting landscape ... but only scan for landscape is potentially page 1 of fax, not significant
        private void ProcessPage(int newPageNumber, int oldPageNumber, Doc sourceFileDoc, Doc destinationFileDoc)
        {
            sourceFileDoc.PageNumber = oldPageNumber; // set current page in source doc
            // The source page's box is captured before any rectangle changes, because it sizes the
            // destination page and restores the rectangle after the footer.
            var originalSourceRect = sourceFileDoc.MediaBox.String;

            destinationFileDoc.AddPage(); // add new page at destination
            destinationFileDoc.PageNumber = newPageNumber; // set current page in dest doc

            if (!NeedsZoom)
            {
                // The destination page takes the source page's size, and the page is drawn over all of it.
                destinationFileDoc.MediaBox.String = destinationFileDoc.Rect.String = originalSourceRect;
                destinationFileDoc.AddImageDoc(sourceFileDoc, oldPageNumber, null);
            }
            else
            {
                ZoomPageAndAddToDest(originalSourceRect, sourceFileDoc, destinationFileDoc);
            }

            AddTextLayer(destinationFileDoc);

            if (NeedsFooter)
            {
                AddFooter(newPageNumber, destinationFileDoc);
            }

            destinationFileDoc.Rect.String = originalSourceRect;

            if (!NeedsZoom)
                destinationFileDoc.SetInfo(destinationFileDoc.Page, "/Rotate:Num", sourceFileDoc.GetInfo(sourceFileDoc.Page, "/Rotate:Num"));

            // Each page is flattened as soon as it is built, before the next page is added.
            destinationFileDoc.Flatten();
        }

        /// <summary>
        /// Rasterizes the source page at 100 DPI with anti-aliasing and places it horizontally
        /// centred at the top of the page. At 90%, the margin is (612 - 550) / 2 = 31, so the image
        /// rectangle runs left 31, right 581, bottom 782 - 703 = 79 and top 782.
        /// </summary>
        private void ZoomPageAndAddToDest(string originalRect, Doc sourceFileDoc, Doc destinationFileDoc)
        {
            destinationFileDoc.MediaBox.String = originalRect;

            var leftRightMargin = (PdfWidth - ZoomedWidth) / 2;
            destinationFileDoc.Rect.Left = PdfWidth - ZoomedWidth - leftRightMargin;
            destinationFileDoc.Rect.Bottom = PdfHeight - ZoomedHeight;
            destinationFileDoc.Rect.Top = PdfHeight;
            destinationFileDoc.Rect.Right = PdfWidth - leftRightMargin;

            sourceFileDoc.Rendering.DotsPerInch = 100;

            sourceFileDoc.Rendering.AntiAliasText = true;
            sourceFileDoc.Rendering.AntiAliasImages = true;
            sourceFileDoc.Rendering.DefaultHalftone = "ErrorDiffusion";

            sourceFileDoc.Rect.String = sourceFileDoc.CropBox.String;

            using (var temp = new MemoryStream())
            {
                // The name only selects PNG output; the image goes to the memory stream, not to
                // disk.
                sourceFileDoc.Rendering.Save("render.png", temp);
                var bitmap = (Bitmap)Image.FromStream(temp);

                destinationFileDoc.AddImageBitmap(bitmap, false);
            }
        }

        /// <summary>
        /// Public, so a caller can save an already built document to this copier's destination
        /// path.
        /// </summary>
        public void SaveFinalToDestination(Doc destinationFileDoc)
        {
            destinationFileDoc.Save(DestinationFileName);
        }
    }
}
