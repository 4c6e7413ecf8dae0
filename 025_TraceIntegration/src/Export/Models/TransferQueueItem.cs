/*
 * One transfer queue entry: the tracking number and optional patient number to export, the profile
 * id, a numeric status, transaction types, dates, notes, failure reason and a nullable page count.
 */
using System;

namespace Trace.Integration.Export.Models
{
    public class TransferQueueItem
    {
        public int TransferQueueID { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateFailed { get; set; }
        public DateTime? DateProcessed { get; set; }
        public int Status { get; set; }
        public string UserID_SubmittedBy { get; set; }
        public int TrackingNumber { get; set; }
        public int? PatientNumber { get; set; }
        public Guid TransferProfileID { get; set; }
        public string TranType { get; set; }
        public string SubTranType { get; set; }
        public int? PageCount { get; set; }
        public string TransferNotes { get; set; }
        public string FailureReason { get; set; }
    }
}
