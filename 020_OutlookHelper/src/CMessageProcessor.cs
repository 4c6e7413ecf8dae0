using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MsgReader;

namespace OutlookHelper
{
    /// <summary>
    /// Outlook message (.msg) helper. The message is read with MsgReader, so Outlook is not needed.
    /// "download" saves the message's attachments to the output folder; any other action writes the
    /// message body (an HTML page headed by the sender, recipients and subject) and its attachments
    /// there. The files are first extracted into the helper folder, then moved to the output folder,
    /// under unique names unless -overwrite is set. m_ProcessedPagesCounter counts the message bodies
    /// written: 1 after processing, 0 after a download.
    /// </summary>
    class CMessageProcessor : CCommon
    {
        const string m_sHelperID = "OutlookHelper";

        public string m_sMSGFile;
        public string m_sOutputFolder;
        public bool m_bOwervriteExistingFile;

        private List<string> m_saOutFilesList;

        public CMessageProcessor() : base(m_sHelperID)
        {
            m_sHelperAction = "";
            m_saOutFilesList = new List<string>();
        }

        // ==========================Command line section==========================

        /// <summary>
        /// OutlookHelper.exe -log [ filepath | no | * ] -verb [ download | unpack ] -src message.msg
        /// -outfolder folder -overwrite [ 0 | 1 ]
        /// Booleans are integers, any nonzero value is true.
        /// </summary>
        public bool MSGHelperLoadCMD()
        {
            CCmdLineParser oCmdLine = new CCmdLineParser(Environment.GetCommandLineArgs());
            SetLogFilePath(oCmdLine.GetFeatureValue("-log", "no"));

            SpannedMsgToLog("MSGHelperLoadCMD() begins");
            SpannedMsgToLog("MSGHelperLoadCMD() parsed features list:<br>\r\n" + oCmdLine.GetFeaturesList());

            m_sHelperAction = oCmdLine.GetFeatureValue("-verb", "").ToLower();
            m_sMSGFile = oCmdLine.GetFeatureValue("-src", "");
            m_sOutputFolder = oCmdLine.GetFeatureValue("-outfolder", "");

            try
            {
                m_bOwervriteExistingFile = oCmdLine.GetBooleanFeatureValue("-overwrite", false);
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
                string[] saFiles = new Reader().ExtractToFolder(m_sMSGFile, GetHelperFolderPath());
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
                        sTarget = CreateUnicueFileName(ref sTarget, false);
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

        // ==========================Close section==========================

        /// <summary>
        /// Removes the helper folder and ends the process: exit code 0 after the data block when rc
        /// is true, else 1.
        /// </summary>
        public void OLCloseHelperApp(bool rc = false)
        {
            SpannedMsgToLog("OLCloseHelperApp() begins");

            Clean();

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
                ExitProcess(0);
            }

            SpannedMsgToLog("CloseHelperApp( 'FAIL!' )");
            SpannedMsgToLog("------------------------------");
            ExitProcess(1);
        }
    }
}
