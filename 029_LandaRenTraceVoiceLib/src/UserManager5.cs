/*
 * Builds the same file names as UserManager, but rooted in this Windows account's
 * LocalApplicationData\TraceVoice\Users, with no user ID in any path. Archive and Working
 * therefore sit directly under Users. Each lookup creates missing folders through
 * EnsureDirectoryExists. The login cache is parameters.json in the Users folder, the same folder
 * where UserManager places login.enc.
 */
using System;
using System.IO;
using System.Linq;
using LandaRen.Core.Utilities;

namespace LandaRen.TraceVoice.Lib
{
    public static class UserManager5
    {
        private const string PARENT_FOLDER_TRACEVOICE = "TraceVoice";
        private const string SUBFOLDER_USERS = "Users";

        private const string SUBFOLDER_ARCHIVE = "Archive";
        private const string SUBFOLDER_WORKING = "Working";

        /// <summary>
        /// Despite its name, this is LocalApplicationData\TraceVoice; the Users level is added by
        /// UserDirectory.
        /// </summary>
        public static DirectoryInfo TraceVoiceUsersDirectory
        {
            get
            {
                return new DirectoryInfo(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    PARENT_FOLDER_TRACEVOICE)).EnsureDirectoryExists();
            }
        }

        public static DirectoryInfo UserDirectory
        {
            get
            {
                return new DirectoryInfo(Path.Combine(
                    TraceVoiceUsersDirectory.FullName, SUBFOLDER_USERS))
                    .EnsureDirectoryExists();
            }
        }

        public static DirectoryInfo GetUserArchiveFolder()
        {
            // The result is Users\Archive, because GetLocalUserFolder returns the Users folder
            // itself.
            return new DirectoryInfo(Path.Combine(GetLocalUserFolder(UserDirectory).FullName, SUBFOLDER_ARCHIVE))
                .EnsureDirectoryExists();
        }

        public static DirectoryInfo GetUserWorkingFolder()
        {
            return new DirectoryInfo(Path.Combine(GetLocalUserFolder(UserDirectory).FullName, SUBFOLDER_WORKING))
                .EnsureDirectoryExists();
        }

        /// <summary>
        /// Always returns UserDirectory itself and adds no per-user level.
        /// </summary>
        public static DirectoryInfo GetLocalUserFolder(this DirectoryInfo directory)
        {
            return new DirectoryInfo(UserDirectory.FullName).EnsureDirectoryExists();
        }


        /// <summary>
        /// Example: trackingNumber "1234" and serverID 7 give ...\Users\Working\1234_7.wma.
        /// </summary>
        public static FileInfo GetUserWorkingTransaction(string trackingNumber, int serverID)
        {
            return new FileInfo(Path.Combine(GetUserWorkingFolder().FullName,
                $"{trackingNumber}_{serverID}.wma"));
        }

        public static FileInfo GetUserWorkingEncryptedTransaction(string trackingNumber, int serverID)
        {
            return new FileInfo(Path.Combine(GetUserWorkingFolder().FullName,
                $"{trackingNumber}_{serverID}.enc"));
        }

        public static FileSystemInfo[] GetUserWorkingEncryptedTransactionFiles(int serverID)
        {
            // The wildcard matches only names that end in "_{serverID}.enc", so longer IDs and
            // the "_data.enc" files are not included.
            return GetUserWorkingFolder().GetFileSystemInfos($"*_{serverID}.enc");
        }

        public static FileInfo GetUserWorkingEncryptedData(string trackingNumber, int serverID)
        {
            return new FileInfo(Path.Combine(GetUserWorkingFolder().FullName,
                $"{trackingNumber}_{serverID}_data.enc"));
        }

        public static FileSystemInfo[] GetUserWorkingEncryptedDataFiles(int serverID)
        {
            // Newest first by creation time. The "_data.enc" suffix keeps plain transaction .enc
            // files out of this list.
            return GetUserWorkingFolder().GetFileSystemInfos($"*_{serverID}_data.enc").OrderByDescending(fi => fi.CreationTime).ToArray();
        }

        public static FileSystemInfo[] GetUserWorkingEncryptedDataFiles(int serverID, int numberToDisplay)
        {
            // Take keeps the first numberToDisplay entries in newest-first order. Zero or a
            // negative count gives an empty array.
            return GetUserWorkingFolder().GetFileSystemInfos($"*_{serverID}_data.enc")
                .OrderByDescending(fi => fi.CreationTime)
                .Take(numberToDisplay)
                .ToArray();
        }

        public static FileInfo GetUserWorkingAppendedTransaction(string trackingNumber, int serverID)
        {
            return new FileInfo(Path.Combine(GetUserWorkingFolder().FullName,
                $"{trackingNumber}_{serverID}_Append.wma"));
        }

        public static FileInfo GetUserLoginCacheFileName()
        {
            // parameters.json sits in the same Users folder as Archive, Working and the login.enc
            // that UserManager names.
            return new FileInfo(Path.Combine(UserDirectory.FullName, "parameters.json"));
        }
    }
}
