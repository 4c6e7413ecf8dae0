/*
 * Builds paths for a user's recordings and cache files, keyed by user ID, under the machine-wide
 * TraceVoice\Users folder. Recording names join a tracking number and a server ID with a suffix.
 * The suffixes are .wma, _Append.wma, .enc and _data.enc, and the listing methods filter with the
 * matching wildcard. Only folders are created, through EnsureDirectoryExists; file paths are
 * returned without creating files.
 */
using System;
using System.IO;
using System.Linq;
using LandaRen.Core.Utilities;

namespace LandaRen.TraceVoice.Lib
{
    /// <summary>
    /// Machine-wide, per-user-ID layout:
    /// CommonApplicationData\TraceVoice\Users\&lt;userID&gt;\{Archive,Working}; only the login
    /// cache lies in the Windows account's own folder. Every accessor creates missing folders, so
    /// even path lookups touch the disk.
    /// </summary>
    public static class UserManager
    {
        private const string PARENT_FOLDER_TRACEVOICE = "TraceVoice";
        private const string SUBFOLDER_USERS = "Users";

        private const string SUBFOLDER_ARCHIVE = "Archive";
        private const string SUBFOLDER_WORKING = "Working";

        public static DirectoryInfo TraceVoiceDirectory
        {
            get
            {
                return new DirectoryInfo(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    PARENT_FOLDER_TRACEVOICE)).EnsureDirectoryExists();
            }
        }

        public static DirectoryInfo UserDirectory
        {
            get
            {
                return new DirectoryInfo(Path.Combine(
                    TraceVoiceDirectory.FullName, SUBFOLDER_USERS))
                    .EnsureDirectoryExists();
            }
        }

        public static DirectoryInfo GetUserArchiveFolder(string userID)
        {
            // Example: userID "abc" gives ...\TraceVoice\Users\abc\Archive.
            return new DirectoryInfo(Path.Combine(GetUserFolder(UserDirectory, userID).FullName, SUBFOLDER_ARCHIVE))
                .EnsureDirectoryExists();
        }

        public static DirectoryInfo GetUserWorkingFolder(string userID)
        {
            return new DirectoryInfo(Path.Combine(GetUserFolder(UserDirectory, userID).FullName, SUBFOLDER_WORKING))
                .EnsureDirectoryExists();
        }

        public static DirectoryInfo GetUserRootFolder(string userID)
        {
            return new DirectoryInfo(GetUserFolder(UserDirectory, userID).FullName)
                .EnsureDirectoryExists();
        }

        /// <summary>
        /// Returns Users\&lt;userID&gt; under UserDirectory and creates it when absent. The other
        /// per-user methods all build on this folder.
        /// </summary>
        public static DirectoryInfo GetUserFolder(this DirectoryInfo directory, string userID)
        {
            return new DirectoryInfo(Path.Combine(UserDirectory.FullName, userID))
                .EnsureDirectoryExists();
        }

        /// <summary>
        /// Example: trackingNumber "1234" and serverID 7 give Working\1234_7.wma.
        /// </summary>
        public static FileInfo GetUserWorkingTransaction(string userID, string trackingNumber, int serverID)
        {
            return new FileInfo(Path.Combine(GetUserWorkingFolder(userID).FullName,
                $"{trackingNumber}_{serverID}.wma"));
        }

        /// <summary>
        /// Same name as the recording, with .enc in place of .wma, for example 1234_7.enc.
        /// </summary>
        public static FileInfo GetUserWorkingEncryptedTransaction(string userID, string trackingNumber, int serverID)
        {
            return new FileInfo(Path.Combine(GetUserWorkingFolder(userID).FullName,
                $"{trackingNumber}_{serverID}.enc"));
        }

        public static FileSystemInfo[] GetUserWorkingEncryptedTransactionFiles(string userID, int serverID)
        {
            // This matches .enc files whose name ends in "_<serverID>.enc"; data files and other
            // servers do not match.
            return GetUserWorkingFolder(userID).GetFileSystemInfos($"*_{serverID}.enc");
        }
        /// <summary>
        /// Example: 1234_7_data.enc. The extra _data part keeps these files out of the plain .enc
        /// listing.
        /// </summary>
        public static FileInfo GetUserWorkingEncryptedData(string userID, string trackingNumber, int serverID)
        {
            return new FileInfo(Path.Combine(GetUserWorkingFolder(userID).FullName,
                $"{trackingNumber}_{serverID}_data.enc"));
        }

        /// <summary>
        /// Sorted newest first by creation time, so element 0 is the most recently created data
        /// file.
        /// </summary>
        public static FileSystemInfo[] GetUserWorkingEncryptedDataFiles(string userID, int serverID)
        {
            // The pattern requires the name to end in "_<serverID>_data.enc", so other servers do
            // not match.
            return GetUserWorkingFolder(userID).GetFileSystemInfos($"*_{serverID}_data.enc").OrderByDescending(fi => fi.CreationTime).ToArray();
        }

        /// <summary>
        /// Same newest-first order, cut to numberToDisplay entries. A count of zero or less gives
        /// an empty array, and a count larger than the number of files gives them all.
        /// </summary>
        public static FileSystemInfo[] GetUserWorkingEncryptedDataFiles(string userID, int serverID, int numberToDisplay)
        {
            return GetUserWorkingFolder(userID).GetFileSystemInfos($"*_{serverID}_data.enc")
                .OrderByDescending(fi => fi.CreationTime)
                .Take(numberToDisplay)
                .ToArray();
        }

        /// <summary>
        /// Example: 1234_7_Append.wma, beside 1234_7.wma in the same Working folder.
        /// </summary>
        public static FileInfo GetUserWorkingAppendedTransaction(string userID, string trackingNumber, int serverID)
        {
            return new FileInfo(Path.Combine(GetUserWorkingFolder(userID).FullName,
                $"{trackingNumber}_{serverID}_Append.wma"));
        }

        public static FileInfo GetUserLoginCacheFileName(string userID)
        {
            // userID is not used. The file lies in the Users folder of this Windows account
            // (UserManager5.UserDirectory, under LocalApplicationData), not in the machine-wide one,
            // so other accounts on the machine neither read nor overwrite it.
            return new FileInfo(Path.Combine(UserManager5.UserDirectory.FullName, "login.enc"));
        }

        public static FileInfo GetUserServerCacheFileName(string userID)
        {
            // The cache files sit in the user's root folder, beside the Archive and Working
            // subfolders.
            return new FileInfo(Path.Combine(GetUserRootFolder(userID).FullName, "ServerCache.txt"));
        }

        public static FileInfo GetUserCustomFieldsCacheFileName(string userID)
        {
            return new FileInfo(Path.Combine(GetUserRootFolder(userID).FullName, "CustomFieldsCache.txt"));
        }

        public static FileInfo GetUserStandardFieldsCacheFileName(string userID)
        {
            return new FileInfo(Path.Combine(GetUserRootFolder(userID).FullName, "StandardFieldsCache.txt"));
        }

        public static FileInfo GetUserInsuranceCacheFileName(string userID)
        {
            return new FileInfo(Path.Combine(GetUserRootFolder(userID).FullName, "InsuranceValuesCache.txt"));
        }

        /// <summary>
        /// This per-user-ID file is separate from both ApplicationSettings.xml files that
        /// SettingsManager5 reads.
        /// </summary>
        public static FileInfo GetUserSettingsFileName(string userID)
        {
            return new FileInfo(Path.Combine(GetUserRootFolder(userID).FullName, "UserSettings.xml"));
        }
    }
}
