/*
 * Gives the export step file utilities: counting pages in TIFF and PDF files, drawing a one-page
 * fax confirmation PDF, and packing export output into a zip at a destination path.
 * CreateConfirmationPage is the entry point that looks up fax certificate details for a tracking
 * number on a given server. It hands them to BuildFaxConfirmationPage, which lays out text row by
 * row on a new Doc. The methods share no state; each works only from its arguments and the files
 * they name, and the caller owns any Doc returned.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using Trace.Common.Transactions;
using Trace.Common.Transactions.Models;
using Trace.Integration.Export.Models;
using Trace.Integration.Export.Transactions.DataAccess;
using WebAlvetor.ABCpdf12;
using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Transactions
{
    public static class FileHelper
    {
        #region Public Methods

        /// <summary>
        /// Counts frames along the page dimension, so a single-page TIFF gives 1; Image.FromFile
        /// keeps the file open until the using block disposes the image, and it throws if GDI+
        /// cannot read the format.
        /// </summary>
        public static int GetTiffPageCount(string fileName)
        {
            using (Image img = Image.FromFile(fileName))
            {
                return img.GetFrameCount(FrameDimension.Page);
            }
        }

        /// <summary>
        /// Lays out a label column right-aligned in x 50–260 and a value column left-aligned from x
        /// 280, one row per field, each row's top coordinate 50 lower than the last: Tracking
        /// Number at 1150, Date/Time Sent at 1100, Status at 1000, then five patient rows from 950
        /// to 750 when a patient is given. The Doc is returned undisposed, so the caller must
        /// dispose it.
        /// </summary>
        public static Doc BuildFaxConfirmationPage(string trackingNumber, FaxCertDetails faxCertDetails, TransferPatientInfoItem transactionPatient)
        {
            Doc confirmationDoc = new Doc();
            // A fresh Doc gets one page, the only page the sheet uses.
            confirmationDoc.AddPage();

            #region Header

            // Rect and TextStyle persist on the Doc between AddText calls, which is why every row
            // sets position, alignment, size and underline again; dropping a reset would carry the
            // previous row's settings, such as the title's underline, into the next text.
            confirmationDoc.Rect.String = "50 50 370 1200";
            confirmationDoc.TextStyle.HPos = 1; // align right
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = true;
            confirmationDoc.AddText("TRACE Fax Confirmation Sheet");
            confirmationDoc.Rect.String = "50 50 260 1150";
            confirmationDoc.TextStyle.HPos = 1; // align right
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = false;
            confirmationDoc.AddText("Tracking Number: ");
            confirmationDoc.Rect.String = "280 50 500 1150";
            confirmationDoc.TextStyle.HPos = 0; // align left
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = false;
            confirmationDoc.AddText(trackingNumber);

            confirmationDoc.Rect.String = "50 50 260 1100";
            confirmationDoc.TextStyle.HPos = 1; // align right
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = false;
            confirmationDoc.AddText("Date/Time Sent: ");
            confirmationDoc.Rect.String = "280 50 500 1100";
            confirmationDoc.TextStyle.HPos = 0; // align left
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = false;
            // DateSent's own ToString decides the printed format; a null faxCertDetails throws
            // here, after the title and tracking rows have already been added.
            confirmationDoc.AddText(faxCertDetails.DateSent.ToString());

            confirmationDoc.Rect.String = "50 50 260 1050";
            confirmationDoc.TextStyle.HPos = 1; // align right
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = false;
            confirmationDoc.AddText("Faxed To: ");
            confirmationDoc.Rect.String = "280 50 500 1050";
            confirmationDoc.TextStyle.HPos = 0; // align left
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = false;
            confirmationDoc.AddText(faxCertDetails.DestinationFaxNumber);

            confirmationDoc.Rect.String = "50 50 260 1000";
            confirmationDoc.TextStyle.HPos = 1; // align right
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = false;
            confirmationDoc.AddText("Status: ");
            confirmationDoc.Rect.String = "280 50 500 1000";
            confirmationDoc.TextStyle.HPos = 0; // align left
            confirmationDoc.TextStyle.VPos = .5; // center vertically
            confirmationDoc.FontSize = 14;
            confirmationDoc.TextStyle.Underline = false;
            confirmationDoc.AddText(faxCertDetails.TranslatedStatus);

            // Without a patient record the sheet stops after Status and holds only the title and
            // four rows.
            if (transactionPatient != null)
            {
                confirmationDoc.Rect.String = "50 50 260 950";
                confirmationDoc.TextStyle.HPos = 1; // align right
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText("Medical Record Number: ");
                confirmationDoc.Rect.String = "280 50 500 950";
                confirmationDoc.TextStyle.HPos = 0; // align left
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText(transactionPatient.MedicalRecordNumber);

                confirmationDoc.Rect.String = "50 50 260 900";
                confirmationDoc.TextStyle.HPos = 1; // align right
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText("Account #: ");
                confirmationDoc.Rect.String = "280 50 500 900";
                confirmationDoc.TextStyle.HPos = 0; // align left
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText(transactionPatient.PatientAccountNumber);

                // From here on the rect is pinned at its left-bottom corner; this setting is
                // reached only when a patient record is supplied.
                confirmationDoc.Rect.Pin = XRect.Corner.LB;
                confirmationDoc.Rect.String = "50 50 260 850";
                confirmationDoc.TextStyle.HPos = 1; // align right
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText("Patient Name: ");
                confirmationDoc.Rect.String = "280 50 500 850";
                confirmationDoc.TextStyle.HPos = 0; // align left
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText(transactionPatient.PatientName);

                confirmationDoc.Rect.String = "50 50 260 800";
                confirmationDoc.TextStyle.HPos = 1; // align right
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText("Admitted: ");
                // A null AdmitDate prints as an empty value beside its label; otherwise only the
                // short date form is shown, with no time.
                var admitDate = transactionPatient.AdmitDate == null ? string.Empty : ((DateTime)transactionPatient.AdmitDate).ToShortDateString();
                confirmationDoc.Rect.String = "280 50 500 800";
                confirmationDoc.TextStyle.HPos = 0; // align left
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText(admitDate);

                confirmationDoc.Rect.String = "50 50 260 750";
                confirmationDoc.TextStyle.HPos = 1; // align right
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText("Payer: ");
                confirmationDoc.Rect.String = "280 50 500 750";
                confirmationDoc.TextStyle.HPos = 0; // align left
                confirmationDoc.TextStyle.VPos = .5; // center vertically
                confirmationDoc.FontSize = 14;
                confirmationDoc.TextStyle.Underline = false;
                confirmationDoc.AddText(transactionPatient.InsuranceCompanyName);
            }

            #endregion

            return confirmationDoc;
        }

        public static int GetPdfPageCount(string fileName)
        {
            // Loads the whole PDF into a Doc only to read PageCount, and disposes the Doc on
            // return.
            using (var pdf = new Doc())
            {
                pdf.Read(fileName);
                return pdf.PageCount;
            }
        }

        /// <summary>
        /// Builds the whole zip in memory, with entries named by file name only, then writes it to
        /// ZipOutputFilePath. The tag file is added as a second entry only when includeTagFile is
        /// true; in that case a missing TemporaryTagFilePath makes File.ReadAllBytes throw, and no
        /// zip is written.
        /// </summary>
        public static void ZipToDestination(ExporterPaths paths, bool includeTagFile)
        {
            string outputFileName = System.IO.Path.GetFileName(paths.TemporaryOutputFilePath);
            string tagFileName = System.IO.Path.GetFileName(paths.TemporaryTagFilePath);

            using (MemoryStream compressedFileStream = new System.IO.MemoryStream())
            {
                // leaveOpen is true because disposing the archive writes the zip's closing
                // directory into the stream; the MemoryStream must stay usable for the write
                // below, which has to come after this using block ends or the zip would be
                // incomplete.
                using (System.IO.Compression.ZipArchive zipArchive = new System.IO.Compression.ZipArchive(compressedFileStream, System.IO.Compression.ZipArchiveMode.Create, true))
                {
                    // Create the data file entry inside the zip archive
                    ZipArchiveEntry zipOutputEntry = zipArchive.CreateEntry(outputFileName);
                    // The source file is read fully into memory before being copied into the
                    // entry, so a large output file is held both as raw bytes and in compressed
                    // form.
                    using (MemoryStream outputOriginalFileStream = new System.IO.MemoryStream(File.ReadAllBytes(paths.TemporaryOutputFilePath)))
                    {
                        using (Stream outputZipEntryStream = zipOutputEntry.Open())
                        {
                            outputOriginalFileStream.CopyTo(outputZipEntryStream);
                        }
                    }

                    // Create the tag file entry inside the zip archive
                    if (includeTagFile)
                    {
                        ZipArchiveEntry zipTagEntry = zipArchive.CreateEntry(tagFileName);
                        using (MemoryStream tagOriginalFileStream = new System.IO.MemoryStream(File.ReadAllBytes(paths.TemporaryTagFilePath)))
                        {
                            using (Stream tagZipEntryStream = zipTagEntry.Open())
                            {
                                tagOriginalFileStream.CopyTo(tagZipEntryStream);
                            }
                        }
                    }
                }

                // Save the compressed file to the destination location
                compressedFileStream.Seek(0, SeekOrigin.Begin);
                if (compressedFileStream.Length > 0)
                {
                    // FileMode.Create truncates an existing destination file, so a rerun replaces
                    // the previous zip.
                    using (FileStream destinationFile = new FileStream(paths.ZipOutputFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        compressedFileStream.WriteTo(destinationFile);
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Fetches fax certificate details for the tracking number from the given server and
        /// renders them. Int32.Parse throws FormatException for a non-numeric tracking number
        /// before any lookup, and it accepts surrounding spaces: " 12345" is looked up as 12345 but
        /// printed with its space, because the page shows the unparsed string.
        /// </summary>
        public static Doc CreateConfirmationPage(Server currentServer, string trackingNumber, TransferPatientInfoItem transactionPatient)
        {
            var transaction = new Transaction(currentServer);
            var faxCertDetails = transaction.GetFaxCertDetails(Int32.Parse(trackingNumber));

            return FileHelper.BuildFaxConfirmationPage(trackingNumber, faxCertDetails, transactionPatient);
        }
    }
}
