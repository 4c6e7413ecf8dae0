/*
 * Holds one queued transaction event and offers a static loader for queue items that are still
 * open. GetOpenQueueItems gets them from TransactionEventsDataAccess and hands back a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Trace.Common.Transactions.DataAccess;
using LandaRen.Core;
using Trace.Common.Transactions.Models;
using System.Reflection.Emit;
using LandaRen.Core.Utilities;
using System.Data;

namespace Trace.Common.Transactions.Models
{
    public class TransactionEventQueue
    {
        public TransactionEventQueue()
        {
        }

        public int TransactionQueueID { get; set; }

        public int TrackingNumber { get; set; }

        public int TransactionEventRuleID { get; set; }

        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Nullable, so null marks an item that has no processed or errored time stored.
        /// </summary>
        public DateTime? DateProcessed { get; set; }

        public DateTime? DateErrored { get; set; }

        public string ProcessingResult { get; set; }

        public static List<TransactionEventQueue> GetOpenQueueItems(string connectionString)
        {
            var results = new List<TransactionEventQueue>();
            var dal = new Trace.Common.Transactions.DataAccess.TransactionEventsDataAccess(connectionString.SanitizeConnectionString());
            var transactions = dal.GetOpenQueueItems().Select(c =>
            {
                // Appending an empty string turns a null ProcessingResult into "" and leaves any
                // other text unchanged.
                c.ProcessingResult += string.Empty;
                return c;
            }).ToList();

            // Copies each item into the result list, skipping null entries.
            foreach (var r in transactions)
            {
                if (r != null)
                {
                    results.Add(r);
                }
            }

            return results;
        }
    }
}
