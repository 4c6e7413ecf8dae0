namespace LandaRen.TraceVoice.Lib.Utilities
{
    using System;
    using System.IO;
    using System.Security.AccessControl;

    public static class FileHelper
    {
        public static string GetFileNameFromPath(string filePath)
        {
            return GetFileNameFromPath(filePath, true);
        }

        /// <summary>
        /// Returns null for a null or empty path and for a file that doesn't exist. Without the
        /// extension only the last one is removed, so "a.b.txt" gives "a.b".
        /// </summary>
        public static string GetFileNameFromPath(string filePath, bool withExtension)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                var file = new FileInfo(filePath);
                if (file.Exists)
                {
                    return withExtension ? file.Name : Path.GetFileNameWithoutExtension(file.Name);
                }
            }

            return null;
        }

        /// <summary>
        /// A missing file and an empty file both return string.Empty.
        /// </summary>
        public static string GetFileText(string filePath)
        {
            if (File.Exists(filePath))
            {
                return File.ReadAllText(filePath);
            }

            return string.Empty;
        }

        public static byte[] GetFileBytes(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return new byte[] { };
            }

            // ReadWrite sharing allows reading a file another process still has open for writing.
            using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Length is cast to int, so files are expected to stay under 2 GB.
                int length = (int)stream.Length;
                var fileBytes = new byte[length];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(fileBytes, 0, length);
                stream.Close();
                return fileBytes;
            }
        }

        /// <summary>
        /// Matching ignores case and expects no leading dot, so ".txt" gives "Application/unknown".
        /// Null gives string.Empty.
        /// </summary>
        public static string GenerateMimeType(string extension)
        {
            var mimeType = string.Empty;
            if (extension != null)
            {
                switch (extension.ToLowerInvariant())
                {
                    case "htm":
                        mimeType = "text/HTML";
                        break;
                    case "html":
                        mimeType = "text/HTML";
                        break;
                    case "txt":
                        mimeType = "text/plain";
                        break;
                    case "csv":
                        mimeType = "text/plain";
                        break;
                    case "gif":
                        mimeType = "image/gif";
                        break;
                    case "tif":
                        mimeType = "image/tif";
                        break;
                    case "jpg":
                        mimeType = "image/jpeg";
                        break;
                    case "jpeg":
                        mimeType = "image/jpeg";
                        break;
                    case "doc":
                        mimeType = "Application/msword";
                        break;
                    case "rtf":
                        mimeType = "Application/msword";
                        break;
                    case "pdf":
                        mimeType = "Application/pdf";
                        break;
                    default:
                        mimeType = "Application/unknown";
                        break;
                }
            }

            return mimeType;
        }

        /// <summary>
        /// Overwrites the file. Null data throws from BinaryWriter.Write.
        /// </summary>
        public static void WriteBinaryToFile(byte[] data, string file)
        {
            using (var fileStream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (var binaryWriter = new BinaryWriter(fileStream))
                {
                    if (binaryWriter.BaseStream.CanWrite)
                    {
                        binaryWriter.Write(data);
                    }

                    binaryWriter.Flush();
                    binaryWriter.Close();
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// OpenOrCreate plus a seek to the end means this appends rather than overwrites. Unlike
        /// AppendTextToFile, other handles may stay open.
        /// </summary>
        public static void WriteTextToFile(string line, string file)
        {
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                using (var writer = new StreamWriter(fileStream))
                {
                    if (writer.BaseStream.CanWrite && writer.BaseStream.CanSeek)
                    {
                        writer.BaseStream.Seek(0, SeekOrigin.End);
                        writer.WriteLine(line);
                    }

                    writer.Flush();
                    writer.Close();
                }
            }
            finally
            {
                // Closing the writer already closes the stream. This covers a StreamWriter
                // constructor that throws, and a second Dispose is harmless.
                fileStream?.Dispose();
            }
        }

        public static void AppendTextToFile(string line, string file)
        {
            FileStream fileStream = null;
            try
            {
                // FileShare.None makes this throw while any other handle holds the file.
                fileStream = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.None);
                using (var writer = new StreamWriter(fileStream))
                {
                    if (writer.BaseStream.CanWrite && writer.BaseStream.CanSeek)
                    {
                        writer.BaseStream.Seek(0, SeekOrigin.End);
                        writer.WriteLine(line);
                    }

                    writer.Flush();
                    writer.Close();
                }
            }
            finally
            {
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// True only means the folder's ACL could be read. A missing folder throws
        /// DirectoryNotFoundException to the caller.
        /// </summary>
        public static bool HasPermissions(string folderPath)
        {
            try
            {
                Directory.GetAccessControl(folderPath);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
