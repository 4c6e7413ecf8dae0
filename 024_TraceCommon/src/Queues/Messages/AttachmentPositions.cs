/*
 * Front is 0 and End is 1, the reverse of FaxAttachmentPositions' numbering.
 */
namespace Trace.Common.Queues.Messages
{
    public enum AttachmentPositions
    {
        Front,
        End
    }

}
