/*
 * Queue message naming a tracking number, an archive operation type and a hold-override flag.
 */
namespace Trace.Common.Queues.Messages
{
    public class ArchiveOnDemandMessage
    {
        public int TrackingNumber { get; set; }
        public ArchiveOnDemandTypes ArchiveOperationType { get; set; }
        public bool OverrideHold { get; set; }
    }
}
