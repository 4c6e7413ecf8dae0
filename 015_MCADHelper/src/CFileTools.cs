using System;
using System.IO;
using Microsoft.VisualBasic.CompilerServices;

namespace MCADHelper
{
    /// <summary>
    /// File tools of a helper program. Each helper works in its own folder, "&lt;helper ID&gt;-&lt;random&gt;"
    /// under the temp path, made on first use and removed by Clean. Paths are split at '\' and '/'.
    /// </summary>
    public class CFileTools : CLogging
    {
        /// <summary>
        /// Upper bound for every full-path check; name-length budgets subtract the directory, one
        /// separator and the extension from it.
        /// </summary>
        private const int m_nMaxPathLen = 218;

        private string m_sHelperID;
        private string m_sHelperFolder;

        public CFileTools(string sHelperID)
        {
            m_sHelperID = sHelperID;
            m_sHelperFolder = null;
        }

        /// <summary>
        /// Removes the helper folder with all it holds; the next GetHelperFolderPath makes a new one.
        /// </summary>
        public void Clean()
        {
            if (m_sHelperFolder != null && Directory.Exists(m_sHelperFolder))
            {
                try
                {
                    Directory.Delete(m_sHelperFolder, true);
                }
                catch (Exception e)
                {
                    ErrorMsgToLog("Clean(): unable to remove folder '" + m_sHelperFolder + "'. Exception message: '" + e.Message + "'");
                }
            }
            m_sHelperFolder = null;
        }

        public string GetHelperFolderPath()
        {
            if (m_sHelperFolder == null)
            {
                string sFolderPath;
                do
                {
                    sFolderPath = CombinePath(Path.GetTempPath(), m_sHelperID + "-" + Path.GetRandomFileName());
                } while (Directory.Exists(sFolderPath));

                Directory.CreateDirectory(sFolderPath);
                m_sHelperFolder = sFolderPath;
            }
            return m_sHelperFolder;
        }

        public string CombinePath(string sPath1, string sPath2)
        {
            return Path.Combine(sPath1, sPath2);
        }

        /// <summary>
        /// Everything after the last '\' or '/', or the whole string if there is none.
        /// </summary>
        public string GetFileNameExt(ref string sSrcPath)
        {
            if (sSrcPath == null)
            {
                return null;
            }
            return sSrcPath.Substring(sSrcPath.LastIndexOfAny(@"\/".ToCharArray()) + 1);
        }

        /// <summary>
        /// The extension of the file name with its dot, "" when the name has none.
        /// </summary>
        public string GetFileExt(ref string sSrcPath)
        {
            string sFileNameExt = GetFileNameExt(ref sSrcPath);
            if (sFileNameExt == null)
            {
                return null;
            }
            int nPos = sFileNameExt.LastIndexOf(".");
            return nPos < 0 ? "" : sFileNameExt.Substring(nPos);
        }

        /// <summary>
        /// File name without its last extension, e.g. "C:\a\b.tar.gz" gives "b.tar".
        /// </summary>
        public string GetFileName(ref string sSrcPath)
        {
            string sFileNameExt = GetFileNameExt(ref sSrcPath);
            if (sFileNameExt == null)
            {
                return null;
            }
            int nPos = sFileNameExt.LastIndexOf(".");
            return nPos < 0 ? sFileNameExt : sFileNameExt.Substring(0, nPos);
        }

        public long GetFileLength(ref string sFilePath)
        {
            return new FileInfo(sFilePath).Length;
        }

        public bool IsFileExists(ref string sSrcPath)
        {
            return !string.IsNullOrEmpty(sSrcPath) && File.Exists(sSrcPath);
        }

        /// <summary>
        /// A missing file counts as removed and returns true.
        /// </summary>
        public bool RemoveFile(ref string sFile)
        {
            if (!IsFileExists(ref sFile))
            {
                return true;
            }
            try
            {
                File.Delete(sFile);
                return true;
            }
            catch (Exception e)
            {
                ErrorMsgToLog("RemoveFile('" + sFile + "') failed! Exception message: '" + e.Message + "'");
            }
            return false;
        }

