using System;
using System.IO;
using ES_Tools;
using Utils;
using static FCTaskProc.ITaskProc;

namespace FCTaskProc
{
    internal static class CCommon
    {
        /// <summary>
        /// The extension (without dot) of the files a save settings object asks for; null when the
        /// object is no CSaveSettings or its format has no extension.
        /// </summary>
        public static string GetFileExt(object saveSettings)
        {
            CSaveSettings ss = saveSettings as CSaveSettings;
            return ss == null ? null : new FilesInfo().GetExtension(ss.dstFileType);
        }

        /// <summary>
        /// Out folder + expanded template + "." + extension. The template takes %name% (source file
        /// name without extension), %page%, %pages% and %sheet%; an empty one means %name%. When
        /// existing files must not be overwritten, a free name is taken ("name(1).ext").
        /// </summary>
        public static string GenerateFilePath(string sTemplate, CPathGeneratorInfo info, string sLogFilePath)
        {
            if (string.IsNullOrEmpty(sTemplate))
                sTemplate = "%name%";
            string sName = sTemplate
                .Replace("%name%", Path.GetFileNameWithoutExtension(info.m_sSrcFilePath))
                .Replace("%page%", info.m_nSrcPageNumber.ToString())
                .Replace("%pages%", info.m_nSrcPagesQty.ToString())
                .Replace("%sheet%", info.m_sWorksheetName);
            string sPath = CFileTools.CombinePath(info.m_sOutFolderPath, sName.MakeSafeFilename('_') + "." + info.m_sDstFileExt);
            if (!info.m_bOverwriteExistingFile)
                sPath = CFileTools.CreateUnicueFileName(ref sPath, false);
            string sMsg = "GenerateFilePath(): '" + sPath + "'";
            CLogging.SpannedMsgToLog(ref sLogFilePath, ref sMsg);
            return sPath;
        }
    }
}
