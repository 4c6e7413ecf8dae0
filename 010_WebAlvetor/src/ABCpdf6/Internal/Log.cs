/*
 * Writes messages to the Windows Application event log under a source named after the executing
 * assembly; the source is created on first use and the log object is cached. UniqueError drops
 * repeats and caps how many distinct messages get through. Failures inside the event log write are
 * swallowed, so logging does not throw to the caller.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Reflection;

namespace WebAlvetor.ABCpdf6.Internal
{
	/// <summary>
	/// Record details of internal failures.
	/// </summary>
	class Log
	{
		#region UniqueError
		public static void UniqueError(string inMsg)
		{
			UniqueError(inMsg, "");
		}

		/// <summary>
		/// Only inUniqueMsg is compared for repeats, so calls that differ only in description log
		/// once. At most sixteen messages are logged: adding the sixteenth makes the count 16,
		/// which writes the notice below, and every later call returns at the first check.
		/// </summary>
		public static void UniqueError(string inUniqueMsg, string inDescription)
		{
			// this is a reasonable place to filter errors
			if (sErrorList.Count > 15)
				return;

			// skip repeated errors
			if (sErrorList.Contains(inUniqueMsg))
				return;

			sErrorList.Add(inUniqueMsg);
			Error(inUniqueMsg + inDescription);

			if (sErrorList.Count > 15)
				Error("Many errors have been raised. To avoid cluttering the Event Log no more will be recorded.");
		}
		#endregion

		#region Log errors
		public static void Error(string inMsg)
		{
			WriteEntry(inMsg, EventLogEntryType.Error);
		}
		#endregion

		#region Succes log
		public static void Success(string inMsg)
		{
			WriteEntry(inMsg, EventLogEntryType.SuccessAudit);
		}
		#endregion

		#region Write the exception details
		public static void ExceptionDetails(Exception e)
		{
			try
			{
				string desc = String.Format("{0} threw exception '{1}'.\r\n\r\n{2}",
					e.Source, e.Message, e.StackTrace);

				WriteEntry(desc, EventLogEntryType.Error);
			}
			catch {}
		}
		#endregion

		#region Write an EventLog message
		private static void WriteEntry(string inMsg, EventLogEntryType inType)
		{
			try
			{
				GetEventLog().WriteEntry(inMsg, inType);
			}
			catch {}// not much to do here
		}
		#endregion
					
		#region EventLog variable
		private static EventLog sEventLog = null;
		private static EventLog GetEventLog()
		{
			if (sEventLog != null)
				return sEventLog;

			// uses the assembly name
			string appName = Assembly.GetExecutingAssembly().GetName().Name;

			// A missing source is registered against the Application log. If this throws,
			// WriteEntry's catch drops the message and sEventLog stays null, so the next write
			// tries again.
			if(!EventLog.SourceExists(appName))
				EventLog.CreateEventSource(appName, "Application");

			sEventLog = new EventLog("Application", ".", appName);
			return sEventLog;
		}
		#endregion

		private static ArrayList sErrorList = new ArrayList();
	}
}