        /// <summary>
        /// Returns true without copying when both paths are equal ignoring case. Otherwise the
        /// destination is replaced.
        /// </summary>
        public bool CopyFile(ref string sSrc, ref string sDst)
        {
            if (!IsFileExists(ref sSrc))
            {
                ErrorMsgToLog("CopyFile(): '" + sSrc + "' not found.");
                return false;
            }
            if (string.Compare(sSrc, sDst, true) == 0)
            {
                return true;
            }
            try
            {
                File.Copy(sSrc, sDst, true);
                return true;
            }
            catch (Exception e)
            {
                ErrorMsgToLog("CopyFile('" + sSrc + "', '" + sDst + "') failed! Exception message: '" + e.Message + "'");
            }
            return false;
        }

        /// <summary>
        /// Copy, then delete the source; a file moved onto itself stays where it is.
        /// </summary>
        public bool MoveFile(ref string sSrc, ref string sDst)
        {
            if (!CopyFile(ref sSrc, ref sDst))
            {
                return false;
            }
            if (string.Compare(sSrc, sDst, true) != 0)
            {
                RemoveFile(ref sSrc);
            }
            return true;
        }

        /// <summary>
        /// Returns a free path in the source's directory, cutting the name to fit the length limit
        /// and appending " (1)", " (2)" … on clashes. With bCreateFile the empty file is made at once
        /// to reserve the name.
        /// </summary>
        public string CreateUnicueFileName(ref string sSrcPath, bool bCreateFile = true)
        {
            string sDstDirectory = GetFileDirectory(ref sSrcPath);
            string sFileExt = GetFileExt(ref sSrcPath);
            string sFileName = GetFileName(ref sSrcPath);

            if (sDstDirectory != "" && !CreateFolder(ref sDstDirectory))
            {
                throw new Exception("CFileTools::CreateUnicueFileName() is unable to create folder '" + sDstDirectory + "'");
            }

            int nMaxFileNameLen = m_nMaxPathLen - (sDstDirectory.Length + 1 + sFileExt.Length);
            if (nMaxFileNameLen < 1)
            {
                throw new Exception("CFileTools::CreateUnicueFileName() is unable to create file in folder '" + sDstDirectory + "'. Full path length is more than " + m_nMaxPathLen + " characters!");
            }

            string sRc = CombinePath(sDstDirectory, sFileName.Substring(0, Conversions.ToInteger(CMath.Minimum(sFileName.Length, nMaxFileNameLen))) + sFileExt);

            int nCounter = 1;
            while (IsFileExists(ref sRc))
            {
                string sNewFileName = " (" + nCounter.ToString() + ")";
                // The budget is recomputed for each counter because the suffix grows.
                nMaxFileNameLen = m_nMaxPathLen - (sDstDirectory.Length + 1 + sNewFileName.Length + sFileExt.Length);
                int nNameLen = Conversions.ToInteger(CMath.Minimum(sFileName.Length, nMaxFileNameLen));

                sRc = CombinePath(sDstDirectory, sFileName.Substring(0, nNameLen) + sNewFileName + sFileExt);
                nCounter++;
            }

            if (bCreateFile)
            {
                File.Create(sRc).Close();
            }
            return sRc;
        }

        /// <summary>
        /// Returns sFile itself if it can be read and its path is short enough. Otherwise copies it
        /// into the helper folder under a unique name and clears Hidden and ReadOnly. A failure,
        /// a missing file included, is logged and gives null.
        /// </summary>
        public string GetProcessableDocumentFile(ref string sFile)
        {
            try
            {
                if (!IsFileExists(ref sFile))
                {
                    throw new Exception("'" + sFile + "' not found.");
                }

                try
                {
                    File.OpenRead(sFile).Close();
                    if (sFile.Length <= m_nMaxPathLen)
                    {
                        return sFile;
                    }
                }
                catch (Exception e)
                {
                    SpannedMsgToLog("GetProcessableDocumentFile(): '" + sFile + "' can not be read in place: '" + e.Message + "'");
                }

                string sDstPath = CombinePath(GetHelperFolderPath(), GetFileNameExt(ref sFile));
                string sDstFile = CreateUnicueFileName(ref sDstPath, true);

                File.Copy(sFile, sDstFile, true);
                File.SetAttributes(sDstFile, File.GetAttributes(sDstFile) & ~(FileAttributes.Hidden | FileAttributes.ReadOnly));
                return sDstFile;
            }
            catch (Exception e)
            {
                ErrorMsgToLog("GetProcessableDocumentFile() failed: " + e.Message);
            }
            return null;
        }
    }
}
