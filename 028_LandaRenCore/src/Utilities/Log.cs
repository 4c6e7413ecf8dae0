using System;
using System.Diagnostics;
using LandaRen.Core.Exceptions;

namespace LandaRen.Core.Utilities
{
    /// <summary>
    /// Application log of the Trace programs. Entries go to the trace source "LandaRen", so the
    /// program's configuration file chooses the listeners (file, event log, console) and the level.
    /// Each entry names the application, the method and, where known, the tracking number.
    /// </summary>
    public static class Log
    {
        private static readonly TraceSource Source = new TraceSource("LandaRen", SourceLevels.Information);

        public static void LogDetail(ApplicationEnum application, string methodName, string message, int? trackingNumber = null, TraceEventType eventType = TraceEventType.Information)
        {
            Write(application, methodName, message, trackingNumber, null, eventType);
        }

        public static void LogException(ApplicationEnum application, string methodName, string message, Exception ex, TraceEventType eventType = TraceEventType.Error)
        {
            Write(application, methodName, message, null, ex, eventType);
        }

        public static void LogException(ApplicationEnum application, string methodName, string message, int? trackingNumber, Exception ex, TraceEventType eventType = TraceEventType.Error)
        {
            Write(application, methodName, message, trackingNumber, ex, eventType);
        }

        private static void Write(ApplicationEnum application, string methodName, string message, int? trackingNumber, Exception ex, TraceEventType eventType)
        {
            var text = $"{application} | {methodName} | {message}";
            if (trackingNumber.HasValue)
            {
                text += $" | TrackNo {trackingNumber.Value}";
            }

            if (ex != null)
            {
                text += Environment.NewLine + ex.ExceptionAsText();
            }

            // A failing listener must not break the caller's work.
            try
            {
                Source.TraceEvent(eventType, (int)application, text);
                Source.Flush();
            }
            catch
            {
            }
        }
    }
}
