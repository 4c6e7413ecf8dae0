/*
 * Message linking a contact id and a recording path to a tracking number.
 */
namespace Trace.Common.Queues.Messages
{
    public class ConnectS3File
    {
        public string ContactId { get; set; }
        public string RecordingPath { get; set;}
        public int TrackingNumber { get; set; }
    }
}
