using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MsgReader;

namespace OutlookHelper
{
    /// <summary>
    /// Outlook message (.msg) helper. The message is read with MsgReader, so Outlook is not needed.
    /// "download" saves the message's attachments to the output folder; any other action writes the
    /// message body (an HTML page headed by the sender, recipients and subject) and its attachments
    /// there. The files are first extracted into the helper folder, then moved to the output folder,
    /// under unique names unless -overwrite is set.
    /// </summary>
    class CMessageProcessor
    {
        const string m_sHelperID = "OutlookHelper";

        public string m_sHelperAction;
        public string m_sMSGFile;
        public string m_sOutputFolder;
        public bool m_bOwervriteExistingFile;

        /// <summary>
        /// Counts the message bodies written: 1 after processing, 0 after a download.
        /// </summary>
        public int m_ProcessedPagesCounter;

        public DateTime m_HelperStartTime;

        private string m_sLogFilePath;
        private string m_sHelperFolder;
        private List<string> m_saOutFilesList;

        public CMessageProcessor()
        {
            m_sHelperAction = "";
            m_ProcessedPagesCounter = 0;
            m_saOutFilesList = new List<string>();
            m_HelperStartTime = DateTime.Now.ToLocalTime();
        }

        // ==========================Log section==========================

        /// <summary>
        /// Appends a line to the log; nothing is written while the path is null, "no" or "*".
        /// </summary>
        public void TextMsgToLog(string msg)
        {
            if (m_sLogFilePath == null || m_sLogFilePath == "no" || m_sLogFilePath == "*")
            {
                return;
            }

            try
            {
                string sFolder = Path.GetDirectoryName(Path.GetFullPath(m_sLogFilePath));
                Directory.CreateDirectory(sFolder);
                using (StreamWriter w = new StreamWriter(m_sLogFilePath, true, Encoding.UTF8))
                {
                    w.WriteLine("  {0}", msg);
                }
            }
            catch (Exception e)
            {
            }
        }

        public void SpannedMsgToLog(string msg)
        {
            TextMsgToLog("<span>" + msg + " (" + DateTime.Now.ToLocalTime() + ")</span>");
        }

        public void ErrorMsgToLog(string msg)
        {
            TextMsgToLog("<span style=\"background-color:#ff0000;color:#FFFFFF;\">" + msg + "</span>");
        }

        // ==========================Command line section==========================

        /// <summary>
        /// OutlookHelper.exe -log [ filepath | no | * ] -verb [ download | unpack ] -src message.msg
        /// -outfolder folder -overwrite [ 0 | 1 ]
        /// Names and values come in pairs after the program path; a repeated name keeps its first
        /// value. Booleans are integers, any nonzero value is true.
        /// </summary>
        public bool MSGHelperLoadCMD()
        {
            string[] saArgs = Environment.GetCommandLineArgs();
            Dictionary<string, string> args = new Dictionary<string, string>();
            for (int nPos = 1; nPos + 1 < saArgs.Length; nPos += 2)
            {
                if (!args.ContainsKey(saArgs[nPos]))
                {
                    args.Add(saArgs[nPos], saArgs[nPos + 1]);
                }
            }

            Func<string, string, string> GetFeatureValue = (sFeature, sDefault) =>
                args.ContainsKey(sFeature) && args[sFeature].Length > 0 ? args[sFeature] : sDefault;

            m_sLogFilePath = GetFeatureValue("-log", "no").Trim(" \r\n".ToCharArray());

            SpannedMsgToLog("MSGHelperLoadCMD() begins");
            SpannedMsgToLog("MSGHelperLoadCMD() parsed features list:<br>\r\n" +
                string.Join("", args.Select(kvp => kvp.Key + " '" + kvp.Value + "'<br>\r\n")));

            m_sHelperAction = GetFeatureValue("-verb", "").ToLower();
            m_sMSGFile = GetFeatureValue("-src", "");
            m_sOutputFolder = GetFeatureValue("-outfolder", "");

            try
            {
                m_bOwervriteExistingFile = Convert.ToInt32(GetFeatureValue("-overwrite", "0")) != 0;
            }
            catch (Exception e)
            {
                ErrorMsgToLog("MSGHelperLoadCMD() failed: -overwrite is not a number. Exception message: '" + e.Message + "'");
                return false;
            }

            if (m_sMSGFile.Length == 0 || m_sOutputFolder.Length == 0)
            {
                ErrorMsgToLog("MSGHelperLoadCMD() failed: -src and -outfolder are required.");
                return false;
            }

            SpannedMsgToLog("MSGHelperLoadCMD() succeed.");
            return true;
        }

        // ==========================Actions section==========================

