/*
 * Event data that pairs an integer tracking number with a command string.
 */
using System;

namespace Trace.VoiceOnDemand.Windows.Models
{
    public class EditEventArgs : EventArgs
    {
        public int TrackingNumber { get; set; }
        public string Command { get; set; }
    }
}
