/*
 * Tracking number and optional abort timestamp shared by the document-indexing messages.
 */
using System;

namespace Trace.Common.Queues.Messages
{
    public class AzureDocumentIndexingMessageBase
    {
        public int TrackingNumber { get; set; }

        public DateTime? AbortAfterTimestamp { get; set; }
    }
}
