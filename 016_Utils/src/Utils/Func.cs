using System;
using System.Drawing;
using System.IO;

namespace Utils {
    public static class Func {
        public static string GetErrorCodeString(ERetcode rc) {
            switch (rc) {
                case ERetcode.OK: return "Success";
                case ERetcode.InvalidParameter: return "Invalid parameter";
                case ERetcode.FileNotFound: return "File not found";
                case ERetcode.FileFormatNotSupported: return "File format is not supported";
                case ERetcode.PrintError: return "Printing failed";
                case ERetcode.InvalidPrinterName: return "Invalid printer name";
                case ERetcode.PrinterNameNotDefined: return "Printer name is not defined";
                case ERetcode.InvalidPassword: return "Invalid password";
                case ERetcode.PasswordRequired: return "Password required";
                case ERetcode.NoAttachments: return "The document has no attachments";
                case ERetcode.NoOutputFiles: return "No output files";
                case ERetcode.BadQueryFilename: return "Bad query: no file given";
                case ERetcode.UnhandledException: return "Unhandled exception";
                case ERetcode.TaskRetInternalError: return "Internal error";
                case ERetcode.TaskRetExceptionError: return "Exception";
                case ERetcode.TaskRetOtherError: return "Other error";
                case ERetcode.WriteError: return "Write error";
                case ERetcode.ConvertError: return "Conversion failed";
                case ERetcode.UnsupportedFeature: return "Unsupported feature";
                case ERetcode.HelperNotFound: return "Helper not found";
                case ERetcode.AppNotInstalled: return "Application is not installed";
                case ERetcode.HelperTimeout: return "Helper timed out";
                case ERetcode.HelperFailed: return "Helper failed";
            }
            return "Unknown error (" + (int)rc + ")";
        }

        /// <summary>
        /// Deletes the file if it exists; failures are ignored.
        /// </summary>
        public static void DeleteFile(string path) {
            try {
                if (LongFile.Exists(path))
                    File.Delete(LongPath.ToLong(path));
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Deletes the folder with all it holds; a null path or a failure is ignored.
        /// </summary>
        public static void DeleteFolder(string path) {
            try {
                if (!path.IsNullOrEmpty() && Directory.Exists(path))
                    Directory.Delete(path, true);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// A folder name under parent that does not exist yet, made of prefix and a random part;
        /// created when create is true.
        /// </summary>
        public static string GetUniqueFolder(string parent, string prefix, bool create) {
            string path;
            do
                path = LongPath.Combine(parent, prefix + Guid.NewGuid().ToString("N").Substring(0, 8));
            while (Directory.Exists(path) || File.Exists(path));
            if (create)
                Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Colours are kept as 0xAARRGGBB numbers.
        /// </summary>
        public static Color ToSystemDrawingColor(this uint argb) { return Color.FromArgb(unchecked((int)argb)); }
    }
}
