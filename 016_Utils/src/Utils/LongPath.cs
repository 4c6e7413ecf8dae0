using System;
using System.IO;
using System.Text;

namespace Utils {
    /// <summary>
    /// Path parts for paths of any length; both '\' and '/' separate folders.
    /// </summary>
    public static class LongPath {
        public static string Combine(string path1, string path2) { return Path.Combine(path1 ?? "", path2 ?? ""); }

        public static string GetDirectoryName(string path) { return Path.GetDirectoryName(path); }

        public static string GetFileName(string path) { return Path.GetFileName(path); }

        public static string GetFileNameWithoutExtension(string path) { return Path.GetFileNameWithoutExtension(path); }

        public static string GetExtension(string path) { return Path.GetExtension(path); }

        /// <summary>
        /// On Windows a path of 260 characters or more gets the \\?\ prefix that lifts the length limit.
        /// </summary>
        internal static string ToLong(string path) {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && path.Length >= 260 && !path.StartsWith(@"\\?\"))
                return path.StartsWith(@"\\") ? @"\\?\UNC\" + path.Substring(2) : @"\\?\" + Path.GetFullPath(path);
            return path;
        }
    }

    public static class LongFile {
        public static bool Exists(string path) { return !path.IsNullOrEmpty() && File.Exists(LongPath.ToLong(path)); }

        public static void WriteAllText(string path, string text, Encoding encoding) { File.WriteAllText(LongPath.ToLong(path), text, encoding); }
    }
}
