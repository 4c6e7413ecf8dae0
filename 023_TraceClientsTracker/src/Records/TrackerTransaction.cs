using System;
using System.Collections.Generic;
using System.Linq;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Imaging;
using LandaRen.Core.Servers;
using Trace.Clients.Tracker.Auditing;
using Trace.Clients.Tracker.Records.DataAccess;
using Trace.Common.Media;

namespace Trace.Clients.Tracker.Records
{
    /// <summary>
    /// Transaction operations of the Tracker that work on the transaction's file: building the
    /// file of a split child from pages of its parent, and removing a transaction from view.
    /// </summary>
    public class TrackerTransaction
    {
        private Server CurrentServer { get; }

        private ITrackerConfiguration Config { get; }

        public TrackerTransaction(Server currentServer, ITrackerConfiguration config)
        {
            CurrentServer = currentServer;
            Config = config;
        }

        /// <summary>
        /// Writes the listed pages (numbered from 1, in the order given) of the source
        /// transaction's PDF as the PDF of the new transaction. A null list takes every page. The
        /// source must have a PDF and every page must lie within it; otherwise nothing is written
        /// and an exception says why.
        /// </summary>
        public void BuildNewTransactionFile(int sourceTrackingNumber, int trackingNumber, IEnumerable<int> pages)
        {
            var mediaManager = new MediaManager(CurrentServer,
                string.IsNullOrEmpty(Config.LocalCacheFilesDirectory) ? null : Config.LocalCacheFilesDirectory);

            var source = mediaManager.GetTransactionFileWithExtension(sourceTrackingNumber, "pdf");
            if (source?.Data == null)
            {
                throw new InvalidOperationException($"Transaction {sourceTrackingNumber} has no PDF to split.");
            }

            var pageCount = source.PageCount;
            var pageList = pages?.ToArray() ?? Enumerable.Range(1, pageCount).ToArray();
            if (pageList.Length == 0)
            {
                throw new ArgumentException("No pages were given for the new transaction.", nameof(pages));
            }

            var outOfRange = pageList.Where(page => page < 1 || page > pageCount).ToArray();
            if (outOfRange.Length > 0)
            {
                throw new ArgumentOutOfRangeException(nameof(pages),
                    $"Transaction {sourceTrackingNumber} has {pageCount} pages; page(s) {string.Join(",", outOfRange)} do not exist.");
            }

            if (mediaManager.WriteTransactionFile(PdfDocument.Parse(source.Data, pageList), trackingNumber, "pdf") == null)
            {
                throw new InvalidOperationException($"The file of transaction {trackingNumber} could not be written.");
            }
        }

        /// <summary>
        /// Hides the transaction, so it no longer shows in searches, and records the deletion.
        /// </summary>
        public void Delete(int trackingNumber, ApplicationEnum transactionType, string userId)
        {
            new TransactionsDataAccess(CurrentServer.AldavoDb).MarkAsHidden(trackingNumber);
            new TrackerAudit(CurrentServer).TransactionDeleted(userId, trackingNumber, transactionType);
        }
    }
}
