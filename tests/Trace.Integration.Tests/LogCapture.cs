using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;

namespace Trace.Integration.Tests
{
    /// <summary>
    /// Keeps what the code logs on the "LandaRen" trace source (App.config adds it there).
    /// </summary>
    public class LogCapture : TraceListener
    {
        private static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

        public override void Write(string message) => Lines.Enqueue(message);

        public override void WriteLine(string message) => Lines.Enqueue(message);

        public static bool Contains(string text) => Lines.Any(line => line.Contains(text));
    }
}
