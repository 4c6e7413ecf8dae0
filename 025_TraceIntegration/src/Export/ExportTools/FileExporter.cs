/*
 * Exports one queued transaction's document to an output folder in two phases that share a
 * PreProcessResults object. PreProcessAndVerifyExport loads patient data and a page range in
 * indexed mode, resolves file names and paths, and finds the media item; ProcessExport returns
 * false if no media item is found. Export then writes the document (PDF, TIFF or raw audio bytes)
 * and, if enabled, an XSLT-transformed tag file. For zip exports both are staged in the temporary
 * folder, zipped into the output folder and the staged copies deleted. Finally the file may be
 * sent by FTP, the queue entry gets its final status, and a fax may be marked done.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Trace.Common.Media;
using Trace.Integration.Export.Admin.Profiles;
using Trace.Integration.Export.Models;
using Trace.Integration.Export.Transactions;
using Trace.Integration.Export.Transactions.DataAccess;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Imaging;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.ExportTools
{
    public class FileExporter
    {
        #region Init/Properties

        private ExportSettings BasicSettings { get; }
        /// <summary>
        /// True for Pdf and ZipPdf; selects the pdf media lookup and the PDF copier instead of the
        /// TIFF path.
        /// </summary>
        private bool ExportIsPdf { get; }
        /// <summary>
        /// True for ZipPdf and ZipTiff; sends the document and tag file to the temporary folder and
        /// adds the zip and cleanup steps in FinalizeExport.
        /// </summary>
        private bool ExportIsZip { get; }
        private IExportConfiguration Config { get; }


        public FileExporter(ExportSettings settings, IExportConfiguration config)
        {
            BasicSettings = settings;
            ExportIsPdf = settings.ExportFileType == ExportFileTypeEnum.Pdf ||
                          settings.ExportFileType == ExportFileTypeEnum.ZipPdf;
            ExportIsZip = settings.ExportFileType == ExportFileTypeEnum.ZipPdf ||
                          settings.ExportFileType == ExportFileTypeEnum.ZipTiff;
            Config = config;
        }
        #endregion


        /// <summary>
        /// Returns false only when no media item is found; exceptions thrown while exporting are
        /// not caught here and propagate to the caller.
        /// </summary>
        public bool ProcessExport(ExportData data)
        {
            var preProcessResults = PreProcessAndVerifyExport(data);

            if (!preProcessResults.Success)
            {
                return false;
            }
            Export(data, preProcessResults);
            return true;
        }

        private PreProcessResults PreProcessAndVerifyExport(ExportData data)
        {
            var retVal = new PreProcessResults();

            // Outside indexed mode PageRange and TransactionPatient stay null, and GetFileNames
            // then uses only the image pattern and the tracking number.
            if (BasicSettings.IsIndexedMode)
            {
                var traceData = new TraceData(BasicSettings.CurrentServer);

                // Audio exports skip the page range lookup, so PageRange stays null for them.
                if (!data.IsAudioExport) { 
                    // A patient number that cannot be converted is passed as -1 here, while
                    // GetPatientData converts it without a default.
                    retVal.PageRange = traceData.GetPatientPages(Change.ToInt(data.TrackingNumber), Change.ToInt(data.PatientNumber, -1));
                    Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(PreProcessAndVerifyExport)}", $"Item pageRange set to [{retVal.PageRange}]; TrackNo {data.TrackingNumber}", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Information);
                }
                retVal.TransactionPatient = GetPatientData(data);
            }

            // Must run after GetPatientData, because indexed mode reads the account number and MRN
            // from TransactionPatient.
            var (exportFileNameRoot, tagFileName) = GetFileNames(data, retVal);
            Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(PreProcessAndVerifyExport)}", $"Item TagFileName resolved to '[{tagFileName}]', Item exportFileNameRoot resolved to [{exportFileNameRoot}]; TrackNo {data.TrackingNumber}", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Information);

            var mediaItem = GetExportMediaItem(data);
            
            if (mediaItem == null)
            {
                Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(PreProcessAndVerifyExport)}", $"Could not find file for tracking number {data.TrackingNumber}. Audio File?: [{data.IsAudioExport}]", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Error);
                // A fresh result is returned, so the page range and patient data gathered above
                // are dropped with it.
                return new PreProcessResults { Success = false };
            }

            var paths = GetFilePaths(exportFileNameRoot, tagFileName, mediaItem);

            retVal.Paths = paths;
            retVal.Success = true;
            retVal.TransactionMediaItem = mediaItem;
            return retVal;
        }

        private void Export(ExportData data, PreProcessResults gatheredData)
        {
            Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(Export)}", $"Processing On Created Transaction; TrackNo {data.TrackingNumber}", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Information);

            // Zip exports write into the temporary folder so FinalizeExport can zip from there;
            // other exports write straight to the output folder.
            var documentOutputPath = ExportIsZip ? gatheredData.Paths.TemporaryOutputFilePath : gatheredData.Paths.StandardOutputFilePath;
            var tagFileOutputPath = ExportIsZip ? gatheredData.Paths.TemporaryTagFilePath : gatheredData.Paths.StandardTagFilePath;

            // The page count is null for audio exports; it goes into the tag file and the queue
            // update.
            var pageCount = PrepareDocForExport(documentOutputPath, data.TrackingNumber, gatheredData, data.IsAudioExport);

            if (BasicSettings.IncludeTagFile)
            {
                CreateTagFile(data.TransferQueueId, tagFileOutputPath, documentOutputPath, pageCount, gatheredData);
            }

            // Runs after the tag file is written so the zip can include it.
            FinalizeExport(gatheredData.Paths);
            SetQueueStatusToFinalState(data.TransferQueueId, pageCount);
            // Only transactions of type "FCI" are marked done, and only when the flag is set.
            if (data.MarkFaxInDoneAfterExport && data.TranType == "FCI")
            {
                MarkFaxComplete(Change.ToInt(data.TrackingNumber));
            }
        }

        /// <summary>
        /// Zipping has to come before CleanupTempFiles because the zip is built from the staged
        /// files. The FTP upload sends one file: the zip for zip exports, otherwise the output
        /// document alone, so a separate tag file is not uploaded.
        /// </summary>
        private void FinalizeExport(ExporterPaths paths)
        {
            var resultFilePath = paths.StandardOutputFilePath;

            if (ExportIsZip)
            {
                FileHelper.ZipToDestination(paths, BasicSettings.IncludeTagFile);

                Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(FinalizeExport)}", $"Item Second step of ZipPdf conversion the PDF zipped to [{paths.ZipOutputFilePath}]", null, TraceEventType.Information);
                resultFilePath = paths.ZipOutputFilePath;
                CleanupTempFiles(paths);
            }

            if (BasicSettings.TransferMethod == TransferMethodEnum.Ftp)
            {
                HandleFtpExport(resultFilePath);
            }
        }

        private TransferPatientInfoItem GetPatientData(ExportData data)
        {
            var patient = new Patient(BasicSettings.CurrentServer, Config);

            return patient.GetData(Change.ToInt(data.TrackingNumber), Change.ToInt(data.PatientNumber), BasicSettings.DocTypeId, BasicSettings.FieldType);
        }

        /// <summary>
        /// XML-only output uses one GUID for both names, with ".xml" on the tag. Outside indexed
        /// mode only the image pattern is resolved and the tag name is empty. In indexed mode both
        /// patterns get the account and MRN plus "_" and the patient number: tag pattern
        /// "$ACCT$.xml" with account 123 and patient 2 gives "123_2.xml", and image pattern
        /// "$TRACKNO$" with tracking 55 gives root "55_2".
        /// </summary>
        private (string imageFileNameRoot, string tagFileName) GetFileNames(ExportData data, PreProcessResults gatheredData)
        {
            if (Config.IsOutputXmlFileOnly)
            {
                var randomFileName = Guid.NewGuid().ToString();
                return (randomFileName, randomFileName + ".xml" );
            }

            if (!BasicSettings.IsIndexedMode)
            {
                var random = ResolvePattern(BasicSettings.ImageNamingPattern, data.TrackingNumber, string.Empty, string.Empty); 
                return (random, string.Empty);
            }

            var accountNumber = gatheredData.TransactionPatient.PatientAccountNumber;
            var medicalRecordNumber = gatheredData.TransactionPatient.MedicalRecordNumber;

            var fileName = ResolvePattern(BasicSettings.TagFileNamingPattern, data.TrackingNumber, accountNumber, medicalRecordNumber);

            // Puts the patient number before the extension: "tag.idx" becomes "tag_2.idx"; a name
            // without an extension gets the suffix at its end.
            var extension = Path.GetExtension(fileName) ?? string.Empty;
            var tagFileName = fileName.Substring(0, fileName.Length - extension.Length) + "_" + data.PatientNumber + extension;

            return (ResolvePattern(BasicSettings.ImageNamingPattern, data.TrackingNumber, accountNumber, medicalRecordNumber) + "_" + data.PatientNumber, tagFileName);
        }

        /// <summary>
        /// The document extension comes from the media item, so a TIFF converted from PDF ends in
        /// ".tif". The zip is always placed in the output folder and named from the root.
        /// </summary>
        private ExporterPaths GetFilePaths(string exportFileNameRoot,
                                           string tagFileName,
                                           MediaItem mediaItem)
        {
            var extension = "." + mediaItem.Extension;

            return new ExporterPaths
            {
                TemporaryOutputFilePath = Path.Combine(BasicSettings.TemporaryFolder, (exportFileNameRoot + extension)),
                StandardOutputFilePath = Path.Combine(BasicSettings.OutputFolder, (exportFileNameRoot + extension)),
                TemporaryTagFilePath = Path.Combine(BasicSettings.TemporaryFolder, (tagFileName)),
                StandardTagFilePath = Path.Combine(BasicSettings.OutputFolder, tagFileName),
                ZipOutputFilePath = Path.Combine(BasicSettings.OutputFolder, exportFileNameRoot + ".zip")
            };
        }

        /// <summary>
        /// Audio takes the transaction file whatever its extension; PDF exports take only a pdf.
        /// TIFF exports prefer a stored tif; otherwise they convert the stored pdf to a faxable
        /// TIFF and return the result of writing it as a tif. Null means nothing usable was found.
        /// </summary>
        private MediaItem GetExportMediaItem(ExportData data)
        {
            Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(GetExportMediaItem)}", $"Getting media item for  tracking number {data.TrackingNumber}. Audio File?: [{data.IsAudioExport}]", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Information);

            var mediaManager = new MediaManager(BasicSettings.CurrentServer);
            var trackingNumber = Change.ToInt(data.TrackingNumber);

            if (data.IsAudioExport)
            {
                Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(GetExportMediaItem)}", $"Getting media item without extension.", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Information);
                return mediaManager.GetTransactionFile(trackingNumber);
            }

            if (ExportIsPdf)
            {
                Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(GetExportMediaItem)}", $"Getting media item with extension 'pdf'.", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Information);
                return mediaManager.GetTransactionFileWithExtension(trackingNumber, "pdf");
            }

            Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(GetExportMediaItem)}", $"Getting media item with extension 'tif'.", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Information);
            var item = mediaManager.GetTransactionFileWithExtension(trackingNumber, "tif");

            if (item != null)
            {
                return item;
            }

            Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(GetExportMediaItem)}", $"No tif was found; retrieving pdf for conversion.", Change.ToNullableInt(data.TrackingNumber), TraceEventType.Information);

            var pdf = mediaManager.GetTransactionFileWithExtension(trackingNumber, "pdf");

            if (pdf == null)
            {
                return null;
            }

            var tifBytes = PdfDocument.ToFaxableTIFFBytes(pdf.Data, "ErrorDiffusion");

            return mediaManager.WriteTransactionFile(tifBytes, trackingNumber, "tif");
        }

        private void CreateTagFile(int transferQueueId,
                                   string tagFileOutputPath,
                                   string documentOutputPath,
                                   int? pageCount,
                                   PreProcessResults gatheredData)
        {

            // The tag records the document's output path, which for zip exports is the path in the
            // temporary folder.
            var fileName = Path.GetFileName(documentOutputPath);
            var docPath = documentOutputPath;
            // A null page count, as from an audio export, is written as "0".
            var pageCountString = (pageCount == null) ? "0" : pageCount.ToString(); 
            // Relies on TransactionPatient, which is only loaded in indexed mode.
            gatheredData.TransactionPatient.TransferQueueID = transferQueueId;

            var patientTag = CreatePatientXml(gatheredData.TransactionPatient, fileName, docPath, pageCountString, Config.IsOutputXmlFileOnly);

            // XML-only output saves the patient XML as it is and skips the stylesheet.
            if (Config.IsOutputXmlFileOnly)
            {
                patientTag.Save(tagFileOutputPath);
                return;
            }

            var sb = new StringBuilder();
            using (var writer = new StringWriter(sb))
            {
                var xslt = new XslCompiledTransform();
                // The stylesheet is loaded and compiled again on every call.
                xslt.Load(BasicSettings.StyleSheetFullPath);
                xslt.Transform(patientTag, null, writer);
            }

            var output = sb.ToString();
            // StringWriter declares utf-16 in the XML header. The declared name is replaced
            // here, and File.WriteAllText writes the file in that same encoding.
            output = output.Replace("utf-16", "Windows-1252");

            Log.LogDetail(ApplicationEnum.Exports, "FileExporter.CreateTagFile", $"File: Attempting to create tag index file created at [{tagFileOutputPath}]");
            File.WriteAllText(tagFileOutputPath, output, Encoding.GetEncoding("Windows-1252"));
            Log.LogDetail(ApplicationEnum.Exports, "FileExporter.CreateTagFile", $"File: Tag index file created at [{tagFileOutputPath}]");
        }

        private int? PrepareDocForExport(string documentOutputPath,
                                         string trackingNumber,
                                         PreProcessResults gatheredData,
                                         bool isAudioExport)
        {
            // Confirmation pages are added only for non-audio exports when either fax setting is
            // on and the transaction type is the outbound one that IsOutboundFaxTransactionType
            // checks. The && short-circuits, so audio exports never query the transaction type.
            var addOutboundFax = !isAudioExport && (BasicSettings.IsFaxConfirmationSheetRequired || BasicSettings.IsIncludeOutboundFaxConfirmationAndFirstPageOnly) &&
                                 IsOutboundFaxTransactionType(trackingNumber);
            

            // Audio exports return no page count; when ExportAudioFile is off no document file is
            // written at all.
            if (isAudioExport)
            {
                //check configuration(SETUP configuration paramater ExportAudioFile
                if (!Config.ExportAudioFile)
                {
                    return null;
                }

                File.WriteAllBytes(documentOutputPath, gatheredData.TransactionMediaItem.Data);
                return null;
            }

            if (ExportIsPdf)
            {
                var pdfCopier = new PdfCopier(Config, gatheredData.TransactionMediaItem.Data, documentOutputPath,
                    gatheredData.PageRange, gatheredData.TransactionPatient);
                // The PDF copier returns the page count; the first-page-only setting is passed on
                // only when confirmation pages are added.
                return addOutboundFax ? pdfCopier.CopyPdfAddFaxConfirmation(trackingNumber, BasicSettings.CurrentServer, BasicSettings.IsIncludeOutboundFaxConfirmationAndFirstPageOnly) : pdfCopier.ProcessPdf();
            }

            var tiffCopier = new TiffCopier(
                                            gatheredData.TransactionMediaItem.Data,
                                            documentOutputPath,
                                            gatheredData.PageRange,
                                            gatheredData.TransactionPatient
                                        );
            return addOutboundFax ? tiffCopier.CopyTiffAddFaxConfirmation(trackingNumber, BasicSettings.CurrentServer, BasicSettings.IsIncludeOutboundFaxConfirmationAndFirstPageOnly) : tiffCopier.ProcessTiff();
        }

        /// <summary>
        /// Builds the patient XML with Patient.ConvertToXml and returns a new document made from
        /// the inner XML of its PatientData node. That inner XML must form a single root element,
        /// or LoadXml throws.
        /// </summary>
        private XmlDocument CreatePatientXml(TransferPatientInfoItem transactionPatient,
                                             string outputDocName,
                                             string outputDocumentPath,
                                             string outputDocumentPageCount,
                                             bool omitDocTypeNode)
        {
            var patient = new Patient(BasicSettings.CurrentServer, Config);

            var resultString = patient.ConvertToXml(transactionPatient,
                outputDocName,
                outputDocumentPath,
                outputDocumentPageCount,
                omitDocTypeNode);

            var patientDataNode = resultString.SelectSingleNode("PatientData");

            if (patientDataNode == null)
            {
                // Throwing here stops the whole export before the tag file is written.
                throw new InvalidOperationException("PatientData node missing from the xml content of the export");
            }

            Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.GetPatientData", $"Item PatientData Xml returned [{patientDataNode.InnerXml}]");

            var createXmlDoc = new XmlDocument();
            createXmlDoc.LoadXml(patientDataNode.InnerXml);

            return createXmlDoc;
        }

        private void HandleFtpExport(string finalFilePath)
        {
            FtpHelper.SendFilesToServer(new[] { finalFilePath },
                                        true,
                                        BasicSettings.FtpParams.FtpAddress,
                                        BasicSettings.FtpParams.FtpDirectory,
                                        BasicSettings.FtpParams.FtpUserId,
                                        BasicSettings.FtpParams.FtpPassword);
        }

        /// <summary>
        /// Called only for zip exports after zipping; staged files that do not exist are skipped.
        /// </summary>
        private void CleanupTempFiles(ExporterPaths paths)
        {
            if (File.Exists(paths.TemporaryOutputFilePath))
            {
                File.Delete(paths.TemporaryOutputFilePath);
            }

            if (File.Exists(paths.TemporaryTagFilePath))
            {
                File.Delete(paths.TemporaryTagFilePath);
            }
        }

        /// <summary>
        /// Int32.Parse throws FormatException on a tracking number that is not numeric.
        /// </summary>
        private bool IsOutboundFaxTransactionType(string trackingNumber)
        {
            var retVal = false;
            var trackingItem = new Common.Transactions.Transaction(BasicSettings.CurrentServer);

            if (trackingItem.GetTransactionType(Int32.Parse(trackingNumber)) == ApplicationEnum.CommStatus)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Enum.Parse needs the exact name with matching case, and it also accepts a numeric
        /// string. A null, empty or unknown value makes it throw, and the catch falls back to a
        /// fixed default status.
        /// </summary>
        private void SetQueueStatusToFinalState(int transferQueueId,
                                                int? pageCount)
        {
            TransferQueueStatus correctStatusToUpdateTo;
            try
            {
                correctStatusToUpdateTo =
                    (TransferQueueStatus)Enum.Parse(typeof(TransferQueueStatus), Config.StatusAfterExport);
            }
            catch (Exception)
            {
                correctStatusToUpdateTo = TransferQueueStatus.PendingIguana;
            }

            // Stores the status with the current local time and the page count.
            BasicSettings.TransferQueue.UpdateTransferQueueEntry(correctStatusToUpdateTo,
                transferQueueId,
                null,
                DateTime.Now,
                pageCount);
        }

        private void MarkFaxComplete(int trackingNumber) => BasicSettings.TransferQueue.MarkFaxComplete(trackingNumber);

        /// <summary>
        /// Each token is replaced at every occurrence, and a null value removes its token. Example:
        /// "$TRACKNO$_$MMDDYY$" with tracking 55 gives "55_" followed by the six-digit month, day
        /// and year.
        /// </summary>
        private static string ResolvePattern(string pattern,
                                      string trackingNumber,
                                      string accountNumber,
                                      string mrn)
        {
            var now = DateTime.Now;
            var resultString = pattern;
            resultString = resultString.Replace("$MRN$", mrn);
            resultString = resultString.Replace("$TRACKNO$", trackingNumber);
            resultString = resultString.Replace("$ACCT$", accountNumber);
            // Each call draws its own GUID and clock reading, so the tag and image names resolved
            // separately in GetFileNames do not share them.
            resultString = resultString.Replace("$GUID$", Guid.NewGuid().ToString());
            resultString = resultString.Replace("$TICKS$", now.Ticks.ToString());
            resultString = resultString.Replace("$MMDDYY$", now.ToString("MMddyy"));
            resultString = resultString.Replace("$MMDDYYYY$", now.ToString("MMddyyyy"));

            Log.LogDetail(ApplicationEnum.Exports, $"{nameof(FileExporter)}.{nameof(ResolvePattern)}", $"ResolvePattern Called [{pattern}] resolved to [{resultString}]; TrackNo {Change.ToNullableInt(trackingNumber)}");
            return resultString;
        }
    }
}
