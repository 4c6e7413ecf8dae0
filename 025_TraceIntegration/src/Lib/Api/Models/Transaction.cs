/*
 * Models for creating and indexing transactions. MediaService requires FileExtension to be
 * alphanumeric and saves FileData under that extension.
 */
using System;

namespace Trace.Integration.Lib.Api.Models
{
    public class TransactionCreationInformation
    {   
        /// <summary>
        /// A new instance defaults to a completed document transaction. Callers must overwrite
        /// these three values for any other kind.
        /// </summary>
        public TransactionCreationInformation()
        {
            Status = "Complete";
            TransactionStatus = "Complete";
            TransactionType = "Doc";
        }
        public string AssignedUserId { get; set; }
        public string AssignedTeamId { get; set; }
        public DateTime TransactionDate { get; set; }
        public int RelatedTrackingNumber { get; set; }
        public string TransactionType { get; set; }
        public string TransactionSubType { get; set; }
        public string TraceApplicationCode { get; set; }
        public string TransactionStatus { get; set; }
        public string Status { get; set; }
        public int RecordingDuration { get; set; }
        public string FileExtension { get; set; }
        public byte[] FileData { get; set; }
    }

    public class TransactionIndexInformation
    {
        /// <summary>
        /// Names the transaction to index. The two ids are passed through as strings without checks
        /// here.
        /// </summary>
        public int TrackingNumber { get; set; }
        public string SelectedHl7Id { get; set; }
        public string SelectedNonHl7Id { get; set; }
    }
}
