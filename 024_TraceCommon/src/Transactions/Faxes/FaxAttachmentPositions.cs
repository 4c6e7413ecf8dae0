/*
 * Append is 0 and Prepend is 1, so converting by number to AttachmentPositions flips the side.
 */
namespace Trace.Common.Transactions.Faxes
{
    public enum FaxAttachmentPositions
    {
        Append,
        Prepend
    }
}
