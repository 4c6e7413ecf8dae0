using Trace.Common;
using Trace.Integration.Export.Transactions;
using Trace.Integration.Export.Transactions.DataAccess;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using LandaRen.Core.Imaging;
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Data;
using WebAlvetor.ABCpdf12;
using BitMiracle.LibTiff.Classic;

namespace Trace.Integration.Export.ExportTools
{
    /// <summary>
    /// Copies the chosen frames of a multi-page TIFF into a new CCITT Group 4 TIFF, optionally
    /// preceded by a rendered fax confirmation page. Returns the number of pages written.
    /// </summary>
    public class TiffCopier
    {
        private byte[] SourceFileBytes { get; }
        private string DestinationFileName { get; }
        private string PageRange { get; set; }
        private TransferPatientInfoItem TransactionPatient { get; }

        private int[] PagesToCopy { get; set; }
        private int OriginalPageCount { get; set; }
        private int NewPageCount { get; set; }

        private bool NeedsCoverPage { get; set; }

        public TiffCopier(byte[] sourceFileBytes, string destFileName, string pageRange, TransferPatientInfoItem transactionPatient)
        {
            SourceFileBytes = sourceFileBytes;
            DestinationFileName = destFileName;
            PageRange = pageRange;
            TransactionPatient = transactionPatient;
        }

        public int CopyTiffAddFaxConfirmation(string trackingNumber, Server currentServer, bool isIncludeOutboundFaxConfirmationAndFirstPageOnly)
        {
            if (isIncludeOutboundFaxConfirmationAndFirstPageOnly)
            {
                PageRange = "1";
            }

            NeedsCoverPage = true;

            Bitmap confirmationPageBmp = GetCoverPageBmp(currentServer, trackingNumber);
            return ProcessTiff(confirmationPageBmp);
        }
        public int ProcessTiff(Bitmap coverPage = null)
        {
            if (File.Exists(DestinationFileName))
                File.Delete(DestinationFileName);

            Image[] pageImages;
            using (var tempMemoryStream = new MemoryStream(SourceFileBytes))
            using (var masterTiffImage = (Bitmap)Image.FromStream(tempMemoryStream))
            {
                OriginalPageCount = masterTiffImage.GetFrameCount(FrameDimension.Page);
                // The range is 1-based; an empty range means every frame, for example "1-3" for
                // three frames.
                PagesToCopy = NumUtil.ParsePageRange(string.IsNullOrEmpty(PageRange) ? $"1-{OriginalPageCount}" : PageRange);

                NewPageCount = PagesToCopy.Length;

                pageImages = new Image[NewPageCount];

                // Each selected frame is copied into its own image while the master stream is
                // still open, because the master image depends on that stream.
                ProcessMasterForPageBitmaps(masterTiffImage, pageImages);
            }

            // Save just the one image, no mods, as Group 4 (libgdiplus ignores CCITT4 and writes it uncompressed)
            if ((pageImages.Length == 1) && (!NeedsCoverPage))
            {
                return WriteMultiPageTiff(pageImages, coverPage);
            }

            int retVal;
            try
            {
                retVal = PrepareMultiPageTiff(pageImages, coverPage);
            }
            catch (NotImplementedException)
            {
                // libgdiplus (Mono) writes no multi-frame TIFF: SaveAdd is not implemented there.
                retVal = WriteMultiPageTiff(pageImages, coverPage);
            }

            // Cleanup
            foreach (var pageImage in pageImages)
            {
                pageImage.Dispose();
            }

            coverPage?.Dispose();

            return retVal;
        }

        private void ProcessMasterForPageBitmaps(Bitmap masterTiffImage, Image[] pageImages)
        {
            for (var i = 0; i < NewPageCount; i++)
            {
                // SelectActiveFrame is 0-based, so page 1 of the range selects frame 0.
                masterTiffImage.SelectActiveFrame(FrameDimension.Page, PagesToCopy[i] - 1);

                // The stream is not disposed here: GDI+ needs it open for the lifetime of the page
                // image made from it, which is disposed after it is written.
                var tempMemoryStream = new MemoryStream();

                // The frame travels as PNG and is read from the start: libgdiplus (Mono) cannot
                // read back a TIFF it wrote to a stream, and reads from the current position.
                masterTiffImage.Save(tempMemoryStream, ImageFormat.Png);
                tempMemoryStream.Position = 0;
                pageImages[i] = Image.FromStream(tempMemoryStream);
                // PNG does not carry the frame's resolution back, so it is set from the frame.
                ((Bitmap)pageImages[i]).SetResolution(masterTiffImage.HorizontalResolution, masterTiffImage.VerticalResolution);
            }
        }

