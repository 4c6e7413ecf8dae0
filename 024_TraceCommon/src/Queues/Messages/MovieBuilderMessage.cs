/*
 * Queue message holding one call's server, tracking number, user and call type, the call and
 * recording start and end times, and their lengths.
 */
using System;

namespace Trace.Common.Queues.Messages
{
    public class MovieBuilderMessage
    {
        public int ServerId { get; set; }

        public int TrackingNumber { get; set; }

        public string UserId { get; set; }

        public string CallType { get; set; }

        public DateTime CallStart { get; set; }

        public DateTime RecordingStart { get; set; }

        public DateTime RecordingEnd { get; set; }

        public int RecordingLength { get; set; }

        public int CallDuration { get; set; }
    }
}
