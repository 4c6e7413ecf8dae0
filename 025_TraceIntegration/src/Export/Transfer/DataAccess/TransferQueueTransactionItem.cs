/*
 * Row shape read from TransferQueue_RetrieveTransaction. Dapper fills these properties by column
 * name, joining queue status, dates, submitter and profile with the transaction's patient name,
 * team, description, type codes, notes and failure reason.
 */
namespace Trace.Integration.Export.Transfer.DataAccess
{
    using System;

    public class TransferQueueTransactionItem
    {
        public int TransferQueueID { get; set; }

        public DateTime DateCreated { get; set; }

        /// <summary>
        /// DateFailed, DateProcessed and PatientNumber are nullable, so NULL columns map to null.
        /// </summary>
        public DateTime? DateFailed { get; set; }

        public DateTime? DateProcessed { get; set; }

        public int Status { get; set; }

        public string UserID_SubmittedBy { get; set; }

        public int TrackingNumber { get; set; }

        public int? PatientNumber { get; set; }

        public Guid TransferProfileID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string HomeTeam { get; set; }

        public string Description { get; set; }

        public string TranType { get; set; }

        public string SubTranType { get; set; }

        public string TransferNotes { get; set; }

        public string FailureReason { get; set; }
    }
}
