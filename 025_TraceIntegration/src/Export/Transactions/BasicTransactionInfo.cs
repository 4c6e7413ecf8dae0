/*
 * Carries a transaction's tracking number, date, type code and pages, and derives IsAudio from an
 * exact, case-sensitive match of the type code.
 */
using System;

namespace Trace.Integration.Export.Transactions
{
    public class BasicTransactionInfo
    {
        #region Properties

        public int TrackingNumber { get; set; }
        public DateTime TransactionDate { get; set; }
        public string TransactionType { get; set; }
        public bool IsAudio => this.TransactionType == "MC" || this.TransactionType == "CCM" || this.TransactionType == "AV";
        public string Pages { get; set; }

        #endregion
    }
}
