using System.Collections.Generic;
using System.Linq;
using Trace.Common.Transactions.DataAccess;
using Trace.Common.Transactions.Models;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions
{
    /// <summary>
    /// A rule that runs an action when an event happens to a transaction of its type, with the
    /// property sets that parameterise the action (fax numbers, users, teams, ...).
    /// </summary>
    public class TransactionEventRule
    {
        public int TransactionEventRuleID { get; set; }
        public string TransactionType { get; set; }
        public string SubTransactionType { get; set; }
        public TransactionEventTypes EventType { get; set; }
        public TransactionEventActions EventAction { get; set; }
        public List<TransactionEventProperty> EventProperties { get; set; } = new List<TransactionEventProperty>();

        /// <summary>
        /// The rules set up for the transaction type and sub type, each with its properties.
        /// </summary>
        public static List<TransactionEventRule> GetRulesWithProperties(string transactionType, string subTransactionType, string connectionString)
        {
            var dataAccess = new TransactionEventsDataAccess(connectionString.SanitizeConnectionString());
            return dataAccess.GetEventRules(transactionType, subTransactionType)
                .Select(data => new TransactionEventRule
                {
                    TransactionEventRuleID = data.TransactionEventRuleID,
                    TransactionType = data.TransactionType,
                    SubTransactionType = data.SubTransactionType,
                    EventType = (TransactionEventTypes)data.EventType,
                    EventAction = (TransactionEventActions)data.EventAction,
                    EventProperties = dataAccess.GetPropertiesForRule(data.TransactionEventRuleID)
                })
                .ToList();
        }
    }
}
