/*
 * Queue modes numbered 0 to 3, with Neutral as the default and Closed last.
 */
namespace Trace.Common.Queues.Providers
{
    public enum QueueMode
    {
        Neutral,
        Sending,
        Receiving,
        Closed
    }
}
