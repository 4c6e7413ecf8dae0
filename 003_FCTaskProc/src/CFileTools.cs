using System;
using System.IO;

namespace ES_Tools
{
    /// <summary>
    /// File operations of the task processor; paths may use '\' or '/'.
    /// </summary>
    public static class CFileTools
    {
        public static bool IsFileExists(string sFile)
        {
            return !string.IsNullOrEmpty(sFile) && File.Exists(sFile);
        }

        /// <summary>
        /// nMode 1 asks for reading, any other value for reading and writing; false when the file
        /// cannot be opened so (missing, locked, no rights).
        /// </summary>
        public static bool CanOpenFile(string sFile, int nMode)
        {
            try
            {
                using (new FileStream(sFile, FileMode.Open, nMode == 1 ? FileAccess.Read : FileAccess.ReadWrite, FileShare.ReadWrite))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string CombinePath(string sFolder, string sName)
        {
            return Path.Combine(sFolder ?? "", sName ?? "");
        }

        public static string GetFileNameExt(string sPath)
        {
            return Path.GetFileName(sPath.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar));
        }

        public static long GetFileLength(string sFile)
        {
            return new FileInfo(sFile).Length;
        }

        /// <summary>
        /// The candidate itself when free, else "name(1).ext", "name(2).ext" and so on. With bCreate
        /// the chosen name is taken at once by an empty file.
        /// </summary>
        public static string CreateUnicueFileName(ref string sCandidate, bool bCreate)
        {
            string sDir = Path.GetDirectoryName(sCandidate) ?? "";
            string sName = Path.GetFileNameWithoutExtension(sCandidate);
            string sExt = Path.GetExtension(sCandidate);
            string sResult = sCandidate;
            for (int n = 1; File.Exists(sResult) || Directory.Exists(sResult); n++)
                sResult = Path.Combine(sDir, sName + "(" + n + ")" + sExt);
            if (bCreate)
                File.Create(sResult).Dispose();
            return sResult;
        }

        public static bool CopyFile(ref string sSrc, ref string sDst)
        {
            try
            {
                File.Copy(sSrc, sDst, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool RemoveFile(ref string sFile)
        {
            try
            {
                if (File.Exists(sFile))
                    File.Delete(sFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