        /// <summary>
        /// GDI+ multi-frame TIFF writing requires a first Save with MultiFrame, then SaveAdd for
        /// each further frame, then a Flush; changing this order produces an incomplete file.
        /// </summary>
        private int PrepareMultiPageTiff(Image[] pageImages, Bitmap coverPage)
        {
            var myImageCodecInfo = ImageCodecInfo.GetImageEncoders().Where(item => item.MimeType == "image/tiff").First();

            var myEncoderParameters = new EncoderParameters(2)
            {
                Param =
                {
                    [0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long) EncoderValue.CompressionCCITT4),
                    [1] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long) EncoderValue.MultiFrame)
                }
            };

            // You have to start with the first page
            var firstPageInSeries = pageImages[0];
            var totalPages = pageImages.Length;
            // Without a cover page, pageImages[0] is already written by the first Save, so the
            // loop begins at index 1. With a cover, the cover is written first and every page
            // image is added from index 0.
            var stepsMade = 1;
            if (NeedsCoverPage)
            {
                firstPageInSeries = coverPage;
                stepsMade = 0;
                // The returned count includes the cover page: 3 copied pages plus a cover returns
                // 4.
                totalPages++;
            }

            firstPageInSeries.Save(DestinationFileName, myImageCodecInfo, myEncoderParameters);

            // For the remaining pages, save them to the same file
            for (; stepsMade < pageImages.Length; stepsMade++)
            {
                var addPageEncoderParameters = new EncoderParameters(2)
                {
                    Param =
                    {
                        [0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long) EncoderValue.CompressionCCITT4),
                        [1] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long) EncoderValue.FrameDimensionPage)
                    }
                };
                firstPageInSeries.SaveAdd(pageImages[stepsMade], addPageEncoderParameters);
                pageImages[stepsMade].Dispose();
            }

            var encoderParamsFlush = new EncoderParameters(1)
            {
                Param = { [0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long) EncoderValue.Flush) }
            };

            firstPageInSeries.SaveAdd(encoderParamsFlush);

            // Disposes either the cover page or pageImages[0]. ProcessTiff later disposes the page
            // images and the cover page again.
            firstPageInSeries.Dispose();

            return totalPages;
        }

        /// <summary>
        /// Writes the cover page, when there is one, and every page image as black and white CCITT
        /// Group 4 pages of one TIFF, each at its own resolution. Returns the number of pages written.
        /// </summary>
        private int WriteMultiPageTiff(Image[] pageImages, Bitmap coverPage)
        {
            var pages = NeedsCoverPage ? new Image[] { coverPage }.Concat(pageImages).ToArray() : pageImages;

            using (var tiff = Tiff.Open(DestinationFileName, "w"))
            {
                for (var page = 0; page < pages.Length; page++)
                {
                    using (var bitmap = new Bitmap(pages[page]))
                    {
                        PdfDocument.WriteGroup4Page(tiff, bitmap, page, pages.Length,
                            pages[page].HorizontalResolution, pages[page].VerticalResolution);
                    }
                }
            }

            return pages.Length;
        }

        private Bitmap GetCoverPageBmp(Server currentServer, string trackingNumber)
        {
            using (var confirmationPage = FileHelper.CreateConfirmationPage(currentServer, trackingNumber, TransactionPatient))
            {
                // The cover page is rendered at 100 DPI, matching the zoomed PDF pages, using the
                // crop box of page 1.
                confirmationPage.Rendering.DotsPerInch = 100;
                confirmationPage.PageNumber = 1;

                confirmationPage.Rect.String = confirmationPage.CropBox.String;

                confirmationPage.Rendering.AntiAliasText = true;
                confirmationPage.Rendering.AntiAliasImages = true;

                confirmationPage.Rendering.DefaultHalftone = "ErrorDiffusion";

                return confirmationPage.Rendering.GetBitmap();
            }
        }
    }
}
