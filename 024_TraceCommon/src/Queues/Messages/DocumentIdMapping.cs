/*
 * Maps a tracking number, and optionally a page, to a document id and URL.
 */
namespace Trace.Common.Queues.Messages
{
    public class DocumentIdMapping
    {
        public int TrackingNumber { get; set; }
        public int? Page { get; set; }
        public string DocumentId { get; set; }
        public string DocumentUrl { get; set; }
    }
}
