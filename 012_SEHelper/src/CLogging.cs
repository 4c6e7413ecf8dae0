/*
 * Writes log lines to a UTF-8 text file by appending, with the text wrapped in HTML span markup,
 * and also provides console output and folder helpers. Logging does nothing until SetLogFilePath
 * gives a real path: while the path is null, "no" or "*", every log call returns without writing.
 * Each write reopens the file, first creating its folder through GetFileDirectory and
 * CreateFolder. A CreateFolder failure is itself logged, and m_bLoggingFolderError stops that
 * nested attempt from repeating.
 */
using System;
using System.Text;

using System.IO;
using Microsoft.VisualBasic;

namespace SEHelper
{
	public class CLogging
	{
        
        private string m_sLogFilePath;
        /// <summary>
        /// True only while CreateFolder is logging its own failure. If creating the log folder
        /// fails again inside that nested ErrorMsgToLog call, the message goes to the console
        /// instead of recursing.
        /// </summary>
        private bool m_bLoggingFolderError;

        
		public CLogging() : base()
		{
            m_sLogFilePath = null;
		}
        
		public void _Log(string logMessage, TextWriter w)
		{
            // Every entry is indented by two spaces and ends with a newline.
            w.WriteLine("  {0}", logMessage);
		}
        
		public void SetLogFilePath(string str)
		{
            // Trims spaces, CR and LF from both ends, so a path read as "log.html" followed by a
            // line break is stored as "log.html".
            m_sLogFilePath = str.Trim(new char[] {' ', '\r', '\n'});
		}
        
		public void MsgToConsole(string msg)
		{
            Console.WriteLine(msg);
		}
       
		/// <summary>
		/// Returns the text before the last backslash, e.g. C:\logs\run.html gives C:\logs. Without
		/// a backslash it returns an empty string. Forward slashes are not treated as separators.
		/// </summary>
		public string GetFileDirectory(ref string sSrcPath)
		{
            string GetFileDirectory = default;
            int nPos = sSrcPath.LastIndexOf("\\");
            if (nPos < 0)
            {
                GetFileDirectory = "";
            }
            else
            {
                GetFileDirectory = sSrcPath.Substring(0, nPos);
            }
            return GetFileDirectory;
		}
        
		public bool CreateFolder(ref string sFolderPath)
		{
            bool CreateFolder = default;
            if (Directory.Exists(sFolderPath) == true)
            {
                CreateFolder = true;
                return CreateFolder;
            }
            try
            {
                Directory.CreateDirectory(sFolderPath);
                // If CreateDirectory raises no exception but the folder still does not exist,
                // execution falls through and returns false without logging.
                if (Directory.Exists(sFolderPath) == true)
                {
                    CreateFolder = true;
                    return CreateFolder;
                }
            }
            catch (Exception ex)
            {

                string sError = "CreateFolder('" + sFolderPath + "') FAILED! Exception message: '" + ex.Message + "'";
                if (m_bLoggingFolderError)
                {
                    MsgToConsole(sError);
                }
                else
                {
                    m_bLoggingFolderError = true;
                    try
                    {
                        ErrorMsgToLog(sError);
                    }
                    finally
                    {
                        m_bLoggingFolderError = false;
                    }
                }
            }
            CreateFolder = false;
            return CreateFolder;
		}
        
		public void TextMsgToLog(string msg)
		{
            // A null, "no" or "*" path turns logging off.
            if (Information.IsNothing(m_sLogFilePath))
                return;
            if (m_sLogFilePath == "no" | m_sLogFilePath == "*")
                return;
            string sLogDir = default;
            sLogDir = GetFileDirectory(ref m_sLogFilePath);
            // An empty directory means a bare file name, so no folder is created and the file is
            // opened relative to the current directory.
            if (sLogDir != "" && CreateFolder(ref sLogDir) == false)
                return;
            try
            {
                // Append mode adds to an existing log. Any exception while writing is swallowed,
                // so a failed log write never reaches the caller.
                using (StreamWriter w = new StreamWriter(m_sLogFilePath, true, System.Text.Encoding.UTF8))
                {
                    _Log(msg, w);
                }
            }
            catch (Exception ex)
            {

            }
		}
        
		public void SpannedMsgToLog(string msg)
		{
            TextMsgToLog("<span>" + msg + " (" + DateAndTime.Now.ToLocalTime() + ")</span>");
		}
        
		public void ErrorMsgToLog(string msg)
		{
            TextMsgToLog("<span style=\"background-color:#ff0000;color:#FFFFFF;\">" + msg + "</span>");
		}
        
		public string GetLogPath()
		{
            return m_sLogFilePath;
		}
	}
}
