using System.IO;

namespace LandaRen.Core.Utilities
{
    public static class FileUtility
    {
        /// <summary>
        /// Appends the text to the file, creating the file and its folder when missing.
        /// </summary>
        public static void AppendTextToFile(string text, string filePath)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            File.AppendAllText(filePath, text);
        }

        public static void DeleteIfExists(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }

    public static class DirectoryExtensions
    {
        /// <summary>
        /// Creates the folder when missing and returns the same instance, refreshed.
        /// </summary>
        public static DirectoryInfo EnsureDirectoryExists(this DirectoryInfo directory)
        {
            if (!directory.Exists)
            {
                directory.Create();
            }

            directory.Refresh();
            return directory;
        }
    }
}
