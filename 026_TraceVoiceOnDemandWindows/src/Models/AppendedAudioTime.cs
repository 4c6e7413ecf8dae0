/*
 * Holds two audio lengths, one without pauses and one including them.
 */
using System;

namespace Trace.VoiceOnDemand.Windows.Models
{
    public class AppendedAudioTime
    {
        public TimeSpan Duration { get; set; }
        public TimeSpan DurationWithPauses { get; set; }
    }
}
