using System;

namespace Trace.Common.Indexing.Models
{
    /// <summary>
    /// Input for SaveEventActivity, which records an event without modifying patient data.
    /// </summary>
    public class TransactionEventActivityParams
    {
        /// <summary>
        /// Id of the event processor type. List of database types for types can be found in ProceduresTransactions.sql
        /// </summary>
        public TransactionActivityEventProcessorTypes EventProcessorTypeId { set; get; }

        /// <summary>
        /// Time that the event occurred or if it was reported
        /// </summary>
        public DateTime EventTime { set; get; }

        /// <summary>
        /// Id of the event type. List of database types for types can be found in Procedures_Transactions.sql
        /// </summary>
        public TransactionActivityEventTypes EventTypeId { set; get; }

        /// <summary>
        /// The transcription team the transaction's event is tied to
        /// </summary>
        public int TrackingNumber { set; get; }

        /// <summary>
        /// Required if EventProcessorTypeId is Trace User.          
        /// </summary>
        public int? UserId { set; get; }
    }
}
