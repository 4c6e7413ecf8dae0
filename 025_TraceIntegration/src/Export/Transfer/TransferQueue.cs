/*
 * Gives the export service one object for reading and changing transfer queue rows and for
 * recording fax completion. Each method opens its own TransferQueueDataAccess, forwards its
 * arguments and returns what the data layer returns, so callers only need to construct it with a
 * server and export configuration. UpdateTransferQueueEntry and PopulateQueueOnIndex add small
 * rules on top: optional text is written only when supplied, and the fill query is chosen by
 * patient detail type. MarkFaxComplete also saves an indexing event after marking the fax.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Trace.Common;
using Trace.Common.Indexing;
using Trace.Common.Indexing.Models;
using Trace.Integration.Export.Admin.Profiles;
using Trace.Integration.Export.ExportTools;
using Trace.Integration.Export.Models;
using Trace.Integration.Export.Transfer.DataAccess;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Transfer
{
    /// <summary>
    /// Thin wrapper over TransferQueueDataAccess; every call builds a new data access object on the
    /// current server's AldavoDb, so no connection state is held between calls.
    /// </summary>
    public class TransferQueue
    {
        private Server CurrentServer { get; }
        /// <summary>
        /// Read only by PopulateQueueOnIndex, for IncludeUnassignedPatients.
        /// </summary>
        private IExportConfiguration Config { get; }

        public TransferQueue(Server currentServer, IExportConfiguration config)
        {
            CurrentServer = currentServer;
            Config = config;
        }

        /// <summary>
        /// Looks up by tracking number and optional patient number; a null patient number is handed
        /// to the data layer unchanged.
        /// </summary>
        public bool IsAlreadyExported(int trackingNumber, int? patientNumber)
        {
            var transferQueueDataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            return transferQueueDataAccess.IsAlreadyExported(trackingNumber, patientNumber);
        }

        /// <summary>
        /// Creates a queue row for the given profile; the literal 1 passed first is fixed here and
        /// cannot be chosen by the caller.
        /// </summary>
        public void InsertTransferQueueEntry(string submittedByUserId, int trackingNumber, int? patientNumber, Guid transferProfileId)
        {
            TransferQueueDataAccess dataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            dataAccess.CreateTransferQueueEntry(1, submittedByUserId, trackingNumber, patientNumber, transferProfileId);
        }

        internal int ExportItem(int traceUserId, int trackingNumber, int? patientNumber, Guid transferProfileId)
        {
            var transferQueueDataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            return transferQueueDataAccess.ExportItem(traceUserId, trackingNumber, patientNumber, transferProfileId);
        }

        public TransferQueueItem GetTransferQueueItem(int transferQueueId)
        {
            var dataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetTransferQueueItem(transferQueueId);
        }

        public List<TransferQueueItem> GetTransferQueueItems(int trackingNumber, int? patientNumber)
        {
            var dataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetTransferQueueItems(trackingNumber, patientNumber);
        }

        /// <summary>
        /// Writes status, dates and page count in one call, then the failure message and notes in
        /// separate calls, so an error between them leaves the status changed without the text. The
        /// status enum is cast to its integer value.
        /// </summary>
        public void UpdateTransferQueueEntry(TransferQueueStatus status, Int32 transferQueueId, DateTime? dateFailed, DateTime? dateProcessed, Int32? pageCount, string failureMessage = null, string transferNotes = null)
        {
            var transferQueueDataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            transferQueueDataAccess.UpdateTransferQueueEntry((Int32)status, transferQueueId, dateFailed, dateProcessed, pageCount);
            // Blank or whitespace-only messages are skipped, so passing an empty message leaves
            // any stored failure message as it was.
            if (!string.IsNullOrWhiteSpace(failureMessage))
            {
                transferQueueDataAccess.SetFailureMessage(transferQueueId, failureMessage);
            }
            // Unlike the failure message, an empty string is written here; only null skips the
            // notes update.
            if (transferNotes != null)
            {
                transferQueueDataAccess.SetTransferNotes(transferQueueId, transferNotes);
            }
        }

        public List<TransferQueueTransactionItem> GetTransferQueueRecordsByTransaction(int trackingNumber, int? patientNumber)
        {
            var dataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetTransferQueueRecordsByTransaction(trackingNumber, patientNumber);
        }

        public List<TransferQueueItem> GetTransferQueueRecordsByStatus(TransferQueueStatus status, Guid transferProfileId, int batchSize)
        {
            var dataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            // Convert.ToInt32 turns the status enum into its underlying number; batchSize is
            // passed through as given.
            return dataAccess.GetTransferQueueRecordsByStatus(Convert.ToInt32(status), transferProfileId, batchSize);
        }

        public void PopulateQueueOnCreate(Guid transferProfileId, DateTime searchBeginDate, string transactionTypes)
        {
            var dataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            // The third argument is always null here; only the profile, start date and transaction
            // types vary.
            dataAccess.PopulateTransferQueueOnCreate(transferProfileId, searchBeginDate, null, transactionTypes);
        }

        public void PopulateQueueOnIndex(Guid transferProfileId, DateTime searchBeginDate, PatientDetailTypes searchType, string transactionTypes)
        {
            var dataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            // The patient detail type picks the fill query: UserEntered uses the patient data
            // query, PatientSystem uses the Hl7 data query, and any other value falls to the
            // all-data query. The last two also receive IncludeUnassignedPatients from
            // configuration.
            switch (searchType)
            {
                case PatientDetailTypes.UserEntered:
                    dataAccess.PopulateTransferQueuePatientData(transferProfileId, searchBeginDate, null, transactionTypes);
                    break;
                case PatientDetailTypes.PatientSystem:
                    dataAccess.PopulateTransferQueueHl7Data(transferProfileId, searchBeginDate, null, transactionTypes, Config.IncludeUnassignedPatients);
                    break;
                default:
                    dataAccess.PopulateTransferQueueAllData(transferProfileId, searchBeginDate, null, transactionTypes, Config.IncludeUnassignedPatients);
                    break;
            }
        }

        public void MarkFaxComplete(int trackingNumber)
        {
            var dataAccess = new TransferQueueDataAccess(CurrentServer.AldavoDb);
            // The fax is marked first; if this call throws, no FaxSent event is saved.
            dataAccess.MarkFaxComplete(trackingNumber);

            var indexingService = new IndexingService(CurrentServer.AldavoDb);
            // Records a FaxSent event under the Export processor type, with no user id and the
            // local clock time.
            indexingService.SaveEventActivity(new TransactionEventActivityParams
            {
                EventProcessorTypeId = TransactionActivityEventProcessorTypes.Export,
                EventTypeId = TransactionActivityEventTypes.FaxSent,
                TrackingNumber = trackingNumber,
                UserId = null,
                EventTime = DateTime.Now
            });
        }
    }
}
