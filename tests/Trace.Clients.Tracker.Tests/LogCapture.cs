using System.Collections.Generic;
using System.Diagnostics;

namespace Trace.Clients.Tracker.Tests
{
    /// <summary>
    /// Keeps the entries written to the "LandaRen" trace source (see App.config).
    /// </summary>
    public class LogCapture : TraceListener
    {
        private static readonly List<string> Entries = new List<string>();

        public static string[] Take()
        {
            lock (Entries)
            {
                var taken = Entries.ToArray();
                Entries.Clear();
                return taken;
            }
        }

        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            lock (Entries)
            {
                Entries.Add(message);
            }
        }
    }
}
