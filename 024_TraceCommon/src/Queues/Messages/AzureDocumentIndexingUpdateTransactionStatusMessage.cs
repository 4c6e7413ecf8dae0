/*
 * Indexing message carrying a new document-indexing status and a document id for a tracking
 * number.
 */
namespace Trace.Common.Queues.Messages
{
    public class AzureDocumentIndexingUpdateTransactionStatusMessage : AzureDocumentIndexingMessageBase
    {
        public Transactions.DocumentIndexingStatus Status { get; set; }

        public string DocumentId { get; set; }
    }
}
