/*
 * The page numbers that one split moves into a new transaction.
 */
using System.Collections.Generic;

namespace Trace.Clients.Tracker.Records.Models
{
    public class TransactionSplitPageRange
    {
        public List<int> Pages { get; set; }
    }
}
