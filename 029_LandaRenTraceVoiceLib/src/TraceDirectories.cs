/*
 * Static properties that compute folders under CommonApplicationData\TraceVoice and create each
 * one when it is absent, so every read can touch the disk. Archive, Disclaimers and Users\<account
 * name> all sit under AppDirectory, which every getter evaluates again rather than caching.
 */
using System;
using System.IO;

namespace LandaRen.TraceVoice.Lib
{
    public static class TraceDirectories
    {
        public const string ARCHIVE_FOLDER_NAME = "Archive";
        public const string DISCLAIMER_FOLDER_NAME = "Disclaimers";
        public const string PUBLIC_APP_FOLDER_NAME = "TraceVoice";

        public static DirectoryInfo AppDirectory
        {
            get
            {
                // Same folder as SettingsManager5.ProgramDataTraceVoiceDirectory, built the same
                // way.
                var appDirectory = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    PUBLIC_APP_FOLDER_NAME);

                if (!Directory.Exists(appDirectory))
                    Directory.CreateDirectory(appDirectory);

                return new DirectoryInfo(appDirectory);
            }
        }

        public static DirectoryInfo ArchiveDirectory
        {
            get
            {
                var archiveDirectory = Path.Combine(AppDirectory.FullName, ARCHIVE_FOLDER_NAME);

                if (!Directory.Exists(archiveDirectory))
                    Directory.CreateDirectory(archiveDirectory);

                return new DirectoryInfo(archiveDirectory);
            }
        }

        public static DirectoryInfo DisclaimerDirectory
        {
            get
            {
                var applicationFolderDirectory = AppDirectory;
                // DirectoryInfo.ToString gives the path it was created with, here the full
                // combined path. The getter always returns a new DirectoryInfo, so the null guard
                // never changes the result.
                var disclaimerDirectory = Path.Combine(applicationFolderDirectory?.ToString() + string.Empty, DISCLAIMER_FOLDER_NAME);

                if (!Directory.Exists(disclaimerDirectory))
                    Directory.CreateDirectory(disclaimerDirectory);

                return new DirectoryInfo(disclaimerDirectory);
            }
        }

        public static DirectoryInfo UsersDirectory
        {
            get
            {
                // Environment.UserName is the Windows account name, so each account on the machine
                // gets its own folder, Users\<account name>.
                var usersDirectory = Path.Combine(Path.Combine(AppDirectory.FullName, "Users"), Environment.UserName);

                if (!Directory.Exists(usersDirectory))
                    Directory.CreateDirectory(usersDirectory);

                return new DirectoryInfo(usersDirectory);
            }
        }
    }
}
