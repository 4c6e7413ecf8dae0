/*
 * Describes a user's latest call: tracking number, recording and inbound flags, start time, a
 * nullable end time and a separate IsFound flag.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    public class MostRecentUserCall
    {
        public bool IsFound { get; set; }

        public int TrackingNumber { get; set; }

        public bool IsRecording { get; set; }

        public bool IsCallInbound { get; set; }

        public DateTime CallStart { get; set; }

        public DateTime? CallEnd { get; set; }
    }
}
