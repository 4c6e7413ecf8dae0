using System;
using System.Globalization;

namespace Utils {
    /// <summary>
    /// Fills %name% macros (names ignore case) in cover page and watermark templates:
    /// %srcfilename%, %srcfilepath%, %customtext%, %copies%, %listitemno%. Unknown macros stay as written.
    /// </summary>
    public class MacrosWrapper {
        public string srcFilepath = "";
        public string customText = "";
        public int copies = 1;
        public int listItemNo = -1;

        public string Expand(string template) {
            if (template.IsNullOrEmpty())
                return template;
            string text = Replace(template, "srcfilename", LongPath.GetFileName(srcFilepath ?? ""));
            text = Replace(text, "srcfilepath", srcFilepath ?? "");
            text = Replace(text, "customtext", customText ?? "");
            text = Replace(text, "copies", copies.ToString(CultureInfo.InvariantCulture));
            return Replace(text, "listitemno", listItemNo.ToString(CultureInfo.InvariantCulture));
        }

        static string Replace(string text, string macro, string value) {
            string key = "%" + macro + "%";
            int i = 0;
            while ((i = text.IndexOf(key, i, StringComparison.OrdinalIgnoreCase)) >= 0) {
                text = text.Substring(0, i) + value + text.Substring(i + key.Length);
                i += value.Length;
            }
            return text;
        }
    }

    public enum CoverPageMode {
        NotSelected = 0,
        IndividualForEach = 1
    }

    /// <summary>
    /// What happens to the files a document carries (mail attachments, archive entries).
    /// </summary>
    public enum PrintAttachments {
        DontPrint = 0,
        PrintAttachmentsAfter = 1,
        PrintAttachmentsFirst = 2,
        PrintAttachmentsOnly = 3
    }

    public enum SortAttachments {
        cAsStored = 0,
        cAlphabetic = 1
    }
}
