using System;
using ES_Tools;
using Utils;
using System.Data.OleDb;

namespace FCTaskProc
{
    class CSrcFileKeeper :  IDisposable
    {
        private string sTempSrcFile;
        private string m_sLogFilePath;
        private string m_sHelperFolder;

        /// <summary>
        /// sSrcFilePath is passed by ref because it may be replaced with the path of a temporary
        /// copy; callers must use the updated value and dispose this object once they are done with
        /// the file.
        /// </summary>
        public CSrcFileKeeper(ref string sSrcFilePath, string sLogFilePath,string sHelperFolder)
        {
            // Конструктор   Конструктор   Конструктор   Конструктор   Конструктор   Конструктор   Конструктор   Конструктор 
            // Конструктор   Конструктор   Конструктор   Конструктор   Конструктор   Конструктор   Конструктор   Конструктор 

            sTempSrcFile        = null;
            m_sLogFilePath      = null;
            m_sHelperFolder     = null;

            m_sLogFilePath      = sLogFilePath;
            m_sHelperFolder     = sHelperFolder;

            string sWrkFilePath;
            sWrkFilePath = sSrcFilePath;

            // prepare the source file
            // NOTE: since source file could not originally be locked for reading it can be created during this procedure
            // so that the references to the source should be changed after the calling

            ERetcode eRC;
            eRC = PrepareSourceFile(ref sWrkFilePath);
            // Any result other than OK, for example a missing file or a failed copy, aborts
            // construction, so no object exists to clean up afterwards.
            if (eRC != ERetcode.OK)
                throw new Exception("CSrcFileKeeper::PrepareSourceFile() failed! Error code: " + eRC.ToString());

            // Only when the source was unreadable does the path change; then the copy in the
            // helper folder becomes both the caller's source path and the file this object deletes
            // on Dispose. An unchanged path means nothing is deleted later.
            if (sWrkFilePath != sSrcFilePath)
            {
                // if the source file was recreated preserve
                // references to both new and temporary file paths

                sTempSrcFile     = sWrkFilePath;
                sSrcFilePath     = sWrkFilePath;
            }
        }

        /// <summary>
        /// This only removes a temporary copy made by the constructor; the user's original source
        /// file is never touched.
        /// </summary>
        public void Dispose()
        {
            // Деструктор    Деструктор    Деструктор    Деструктор    Деструктор    Деструктор    Деструктор    Деструктор
            // Деструктор    Деструктор    Деструктор    Деструктор    Деструктор    Деструктор    Деструктор    Деструктор

            if (!string.IsNullOrEmpty(sTempSrcFile))
                ES_Tools.CFileTools.RemoveFile(ref sTempSrcFile);
        }

        private ERetcode PrepareSourceFile(ref string sFile)
        {
            // this function is a "bridge" between source file location (supplied by the user) and file operations
            // it stays here for future releases, other classes should call the similar functions as this one

            if (!CFileTools.IsFileExists(sFile))
                return ERetcode.FileNotFound;

            if (!CFileTools.CanOpenFile(sFile, 1))
            {
                // !!! DO NOT REMOVE UNDER ANY CIRCUMSTANCES !!!
                // Here is one of those file operations we are all so afraid of. However, this submit task should not be
                // executed after the task processor is ready for scan. So if some one is very fast and managed to lock the
                // file since a second it gave it to us, then "I am sorry he was really fast".

                string sMsg = "CSrcFileKeeper::PrepareSourceFile('" + sFile + "') - unable to open file for reading";
                CLogging.WarningMsgToLog(ref m_sLogFilePath, ref sMsg);

                string            sGenericFileName;
                string            sCandidateFileName = CFileTools.CombinePath(m_sHelperFolder, CFileTools.GetFileNameExt(sFile));
                // A unique name keeps two locked sources with the same file name from overwriting
                // each other's copy in the helper folder.
                sGenericFileName = CFileTools.CreateUnicueFileName(ref sCandidateFileName, false);
                if ( !CFileTools.CopyFile(ref sFile, ref sGenericFileName))
                {
                    sMsg = "CSrcFileKeeper::PrepareSourceFile(...) is unable to copy file '" + sFile
                        + "' to '" + sGenericFileName + "'";
                    CLogging.ErrorMsgToLog(ref m_sLogFilePath, ref sMsg);
                    // The copy failed, so sFile keeps the original path and the constructor
                    // throws.
                    return ERetcode.WriteError;
                }

                // correct the source file path
                sFile = sGenericFileName;
                sMsg = "New source file path: " + sFile;
                CLogging.WarningMsgToLog(ref m_sLogFilePath, ref sMsg);
            }

            return ERetcode.OK;
        }
    }
}
