/*
 * Indexing message that adds a Dnis value and an attempt count.
 */
namespace Trace.Common.Queues.Messages
{
    public class DocumentIndexingStartAnalysisMessage : AzureDocumentIndexingMessageBase
    {
        public string Dnis { get; set; }
        public int Attempts { get; set; }
    }
}
