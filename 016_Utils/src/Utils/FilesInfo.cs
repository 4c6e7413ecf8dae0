using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Utils {
    /// <summary>
    /// File formats by extension (and, when asked, by the first bytes of the file).
    /// </summary>
    public class FilesInfo {
        static readonly Dictionary<string, FileType> byExt = new Dictionary<string, FileType>(StringComparer.OrdinalIgnoreCase) {
            { "pdf", FileType.FC_PDF }, { "doc", FileType.FC_DOC }, { "docx", FileType.FC_DOCX }, { "rtf", FileType.FC_RTF },
            { "txt", FileType.FC_TXT }, { "xml", FileType.FC_XML }, { "html", FileType.FC_HTML }, { "htm", FileType.FC_HTML },
            { "mht", FileType.FC_MHT }, { "mhtml", FileType.FC_MHT }, { "eml", FileType.FC_EML }, { "msg", FileType.FC_MSG },
            { "xls", FileType.FC_XLS }, { "xlsx", FileType.FC_XLSX }, { "csv", FileType.FC_CSV }, { "ppt", FileType.FC_PPT },
            { "pptx", FileType.FC_PPTX }, { "pps", FileType.FC_PPS }, { "ppsx", FileType.FC_PPSX }, { "odp", FileType.FC_ODP },
            { "ps", FileType.FC_PS }, { "svg", FileType.FC_SVG }, { "tif", FileType.FC_TIF }, { "tiff", FileType.FC_TIF },
            { "jpg", FileType.FC_JPG }, { "jpeg", FileType.FC_JPG }, { "png", FileType.FC_PNG }, { "bmp", FileType.FC_BMP },
            { "gif", FileType.FC_GIF }, { "zpl", FileType.FC_ZPL }, { "zip", FileType.FC_ZIP }, { "dft", FileType.FC_DFT },
            { "xmcd", FileType.FC_XMCD }, { "mcdx", FileType.FC_MCDX }, { "idw", FileType.FC_IDW }, { "dwg", FileType.FC_DWG },
            { "ipt", FileType.FC_IPT }, { "iam", FileType.FC_IAM }, { "xps", FileType.FS_XPS }, { "oxps", FileType.FS_OXPS }
        };

        /// <summary>
        /// Gives FC_UNKNOWN and false for an extension not in the table. With byContent, a file whose
        /// extension says nothing is recognised by its first bytes (PDF, XML).
        /// </summary>
        public bool GetFileType(string path, out FileType type, bool byContent) {
            string ext = LongPath.GetExtension(path ?? "").TrimStart('.');
            if (!byExt.TryGetValue(ext, out type))
                type = FileType.FC_UNKNOWN;
            if (type == FileType.FC_UNKNOWN && byContent && LongFile.Exists(path)) {
                byte[] head = new byte[64];
                int n;
                using (FileStream fs = File.OpenRead(path))
                    n = fs.Read(head, 0, head.Length);
                string text = Encoding.ASCII.GetString(head, 0, n).TrimStart('\uFEFF', ' ', '\r', '\n', '\t');
                if (text.StartsWith("%PDF-"))
                    type = FileType.FC_PDF;
                else if (text.StartsWith("<?xml"))
                    type = FileType.FC_XML;
            }
            return type != FileType.FC_UNKNOWN;
        }

        /// <summary>
        /// The usual extension of a format, without the dot; null for FC_UNKNOWN.
        /// </summary>
        public string GetExtension(FileType type) {
            return byExt.Where(x => x.Value == type).Select(x => x.Key).FirstOrDefault();
        }

        public static bool IsRaster(FileType type) {
            switch (type) {
                case FileType.FC_TIF:
                case FileType.FC_JPG:
                case FileType.FC_PNG:
                case FileType.FC_BMP:
                case FileType.FC_GIF:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Formats whose files carry other files: mail messages and archives.
        /// </summary>
        public static bool CanHasAttachments(string path) {
            FileType type;
            new FilesInfo().GetFileType(path, out type, false);
            return type == FileType.FC_MSG || type == FileType.FC_ZIP;
        }
    }
}

namespace Utils.Archive {
    /// <summary>
    /// A file taken out of a container (archive, message): where it was written.
    /// </summary>
    public class Entry {
        public string path;
    }
}
