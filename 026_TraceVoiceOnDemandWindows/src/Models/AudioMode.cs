/*
 * Audio states as bit flags; each value is a distinct power of two, so states can be combined.
 */
using System;

namespace Trace.VoiceOnDemand.Windows.Models
{
    [Flags]
    public enum AudioMode
    {
        Stopped = 1,
        Recording = 2,
        Paused = 4,
        Playback = 8,
        Listening = 16
    }
}
