/*
 * Queue ids with fixed numbers that have gaps, 2 and 11 to 13; no member has value 0.
 */
namespace Trace.Common.Queues
{
    public enum QueueNames
    {
        AzureDocumentIndexingUpdateTransactionStatus = 2,

        DocumentIndexingStartAnalysis = 11,
        AzureDocumentIndexingDownloadResults = 12,
        AzureDocumentIndexingDeleteDocument = 13
    }
}
