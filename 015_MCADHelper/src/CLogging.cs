/*
 * Appends HTML-flavoured messages to a log file whose path is set with SetLogFilePath. A null
 * path, 'no' or '*' turns logging off. Each message opens the file in append mode, writes one
 * indented line and closes it again, so no handle is held between calls, and the containing folder
 * is created on demand. Write failures are swallowed, and folder-creation failures are reported
 * through the log itself, with a guard against recursion.
 */
using System;
using System.Text;
using System.IO;

namespace MCADHelper
{
    public class CLogging
    {
        string m_sLogFilePath;
        /// <summary>
        /// Set while a folder error is being logged, so that a nested failure goes to the console
        /// instead.
        /// </summary>
        bool m_bLoggingFolderError;

        public CLogging()
        {
        }


        public void _Log(string logMessage, TextWriter w)
        {
            w.WriteLine("  {0}", logMessage);
        }


        public void SetLogFilePath(string str)
        {
            // Trims spaces, CR and LF, so ' log.htm\r\n' becomes 'log.htm'. A null argument
            // throws.
            this.m_sLogFilePath = str.Trim(" \r\n".ToCharArray());
        }

        public void MsgToConsole(string msg)
        {
            Console.WriteLine(msg);
        }

        /// <summary>
        /// Returns the text before the last backslash or slash. A path without one gives an empty
        /// string.
        /// </summary>
        public string GetFileDirectory(ref string sSrcPath)
        {
            int nPos;
            string sResult;

            nPos = sSrcPath.LastIndexOfAny(@"\/".ToCharArray());
            if (nPos < 0)
            {
                sResult = "";
            }
            else
            {
                sResult = sSrcPath.Substring(0, nPos);
            }

            return sResult;
        }

        public bool CreateFolder(ref string sFolderPath)
        {
            if (Directory.Exists(sFolderPath))
            {
                return true;
            }
            try
            {
                Directory.CreateDirectory(sFolderPath);
                if (Directory.Exists(sFolderPath))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                string sError = "CreateFolder('"+sFolderPath+"') FAILED! Exception message: '"+e.Message+"'";
                // ErrorMsgToLog writes through TextMsgToLog, which calls CreateFolder again for
                // the same folder. The flag makes that second failure print to the console and
                // return, which ends the chain after one level.
                if (m_bLoggingFolderError)
                {
                    this.MsgToConsole(sError);
                }
                else
                {
                    m_bLoggingFolderError = true;
                    try
                    {
                        this.ErrorMsgToLog(sError);
                    }
                    finally
                    {
                        m_bLoggingFolderError = false;
                    }
                }
            }
            return false;
        }

        public void TextMsgToLog(string msg)
        {
            if (m_sLogFilePath != null)
            {
                if (!(m_sLogFilePath == "no" || m_sLogFilePath == "*"))
                {
                    string sFolder;

                    sFolder = GetFileDirectory(ref m_sLogFilePath);

                    // An empty folder means a bare file name, which is written relative to the
                    // working directory without creating any folder.
                    if (sFolder == "" || CreateFolder(ref sFolder))
                    {
                        try
                        {
                            using (StreamWriter w = new StreamWriter(m_sLogFilePath, true, Encoding.UTF8))
                            {
                                _Log(msg, w);
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }
        }

        public void SpannedMsgToLog(string msg)
        {
            // The timestamp uses the current culture's format.
            TextMsgToLog("<span>" + msg + " (" + DateTime.Now.ToLocalTime() + ")</span>");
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
