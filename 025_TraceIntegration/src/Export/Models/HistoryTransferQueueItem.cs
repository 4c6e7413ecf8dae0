/*
 * Flat row for a transfer queue history listing. It joins the queue entry's dates, status,
 * tracking and patient numbers and profile id with the submitter's name, the profile description
 * and the patient's name, MRN, account and date of birth. Unlike TransferQueueItem, Status is held
 * as a string.
 */
using System;

namespace Trace.Integration.Export.Models
{
    public class HistoryTransferQueueItem
    {
        public int TransferQueueID { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateFailed { get; set; }
        public DateTime? DateProcessed { get; set; }
        public string Status { get; set; }
        public string UserID_SubmittedBy { get; set; }
        public int TrackingNumber { get; set; }
        public int? PatientNumber { get; set; }
        public Guid TransferProfileID { get; set; }
        public string SubmitterFirstName { get; set; }
        public string SubmitterLastName { get; set; }
        public string HomeTeam { get; set; }

        //PROFILE
        public string Description { get; set; }

        //TRACE_Transactions
        public string PatientFirstName { get; set; }

        public string PatientLastName { get; set; }
        public string PatientMrn { get; set; }
        public string PatientAccount { get; set; }
        public DateTime? PatientDob { get; set; }
        public string TransferNotes { get; set; }
        public string FailureReason { get; set; }
    }
}
