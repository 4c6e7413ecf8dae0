/*
 * Collects PDF and Office helpers used by the rest of the library. FontEmbedder walks every page's
 * font resources and uses EncodingInfo to turn each font's /Encoding name into a language and
 * writing direction. It then asks the document to embed a matching font, points the page's font
 * entry at the result, and restores the document's current page afterwards. MSOfficeUtils maps
 * file extensions to Office applications and finds installed Office folders through the HKLM App
 * Paths and Office InstallRoot registry keys, checking both the default and the alternative
 * 32/64-bit view, and caches one MSOfficeInfo per application type until ClearOfficeInfo.
 * MSOfficeRunningApps keeps indexed slots of Ptr strings and output files, closing them through
 * XUtils, and ConversionUtils parses a PDF rectangle string.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;

namespace WebAlvetor.ABCpdf10.Internal
{
    internal static class ConversionUtils
    {
        /// <summary>
        /// Separator array for RectToDoubles, kept static so Split receives the same array on every
        /// call.
        /// </summary>
        private static readonly char[] sSpace = new char[] { ' ' };

        /// <summary>
        /// Converts a PDF rect string to an array of 4 doubles.
        /// </summary>
        /// <returns>The resulting array, a 4-element array of the doubles in the format {x0, y0, x1, y1}.</returns>
        public static double[] RectToDoubles(string rect)
        {
            // A limit of 5 pieces makes a string with extra numbers produce a fifth element
            // holding the rest, so it fails the count check below instead of being cut to four;
            // RemoveEmptyEntries lets runs of spaces separate values.
            string[] rectItems = rect.Split(sSpace, 5, StringSplitOptions.RemoveEmptyEntries);
            // For example "0 0 612 792" yields four items and then {0, 0, 612, 792}, while "0 0
            // 612" or "0 0 612 792 1" returns null.
            if (rectItems.Length != 4)
            {
                return null;
            }

            double[] rectDoubles = new double[4];
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    // Invariant number format means '.' is the decimal point whatever the current
                    // culture, so "10.5" parses as 10.5 everywhere.
                    rectDoubles[i] = double.Parse(rectItems[i], System.Globalization.NumberFormatInfo.InvariantInfo);
                }
            }
            catch (Exception exception)
            {
                // Only number-format and overflow errors become a null result; any other exception
                // propagates unchanged.
                if (exception is FormatException || exception is OverflowException)
                {
                    return null;
                }
                throw;
            }

            return rectDoubles;
        }
    }

    /// <summary>
    /// Language and writing direction derived from a PDF font /Encoding name; FontEmbedder passes
    /// both fields to IDoc.EmbedFont.
    /// </summary>
    internal sealed class EncodingInfo
    {
        public EncodingInfo(LanguageType language, bool isVertical)
        {
            Language = language;
            IsVertical = isVertical;
        }

        public static EncodingInfo GetInfo(string encoding)
        {
            // A missing or empty name, or WinAnsiEncoding, is treated as horizontal Latin.
            if (string.IsNullOrEmpty(encoding) || encoding == "WinAnsiEncoding")
            {
                return new EncodingInfo(LanguageType.Latin, false);
            }

            foreach (KeyValuePair<string, LanguageType> item in _supportedEncodings)
            {
                // Ordinal prefix match against the table below; none of the prefixes is a prefix
                // of another, so at most one entry can match.
                if (encoding.StartsWith(item.Key, StringComparison.Ordinal))
                {
                    // Exactly one character must follow the prefix, and it must be H (horizontal)
                    // or V (vertical): "UniJIS-UCS2-V" gives Japanese vertical, "Identity-H" gives
                    // Unicode horizontal, and "UniJIS-UCS2-HW-H" throws because of its length.
                    if (encoding.Length != item.Key.Length + 1)
                    {
                        throw PDFException.Create("Invalid encoding: " + encoding);
                    }

                    char lastChar = encoding[encoding.Length - 1];
                    if (lastChar == 'H')
                    {
                        return new EncodingInfo(item.Value, false);
                    }
                    else if (lastChar == 'V')
                    {
                        return new EncodingInfo(item.Value, true);
                    }

                    throw PDFException.Create("Invalid encoding: " + encoding);
                }
            }

            // Any other name, such as MacRomanEncoding, is unsupported and gives null, which
            // FontEmbedder treats as "do not embed".
            return null;
        }

        public LanguageType Language;
        public bool IsVertical;
        /// <summary>
        /// Prefix-to-language table scanned by GetInfo; each prefix ends just before the H/V letter
        /// that GetInfo checks.
        /// </summary>
        private static readonly KeyValuePair<string, LanguageType>[] _supportedEncodings =
            new KeyValuePair<string, LanguageType>[] {
                new KeyValuePair<string, LanguageType>("UniCNS-UCS2-", LanguageType.ChineseT),
                new KeyValuePair<string, LanguageType>("UniGB-UCS2-", LanguageType.ChineseS),
                new KeyValuePair<string, LanguageType>("UniJIS-UCS2-",  LanguageType.Japanese),
                new KeyValuePair<string, LanguageType>("UniKS-UCS2-", LanguageType.Korean),
                new KeyValuePair<string, LanguageType>("Identity-", LanguageType.Unicode),
            };
    }

    internal static class FontEmbedder
    {
        /// <summary>
        /// Points the page font entries whose font dictionary has the /Subtype given by
        /// subtypeFilter at fonts produced by doc.EmbedFont, passing subset through. Fonts with an
        /// unsupported encoding or no /BaseFont are left as they are.
        /// </summary>
        public static void EmbedFontsInAllPages(
            WebAlvetor.ABCpdf10.Internal.MSOfficeDetails.IDoc doc, string subtypeFilter, bool subset)
        {
            // Maps each original font dictionary ID to the embedded font's ID, so a font shared by
            // several pages is embedded once; a 0 value records a font that could not be embedded
            // so it is not retried.
            SortedDictionary<int, int> processedDicts = new SortedDictionary<int, int>();
            // Setting PageNumber below changes doc.Page, so the caller's current page is saved
            // here and restored in the finally block even if embedding throws.
            int origPage = doc.Page;
            try
            {
                for (int p = 1, pMax = doc.PageCount; p <= pMax; p++)
                {
                    // PageNumber runs from 1 to PageCount; after setting it, doc.Page is read back
                    // as the object ID used in the page's info paths.
                    doc.PageNumber = p;
                    int pageId = doc.Page;

                    foreach (string fontKey in GetFontKeysInPage(doc, pageId))
                    {
                        // For key F1 this reads "/Resources/Font/F1:Ref", the object ID the page's
                        // font entry points to.
                        string fontRefEntry = "/Resources/Font/" + fontKey + ":Ref";
                        int fontRefId = doc.GetInfoInt(pageId, fontRefEntry);
                        if (fontRefId == 0)
                        {
                            // Missing entry
                            continue;
                        }

                        // A font dictionary without /Subtype, or with a different one, is skipped.
                        if (doc.GetInfo(fontRefId, "/Subtype:Name") != subtypeFilter)
                        {
                            continue;
                        }

                        int embeddedFontId;
                        // When the lookup fails TryGetValue leaves embeddedFontId at 0, which
                        // stays the result if the encoding is unsupported or the base font name is
                        // empty.
                        if (processedDicts.TryGetValue(fontRefId, out embeddedFontId) == false)
                        {
                            EncodingInfo encodingInfo = EncodingInfo.GetInfo(doc.GetInfo(fontRefId, "/Encoding:Name"));
                            if (encodingInfo != null)
                            {
                                string baseFontName = doc.GetInfo(fontRefId, "/BaseFont:Name");
                                if (!string.IsNullOrEmpty(baseFontName))
                                {
                                    // The base font name goes through
                                    // ContentProcessor.GetNonSubsetFontName before being handed to
                                    // EmbedFont with the encoding's language and direction.
                                    embeddedFontId = doc.EmbedFont(
                                        Render.ContentProcessor.GetNonSubsetFontName(baseFontName),
                                        encodingInfo.Language, encodingInfo.IsVertical, subset);
                                }
                            }

                            processedDicts.Add(fontRefId, embeddedFontId);
                        }

                        // Only a successful embed rewrites the reference; the same new ID is
                        // reused for every later page that points at the same original dictionary.
                        if (embeddedFontId != 0)
                        {
                            doc.SetInfo(pageId, fontRefEntry, embeddedFontId);
                        }
                    }
                }
            }
            finally
            {
                doc.Page = origPage;
            }
        }

        /// <summary>
        /// Font resource names come back as one comma-separated string; empty pieces are dropped,
        /// so a page whose key list is empty gives an empty array.
        /// </summary>
        private static string[] GetFontKeysInPage(WebAlvetor.ABCpdf10.Internal.MSOfficeDetails.IDoc doc, int pageId)
        {
            return doc.GetInfo(pageId, "/Resources/Font:Keys").Split(
                new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>
    /// Static Office helpers; the constants pair each application's Office registry subkey name
    /// with its executable file name, and GetAppFileName returns them together.
    /// </summary>
    internal static class MSOfficeUtils
    {
        #region Supported Office application types

        public const string WordRegKey = "Word";
        public const string ExcelRegKey = "Excel";
        public const string PowerPointRegKey = "PowerPoint";
        public const string InfoPathRegKey = "InfoPath";
        public const string OneNoteRegKey = "OneNote";
        public const string PublisherRegKey = "Publisher";
        public const string ProjectRegKey = "Project";
        public const string VisioRegKey = "Visio";
        public const string OutlookRegKey = "Outlook";

        #endregion

        #region Supported Office file names

        public const string WordApp = "winword.exe";
        public const string ExcelApp = "excel.exe";
        public const string PowerPointApp = "powerpnt.exe";
        public const string InfoPathApp = "infopath.exe";
        public const string OneNoteApp = "onenote.exe";
        public const string PublisherApp = "mspub.exe";
        public const string ProjectApp = "winproj.exe";
        public const string VisioApp = "visio.exe";
        public const string OutlookApp = "outlook.exe";

        #endregion

        /// <summary>
        /// Indicates whether the extension represents a supported MS Office file
        /// regardless of whether the MS Office product is installed or not.
        /// </summary>
        /// <param name="ext">The file extension without a leading dot (such as docx, rtf, xlsx...).</param>
        public static bool IsMSOfficeExtension(string ext)
        {
            return ExtensionToApp(ext) != MSOfficeAppType.None;
        }

        /// <summary>
        /// Returns the type of MS Office application corresponding to the provided extension
        /// regardless of whether the MS Office product is installed or not.
        /// </summary>
        /// <param name="ext">The file extension without a leading dot (such as docx, rtf, xlsx...).</param>
        /// <returns>The MS Office application for the provided extension.</returns>
        public static MSOfficeAppType ExtensionToApp(string ext)
        {
            // Matching is ordinal and case-sensitive with no leading dot, so "DOCX" or ".docx"
            // give None, as does null.
            switch (ext)
            {
                case "docx": case "docm":
                case "dotx": case "dotm":
                case "doc": case "dot": case "rtf":
                    return MSOfficeAppType.Word;

                case "xlsx": case "xlsm":
                case "xltx": case "xltm":
                case "xlsb":
                case "xls": case "xlt":
                    return MSOfficeAppType.Excel;

                case "pptx": case "pptm":
                case "potx": case "potm":
                case "ppsx": case "ppsm":
                case "sldx": case "sldm":
                case "ppt": case "pot": case "pps": case "sld":
                    return MSOfficeAppType.PowerPoint;

                case "xsn": case "xsf":
                    return MSOfficeAppType.InfoPath;

                case "pub":
                    return MSOfficeAppType.Publisher;

                case "one": case "onepkg":
                    return MSOfficeAppType.OneNote;

                case "mpp": case "mpd": case "mpt": case "mpw": case "mpx":
                    return MSOfficeAppType.Project;

                case "vsd": case "vdx":
                case "vss": case "vsx": case "vst":
                case "vtx": case "vsw":
                    return MSOfficeAppType.Visio;

                case "msg":
                    return MSOfficeAppType.Outlook;
            }

            return MSOfficeAppType.None;
        }

        public static string GetAppFileName(MSOfficeAppType app)
        {
            string registryKey;
            return GetAppFileName(app, out registryKey);
        }

        /// <summary>
        /// Returns the executable name and, through outRegKey, the Office registry subkey for app;
        /// None or any unlisted value gives null for both.
        /// </summary>
        public static string GetAppFileName(MSOfficeAppType app, out string outRegKey)
        {
            switch (app)
            {
                case MSOfficeAppType.Word:
                    outRegKey = WordRegKey;
                    return WordApp;

                case MSOfficeAppType.Excel:
                    outRegKey = ExcelRegKey;
                    return ExcelApp;

                case MSOfficeAppType.PowerPoint:
                    outRegKey = PowerPointRegKey;
                    return PowerPointApp;

                case MSOfficeAppType.InfoPath:
                    outRegKey = InfoPathRegKey;
                    return InfoPathApp;

                case MSOfficeAppType.OneNote:
                    outRegKey = OneNoteRegKey;
                    return OneNoteApp;

                case MSOfficeAppType.Publisher:
                    outRegKey = PublisherRegKey;
                    return PublisherApp;

                case MSOfficeAppType.Project:
                    outRegKey = ProjectRegKey;
                    return ProjectApp;

                case MSOfficeAppType.Visio:
                    outRegKey = VisioRegKey;
                    return VisioApp;

                case MSOfficeAppType.Outlook:
                    outRegKey = OutlookRegKey;
                    return OutlookApp;

                default:
                    outRegKey = null;
                    return null;
            }
        }

        /// <summary>
        /// Picks the registry view not seen by default: a 64-bit process (8-byte pointers) also
        /// checks the 32-bit view, and a 32-bit process under WOW64 checks the 64-bit view. A
        /// 32-bit process otherwise gets Default, which callers treat as "no alternative".
        /// </summary>
        private static Microsoft.Win32.RegistryView GetAlternativeRegView()
        {
            if (IntPtr.Size == 8)
                return Microsoft.Win32.RegistryView.Registry32;
            if (IntPtr.Size == 4 && MSOfficeDetails.Helpers.IsWow64)
                return Microsoft.Win32.RegistryView.Registry64;

            return Microsoft.Win32.RegistryView.Default;
        }

        /// <summary>
        /// Looks fileName up under App Paths in the default registry view and, only if that fails,
        /// in the alternative view; returns the folder and sets outFilePath to the full executable
        /// path, leaving it untouched on failure.
        /// </summary>
        public static string GetAppFolder(string fileName, ref string outFilePath)
        {
            string name = GetAppFolder(Microsoft.Win32.RegistryView.Default, fileName, ref outFilePath);

            // A hit in the default view sets altView to Default, which skips the second lookup.
            Microsoft.Win32.RegistryView altView = (name != null) ? Microsoft.Win32.RegistryView.Default : GetAlternativeRegView();
            if (altView != Microsoft.Win32.RegistryView.Default)
                name = GetAppFolder(altView, fileName, ref outFilePath);

            return name;
        }

        [System.Security.SecuritySafeCritical]
        [System.Security.Permissions.RegistryPermission(System.Security.Permissions.SecurityAction.Assert, Read = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths")]
        private static string GetAppFolder(Microsoft.Win32.RegistryView regView, string fileName, ref string outFilePath)
        {
            // Reads the Path value of the App Paths subkey named after fileName; the folder counts
            // only if fileName exists in it.
            string subKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + fileName;
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.RegistryKey.OpenBaseKey(
                    Microsoft.Win32.RegistryHive.LocalMachine, regView))
                using (Microsoft.Win32.RegistryKey subKey = key == null ? null : key.OpenSubKey(subKeyName))
                {
                    if (subKey != null)
                    {
                        string folder = subKey.GetValue("Path") as string;
                        if (folder != null)
                        {
                            string filePath = Path.Combine(folder, fileName);
                            if (FileUtils.FileExists(filePath))
                            {
                                outFilePath = filePath;
                                return folder;
                            }
                        }
                    }
                }
            }
            catch { }

            // Reached when the key or value is missing, the file is not there, or a registry or
            // file exception was swallowed by the empty catch.
            return null;
        }

        /// <summary>
        /// Indicates whether the Save As PDF/XPS functionality is provided in offices standard package via an add-in.
        /// </summary>
        public static bool HasFixedFormatAddIn(MSOfficeAppType app)
        {
            // Office versions 9, 10 and 11 report false outright; for other versions the answer
            // comes from probing the shared folders.
            MSOfficeInfo info = GetOfficeInfo(app);
            if (info.MajorVersion == 11 || info.MajorVersion == 10 || info.MajorVersion == 9)
                return false;

            // Checks each shared folder in precedence order; EXP_PDF.DLL and EXP_XPS.DLL must both
            // be in the same folder. When Office was not found, MajorVersion is 0 and the single
            // folder lookup returns null, so the result is false.
            for (int i = 0, count = info.FolderCount; i < count; ++i)
            {
                string folder = info.GetOfficeSharedFolder(i);
                if (folder != null && FileUtils.FileExists(Path.Combine(folder, "EXP_PDF.DLL"))
                    && FileUtils.FileExists(Path.Combine(folder, "EXP_XPS.DLL")))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Records which registry view an Office install was found in: None for the default view,
        /// x86 for the 32-bit view and W6432 for the 64-bit view, as set in GetMSOfficeFolder.
        /// </summary>
        internal enum Wow64
        {
            None,
            x86,
            W6432
        }

        /// <summary>
        /// Cached result of one Office lookup; InstallFolder is null when nothing was found, in
        /// which case the *Exe properties throw and no shared folder is returned.
        /// </summary>
        internal sealed class MSOfficeInfo
        {
            public MSOfficeInfo(string installFolder, string version, int majorVersion, Wow64 wow64)
            {
                InstallFolder = installFolder;
                Version = version;
                MajorVersion = majorVersion;
                _wow64 = wow64;
            }

            public string WordExe
            {
                get
                {
                    if (InstallFolder == null)
                        throw PDFException.Create("Failed to get MS Office installation path.");
                    return Path.Combine(InstallFolder, WordApp);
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

            public string ExcelExe
            {
                get
                {
                    if (InstallFolder == null)
                        throw PDFException.Create("Failed to get MS Office installation path.");
                    return Path.Combine(InstallFolder, ExcelApp);
                }
            }

            private readonly Wow64 _wow64;

            public readonly string InstallFolder;
            public readonly string Version;
            public readonly int MajorVersion;

            public int FolderCount
            {
                get
                {
                    // Precedence 0 is .../Microsoft Office/root/Office{MajorVersion}.
                    // Precedence 1 is either .../Common Files/Microsoft Shared/Office15 or .../Common Files/Microsoft Shared/Office{MajorVersion}.
                    return MajorVersion >= 15 ? 2 : 1;
                }
            }

            /// <summary>
            /// Lazy cache of shared folders by precedence: a null array or null entry means not
            /// computed yet, an empty string means looked up and unavailable, and a zero-length
            /// array means none can be found at any precedence.
            /// </summary>
            private string[] _officeSharedFolder;
            public string GetOfficeSharedFolder(int precedence)
            {
                int folderCount = FolderCount;
                if (precedence < 0 || precedence >= folderCount)
                    return null;

                // Serves a cached answer when there is one; the length check covers the
                // zero-length "none" array.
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
                    _officeSharedFolder = new string[0];
                    return null;
                }

                // The version folder name is the last segment of
                // Path.GetDirectoryName(InstallFolder): for an InstallFolder of
                // "...\root\Office16\" with a trailing separator that is "Office16". Without the
                // OFFICE prefix nothing can be derived, so the "none" array is cached.
                string rootFolder = Path.GetDirectoryName(InstallFolder);

                string version = Path.GetFileName(rootFolder);
                if (version == null || !version.StartsWith("OFFICE", StringComparison.OrdinalIgnoreCase))
                {
                    _officeSharedFolder = new string[0];
                    return null;
                }

                string commonFolder;
                string envVarName;
                // Office 15 and later first look in the vfs folder next to the version folder:
                // "...\root\Office16\" gives "...\root\vfs\ProgramFilesCommonX64". X86 is chosen
                // when the install came from the 32-bit view, or from the default view in a 32-bit
                // process.
                if (MajorVersion >= 15 && precedence <= 0)
                {
                    envVarName = (_wow64 == Wow64.x86 || (_wow64 != Wow64.W6432 && IntPtr.Size == 4))
                        ? "ProgramFilesCommonX86" : "ProgramFilesCommonX64";
                    commonFolder = Path.Combine(Path.GetDirectoryName(rootFolder), "vfs" + Path.DirectorySeparatorChar + envVarName);
                }
                else
                {
                    // Otherwise the common files folder comes from an environment variable,
                    // switching to CommonProgramFiles(x86) or CommonProgramW6432 to match the
                    // registry view the install was found in.
                    envVarName = @"CommonProgramFiles";
                    switch (_wow64)
                    {
                        case Wow64.x86:
                            envVarName = @"CommonProgramFiles(x86)";
                            break;

                        case Wow64.W6432:
                            envVarName = @"CommonProgramW6432";
                            break;
                    }

                    commonFolder = SafeUtils.GetEnvironmentVariable(envVarName);
                    // With a single precedence a missing variable means nothing can be found, so
                    // the "none" array is cached; with two, only this precedence is marked
                    // unavailable and the other stays computable.
                    if (commonFolder == null)
                    {
                        if (folderCount <= 1)
                            _officeSharedFolder = new string[0];
                        else
                        {
                            if (_officeSharedFolder == null)
                                _officeSharedFolder = new string[folderCount];
                            _officeSharedFolder[precedence] = "";
                        }
                        return null;
                    }
                }

                if (_officeSharedFolder == null)
                    _officeSharedFolder = new string[folderCount];
                // Result is the common folder plus "Microsoft Shared" plus the version folder,
                // e.g. "...\vfs\ProgramFilesCommonX64\Microsoft Shared\Office16".
                _officeSharedFolder[precedence] = Path.Combine(commonFolder, Path.Combine(@"Microsoft Shared", version));
                return _officeSharedFolder[precedence];
            }
        }

        /// <summary>
        /// One cached MSOfficeInfo per MSOfficeAppType value, indexed by its integer value; a null
        /// slot has not been looked up yet.
        /// </summary>
        private static readonly MSOfficeInfo[] _officeInfo = new MSOfficeInfo[13];

        /// <summary>
        /// Returns null for a value outside 0..12. A lookup is cached even when it finds no install
        /// (InstallFolder null), so later calls skip the registry until ClearOfficeInfo.
        /// </summary>
        internal static MSOfficeInfo GetOfficeInfo(MSOfficeAppType app)
        {
            if (app < 0 || (int)app >= _officeInfo.Length)
                return null;

            MSOfficeInfo info = _officeInfo[(int)app];
            if (info == null)
            {
                // Value 0 is looked up even when GetAppFileName gives no file name for it; the
                // search then uses the "Common" registry key and accepts any InstallRoot folder.
                // Other values without a file name return null and are not cached.
                if (app == 0 || GetAppFileName(app) != null)
                {
                    string filePath = null;
                    string version;
                    int majorVersion;
                    Wow64 wow64;
                    string folder = GetMSOfficeFolder(app, ref filePath, out version, out majorVersion, out wow64);

                    info = new MSOfficeInfo(folder, version, majorVersion, wow64);
                    _officeInfo[(int)app] = info;
                }
            }

            return info;
        }

        /// <summary>
        /// Clears cached MS Office information.
        /// </summary>
        public static void ClearOfficeInfo()
        {
            // Empties every slot so the next GetOfficeInfo call reads the registry again.
            Array.Clear(_officeInfo, 0, _officeInfo.Length);
        }

        /// <summary>
        /// True as soon as an InstallRoot folder is found, even if the executable is not in it,
        /// because GetMSOfficeFolder falls back to such a folder.
        /// </summary>
        public static bool MSOfficeInstalled(MSOfficeAppType app)
        {
            string filePath = null;
            return GetMSOfficeFolder(app, ref filePath) != null;
        }

        public static string GetMSOfficeFolder(MSOfficeAppType app, ref string outFilePath)
        {
            string version;
            int majorVersion;
            Wow64 wow64;
            return GetMSOfficeFolder(app, ref outFilePath, out version, out majorVersion, out wow64);
        }

        /// <summary>
        /// Searches the app's own registry key, then the "Common" key, in the default and
        /// alternative views; returns the folder and reports the version, the major version and the
        /// view the result came from.
        /// </summary>
        private static string GetMSOfficeFolder(MSOfficeAppType app, ref string outFilePath, out string outVersion, out int outMajorVersion, out Wow64 outWow64)
        {
            string regKey;
            string fileName = GetAppFileName(app, out regKey);
            outVersion = null;
            outMajorVersion = 0;
            // Kept to compare by reference after each lookup: a changed reference means a lookup
            // set outFilePath.
            string firstFilePath = outFilePath;
            string res;
            while (true)
            {
                res = GetMSOfficeFolder(Microsoft.Win32.RegistryView.Default, regKey ?? "Common", fileName, ref outFilePath, ref outVersion, ref outMajorVersion);

                // The alternative view is skipped when the default lookup set outFilePath, or when
                // there is no file name and a folder was found; otherwise GetAlternativeRegView
                // decides.
                Microsoft.Win32.RegistryView altView = ((object)outFilePath != (object)firstFilePath || (res != null && fileName == null))
                    ? Microsoft.Win32.RegistryView.Default : GetAlternativeRegView();
                if (altView != Microsoft.Win32.RegistryView.Default)
                {
                    string altRes = GetMSOfficeFolder(altView, regKey ?? "Common", fileName, ref outFilePath, ref outVersion, ref outMajorVersion);
                    // The alternative view's result wins when it found a folder and either the
                    // default view found nothing or the alternative lookup assigned outFilePath.
                    if (altRes != null && (res == null || (object)outFilePath != (object)firstFilePath))
                    {
                        outWow64 = (altView == Microsoft.Win32.RegistryView.Registry32) ? Wow64.x86 : Wow64.W6432;
                        return altRes;
                    }
                }

                // Stops when something was found or the "Common" key has already been tried; an
                // app with no registry key starts with "Common" and runs once.
                if (res != null || regKey == null)
                    break;

                // Retry with the common Office registry key.
                regKey = null;
            }

            // A result reaching here came from the default view.
            outWow64 = Wow64.None;
            return res;
        }

        [System.Security.SecuritySafeCritical]
        [System.Security.Permissions.RegistryPermission(System.Security.Permissions.SecurityAction.Assert, Read = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office")]
        private static string GetMSOfficeFolder(Microsoft.Win32.RegistryView regView, string appRegKey, string fileName, ref string outFilePath, ref string outVersion, ref int outMajorVersion)
        {
            // Version subkeys newest first, paired by index with majorVersions, so the newest
            // install wins.
            string[] versions = new string[] { "16.0", "15.0", "14.0", "12.0", "11.0", "10.0", "9.0" };
            int[] majorVersions = new int[] { 16, 15, 14, 12, 11, 10, 9 };
            // Fallback: the newest InstallRoot folder found that lacks fileName, returned only if
            // no version has the file.
            string firstFolderThatDidntHaveFileName = null;
            for (int i = 0; i < versions.Length; ++i)
            {
                string subKeyName = @"SOFTWARE\Microsoft\Office\" + versions[i] + @"\" + appRegKey + @"\InstallRoot";
                try
                {
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.RegistryKey.OpenBaseKey(
                        Microsoft.Win32.RegistryHive.LocalMachine, regView))
                    using (Microsoft.Win32.RegistryKey subKey = key == null ? null : key.OpenSubKey(subKeyName))
                    {
                        if (subKey != null)
                        {
                            string folder = subKey.GetValue("Path") as string;
                            if (folder != null)
                            {
                                string filePath = null;
                                // With fileName null any folder is accepted and outFilePath is set
                                // to null; otherwise the file must exist. Example: a 16.0 folder
                                // without winword.exe and a 15.0 folder with it yield the 15.0
                                // folder and version "15.0".
                                if (fileName == null || FileUtils.FileExists(filePath = Path.Combine(folder, fileName)))
                                {
                                    outFilePath = filePath;
                                    outVersion = versions[i];
                                    outMajorVersion = majorVersions[i];
                                    return folder;
                                }

                                // Only the first miss sets the outputs, so if no version has the
                                // file the caller gets the newest folder with its version and the
                                // path where the file was expected.
                                if (firstFolderThatDidntHaveFileName == null)
                                {
                                    outFilePath = filePath;
                                    outVersion = versions[i];
                                    outMajorVersion = majorVersions[i];
                                    firstFolderThatDidntHaveFileName = folder;
                                }
                            }
                        }
                    }
                }
                catch { }
            }

            // Null when no version key had a Path value; the ref values are then left as the
            // caller passed them.
            return firstFolderThatDidntHaveFileName;
        }
    }

    /// <summary>
    /// Indexed table of running applications, each slot holding a Ptr string and its output file.
    /// As a struct it must be used through one variable: a copy taken before the first AddApp keeps
    /// its own null array, while later copies share the same array.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct MSOfficeRunningApps
    {
        /// <summary>
        /// Allocated with 16 slots on the first AddApp; null means no app was ever added.
        /// </summary>
        private App[] _apps;

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct App
        {
            public string Ptr;
            public string OutputFile;

            /// <summary>
            /// Empties this slot and closes its app; returns false when the slot was already empty.
            /// The fields are cleared before CloseApp runs, so the slot reads as empty even if
            /// CloseApp throws.
            /// </summary>
            public bool Close()
            {
                if (Ptr == null)
                    return false;

                string ptr = Ptr;
                try
                {
                    Ptr = null;
                    OutputFile = null;
                }
                finally
                {
                    CloseApp(ptr);
                }

                return true;
            }
        }

        public void Close()
        {
            if (_apps != null)
            {
                // Calls Close on the array element itself, not a copy, so each slot's fields are
                // really cleared.
                for (int i = 0; i < _apps.Length; ++i)
                    _apps[i].Close();
            }
        }

        public bool AppIsRunning(int i)
        {
            // Never-allocated or out-of-range slots report false.
            return _apps != null && i < _apps.Length && _apps[i].Ptr != null;
        }

        public string GetApp(int i, out string outOutputFile)
        {
            if (_apps == null || i >= _apps.Length)
            {
                outOutputFile = null;
                return null;
            }

            outOutputFile = _apps[i].OutputFile;
            return _apps[i].Ptr;
        }

        /// <summary>
        /// Overwrites slot i without closing what was there; i must be within 0..15.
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

        /// <summary>
        /// Closes an app by its Ptr string through XUtils.CloseXpsPrintApp; App.Close calls it for
        /// each slot it empties.
        /// </summary>
        public static void CloseApp(string ptr)
        {
            XUtils.CloseXpsPrintApp(ptr);
        }
    }
}
