/*
 * Holds the inputs used to build an output file path, as public fields filled by a constructor
 * whose arguments all have defaults. The constructor normalizes the extension and the output
 * folder once.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace FCTaskProc
{
    /// <summary>
    /// Encapsulates details regarding output file path generation.
    /// </summary>
    class CPathGeneratorInfo
    {
        /// <summary>
        /// These fields are public and writable, so a value assigned directly later skips the
        /// constructor's normalization.
        /// </summary>
        public bool m_bOverwriteExistingFile = false;
        public string m_sSrcFilePath = "";
        public string m_sDstFileExt = "";
        public int m_nSrcPageNumber = 0;
        public string m_sOutFolderPath = "";
        public int m_nSrcPagesQty = 0;
        public string m_sWorksheetName = "";

        public CPathGeneratorInfo( bool bOverwriteExistingFile = false, string sSrcFilePath = "", string sDstFileExt = "", 
               int nSrcPageNumber = 0, string sOutFolderPath = "", int nSrcPagesQty = 0, string sWorksheetName = "" )
        {
            m_bOverwriteExistingFile = bOverwriteExistingFile;
            m_sSrcFilePath           = sSrcFilePath;
            // TrimStart removes every leading dot, so ".pdf" and "..pdf" both become "pdf";
            // callers may pass the extension with or without a dot.
            m_sDstFileExt            = sDstFileExt.TrimStart( '.' );
            m_nSrcPageNumber         = nSrcPageNumber;
            // Alternate separators become the primary one; on Windows "C:/out/x" becomes
            // "C:\out\x". The source path is stored unchanged.
            m_sOutFolderPath         = sOutFolderPath.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );
            m_nSrcPagesQty           = nSrcPagesQty;
            m_sWorksheetName         = sWorksheetName;
        }
    }
}
