/*
 * Direction of an on-demand archive request: Archive 0 or Unarchive 1.
 */
namespace Trace.Common.Queues.Messages
{
    public enum ArchiveOnDemandTypes
    {
        Archive,
        Unarchive
    }
}
