/*
 * A snooze flag with an optional date that may be null.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    public class SnoozeSetting
    {
        public bool IsSnoozed { get; set; }
        public DateTime? DateSnooze { get; set; }
    }
}
