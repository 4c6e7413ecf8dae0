/*
 * Appends log lines to a text file as UTF-8, wrapping each message in an HTML span: plain with a
 * local timestamp, or styled for errors and warnings. Each write opens the file in append mode,
 * writes one indented line and closes it. MakeLoggingReady decides whether logging is enabled and
 * creates the log folder.
 */
using System;
using System.Windows;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.IO;

namespace ABCHelper
{
	public class CLogging
	{
		public CLogging()
		{
		}

		public static void _Log(string logMessage, TextWriter w)
		{
			w.WriteLine("  {0}", logMessage);
		}

		public static void MsgToConsole(string msg)
		{
			Console.WriteLine(msg);
		}

		/// <summary>
		/// Any exception, such as a missing folder or a locked file, drops the message without
		/// reporting it.
		/// </summary>
		public static void TextMsgToLog(ref string sLogFilePath, ref string msg)
		{
			try
			{
				using (StreamWriter w = new StreamWriter(sLogFilePath, true, System.Text.Encoding.UTF8))
				{
					_Log(msg, w);
				}
			}
			catch (Exception ex)
			{
			}
		}

		public static void SpannedMsgToLog(ref string sLogFilePath, ref string msg)
		{
			string sMsg = "<span>" + msg + " (" + Microsoft.VisualBasic.DateAndTime.Now.ToLocalTime().ToString() + ")</span>";
			TextMsgToLog(ref sLogFilePath, ref sMsg);
		}


		public static void ErrorMsgToLog(ref string sLogFilePath, ref string msg)
		{
			string sMsg = "<span style=\"background-color:#ff0000;color:#FFFFFF;\">" + msg + "</span>";
			TextMsgToLog(ref sLogFilePath, ref sMsg);
		}

		public static void WarningMsgToLog(ref string sLogFilePath, ref string msg)
		{
			string sMsg = "<span style=\"background-color:#ffff00;color:#000000;\">" + msg + "</span>";
			TextMsgToLog(ref sLogFilePath, ref sMsg);
		}

		public static bool MakeLoggingReady(ref string sLogFilePath, ref string sLogDir)
		{
			if (Information.IsNothing(sLogFilePath))
				return false;

			// Null, "no" or "*" (case-sensitive binary compare) disable logging. Otherwise success
			// depends only on creating sLogDir, not on the folder in sLogFilePath.
			if ((Operators.CompareString(sLogFilePath, "no", false) == 0) | (Operators.CompareString(sLogFilePath, "*", false) == 0))
				return false;

			try
			{
				CFileTools2.CreateFolder(ref sLogDir);
			}
			catch (Exception ex)
			{
				return false;
			}
			return true;
		}
	}
}
