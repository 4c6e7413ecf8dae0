/*
 * Queue message naming a tracking number and its transaction type and subtype for conversion.
 */
namespace Trace.Common.Queues.Messages
{
    public class DocumentConversionMessage
    {
        public int TrackingNumber { get; set; }

        public string TransactionType { get; set; }

        public string TransactionSubType { get; set; }
    }
}
