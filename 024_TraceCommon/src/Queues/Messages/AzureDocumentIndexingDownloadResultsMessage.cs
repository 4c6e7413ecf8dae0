/*
 * Indexing message carrying the document id for a results download.
 */
namespace Trace.Common.Queues.Messages
{
    public class AzureDocumentIndexingDownloadResultsMessage : AzureDocumentIndexingMessageBase
    {
        public string DocumentId { get; set; }
    }
}
