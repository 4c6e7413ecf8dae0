/*
 * Wraps fax operations for one Server. Instance methods build a new FaxDataAccess on the server's
 * AldavoDb connection string for each call. The static SubmitFax and IsMagicFaxNumber take a
 * connection string and sanitize it first. Marking fax certification done also records a
 * ClearFromList activity through IndexingService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Trace.Common.Indexing;
using Trace.Common.Indexing.Models;
using Trace.Common.Queues.Messages;
using Trace.Common.Transactions.Faxes.DataAccess;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.Faxes
{
    public class Fax
    {
        public Fax(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        public Server CurrentServer { get; set; }

        /// <summary>
        /// Delegates to the static overload with CurrentServer.AldavoDb; CurrentServer must be set,
        /// or this throws.
        /// </summary>
        public Dictionary<string, int> SubmitFax(int trackingNumber, Collection<string> faxNumbers, string source, string userId, string pageCount, FaxCoverSheet coverSheet, string faxCommand = "FC-FORWARD")
        {
            return SubmitFax(trackingNumber, faxNumbers, source, userId, pageCount, coverSheet, CurrentServer.AldavoDb, faxCommand);
        }

        /// <summary>
        /// Fills defaults before submitting: a null coverSheet becomes an empty FaxCoverSheet and a
        /// null or empty pageCount becomes "ALL". The returned dictionary comes straight from
        /// FaxDataAccess.SubmitFax.
        /// </summary>
        public static Dictionary<string, int> SubmitFax(int trackingNumber, Collection<string> faxNumbers, string source, string userId, string pageCount, FaxCoverSheet coverSheet, string connectionString, string faxCommand = "FC-FORWARD")
        {
            if (coverSheet == null)
                coverSheet = new FaxCoverSheet();

            if (string.IsNullOrEmpty(pageCount))
                pageCount = "ALL";

            var fax = new FaxDataAccess(connectionString.SanitizeConnectionString());
            // The faxCommand argument determines what is submitted.
            return fax.SubmitFax(trackingNumber, faxNumbers, source, userId, pageCount, coverSheet, faxCommand);
        }

        public string GetRemoteId(int trackingNumber)
        {
            var fax = new FaxDataAccess(CurrentServer.AldavoDb);            
            return fax.GetRemoteId(trackingNumber);
        }

        public void RotateFax(string userId, string source, int trackingNumber, int degrees)
        {
            var fax = new FaxDataAccess(CurrentServer.AldavoDb);
            fax.RotateFax(userId, source, trackingNumber, degrees);
        }

        public string GetPreviousFaxDestination(int trackingNumber)
        {
            var fax = new FaxDataAccess(CurrentServer.AldavoDb);
            return fax.GetPreviousFaxDestination(trackingNumber);
        }

        /// <summary>
        /// Runs as two separate steps, with the activity stamped DateTime.Now; if saving the
        /// activity throws, the fax stays marked done.
        /// </summary>
        public void MarkFaxCertDone(int trackingNumber, TransactionActivityEventProcessorTypes processor, int? userId)
        {
            var fax = new FaxDataAccess(CurrentServer.AldavoDb);
            fax.MarkFaxCertDone(trackingNumber);

            var indexingService = new IndexingService(CurrentServer.AldavoDb);
            indexingService.SaveEventActivity(new TransactionEventActivityParams
            {
                TrackingNumber = trackingNumber,
                EventProcessorTypeId = processor,
                EventTypeId = TransactionActivityEventTypes.ClearFromList,
                UserId = userId,
                EventTime = DateTime.Now
            });
        }

        /// <summary>
        /// Handles each number in turn, with a new data access and indexing service per item; an
        /// exception stops the loop, leaving earlier numbers already processed.
        /// </summary>
        public void MarkFaxCertDone(IEnumerable<int> trackingNumbers, TransactionActivityEventProcessorTypes processor, int? userId)
        {
            foreach (var trackingNumber in trackingNumbers)
                MarkFaxCertDone(trackingNumber, processor, userId);
        }

        public static bool IsMagicFaxNumber(string phoneNum, string connectionString)
        {
            var fax = new FaxDataAccess(connectionString.SanitizeConnectionString());
            return fax.IsMagicFaxNumber(phoneNum);
        }

        /// <summary>
        /// Strips FAX-, +, - and commas from the DID, so FAX-+1-234-567 becomes 1234567; a null,
        /// empty or blank DID gives an empty string.
        /// </summary>
        public string GetFaxReceivedFrom(int trackingNumber)
        {
            var fax = new FaxDataAccess(CurrentServer.AldavoDb.SanitizeConnectionString());
            var did = fax.GetDid(trackingNumber);
            if (!string.IsNullOrWhiteSpace(did))
                return did.Replace("FAX-", "")
                    .Replace("+", "")
                    .Replace("-", "")
                    .Replace(",", "")
                    .Replace(",", "");
                
            return string.Empty;
        }

        public string GetFaxSenderName(int trackingNumber)
        {
            var fax = new FaxDataAccess(CurrentServer.AldavoDb.SanitizeConnectionString());
            return fax.GetFaxSenderName(trackingNumber);
        }

    }
}
