/*
 * Static helpers around OpenOfficeDocument: an availability probe, an extension filter and a
 * one-call PDF conversion. Conversions take the OpenOfficeDocument type lock, the same lock its
 * constructor and Dispose use, so only one conversion runs at a time in the process.
 */
using System;
using System.IO;

namespace WebAlvetor.ABCpdf10.Internal {
    internal static class OpenOfficeUtils {
        /// <summary>
        /// Creates and disposes a throwaway instance only to read Available; while alive it counts
        /// in the shared instance count.
        /// </summary>
        public static bool OpenOfficeInstalled {
            get {
                using (OpenOfficeDocument oo = new OpenOfficeDocument(new OfficeConversionParameters() { })) {
                    return oo.Available;
                }
            }
        }
        /// <summary>
        /// Exact, case-sensitive match without a dot: "docx" gives true, while ".docx" or "DOCX"
        /// gives false.
        /// </summary>
        public static bool IsOpenOfficeExtension(string ext) {
            switch (ext) {
                case ("doc"):
                case ("docx"):
                case ("xls"):
                case ("xlt"):
                case ("xlsx"):
                case ("rtf"):
                case ("wpd"):
                case ("wk1"):
                case ("dxf"):
                case ("odt"):
                case ("ods"):
                case ("odp"):
                case ("otp"):
                case ("ppt"):
                case ("pptx"):
                case ("pps"):
                case ("pot"):
                    return true;
            }
            return false;
        }
        public static void ConvertDocument(string path, TempFile outFile, OfficeConversionParameters parameters) {
            lock (typeof(OpenOfficeDocument)) {
                using (OpenOfficeDocument oo = new OpenOfficeDocument(parameters)) {
                    if (!oo.Available) {
                        throw PDFException.Create("OpenOffice.org not available.");
                    }
                    // file stream is released after this
                    using (FileStream outStream = outFile.GetFileStream()) {
                    }
                    // Any file left at the output path is deleted, so storeToUrl writes the output
                    // fresh.
                    if (File.Exists(outFile.Path)) File.Delete(outFile.Path);

                    oo.PDFExceptionPrefix = "Unable to convert OpenOffice.org document: ";
                    try {
                        oo.ConvertDocument(path, outFile.Path);
                    } catch (Exception e) {
                        // Errors that already carry the prefix set above pass through unchanged;
                        // all others are wrapped with that context through TranscodeTarget.
                        if (e is PDFException && e.Message.StartsWith("Unable to convert OpenOffice.org document: ", StringComparison.Ordinal)) throw;
                        throw PDFException.TranscodeTarget("Unable to convert OpenOffice.org document.", "Unable to convert OpenOffice.org document: ", e);
                    }
                }
            }
        }
    }
}
