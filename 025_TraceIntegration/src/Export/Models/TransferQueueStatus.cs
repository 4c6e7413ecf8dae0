namespace Trace.Integration.Export.Models
{
    /// <summary>
    /// Status column of the transfer queue; the numbers are what the queue procedures store.
    /// </summary>
    public enum TransferQueueStatus
    {
        New = 1,
        Completed = 2,
        Error = 3,
        Rejected = 4,
        PendingIguana = 5
    }
}
