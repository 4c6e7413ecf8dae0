namespace Trace.Common.Transactions
{
    /// <summary>
    /// Explicit numbers from 0 to 12; blank lines split the values into groups.
    /// </summary>
    public enum TransactionEventTypes
    {
        Created = 0,
        Deleted = 1,

        MarkedAsRead = 2,
        MarkedAsCompleted = 3,
        Imported = 4,

        FaxCompleted = 5,
        FaxFailed = 6,

        PatientIndexed = 7,
        QueueStatusChanged = 8,

        Notification = 9,

        PrintNetCompleted = 10,
        InboundFaxReceived = 11,
        CustomProcessing = 12,
    }
}
