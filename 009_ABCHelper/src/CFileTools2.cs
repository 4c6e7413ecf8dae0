/*
 * Path and file helpers used when preparing documents: they split paths into folder, name and
 * extension at the last backslash or directory separator, make unique file names and temporary
 * folders, and copy, move and delete files. GetProcessableDocumentFile ties them together. It
 * returns the source file when the file opens with the wanted access and its path fits the
 * 218-character limit. Otherwise it copies the file into a helper folder under a name from
 * CreateUnicueFileName and clears Hidden and ReadOnly on the copy. Existence checks, deletes and
 * copies of single files go through LongFilePathIO. CreateUnicueFileName writes its slash
 * replacement back to the caller's variable.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Permissions;

namespace ABCHelper
{
    /// <summary>
    /// Holds no instance state: every member except the empty constructor is static, so the class
    /// is used without creating an object.
    /// </summary>
    public class CFileTools2
    {
        /// <summary>
        /// Longest full path accepted, in characters, inclusive. ValidatePathLength,
        /// IsFileNameTooLong and CreateUnicueFileName all measure against it; the last two subtract
        /// folder, separator and extension to get the room left for the name.
        /// </summary>
        private const int m_nMaxPathLen = 218;

        public CFileTools2() { }

        /// <summary>
        /// Path.Combine returns sPath2 alone when it is rooted, so a rooted second part discards
        /// sPath1.
        /// </summary>
        public static string CombinePath(string sPath1, string sPath2)
        {
            return Path.Combine(sPath1, sPath2);
        }

        /// <summary>
        /// Makes and returns a new folder under the system temp path, named sHelperID, a hyphen and
        /// a random name, e.g. '&lt;temp&gt;\ID-abcd1234.xyz'. Random names are drawn until one not
        /// already present is found, then CreateFolder makes it and throws if it cannot.
        /// </summary>
        public static string GetProcessableFolder(string sHelperID)
        {
            string sFolderPath = default;

            string sTempPath = Path.GetTempPath();
            do
            {
                sFolderPath = CombinePath(sTempPath, sHelperID + "-" + Path.GetRandomFileName());
            } while ( Directory.Exists(sFolderPath) );

            CreateFolder(ref sFolderPath);

            return sFolderPath;
        }


        /// <summary>
        /// Creates the folder, with any missing parents, only when it is absent. It checks again
        /// afterwards, so a creation that did not take effect throws instead of returning normally.
        /// The ref parameter is read but never reassigned.
        /// </summary>
        public static void CreateFolder(ref string sFolderPath)
        {
            if ( !Directory.Exists(sFolderPath) )
            {
                Directory.CreateDirectory(sFolderPath);
                if ( !Directory.Exists(sFolderPath) )
                {
                    throw new Exception("CFileTools2::CreateFolder() is unable to create folder '" + sFolderPath + "'");
                }
            }
        }


        /// <summary>
        /// Deletes the folder and everything in it. Any exception from the delete is recorded, then
        /// cleared in the Visual Basic error state and dropped, so a partial or failed delete still
        /// returns normally.
        /// </summary>
        public static void RemoveFolder(ref string sFolderPath)
        {
            if ( Directory.Exists(sFolderPath) )
            {
                try
                {
                    Directory.Delete(sFolderPath, true);
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }
            }

            Directory.Exists(sFolderPath);
        }


        /// <summary>
        /// Returns the length in bytes, read through the Visual Basic FileSystem.FileLen.
        /// </summary>
        public static long GetFileLength(ref string sFilePath)
        {
            return FileSystem.FileLen(sFilePath);
        }


        public static bool IsFileExists(ref string sSrcPath)
        {
            return LongFilePathIO.PathExists(ref sSrcPath);
        }


        /// <summary>
        /// Tests access by really opening the file and closing the stream at once: 1 opens for
        /// reading, 2 or 3 for writing. A missing file, an open that throws, or any other nAccess
        /// (which leaves fs null, so Close throws) all end as false.
        /// </summary>
        public static bool CanOpenFile(ref string sSrcPath, int nAccess)
        {
            bool functionReturnValue = false;

            if ( !IsFileExists(ref sSrcPath) )
            {
                functionReturnValue = false;
                return functionReturnValue;
            }

            FileStream fs = null;
            try
            {
                switch ( nAccess )
                {
                    case 1:
                        {
                            fs = File.OpenRead(sSrcPath);
                            break;
                        }

                    case 2:
                    case 3:
                        {
                            fs = File.OpenWrite(sSrcPath);
                            break;
                        }
                }
                fs.Close();

                functionReturnValue = true;
                return functionReturnValue;

            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            return false;
        }


        /// <summary>
        /// True when the full path has at most 218 characters; a null path throws.
        /// </summary>
        public static bool ValidatePathLength(string sFile)
        {
            return sFile.Length <= m_nMaxPathLen;
        }


        /// <summary>
        /// Returns everything after the last backslash or directory separator ('/' on Linux), or
        /// the whole string if there is none.
        /// </summary>
        public static string GetFileNameExt(ref string sSrcPath)
        {
            if ( Information.IsNothing(sSrcPath) )
            {
                return null;
            }

            // LastIndexOfAny gives -1 when there is no separator, so +1 starts at 0 and the whole
            // string comes back. 'C:\a\b.txt' gives 'b.txt', and a path ending in a separator
            // gives ''.
            return sSrcPath.Substring(sSrcPath.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }) + 1);
        }


        /// <summary>
        /// Returns the text before the last backslash or directory separator, or null if there is
        /// none, e.g. "C:\a\b.txt" gives "C:\a".
        /// </summary>
        public static string GetFileDirectory(ref string sSrcPath)
        {
            if ( Information.IsNothing(sSrcPath) )
            {
                return null;
            }

            int nPos;

            nPos = sSrcPath.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar });
            // A separator at position 0, as in '\file', gives '' rather than null.
            if ( nPos < 0 )
            {
                return null;
            }

            return sSrcPath.Substring(0, nPos);
        }


        /// <summary>
        /// Returns the extension including the dot, or null without one. Only a dot after the last
        /// backslash or directory separator counts, so "C:\a.b\file" gives null.
        /// </summary>
        public static string GetFileExt(ref string sSrcPath)
        {
            if ( Information.IsNothing(sSrcPath) )
            {
                return null;
            }

            int nPos;

            nPos = sSrcPath.LastIndexOf(".");

            // A name ending in a dot, 'C:\a.', gives '.', and a dotfile such as 'C:\.cfg' gives
            // '.cfg'.
            if ( nPos < 0 || nPos < sSrcPath.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }) )
            {
                return null;
            }

            return sSrcPath.Substring(nPos);
        }


        /// <summary>
        /// Returns the file name without its extension, cutting at the last dot of the part after
        /// the last separator. 'C:\a\b.tar.gz' gives 'b.tar', 'C:\a\b' gives 'b', and 'C:\.cfg'
        /// gives ''.
        /// </summary>
        public static string GetFileName(ref string sSrcPath)
        {
            if ( Information.IsNothing(sSrcPath) )
            {
                return null;
            }

            int nPos;

            string sFileNameExt = GetFileNameExt(ref sSrcPath);
            if ( Information.IsNothing(sFileNameExt) )
            {
                return null;
            }

            nPos = sFileNameExt.LastIndexOf(".");

            if ( nPos < 0 )
            {
                return sFileNameExt;
            }

            return sFileNameExt.Substring(0, nPos);
        }


        /// <summary>
        /// True when the whole path exceeds 218 characters, or when the name without extension is
        /// longer than the room left after the folder, one separator and the extension. A null path
        /// throws at the Length check.
        /// </summary>
        public static bool IsFileNameTooLong(string sSrcPath)
        {
            // Method of complete path: (directory + 1 position for "\" + file name + "_" + NN + Ext) < 256

            // Check for the complete path
            if ( sSrcPath.Length > m_nMaxPathLen )
            {
                return true;
            }

            int nMaxFileNameLen;

            string sDstDirectory = GetFileDirectory(ref sSrcPath) ?? "";
            string sFileExt = GetFileExt(ref sSrcPath) ?? "";
            string sFileName = GetFileName(ref sSrcPath);

            // A path with no backslash or no dot makes GetFileDirectory or GetFileExt return null,
            // which is counted here as an empty string.
            nMaxFileNameLen = checked(m_nMaxPathLen - (sDstDirectory.Length + 1 + sFileExt.Length));

            // With a separator, folder + 1 + name + extension equals the full length, so this test
            // only adds anything for a path without one. A 218-character 'name.txt' with no folder
            // passes the first test but has 213 places for its 214-character name, giving true.
            return sFileName.Length > nMaxFileNameLen;
        }


        /// <summary>
        /// Returns a path in the same folder that no file occupies. The name is cut to fit the
        /// 218-character limit; if that path exists, ' (1)', ' (2)' and so on go before the
        /// extension, and the name is cut further to keep room. With bCreateFile an empty file is
        /// created at the result, so the name is taken before the method returns. A path with no
        /// separator is placed in '.', the current folder, and a missing folder is created.
        /// </summary>
        public static string CreateUnicueFileName(ref string sSrcPath, bool bCreateFile = true)
        {
            string sDstDirectory;
            string sFileName;
            string sFileExt;
            int nMaxFileNameLen;
            int nCounter;
            string sNewFileName = default;
            string sRc = default;
            int nNameLen = default;

            // Done before splitting so a forward slash in the name cannot be taken as a folder by
            // Path.Combine; the caller's variable is changed too because it is passed by ref. Where
            // '/' is the directory separator (Linux) it stays.
            if ( Path.DirectorySeparatorChar != '/' )
                sSrcPath = sSrcPath.Replace("/", " ");  // it messes file path in CombinePath()

            sDstDirectory = GetFileDirectory(ref sSrcPath) ?? ".";
            sFileExt = GetFileExt(ref sSrcPath) ?? "";
            sFileName = GetFileName(ref sSrcPath);

            CreateFolder(ref sDstDirectory);

            // E.g. folder 'C:\t' and '.pdf' leave 218 - (4 + 1 + 4) = 209 characters for the name;
            // a folder so long that nothing is left throws below.
            nMaxFileNameLen = checked(m_nMaxPathLen - (sDstDirectory.Length + 1 + sFileExt.Length));

            if ( nMaxFileNameLen < 1 )
            {
                throw new Exception("CFileTools2::CreateUnicueFileName() is unable to create file in folder '" + sDstDirectory + "'. Full path length is more than 259 characters!");
            }

            // The name is cut to the length from CMath.Minimum of its own length and the room,
            // converted to int, before the extension goes back on.
            sRc = CombinePath(sDstDirectory, sFileName.Substring(0, Conversions.ToInteger(CMath.Minimum(sFileName.Length, nMaxFileNameLen))) + sFileExt);

            nCounter = 1;
            // Each pass rebuilds from the untouched sFileName with a new suffix, so suffixes never
            // pile up. With room 209 and ' (1)' (4 characters) the name may keep 205 characters; '
            // (10)' leaves 204.
            while ( IsFileExists(ref sRc) )
            {
                sNewFileName = " (" + Conversions.ToString(nCounter) + ")";
                nMaxFileNameLen = checked(m_nMaxPathLen - (sDstDirectory.Length + 1 + sNewFileName.Length + sFileExt.Length));
                nNameLen = Conversions.ToInteger(CMath.Minimum(sFileName.Length, nMaxFileNameLen));

                sRc = CombinePath(sDstDirectory, sFileName.Substring(0, nNameLen) + sNewFileName + sFileExt);
                nCounter = checked(nCounter + 1);
            }

            if ( bCreateFile )
            {
                File.Create(sRc).Close();
            }

            return sRc;
        }


        /// <summary>
        /// Clears the given bits: Hidden|ReadOnly less Hidden gives ReadOnly, and bits not set stay
        /// unset.
        /// </summary>
        public static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            return attributes & ~attributesToRemove;
        }


        /// <summary>
        /// Returns a path the caller can process: sFile itself when it opens with nAccess (see
        /// CanOpenFile) and fits 218 characters, otherwise a copy in sHelperFolder. Every failure,
        /// including the 'not found' thrown first, is caught at the end and returns null, so
        /// callers test for null rather than catch.
        /// </summary>
        public static string GetProcessableDocumentFile(string sFile, string sHelperFolder, int nAccess = 1)
        {
            try
            {
                if ( !IsFileExists(ref sFile) )
                {
                    throw new Exception("'" + sFile + "' not found.");
                }

                if ( CanOpenFile(ref sFile, nAccess) && ValidatePathLength(sFile) )
                {
                    return sFile;
                }

                // Only needed on the copy path, so a direct hit never reads sHelperFolder.
                if ( Information.IsNothing(sHelperFolder) )
                {
                    throw new Exception("CFileTools2::GetProcessableDocumentFile() failed: invalid helper folder path");
                }

                FileAttributes attributes;
                FileIOPermission permission;
                string sDstFile;
                string sDstPath;
                string sFileNameExt;

                sFileNameExt = GetFileNameExt(ref sFile);
                sDstPath = CombinePath(sHelperFolder, sFileNameExt);
                // The copy keeps the source name and extension; CreateUnicueFileName shortens it
                // and adds ' (n)' as needed, and creates an empty file at that path before the
                // copy targets it.
                sDstFile = CreateUnicueFileName(ref sDstPath, true);

                LongFilePathIO.CopyFile(ref sFile, ref sDstFile);

                attributes = File.GetAttributes(sDstFile);
                if ( (attributes & FileAttributes.Hidden) == FileAttributes.Hidden )
                {
                    // The cleared value is kept in attributes, so the ReadOnly step below writes
                    // it without setting Hidden again.
                    attributes = RemoveAttribute(attributes, FileAttributes.Hidden);
                    File.SetAttributes(sDstFile, attributes);
                }

                // A ReadOnly copy would fail the write opens that nAccess 2 or 3 asks for, so the
                // flag is cleared.
                if ( (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly )
                {
                    attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
                    File.SetAttributes(sDstFile, attributes);
                }

                permission = new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, sDstFile);
                try
                {
                    // A SecurityException from Demand is swallowed and the copy path is still
                    // returned.
                    permission.Demand();
                }
                catch (SecurityException ex)
                {
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }

                return sDstFile;

            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            return null;
        }

        /// <summary>
        /// True when the folder has no files or subfolders; a missing folder throws from
        /// EnumerateFileSystemEntries.
        /// </summary>
        public static bool IsFolderEmpty(string sPath)
        {
            return !Directory.EnumerateFileSystemEntries(sPath).Any();
        }


        /// <summary>
        /// Maps an output format to its extension with the dot, the three PDF variants all sharing
        /// '.pdf'; any other format gives null. The result is typed object, so callers convert it
        /// to string.
        /// </summary>
        public static object GetFileTypeExt(FileFormat fmt)
        {
            object functionReturnValue;
            switch ( fmt )
            {
                case FileFormat.JPEG:
                    {
                        functionReturnValue = ".jpg";
                        break;
                    }

                case FileFormat.PNG:
                    {
                        functionReturnValue = ".png";
                        break;
                    }

                case FileFormat.TIFF:
                    {
                        functionReturnValue = ".tif";
                        break;
                    }

                case FileFormat.Pdf:
                case FileFormat.PdfA1b:
                case FileFormat.PdfA1a:
                    {
                        functionReturnValue = ".pdf";
                        break;
                    }

                case FileFormat.EMF:
                    {
                        functionReturnValue = ".emf";
                        break;
                    }

                case FileFormat.XPS:
                    {
                        functionReturnValue = ".xps";
                        break;
                    }

                default:
                    {
                        functionReturnValue = null;
                        break;
                    }
            }
            return functionReturnValue;
        }


        /// <summary>
        /// A missing file counts as removed and gives true; otherwise the result is whatever
        /// LongFilePathIO.Delete reports.
        /// </summary>
        public static bool RemoveFile(ref string sFile)
        {
            bool functionReturnValue;

            if ( IsFileExists(ref sFile) )
            {
                functionReturnValue = LongFilePathIO.Delete(ref sFile);
            }
            else
            {
                functionReturnValue = true;
            }

            return functionReturnValue;
        }


        /// <summary>
        /// Overwrites sDst with a copy of sSrc, giving false when the source is missing or the old
        /// target cannot be removed. Paths equal apart from case give true without copying, which
        /// also keeps RemoveFile from deleting the source that the target names.
        /// </summary>
        public static bool CopyFile(ref string sSrc, ref string sDst)
        {
            bool functionReturnValue;

            if ( IsFileExists(ref sSrc) == false )
            {
                functionReturnValue = false;
            }
            else if ( string.Compare(sSrc, sDst, true) == 0 )
            {
                functionReturnValue = true;
            }
            else if ( RemoveFile(ref sDst) == false )
            {
                functionReturnValue = false;
            }
            else
            {
                LongFilePathIO.CopyFile(ref sSrc, ref sDst);
                functionReturnValue = true;
            }

            return functionReturnValue;
        }


        /// <summary>
        /// Copy then delete: the source is removed only after CopyFile succeeded, so a failed copy
        /// leaves it in place.
        /// </summary>
        public static bool MoveFile(ref string sSrc, ref string sDst)
        {
            bool functionReturnValue;

            if ( CopyFile(ref sSrc, ref sDst) == false )
            {
                functionReturnValue = false;
            }
            else
            {
                RemoveFile(ref sSrc);
                functionReturnValue = true;
            }

            return functionReturnValue;
        }


        /// <summary>
        /// Replaces each of the nine characters forbidden in Windows file names, path separators
        /// included, with a space: 'a:b?.txt' gives 'a b .txt'. A full path loses its structure,
        /// 'C:\a\b' becoming 'C  a b'.
        /// </summary>
        public static string ClearFileName(string sSrcPath)
        {
            string sDstPath;
            char[] chars = new[] { '\\', '/', ':', '*', '?', '<', '>', '|', '"' };

            sDstPath = sSrcPath;
            for ( int i = 0, loopTo = chars.Length - 1; i <= loopTo; i++ )
            {
                char ch = chars[i];
                // Replace prohibited characters with ' ' (space)
                sDstPath = sDstPath.Replace(Conversions.ToString(ch), " ");
            }

            return sDstPath;
        }


        /// <summary>
        /// Appends matching file paths to srcFilesList, depth first. Only the part of sFindMask
        /// after its last backslash or directory separator is used as the pattern.
        /// </summary>
        public static void AppendDirToList(ref List<string> srcFilesList, string sDirPath, string sFindMask, bool bScanSubfolders)
        {
            // Now add the file from this directory
            var directory = new DirectoryInfo(sDirPath);
            // E.g. 'C:\in\*.pdf' searches for '*.pdf' in sDirPath; the folder part of the mask is
            // ignored.
            var lstFilesInDir = directory.GetFiles(GetFileNameExt(ref sFindMask));
            // Files of this folder go in before any subfolder is visited, and one dot is written
            // to the console per file.
            foreach ( FileInfo fileName in lstFilesInDir )
            {
                srcFilesList.Add(fileName.FullName); // add a full file path and name into the list of the input files 
                Console.Write("."); //display progress
            }

            // if there are more subdirectories in the directory - add files from them as well
            if ( bScanSubfolders == true )
            {

                var lstSubDirs = directory.GetDirectories();

                foreach ( DirectoryInfo subDir in lstSubDirs )
                {
                    // The same mask and flag pass down, so the whole tree below sDirPath is
                    // searched; a folder that cannot be read throws out of the whole scan.
                    AppendDirToList(ref srcFilesList, subDir.FullName, sFindMask, bScanSubfolders);
                }
            }
        }
    }
}
