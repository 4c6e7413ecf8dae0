/*
 * Holds one queued message: its id, owning queue, text body, time to live, and when it was queued
 * and dequeued.
 */
using System;

namespace Trace.Common.Queues
{
    public class Message
    {
        public int MessageId { get; set; }
        public int MessageQueueId { get; set; }
        public string Body { get; set; }
        public int TimeToLive { get; set; }
        public DateTime DateQueued { get; set; }
        public DateTime DateDequeued { get; set; }
    }
}
