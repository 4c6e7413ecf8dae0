/*
 * Holds internal helpers for font handling and for driving external Office applications.
 * ToUnicodeBuilder writes a ToUnicode CMap from a set of character codes and two code-to-Unicode
 * maps. EncodingInfo turns a PDF encoding name into a language and writing direction, and
 * FontEmbedder uses it to swap each page's matching font references for newly embedded fonts.
 * MSOfficeUtils maps file extensions to Office apps and searches the registry for install folders
 * and versions, caching one MSOfficeInfo per app until ClearOfficeInfo is called.
 * MSOfficeRunningApps tracks external print-app handles by slot, and BaseApplication holds the
 * settings and process id of an external process.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Globalization;
using System.Text;
using System.Windows;
using WebAlvetor.ABCpdf11.Internal.MSOfficeDetails;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// Builds the text of a ToUnicode CMap stream, grouping consecutive codes that map to
    /// consecutive Unicode values into bfrange entries and writing every other code as a bfchar
    /// entry.
    /// </summary>
    internal sealed class ToUnicodeBuilder
    {
        /// <summary>
        /// Codes found in toString map to a multi-character string and always become bfchar
        /// entries; all other codes use toChar, and a code missing from toChar maps to U+0000
        /// because TryGetValue leaves the default char.
        /// </summary>
        public static System.Text.StringBuilder MakeToUnicode(string chars, System.Collections.Generic.IDictionary<char, char> toChar, System.Collections.Generic.IDictionary<char, string> toString)
        {
            //build up bfchars and bfranges
            HashSet<char> setOfChars = new HashSet<char>(chars.ToCharArray());
            // Duplicates are already removed by the HashSet, so each code is handled once.
            List<char> sortedChars = new List<char>(setOfChars);
            // With no input characters, code 0 stands in so that the codespace range still has a
            // first and last entry, and the loop below then treats code 0 like any other code.
            if (sortedChars.Count == 0)
                sortedChars.Add((char)0);
            else
                sortedChars.Sort();

            List<char> bfChars = new List<char>();
            List<Range> ranges = new List<Range>();
            foreach (char c in sortedChars)
            {
                if (toString.ContainsKey(c))
                {
                    bfChars.Add(c);
                }
                else
                {
                    char u;
                    toChar.TryGetValue(c, out u);

                    // A code extends the last range only when both the code and its Unicode value
                    // follow on directly from that range's end. Example: A->a, B->b, C->c, E->x
                    // gives a range A..C, then E starts a new range because D is missing.
                    Range last = ranges.Count > 0 ? ranges[ranges.Count - 1] : null;
                    if (last != null && last.Encode + last.Count == c && last.Unicode + last.Count == u)
                    {
                        last.Count++;
                    }
                    else
                    {
                        // A range that never grew past one code is not worth a bfrange line, so it
                        // moves to bfChars and its Range object is reused for the current code
                        // instead of allocating a new one.
                        if (last != null && last.Count == 1)
                        {
                            bfChars.Add(last.Encode);
                            last.Encode = c;
                            last.Unicode = u;
                        }
                        else
                        {
                            ranges.Add(new Range(c, u));
                        }
                    }
                }
            }

            // The final range gets the same single-code check, since the loop only applies it when
            // a later code arrives. In the A, B, C, E example, E ends up as a bfchar while A..C
            // stays one bfrange.
            Range lastRange = ranges.Count > 0 ? ranges[ranges.Count - 1] : null;
            if (lastRange != null && lastRange.Count == 1)
            {
                bfChars.Add(lastRange.Encode);
                ranges.RemoveAt(ranges.Count - 1);
            }
            // Single codes moved out of ranges are appended out of order, so sorting puts all
            // bfchar entries back in ascending code order.
            bfChars.Sort();

            //build up stream
            var sb = new StringBuilder();
            sb.AppendLine("/CIDInit /ProcSet findresource begin");
            sb.AppendLine("12 dict begin");
            sb.AppendLine("begincmap");
            sb.AppendLine("CIDSystemInfo");
            sb.AppendLine("<< /Registry (Adobe)");
            sb.AppendLine("/Ordering (UCS) /Supplement 0 >> def");

            sb.AppendLine("/CMapName /Adobe-Identity-UCS def");
            sb.AppendLine("/CMapType 2 def");

            // The codespace range runs from the lowest to the highest code used, written as 2-byte
            // hex values through AppendHex.
            sb.AppendLine("1 begincodespacerange");
            AppendHex(sb, sortedChars[0]);
            sb.Append(' ');
            AppendHex(sb, sortedChars[sortedChars.Count - 1]);
            sb.AppendLine();
            sb.AppendLine("endcodespacerange");

            sb.Append(ranges.Count);
            sb.AppendLine(" beginbfrange");
            foreach (Range r in ranges)
            {
                AppendHex(sb, r.Encode);
                sb.Append(' ');
                // The end of the range is inclusive, so Count - 1 is added; a range starting at
                // 0x41 with Count 3 ends at 0x43.
                AppendHex(sb, r.Encode + r.Count - 1);
                sb.Append(' ');
                char u;
                // Looking up the first code again gives the same value stored in r.Unicode,
                // because every range starts from a toChar lookup of its Encode code.
                toChar.TryGetValue(r.Encode, out u);
                AppendHex(sb, u);
                sb.AppendLine();
            }
            sb.AppendLine("endbfrange");

            sb.Append(bfChars.Count);
            sb.AppendLine(" beginbfchar");
            foreach (char c in bfChars)
            {
                AppendHex(sb, c);
                sb.Append(' ');
                string s = null;
                if (toString.TryGetValue(c, out s))
                {
                    AppendHex(sb, s);
                }
                else
                {
                    char u;
                    toChar.TryGetValue(c, out u);
                    AppendHex(sb, u);
                    sb.AppendLine();
                }
            }
            sb.AppendLine("endbfchar");

            sb.AppendLine("endcmap");
            sb.AppendLine("CMapName currentdict /CMap defineresource pop");
            sb.AppendLine("end");
            sb.AppendLine("end");
            return sb;
        }

        /// <summary>
        /// One run of consecutive codes: Encode is the first code, Unicode the value it maps to,
        /// and Count how many codes follow on from it, always at least 1.
        /// </summary>
        private class Range
        {
            public char Encode;
            public char Unicode;
            public int Count;

            private Range() { }
            public Range(char enc, char uni)
            {
                this.Encode = enc;
                this.Unicode = uni;
                this.Count = 1;
            }
        }

        /// <summary>
        /// Writes a value as four uppercase hex digits in angle brackets, so 65 becomes
        /// &lt;0041&gt;; values are chars here, so four digits always suffice.
        /// </summary>
        private static void AppendHex(StringBuilder sb, int value)
        {
            sb.Append('<');
            sb.Append(value.ToString("X4"));
            sb.Append('>');
        }

        /// <summary>
        /// Writes every UTF-16 unit of the string one after another inside a single pair of angle
        /// brackets, so "fi" becomes &lt;00660069&gt;.
        /// </summary>
        private static void AppendHex(StringBuilder sb, string value)
        {
            sb.Append('<');
            foreach (char c in value)
            {
                sb.Append(((int)c).ToString("X4"));
            }
            sb.Append('>');
        }
    }






    internal static class ConversionUtils
    {
        static readonly char[] sSpace = new char[] { ' ' };

        /// <summary>
        /// Parses a rectangle string of exactly four space-separated numbers, such as "0 0 612
        /// 792", into doubles, and returns null for any other count or for text that is not a
        /// number.
        /// </summary>
        public static double[] RectToDoubles(string rect)
        {
            // Limiting the split to 5 pieces is enough to tell too many values from exactly four,
            // since any extra values end up in a fifth element; only the space character separates
            // values, and repeated spaces produce no empty entries.
            string[] parameters = rect.Split(sSpace, 5, StringSplitOptions.RemoveEmptyEntries);
            if (parameters.Length != 4)
                return null;

            double[] info = new double[4];

            // Invariant number format means '.' is the decimal separator whatever the current
            // culture is.
            try
            {
                for (int a = 0; a < 4; a++)
                    info[a] = Double.Parse(parameters[a], System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch (Exception e)
            {
                // Only parse failures turn into null; any other exception is rethrown unchanged.
                if (e is System.FormatException || e is System.OverflowException)
                    return null;

                throw;
            }

            return info;
        }
    }







    /// <summary>
    /// Describes a font encoding by its language and whether text runs vertically.
    /// </summary>
    internal sealed class EncodingInfo
    {
        /// <summary>
        /// Prefixes of the CMap names this code recognises; the single character after each prefix
        /// chooses horizontal (H) or vertical (V) writing.
        /// </summary>
        static readonly KeyValuePair<string, LanguageType>[] _supportedEncodings = new KeyValuePair<string, LanguageType>[]
        {
            new KeyValuePair<string, LanguageType>("UniCNS-UCS2-", LanguageType.ChineseT),
            new KeyValuePair<string, LanguageType>("UniGB-UCS2-", LanguageType.ChineseS),
            new KeyValuePair<string, LanguageType>("UniJIS-UCS2-", LanguageType.Japanese),
            new KeyValuePair<string, LanguageType>("UniKS-UCS2-", LanguageType.Korean),
            new KeyValuePair<string, LanguageType>("Identity-", LanguageType.Unicode),
        };

        public LanguageType Language;
        public bool IsVertical;

        public EncodingInfo(LanguageType language, bool isVertical)
        {
            this.Language = language;
            this.IsVertical = isVertical;
        }

        /// <summary>
        /// Returns Latin horizontal for a missing name or WinAnsiEncoding, a language and direction
        /// for a recognised CMap prefix, and null for anything else. Example: "UniJIS-UCS2-V" gives
        /// Japanese vertical and "Identity-H" gives Unicode horizontal.
        /// </summary>
        public static EncodingInfo GetInfo(string encoding)
        {
            if (String.IsNullOrEmpty(encoding) || encoding == "WinAnsiEncoding")
                return new EncodingInfo(LanguageType.Latin, false);

            foreach (KeyValuePair<string, LanguageType> kvp in _supportedEncodings)
            {
                if (encoding.StartsWith(kvp.Key, StringComparison.Ordinal))
                {
                    // A recognised prefix must be followed by exactly one character, so
                    // "Identity-HV" or "Identity-" throws rather than returning null.
                    if (encoding.Length != kvp.Key.Length + 1)
                        throw PDFException.Create("Invalid encoding: " + encoding);

                    char c = encoding[encoding.Length - 1];
                    if (c == 'H')
                        return new EncodingInfo(kvp.Value, false);
                    else if (c == 'V')
                        return new EncodingInfo(kvp.Value, true);
                    else
                        throw PDFException.Create("Invalid encoding: " + encoding);
                }
            }

            // 'null' returned for unhandled encodings
            return null;
        }
    }


    internal static class FontEmbedder
    {
        /// <summary>
        /// Reads the comma-separated key list from the page's font resource dictionary, dropping
        /// empty entries, so a page without fonts gives an empty array.
        /// </summary>
        private static string[] GetFontKeysInPage(WebAlvetor.ABCpdf11.Internal.MSOfficeDetails.IDoc doc, int pageId)
        {
            // "Keys" is the names used for fonts in the resource dictionary of the page.
            return doc.GetInfo(pageId, "/Resources/Font:Keys").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Walks every page by number and, for each font resource whose Subtype equals
        /// subtypeFilter and whose encoding EncodingInfo recognises, points the page's reference at
        /// a font embedded through doc.EmbedFont.
        /// </summary>
        public static void EmbedFontsInAllPages(WebAlvetor.ABCpdf11.Internal.MSOfficeDetails.IDoc doc, string subtypeFilter, bool subset)
        {
            // The cache is keyed by the original font object id, so a font shared by several pages
            // is embedded only once and every page gets the same replacement.
            SortedDictionary<int, int> objRefMap = new SortedDictionary<int, int>(); // map from original objects to their new replacements
            // Changing PageNumber moves the document's current page, so the starting page is saved
            // here and restored in the finally block even if embedding throws.
            int currPage = doc.Page;
            try
            {
                // The page count is read once when the loop starts.
                for (int i = 1, pageCount = doc.PageCount; i <= pageCount; ++i)
                {
                    doc.PageNumber = i;
                    int pageId = doc.Page;
                    string[] fontKeysInPage = GetFontKeysInPage(doc, pageId);
                    foreach (string fontKey in fontKeysInPage)
                    {
                        string infoName = "/Resources/Font/" + fontKey + ":Ref";
                        int original = doc.GetInfoInt(pageId, infoName);
                        if (original == 0)
                            continue; // file may contain something we're not prepared to understand

                        if (doc.GetInfo(original, "/Subtype:Name") != subtypeFilter)
                            continue;

                        // replacement stays 0 when the encoding is unknown or BaseFont is empty;
                        // that 0 is still cached so the font is not examined again, and its
                        // references are left untouched.
                        int replacement;
                        if (!objRefMap.TryGetValue(original, out replacement))
                        {
                            EncodingInfo encodingInfo = EncodingInfo.GetInfo(doc.GetInfo(original, "/Encoding:Name"));
                            if (encodingInfo != null)
                            {
                                string baseFont = doc.GetInfo(original, "/BaseFont:Name");
                                if (!string.IsNullOrEmpty(baseFont))
                                {
                                    // The name returned by GetNonSubsetFontName is what gets
                                    // embedded, not the raw BaseFont value.
                                    baseFont = Render.ContentProcessor.GetNonSubsetFontName(baseFont);
                                    replacement = doc.EmbedFont(baseFont, encodingInfo.Language, encodingInfo.IsVertical, subset);
                                }
                            }
                            objRefMap.Add(original, replacement);
                        }
                        if (replacement != 0)
                            doc.SetInfo(pageId, infoName, replacement);
                    }
                }
            }
            finally
            {
                doc.Page = currPage;
            }
        }
    }


    internal static class MSOfficeUtils
    {
        /// <summary>
        /// Records which registry view an Office install was found in: None for the default view,
        /// x86 for the 32-bit view and W6432 for the 64-bit view.
        /// </summary>
        internal enum Wow64
        {
            None = 0,
            x86,
            W6432
        }

        /// <summary>
        /// Caches the install folder and version found in the registry for one Office app;
        /// InstallFolder is null when nothing was found, and MajorVersion is then 0.
        /// </summary>
        internal sealed class MSOfficeInfo
        {
            public readonly string InstallFolder;
            public readonly string Version;
            public readonly int MajorVersion;
            readonly Wow64 _wow64;

            public MSOfficeInfo(string installFolder, string version, int majorVersion, Wow64 wow64)
            {
                InstallFolder = installFolder;
                Version = version;
                MajorVersion = majorVersion;
                _wow64 = wow64;
            }

            /// <summary>
            /// The executable paths throw instead of returning null when no install folder is
            /// known.
            /// </summary>
            public string WordExe
            {
                get
                {
                    if (InstallFolder == null)
                        throw PDFException.Create("Failed to get MS Office installation path.");
                    return Path.Combine(InstallFolder, WordApp);
                }
            }

            public string ExcelExe
            {
                get
                {
                    if (InstallFolder == null)
                        throw PDFException.Create("Failed to get MS Office installation path.");
                    return Path.Combine(InstallFolder, ExcelApp);
                }
            }

            public string PowerPointExe
            {
                get
                {
                    if (InstallFolder == null)
                        throw PDFException.Create("Failed to get MS Office installation path.");
                    return Path.Combine(InstallFolder, PowerPointApp);
                }
            }

            public string PublisherExe
            {
                get
                {
                    if (InstallFolder == null)
                        throw PDFException.Create("Failed to get MS Office installation path.");
                    return Path.Combine(InstallFolder, PublisherApp);
                }
            }

            /// <summary>
            /// Major versions 15 and above have two candidate shared folders (click-to-run first,
            /// then the common files folder); older versions have one.
            /// </summary>
            public int FolderCount
            {
                get
                {
                    return (MajorVersion >= 15) ? 2 : 1;
                }
            }

            /// <summary>
            /// Cache of shared-folder lookups: a null array or a null entry means not yet looked
            /// up, an empty string means looked up and not found, and a zero-length array means no
            /// shared folder exists for any precedence.
            /// </summary>
            private string[] _officeSharedFolder;

            /// <summary>
            /// Returns the shared folder for the given precedence, from 0 up to FolderCount - 1, or
            /// null when the precedence is out of range or the folder cannot be found, and caches
            /// the answer.
            /// </summary>
            public string GetOfficeSharedFolder(int precedence)
            {
                int count = FolderCount;
                if (precedence < 0 || precedence >= count)
                    return null;

                if (_officeSharedFolder != null)
                {
                    if (precedence >= _officeSharedFolder.Length)
                        return null;
                    if (_officeSharedFolder[precedence] != null)
                    {
                        if (_officeSharedFolder[precedence].Length > 0)
                            return _officeSharedFolder[precedence];
                        return null;
                    }
                }
                if (InstallFolder == null)
                {
                    // No installation (or unknown folder for some other reason)
                    _officeSharedFolder = new string[0];
                    return null;
                }
                // GetDirectoryName strips only the last path segment, so this expects
                // InstallFolder to end in a separator. Example: C:\Office\OFFICE14\ gives
                // C:\Office\OFFICE14, whose file name OFFICE14 becomes the last part of the shared
                // path.
                string officeFolder = Path.GetDirectoryName(InstallFolder); // Folder with the versioned name (e.g., "OFFICE14")
                string officeFolderName = Path.GetFileName(officeFolder);
                if (officeFolderName == null || !officeFolderName.StartsWith("OFFICE", StringComparison.OrdinalIgnoreCase))
                {
                    Debug.Assert(false, "This is not the OFFICE<x> folder where we're looking.");
                    _officeSharedFolder = new string[0];
                    return null;
                }

                string envFolder;
                // The click-to-run folder is only used for precedence 0 of major version 15 or
                // later; precedence 1 falls through to the common files folder below.
                if (MajorVersion >= 15 && precedence <= 0)
                {
                    // With click-to-run in 2013, we should use a different folder (deliberately for isolation).
                    // Build up this path from the "root path" of the click-to-run install.
                    string arch = (_wow64 == Wow64.x86 || (_wow64 != Wow64.W6432 && IntPtr.Size == 4)) ? "ProgramFilesCommonX86" : "ProgramFilesCommonX64";

                    // The click-to-run root is the parent of the versioned folder, and the shared
                    // files are under vfs\ProgramFilesCommonX86 or vfs\ProgramFilesCommonX64
                    // inside it.
                    string clickToRunFolder = Path.GetDirectoryName(officeFolder);
                    Debug.Assert(Path.GetFileName(clickToRunFolder) == "ClickToRun", "Unexpected location for Office installation");
                    envFolder = Path.Combine(clickToRunFolder, "vfs" + Path.DirectorySeparatorChar + arch);
                }
                else
                {
                    string envVar = "CommonProgramFiles";
                    switch (_wow64)
                    {
                        case Wow64.x86: envVar = "CommonProgramFiles(x86)"; break;
                        case Wow64.W6432: envVar = "CommonProgramW6432"; break; // Unlikely this is useful
                    }
                    envFolder = SafeUtils.GetEnvironmentVariable(envVar);
                    // When the variable is missing, single-folder versions mark every precedence
                    // as not found, while two-folder versions mark only this precedence so the
                    // other can still be tried.
                    if (envFolder == null)
                    {
                        // Again: No installation?
                        if (count <= 1)
                            _officeSharedFolder = new string[0];
                        else
                        {
                            if (_officeSharedFolder == null)
                                _officeSharedFolder = new string[count];
                            _officeSharedFolder[precedence] = "";
                        }
                        return null;
                    }
                }
                if (_officeSharedFolder == null)
                    _officeSharedFolder = new string[count];
                // Example: a CommonProgramFiles value of C:\Common with OFFICE14 gives
                // C:\Common\Microsoft Shared\OFFICE14.
                _officeSharedFolder[precedence] = Path.Combine(envFolder, Path.Combine("Microsoft Shared", officeFolderName));

                return _officeSharedFolder[precedence];
            }
        }

        /// <summary>
        /// Subkey names placed under SOFTWARE\Microsoft\Office\&lt;version&gt;\ when looking for an
        /// app's InstallRoot.
        /// </summary>
        public const string WordRegKey = "Word";
        public const string ExcelRegKey = "Excel";
        public const string PowerPointRegKey = "PowerPoint";
        public const string InfoPathRegKey = "InfoPath";
        public const string OneNoteRegKey = "OneNote";
        public const string PublisherRegKey = "Publisher";
        public const string ProjectRegKey = "Project";
        public const string VisioRegKey = "Visio";
        public const string OutlookRegKey = "Outlook";

        /// <summary>
        /// Executable names combined with the install folder, and used as the key name under App
        /// Paths.
        /// </summary>
        public const string WordApp = "winword.exe";
        public const string ExcelApp = "excel.exe";
        public const string PowerPointApp = "powerpnt.exe";
        public const string InfoPathApp = "infopath.exe";
        public const string OneNoteApp = "onenote.exe";
        public const string PublisherApp = "mspub.exe";
        public const string ProjectApp = "winproj.exe";
        public const string VisioApp = "visio.exe";
        public const string OutlookApp = "outlook.exe";


        public static bool IsMSOfficeExtension(string ext)
        {
            return ExtensionToApp(ext) != MSOfficeAppType.None;
        }

        /// <summary>
        /// Matches the extension exactly, with no leading dot and case-sensitive, so "docx" gives
        /// Word but ".docx" or "DOCX" gives None.
        /// </summary>
        public static MSOfficeAppType ExtensionToApp(string ext)
        {
            switch (ext)
            {
                case "docx":
                case "docm":
                case "dotx":
                case "dotm":
                case "doc":
                case "dot":
                case "rtf":
                    return MSOfficeAppType.Word;
                case "xlsx":
                case "xlsm":
                case "xltx":
                case "xltm":
                case "xlsb":
                case "xls":
                case "xlt":
                    return MSOfficeAppType.Excel;
                case "pptx":
                case "pptm":
                case "potx":
                case "potm":
                case "ppsx":
                case "ppsm":
                case "sldx":
                case "sldm":
                case "ppt":
                case "pot":
                case "pps":
                case "sld":
                    return MSOfficeAppType.PowerPoint;
                case "xsn":
                case "xsf":
                    return MSOfficeAppType.InfoPath;
                case "pub":
                    return MSOfficeAppType.Publisher;
                case "one":
                case "onepkg":
                    return MSOfficeAppType.OneNote;
                case "mpp":
                case "mpd":
                case "mpt":
                case "mpw":
                case "mpx":
                    return MSOfficeAppType.Project;
                case "vsd":
                case "vdx":
                case "vss":
                case "vsx":
                case "vst":
                case "vtx":
                case "vsw":
                    return MSOfficeAppType.Visio;
                case "msg":
                    return MSOfficeAppType.Outlook;
            }

            return MSOfficeAppType.None;
        }

        public static string GetAppFileName(MSOfficeAppType app)
        {
            string outKey;
            return GetAppFileName(app, out outKey);
        }

        /// <summary>
        /// Returns the executable name and sets outRegKey to the registry key name; None and any
        /// other unlisted app give null for both.
        /// </summary>
        public static string GetAppFileName(MSOfficeAppType app, out string outRegKey)
        {
            switch (app)
            {
                case MSOfficeAppType.Word: outRegKey = WordRegKey; return WordApp;
                case MSOfficeAppType.Excel: outRegKey = ExcelRegKey; return ExcelApp;
                case MSOfficeAppType.PowerPoint: outRegKey = PowerPointRegKey; return PowerPointApp;
                case MSOfficeAppType.InfoPath: outRegKey = InfoPathRegKey; return InfoPathApp;
                case MSOfficeAppType.OneNote: outRegKey = OneNoteRegKey; return OneNoteApp;
                case MSOfficeAppType.Publisher: outRegKey = PublisherRegKey; return PublisherApp;
                case MSOfficeAppType.Project: outRegKey = ProjectRegKey; return ProjectApp;
                case MSOfficeAppType.Visio: outRegKey = VisioRegKey; return VisioApp;
                case MSOfficeAppType.Outlook: outRegKey = OutlookRegKey; return OutlookApp;
            }
            outRegKey = null;
            return null;
        }


        /// <summary>
        /// Picks the registry view other than the process's own: 32-bit from a 64-bit process,
        /// 64-bit from a 32-bit process when Helpers.IsWow64 is true, and otherwise Default, which
        /// callers read as no second view to try.
        /// </summary>
        private static RegistryView GetAlternativeRegView()
        {
            if (IntPtr.Size == 8)
                return RegistryView.Registry32;
            if (IntPtr.Size == 4 && WebAlvetor.ABCpdf11.Internal.MSOfficeDetails.Helpers.IsWow64)
                return RegistryView.Registry64;
            return RegistryView.Default;
        }

        /// <summary>
        /// Looks under App Paths in the default view first and tries the other view only when that
        /// finds nothing.
        /// </summary>
        public static string GetAppFolder(string fileName, ref string outFilePath)
        {
            string result = GetAppFolder(RegistryView.Default, fileName, ref outFilePath);
            RegistryView view = (result == null) ? GetAlternativeRegView() : RegistryView.Default;
            if (view != RegistryView.Default)
                return GetAppFolder(view, fileName, ref outFilePath);
            return result;
        }

        [SecuritySafeCritical]
        [RegistryPermissionAttribute(SecurityAction.Assert, Read = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths")]
        static string GetAppFolder(RegistryView regView, string fileName, ref string outFilePath)
        {
            string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + fileName;
            try
            {
                using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView))
                using (RegistryKey installKey = localMachineKey?.OpenSubKey(key))
                {
                    if (installKey != null)
                    {
                        var path = installKey.GetValue("Path") as string;
                        if (path != null)
                        {
                            var fullPath = Path.Combine(path, fileName);
                            if (FileUtils.FileExists(fullPath))
                            {
                                outFilePath = fullPath;
                                return path;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Reports whether both the PDF and XPS export DLLs are in one of the Office shared
        /// folders; Office 9 to 11 always give false.
        /// </summary>
        public static bool HasFixedFormatAddIn(MSOfficeAppType app)
        {
            Debug.Assert(app == MSOfficeAppType.InfoPath || app == MSOfficeAppType.Publisher);

            // When no install is found, MajorVersion is 0 and InstallFolder is null, so every
            // shared folder is null and the result is false.
            MSOfficeInfo info = GetOfficeInfo(app);
            // For Office 9-11, there's no built-in PDF/XPS export.
            if (info.MajorVersion == 11 || info.MajorVersion == 10 || info.MajorVersion == 9)
                return false;

            for (int i = 0, count = info.FolderCount; i < count; ++i)
            {
                string sharedFolder = info.GetOfficeSharedFolder(i);
                if (sharedFolder != null)
                {
                    if (FileUtils.FileExists(Path.Combine(sharedFolder, "EXP_PDF.DLL")) &&
                        FileUtils.FileExists(Path.Combine(sharedFolder, "EXP_XPS.DLL")))
                        return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// One cached MSOfficeInfo per app, indexed by the app's integer value; apps whose value is
        /// 13 or more cannot be cached and get null from GetOfficeInfo.
        /// </summary>
        private static readonly MSOfficeInfo[] _officeInfo = new MSOfficeInfo[13];

        /// <summary>
        /// Searches the registry the first time an app is asked for and caches the result, even
        /// when no install was found, so later calls do not search again until ClearOfficeInfo
        /// runs.
        /// </summary>
        internal static MSOfficeInfo GetOfficeInfo(MSOfficeAppType app)
        {
            if (app < 0 || (int)app >= _officeInfo.Length)
                return null;
            var info = _officeInfo[(int)app];
            // None is allowed through and searches the Common key, because GetAppFileName gives no
            // registry key for it.
            if (info == null && (app == MSOfficeAppType.None || GetAppFileName(app) != null))
            {
                string dummy = null;
                string version;
                int majorVersion;
                Wow64 wow64;
                string folder = GetMSOfficeFolder(app, ref dummy, out version, out majorVersion, out wow64);
                info = new MSOfficeInfo(folder, version, majorVersion, wow64);
                _officeInfo[(int)app] = info;
            }
            return info;
        }

        public static void ClearOfficeInfo()
        {
            Array.Clear(_officeInfo, 0, _officeInfo.Length);
        }

        /// <summary>
        /// Does not use the MSOfficeInfo cache, so each call searches the registry again.
        /// </summary>
        public static bool MSOfficeInstalled(MSOfficeAppType app)
        {
            string dummy = null;
            return GetMSOfficeFolder(app, ref dummy) != null;
        }

        public static string GetMSOfficeFolder(MSOfficeAppType app, ref string outFilePath)
        {
            string version;
            int majorVersion;
            Wow64 wow64;
            return GetMSOfficeFolder(app, ref outFilePath, out version, out majorVersion, out wow64);
        }

        /// <summary>
        /// Searches the app's own registry key and, if that finds no folder, repeats the search
        /// under the Common key; each pass tries the default registry view and then the other view,
        /// and outWow64 records which view answered.
        /// </summary>
        static string GetMSOfficeFolder(MSOfficeAppType app, ref string outFilePath, out string outVersion, out int outMajorVersion, out Wow64 outWow64)
        {
            string outKey;
            string appFile = GetAppFileName(app, out outKey);
            outVersion = null;
            outMajorVersion = 0;

            // Kept so that a change to outFilePath can be detected by reference, since the inner
            // search assigns a new string whenever it finds an install folder.
            string origPath = outFilePath; // Use to note if the path was set
            string result;
            while (true) // Do twice if OutKey fails...
            {
                result = GetMSOfficeFolder(RegistryView.Default, outKey ?? "Common", appFile, ref outFilePath, ref outVersion, ref outMajorVersion);
                // The other view is searched only when the default view found nothing: it neither
                // assigned outFilePath nor, for a null file name, returned a folder.
                var view = (!object.ReferenceEquals(outFilePath, origPath) || result != null && appFile == null) ? RegistryView.Default : GetAlternativeRegView();
                if (view != RegistryView.Default)
                {
                    string res = GetMSOfficeFolder(view, outKey ?? "Common", appFile, ref outFilePath, ref outVersion, ref outMajorVersion);
                    if (res != null && (result == null || !object.ReferenceEquals(outFilePath, origPath)))
                    {
                        outWow64 = (view == RegistryView.Registry32) ? Wow64.x86 : Wow64.W6432;
                        return res;
                    }
                }
                // Stops after a found folder or after the Common key has been tried; otherwise the
                // next pass uses Common because outKey is null.
                if (result != null || outKey == null)
                    break;
                outKey = null;
            }

            outWow64 = Wow64.None;
            return result;
        }

        [SecuritySafeCritical]
        [RegistryPermissionAttribute(SecurityAction.Assert, Read = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office")]
        static string GetMSOfficeFolder(RegistryView regView, string appRegKey, string fileName, ref string outFilePath, ref string outVersion, ref int outMajorVersion)
        {
            // Versions are tried newest first; versions[i] and majorVersions[i] describe the same
            // release.
            string[] versions = { "16.0", "15.0", "14.0", "12.0", "11.0", "10.0", "9.0" };
            int[] majorVersions = { 16, 15, 14, 12, 11, 10, 9 };
            string fallbackInstallFolder = null;
            for (int verI = 0; verI < versions.Length; verI++)
            {
                string path = @"SOFTWARE\Microsoft\Office\" + versions[verI] + @"\" + appRegKey + @"\InstallRoot";
                try
                {
                    using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView))
                    using (RegistryKey installKey = localMachineKey?.OpenSubKey(path))
                    {
                        if (installKey == null)
                            continue;
                        string installPath = installKey.GetValue("Path") as string;
                        if (installPath == null)
                            continue;
                        string fullPath = null;
                        // A version counts as found when no file name is wanted or when the
                        // executable exists in its Path folder, and that version is returned at
                        // once.
                        if (fileName == null || FileUtils.FileExists(fullPath = Path.Combine(installPath, fileName)))
                        {
                            outFilePath = fullPath;
                            outVersion = versions[verI];
                            outMajorVersion = majorVersions[verI];
                            return installPath;
                        }
                        else if (fallbackInstallFolder == null)
                        {
                            outFilePath = fullPath;
                            outVersion = versions[verI];
                            outMajorVersion = majorVersions[verI];
                            fallbackInstallFolder = installPath;
                        }
                    }
                }
                catch// there can be security exceptions etc --- ignore
                {
                }
            }
            return fallbackInstallFolder;
        }
    }


    /// <summary>
    /// Carries annotations and command URIs as two separate fields.
    /// </summary>
    sealed class PostProcessInfo
    {
        public List<AnnotationsWithPosition> Annotations;
        public CommandUriCollection CommandUris;
    }

    /// <summary>
    /// Tracks external print-app handles and their output files in numbered slots. As a struct,
    /// copies share the slot array once it exists, but a copy taken before the first AddApp will
    /// not see slots added later.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    struct MSOfficeRunningApps
    {
        [StructLayout(LayoutKind.Auto)]
        struct App
        {
            public string Ptr; // Pointer to PrintXPSApp
            public string OutputFile; // Path of the output file

            /// <summary>
            /// Returns false for an empty slot. The fields are cleared before the static CloseApp
            /// runs, so the slot reads as not running even if closing throws.
            /// </summary>
            public bool Close()
            {
                string p = Ptr;
                if (p == null)
                    return false;
                try
                {
                    Ptr = null;
                    OutputFile = null;
                }
                finally
                {
                    CloseApp(p);
                }
                return true;
            }
        }

        App[] _apps;

        public void Close()
        {
            if (_apps != null)
            {
                for (int i = 0; i < _apps.Length; i++)
                {
                    // Indexing the array element calls Close on the stored struct itself, not on a
                    // copy, so the cleared fields stay cleared.
                    _apps[i].Close();
                }
            }
        }

        /// <summary>
        /// The index must not be negative; an index past the end reports not running instead of
        /// throwing.
        /// </summary>
        public bool AppIsRunning(int i)
        {
            return (_apps != null && i < _apps.Length) && _apps[i].Ptr != null;
        }

        public string GetApp(int i, out string outOutputFile)
        {
            if (_apps != null && i < _apps.Length)
            {
                outOutputFile = _apps[i].OutputFile;
                return _apps[i].Ptr;
            }
            outOutputFile = null;
            return null;
        }

        /// <summary>
        /// The 16-slot array is created on first use, so i must be from 0 to 15; an existing entry
        /// in the slot is overwritten without being closed.
        /// </summary>
        public void AddApp(int i, string ptr, string outputFile)
        {
            if (_apps == null)
                _apps = new App[16];

            _apps[i].Ptr = ptr;
            _apps[i].OutputFile = outputFile;
        }

        public bool CloseApp(int i)
        {
            return _apps != null && i < _apps.Length && _apps[i].Close();
        }

        public static void CloseApp(string ptr)
        {
            XUtils.CloseXpsPrintApp(ptr);
        }
    }
}

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// Base for a wrapper around an external application process, holding its settings and process
    /// id.
    /// </summary>
    abstract class BaseApplication
    {
        private ISettings _settings;
        /// <summary>
        /// Stays -1 until a derived class sets Pid, and Kill refuses any value of 0 or below.
        /// </summary>
        private int _pid = -1;

        public BaseApplication(ApplicationBootOptions bootOptions)
        {
            _settings = bootOptions.Settings;
        }

        protected ISettings Settings
        {
            get { return _settings; }
        }

        public int Pid
        {
            get { return _pid; }
            protected set { _pid = value; }
        }

        public bool ProcessIsAlive()
        {
            return MSOfficeDetails.Helpers.ProcessExists(_pid);
        }

        public void Kill()
        {
            if (_pid <= 0)
            {
                throw WebAlvetor.ABCpdf11.PDFException.Create("Could not determine correct process ID for external application.");
            }

            MSOfficeDetails.Helpers.KillProcessIfExists(_pid);
        }

        /// <summary>
        /// Passes the process id and the opposite of IsDiagnosticMode to SmoothRide, so the last
        /// argument is false in diagnostic mode.
        /// </summary>
        protected MSOfficeDetails.Helpers.SmoothRide NewSmoothRide(MSOfficeAppType app, IntPtr hwnd)
        {
            return new MSOfficeDetails.Helpers.SmoothRide(app, hwnd, _pid, !_settings.IsDiagnosticMode);
        }
    }
}
