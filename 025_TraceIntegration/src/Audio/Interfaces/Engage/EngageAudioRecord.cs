/*
 * Holds one row of the Engage Records query; Dapper maps columns by name, with DN aliased to
 * UserAgent.
 */
namespace Trace.Integration.Audio.Interfaces.Engage {
    using System;

    public class EngageAudioRecord {
        public string UserAgent { get; set; }
        public int Dur { get; set; }
        public DateTime Time { get; set; }
        public DateTime EndTime { get; set; }
        public string uid { get; set; }
        public int CallDuration { get; set; }
        public string PORT { get; set; }
    }
}
