/*
 * Indexing message that adds the id of the document to delete.
 */
namespace Trace.Common.Queues.Messages
{
    public class AzureDocumentIndexingDeleteDocumentMessage : AzureDocumentIndexingMessageBase
    {
        public string DocumentId { get; set; }
    }
}
