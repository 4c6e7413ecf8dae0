namespace Trace.Common.Transactions.Models
{
    /// <summary>
    /// A row of TransactionEventRules: the event and action a rule ties to a transaction type and
    /// sub type, both stored as the numbers of their enums.
    /// </summary>
    public class TransactionEventRuleData
    {
        public int TransactionEventRuleID { get; set; }
        public string TransactionType { get; set; }
        public string SubTransactionType { get; set; }
        public int EventType { get; set; }
        public int EventAction { get; set; }
    }
}
