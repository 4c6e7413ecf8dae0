/*
 * Creates transactions from uploaded files and reads, rotates and annotates their stored media,
 * using the media manager and transaction data access. Creating a transaction takes three steps in
 * order: allocate a tracking number, insert the transaction record, then write the file under that
 * number. A failed write is logged and reported as 0. Reads wrap the stored file in an Item whose
 * IsError is set when no file exists. The patient overload narrows a document to that patient's
 * pages, but returns an audio file whole. Waveforms are stored as ASCII text in a transaction file
 * with the extension "waveform".
 */
using System.Text;
using System.Text.RegularExpressions;

using Trace.Common.Media;
using Trace.Common.Transactions;
using Trace.Integration.Export.Transactions.DataAccess;
using Trace.Integration.Lib.Api.Models;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Lib.Api.Media
{
    public class MediaService
    {
        public MediaService(MediaManager manager, TransactionsDataAccess transDataAccess, Server server)
        {
            _mediaManager = manager;
            _server = server;
            _transDataAccess = transDataAccess;
        }

        /// <summary>
        /// All three dependencies are set once in the constructor and never replaced.
        /// </summary>
        private MediaManager _mediaManager { get; set; }
        private Server _server { get; set; }
        private TransactionsDataAccess _transDataAccess { get; set; }

        /// <summary>
        /// Creates a new import transaction
        /// </summary>
        /// <param name="transInfo"></param>
        /// <returns></returns>
        public int CreateTransaction(TransactionCreationInformation transInfo)
        {
            // The tracking number is drawn under the "trace_api" name from the server's database,
            // before any record or file exists.
            var trackingNumber = Transaction.GetTrackingNumber("trace_api", _server.AldavoDb);
            _transDataAccess.CreateTransaction(trackingNumber, transInfo, _server.ServerID);
            var fileSaved = _mediaManager.WriteTransactionFile(transInfo.FileData, trackingNumber, transInfo.FileExtension);
            // A null result means the file was not saved. Callers must treat a returned 0 as
            // failure, since a successful path returns the tracking number.
            if (fileSaved == null) 
            { 
                Log.LogDetail(ApplicationEnum.TraceWeb,
                              "DocumentTransaction.ProcessImportedFile",
                              "Failed to save file to transaction folder.",
                              trackingNumber,
                              System.Diagnostics.TraceEventType.Error);
                return 0;
            }
            return trackingNumber;
        }

        /// <summary>
        /// The file comes from GetMediaItemForTransactionInfo. When it is null, Data and FileName
        /// are null and IsError is true.
        /// </summary>
        public Item GetTransactionItem(int trackNo, int patientNo)
        {
            var fileData = GetMediaItemForTransactionInfo(trackNo, patientNo);
            return new Item
            {
                Data = fileData?.Data,
                FileName = fileData?.FileNameWithExtension,
                IsError = fileData == null
            };
        }

        public Item GetTransactionItem(int trackNo)
        {
            // Passing null for the pages fetches the transaction's file without page filtering.
            var fileData = _mediaManager.GetTransactionFile(trackNo, null, false);
            return new Item()
            {
                Data = fileData?.Data,
                FileName = fileData?.FileNameWithExtension,
                IsError = fileData == null
            };
        }

        public bool IsRotationActionComplete(int trackingNumber)
        {
            return _transDataAccess.IsRotationActionComplete(trackingNumber);
        }

        /// <summary>
        /// Returns (false, "") when no waveform file exists. Otherwise returns true with the bytes
        /// decoded as ASCII, where any byte above 127 becomes '?'.
        /// </summary>
        public (bool, string) RetrieveAudioWaveform(int trackNo)
        {
            var success = false;
            string waveform;

            var waveformItem = _mediaManager.GetTransactionFileWithExtension(trackNo, "waveform", null, false);
            if (waveformItem == null)
            {
                return (success, string.Empty);
            }
            else
            {
                success = true;
                waveform = Encoding.ASCII.GetString(waveformItem.Data);
                return (success, waveform);
            }
        }

        public void RotateImage(string userId, int trackingNumber, int degrees)
        {
            _transDataAccess.RotateImage(userId, trackingNumber, degrees);
        }

        public void SaveAudioWaveform(int trackingNumber, string fileStringContents)
        {
            // ASCII encoding turns every non-ASCII character into '?', so such characters do not
            // survive a save and reload.
            _mediaManager.WriteTransactionFile(Encoding.ASCII.GetBytes(fileStringContents), trackingNumber, "waveform");
        }

        public bool ValidateTransactionIndexInfo(TransactionIndexInformation transactionInfo)
        {
            return true;
        }

        public bool ValidateTransactionInfo(TransactionCreationInformation transactionInfo)
        {
            // Requires a non-empty extension of ASCII letters and digits only. "pdf" passes, while
            // ".pdf", "tar.gz" or "p df" fail, so no dot or path character reaches the extension
            // CreateTransaction writes under.
            if (string.IsNullOrEmpty(transactionInfo.FileExtension) || !Regex.IsMatch(transactionInfo.FileExtension, "^[a-zA-Z0-9]+$"))
            {
                return false; //only accept alphanumeric extentions
            }
            return true;
        }

        /// <summary>
        /// Audio is returned whole. For other transactions, only the pages that the data access
        /// assigns to this patient are requested.
        /// </summary>
        private MediaItem GetMediaItemForTransactionInfo(int trackNo, int patientNo)
        {
            var trans = _transDataAccess.GetTransactionInfo(trackNo);
            if (trans.IsAudio)
            {
                return _mediaManager.GetTransactionFile(trackNo, null, false);
            }
            else
            {
                var pages = _transDataAccess.GetPatientPages(trackNo, patientNo);
                return _mediaManager.GetTransactionFile(trackNo, pages, false);
            }
        }
    }
}
