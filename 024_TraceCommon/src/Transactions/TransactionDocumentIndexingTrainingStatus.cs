/*
 * Training states with Unknown at -1, so the default value 0 is NotRequested.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionDocumentIndexingTrainingStatus
    {
        Unknown = -1,
        NotRequested = 0,
        Requested = 1
    }
}
