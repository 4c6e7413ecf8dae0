using System;
using System.IO;

namespace FCTaskProc
{
    /// <summary>
    /// Appends HTML lines to a log file; a null path, "no" or "*" means no log. Write errors are
    /// swallowed so logging never stops a task.
    /// </summary>
    internal static class CLogging
    {
        public static void TextMsgToLog(ref string sLogFilePath, ref string msg)
        {
            if (string.IsNullOrEmpty(sLogFilePath) || sLogFilePath == "no" || sLogFilePath == "*")
                return;
            try
            {
                using (StreamWriter w = new StreamWriter(sLogFilePath, true, System.Text.Encoding.UTF8))
                {
                    w.WriteLine("  {0}", msg);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void SpannedMsgToLog(ref string sLogFilePath, ref string msg)
        {
            string sMsg = "<span>" + msg + " (" + DateTime.Now.ToLocalTime().ToString() + ")</span>";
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
    }
}
