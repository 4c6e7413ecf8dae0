/*
 * Collects named file buffers and merges them into one PDF in a working directory, named after a
 * caller-supplied build identifier. AddItem buffers each item in memory, keyed by its uppercased
 * extension. Build writes each item to a temporary file, converts it with the imaging library's
 * ToPDF helpers, and deletes the intermediate file. Items of unsupported types are listed by name
 * on one generated HTML page, which is converted and appended last. After the append, the per-item
 * PDFs are deleted and only the combined file's path is returned. UnconvertableAttachments is
 * reset and refilled on every Build.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

using LandaRen.Core.Imaging;

namespace Trace.Integration.Lib.Api.Media
{
    public class DocumentBuilder
    {
        /// <summary>
        /// Kept in the order items were added, which is the page order of the result. Build never
        /// clears it, so a second Build reprocesses every item added so far.
        /// </summary>
        private readonly List<DocumentBuilderItem> _itemsToCombine;
        private readonly string _temporaryWorkingDirectory;
        /// <summary>
        /// Filled by Build with the original names of items whose type has no converter, and
        /// cleared at the start of each Build.
        /// </summary>
        public List<string> UnconvertableAttachments { get; set; }

        public DocumentBuilder(string temporaryWorkingDirectory)
        {
            _itemsToCombine = new List<DocumentBuilderItem>();
            _temporaryWorkingDirectory = temporaryWorkingDirectory;
            UnconvertableAttachments = new List<string>();
        }

        /// <summary>
        /// Names with no extension are dropped without notice. FileType loses the leading dot and
        /// is uppercased, so "scan.jpg" becomes "JPG" while "scan.jpeg" becomes "JPEG", which Build
        /// treats as unconvertable.
        /// </summary>
        public void AddItem(string fileName, byte[] fileData)
        {
            var fileExtension = Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(fileExtension))
            {
                _itemsToCombine.Add(new DocumentBuilderItem
                {
                    FileName = fileName,
                    MemoryStream = new MemoryStream(fileData),
                    FileType = fileExtension.Remove(0, 1).ToUpper(),
                });
            }
        }

        /// <summary>
        /// Temporary names are "{buildGuid}-{index}.{type}" and "{buildGuid}-{index}.PDF". For
        /// example, with buildGuid "abc", a second item of type PNG uses "abc-1.PNG" and
        /// "abc-1.PDF". The index advances for unconvertable items too, so every position gets its
        /// own name.
        /// </summary>
        public string Build(string buildGuid)
        {
            UnconvertableAttachments.Clear();

            // CreateDirectory does nothing when the directory already exists, so repeated builds
            // can share one working directory.
            EnsurePathExists(_temporaryWorkingDirectory);

            var unconvertable = new List<DocumentBuilderItem>();
            var pdfFilesToCombine = new List<string>();

            var itemCount = 0;
            var fn = string.Empty;
            var pdfFn = string.Empty;
            foreach (var item in _itemsToCombine)
            {
                fn = Path.Combine(_temporaryWorkingDirectory, $"{buildGuid}-{itemCount}.{item.FileType}");
                pdfFn = Path.Combine(_temporaryWorkingDirectory, $"{buildGuid}-{itemCount}.PDF");
                var itemData = item.MemoryStream.ToArray();
                // The switch compares against the uppercased extension exactly, so only these
                // spellings convert. "TIFF", "JPEG" and any other type fall to default.
                switch (item.FileType)
                {
                    // A PDF needs no conversion, so its bytes are written directly to the target
                    // PDF name.
                    case "PDF":
                        File.WriteAllBytes(pdfFn, itemData);
                        pdfFilesToCombine.Add(pdfFn);
                        break;

                    case "PNG":
                    case "JPG":
                    case "BMP":
                        File.WriteAllBytes(fn, itemData);
                        BitmapDocument.ToPDF(fn, pdfFn);
                        pdfFilesToCombine.Add(pdfFn);
                        // Only the source copy is removed here. The PDF stays until the combining
                        // step has read it.
                        File.Delete(fn);
                        break;

                    case "TIF":
                        File.WriteAllBytes(fn, itemData);
                        TiffDocument.ToPDF(fn, pdfFn);
                        pdfFilesToCombine.Add(pdfFn);
                        File.Delete(fn);
                        break;

                    case "HTM":
                    case "HTML":

                        File.WriteAllBytes(fn, itemData);
                        HtmlDocument.ToPDF(fn, pdfFn);
                        pdfFilesToCombine.Add(pdfFn);
                        File.Delete(fn);
                        break;

                    case "TXT":
                        File.WriteAllBytes(fn, itemData);
                        TextDocument.ToPDF(fn, pdfFn);
                        pdfFilesToCombine.Add(pdfFn);
                        File.Delete(fn);
                        break;

                    // Nothing is written to disk for these items. They only feed the summary page
                    // built after the loop.
                    default:
                        UnconvertableAttachments.Add(item.FileName);
                        unconvertable.Add(item);
                        break;
                }
                itemCount++;
            }

            // The summary page takes the next free index. For example, after three items it uses
            // "abc-3.HTML" and "abc-3.PDF", so it cannot clash with an item's files.
            if (unconvertable.Count > 0)
            {
                var html = BuildUnconvertableHTML(unconvertable);
                fn = Path.Combine(_temporaryWorkingDirectory, $"{buildGuid}-{itemCount}.HTML");
                pdfFn = Path.Combine(_temporaryWorkingDirectory, $"{buildGuid}-{itemCount}.PDF");
                File.WriteAllText(fn, html);
                HtmlDocument.ToPDF(fn, pdfFn);
                pdfFilesToCombine.Add(pdfFn);
                File.Delete(fn);
            }

            var returnFileName = Path.Combine(_temporaryWorkingDirectory, buildGuid + ".pdf");
            // The combined order is the convertible items in add order, followed by the summary
            // page if there is one. The output file is not deleted, so removing it is left to the
            // caller.
            PdfDocument.Append(pdfFilesToCombine.ToArray(), returnFileName);

            //now that we've combined all the temp docs into a single doc, remove them
            foreach (var item in pdfFilesToCombine)
            {
                File.Delete(item);
            }

            return returnFileName;
        }

        private void EnsurePathExists(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Each name is HTML-encoded, so characters such as &lt; or &amp; in a file name show as
        /// text instead of breaking the page.
        /// </summary>
        private string BuildUnconvertableHTML(List<DocumentBuilderItem> unconvertableItems)
        {
            var unconvertableHtml = new StringBuilder();
            unconvertableHtml.Append("<html><head></head><body><h3>Unconvertable Attachment(s)</h3><p>The following attachments were included in this email, but these files could not be converted to a Trace compatible format.</p><ul>");
            foreach (var item in unconvertableItems)
            {
                unconvertableHtml.Append("<li>" + WebUtility.HtmlEncode(item.FileName) + "</li>");
            }
            unconvertableHtml.Append("</ul></body></html>");
            return unconvertableHtml.ToString();
        }

        /// <summary>
        /// Built-in file extentions considered supported. Callers can enhance this list as needed
        /// </summary>
        /// <returns></returns>
        public static string[] GetSupportedFileExtentions()
        {
            // These match the cases Build converts. An extension added by a caller still lands on
            // the unconvertable summary page, because Build's switch does not include it. A new
            // array is returned on each call, so changing one copy does not affect later calls.
            return new[] { ".pdf", ".png", ".jpg", ".bmp", ".tif", ".html", ".htm", ".txt" };
        }
    }

    /// <summary>
    /// Holds one queued file: the original name, the dotless uppercased extension, and the data as
    /// a stream.
    /// </summary>
    internal class DocumentBuilderItem
    {
        public string FileName { get; set; }
        public string FileType { get; set; }
        public MemoryStream MemoryStream { get; set; }
    }
}
