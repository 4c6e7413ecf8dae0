using System;

namespace Trace.Common.Transactions
{
    /// <summary>
    /// Explicit numbers from 0 to 8; keep them fixed if values are stored.
    /// </summary>
    public enum TransactionEventActions
    {
        Fax =0,
        Notification = 1,
        Assignment = 2,
        Index = 3,
        SecurityTransfer =4,
        MoveToQueue = 5,
        MarkAsCompleted = 6,
        FaxAutoForward = 7,
        DocumentIndexing = 8,
    }
}
