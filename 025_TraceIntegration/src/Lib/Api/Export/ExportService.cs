/*
 * Fronts a transfer queue: it reads queue items, queues exports, and records a final outcome for
 * an entry. Only Completed, Error and Rejected count as outcomes. ValidateUpdateInformation lets a
 * caller check a patient number and status first, while UpdateTransferQueueItem itself checks only
 * the entry id and status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Trace.Integration.Export.Admin.Profiles;
using Trace.Integration.Export.Models;
using Trace.Integration.Export.Transfer;

namespace Trace.Integration.Lib.Api.Export
{
    public class ExportService
    {
        #region Properties

        private TransferQueue _transferQueue { get; set; }

        /// <summary>
        /// Statuses accepted by ValidateUpdateInformation; the switch in UpdateTransferQueueItem
        /// handles the same three.
        /// </summary>
        private readonly int[] ValidStatuses = new int[]
        {
            (int)TransferQueueStatus.Completed, (int)TransferQueueStatus.Error, (int)TransferQueueStatus.Rejected,
        };

        #endregion Properties

        #region Constructors

        public ExportService(TransferQueue transferQueue)
        {
            _transferQueue = transferQueue;
        }

        #endregion Constructors

        #region PublicMethods

        public bool UpdateTransferQueueItem(int transferQueueId, int status, string transferNotes = null, string failureReason = null)
        {
            if (transferQueueId < 1)
            {
                return false;
            }

            // The int is matched against the enum values, and any other status returns false
            // without calling the queue.
            switch (status)
            {
                case (int)TransferQueueStatus.Completed:
                    // Completed passes the current time in the fourth argument and null in the
                    // third; Error and Rejected swap those two slots.
                    _transferQueue.UpdateTransferQueueEntry(TransferQueueStatus.Completed, transferQueueId,
                        null, DateTime.Now, null, failureReason, transferNotes);
                    return true;
                case (int)TransferQueueStatus.Error:
                    _transferQueue.UpdateTransferQueueEntry(TransferQueueStatus.Error, transferQueueId,
                        DateTime.Now, null, null, failureReason, transferNotes);
                    return true;
                case (int)TransferQueueStatus.Rejected:
                    _transferQueue.UpdateTransferQueueEntry(TransferQueueStatus.Rejected, transferQueueId,
                        DateTime.Now, null, null, failureReason, transferNotes);
                    return true;
                default:
                    return false;
            }
        }

        public TransferQueueItem GetTransferQueueItem(int transferQueueId)
        {
            return _transferQueue.GetTransferQueueItem(transferQueueId);
        }

        public List<TransferQueueItem> GetTransferQueueItems(int trackingNumber, int? patientNumber)
        {
            return _transferQueue.GetTransferQueueItems(trackingNumber, patientNumber);
        }

        /// <summary>
        /// Patient 5 with Completed passes; patient 0, or any status outside the three, fails.
        /// </summary>
        public bool ValidateUpdateInformation(int patientNo, int status)
        {
            if (patientNo < 1)
            {
                return false;
            }
            if (!ValidStatuses.Contains(status))
            {
                return false;
            }
            return true;
        }

        public int ExportItem(int traceUserId, int trackingNumber, int? patientNumber, Guid transferProfileId)
        {
            // Returns whatever the queue's ExportItem returns, and a null patient number is passed
            // through unchanged.
            return _transferQueue.ExportItem(traceUserId, trackingNumber, patientNumber, transferProfileId);
        }

        #endregion PublicMethods

    }
}