        public bool ProcessMSGFile()
        {
            SpannedMsgToLog("ProcessMSGFile() begins");

            string[] saFiles = ExtractMessage();
            if (saFiles == null)
            {
                return false;
            }

            m_ProcessedPagesCounter += 1;
            return MoveToOutputFolder(saFiles);
        }

        public bool DownloadMSGFiles()
        {
            SpannedMsgToLog("DownloadMSGFiles() begins");

            string[] saFiles = ExtractMessage();
            if (saFiles == null)
            {
                return false;
            }

            // The first file is the message body; the attachments follow it.
            return MoveToOutputFolder(saFiles.Skip(1));
        }

        /// <summary>
        /// Writes the message body and then each attachment into a new helper folder and returns
        /// their paths in that order, or null when the message cannot be read.
        /// </summary>
        private string[] ExtractMessage()
        {
            if (!File.Exists(m_sMSGFile))
            {
                ErrorMsgToLog("ExtractMessage() failed: message file not found: '" + m_sMSGFile + "'");
                return null;
            }

            try
            {
                m_sHelperFolder = Path.Combine(Path.GetTempPath(), m_sHelperID, Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(m_sHelperFolder);

                string[] saFiles = new Reader().ExtractToFolder(m_sMSGFile, m_sHelperFolder);
                SpannedMsgToLog("ExtractMessage(): '" + m_sMSGFile + "' gives " + saFiles.Length + " file(s)");
                return saFiles;
            }
            catch (Exception e)
            {
                ErrorMsgToLog("ExtractMessage() failed to read '" + m_sMSGFile + "'. Exception message: '" + e.Message + "'");
                return null;
            }
        }

        private bool MoveToOutputFolder(IEnumerable<string> saFiles)
        {
            try
            {
                Directory.CreateDirectory(m_sOutputFolder);
                foreach (string sFile in saFiles)
                {
                    string sTarget = Path.Combine(m_sOutputFolder, Path.GetFileName(sFile));
                    if (m_bOwervriteExistingFile)
                    {
                        File.Delete(sTarget);
                    }
                    else
                    {
                        sTarget = CreateUnicueFileName(sTarget);
                    }

                    File.Move(sFile, sTarget);
                    SpannedMsgToLog("MoveToOutputFolder(): '" + sTarget + "' (" + new FileInfo(sTarget).Length + " bytes)");
                    m_saOutFilesList.Add(sTarget);
                }
            }
            catch (Exception e)
            {
                ErrorMsgToLog("MoveToOutputFolder() failed. Exception message: '" + e.Message + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// "name.ext" if it is free, else the first free of "name (1).ext", "name (2).ext", ...
        /// </summary>
        private static string CreateUnicueFileName(string sPath)
        {
            string sFolder = Path.GetDirectoryName(sPath);
            string sName = Path.GetFileNameWithoutExtension(sPath);
            string sExt = Path.GetExtension(sPath);

            for (int nCounter = 1; File.Exists(sPath); nCounter++)
            {
                sPath = Path.Combine(sFolder, sName + " (" + nCounter + ")" + sExt);
            }
            return sPath;
        }

        // ==========================Close section==========================

        /// <summary>
        /// Removes the helper folder and ends the process: exit code 0 after the data block when rc
        /// is true, else 1.
        /// </summary>
        public void OLCloseHelperApp(bool rc = false)
        {
            SpannedMsgToLog("OLCloseHelperApp() begins");

            try
            {
                if (m_sHelperFolder != null)
                {
                    Directory.Delete(m_sHelperFolder, true);
                }
            }
            catch (Exception e)
            {
                SpannedMsgToLog("OLCloseHelperApp(): helper folder is not removed: '" + e.Message + "'");
            }

            SpannedMsgToLog("TimeSpent= " + (DateTime.Now.ToLocalTime() - m_HelperStartTime).TotalSeconds + " sec");

            if (rc)
            {
                TextMsgToLog("<!--data-->");
                TextMsgToLog("PageCount=" + m_ProcessedPagesCounter);
                TextMsgToLog("FilesCount=" + m_saOutFilesList.Count);
                for (int n = 0; n < m_saOutFilesList.Count; n++)
                {
                    TextMsgToLog("f" + (n + 1) + "=\"" + m_saOutFilesList[n] + "\"");
                }
                TextMsgToLog("<!--/data-->");
                SpannedMsgToLog("CloseHelperApp( 'success' )");
                SpannedMsgToLog("------------------------------");
                Environment.Exit(0);
            }

            SpannedMsgToLog("CloseHelperApp( 'FAIL!' )");
            SpannedMsgToLog("------------------------------");
            Environment.Exit(1);
        }
    }
}
