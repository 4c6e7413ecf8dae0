/*
 * Defines two serializable row shapes for transactions listed together. CombinedTransactionItem
 * carries the tracking number, date, type, page text and an optional position.
 * CombineTransactionPatientItem adds an optional patient number and that patient's name, optional
 * birth date, account number and MRN.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    [Serializable]
    public class CombinedTransactionItem
    {
        public int TrackingNumber { get; set; }
        public DateTime TransactionDate { get; set; }
        public string TransactionType { get; set; }
        public string Pages { get; set; }
        public int? Position { get; set; }
    }

    [Serializable]
    public class CombineTransactionPatientItem
    {
        public int TrackingNumber { get; set; }
        public int? PatientNumber { get; set; }
        public DateTime TransactionDate { get; set; }
        public string TransactionType { get; set; }
        public string Pages { get; set; }
        public int? Position { get; set; }
        public string PatientName { get; set; }
        public DateTime? PatientDob { get; set; }
        public string AccountNumber { get; set; }
        public string MRN { get; set; }
    }
}
