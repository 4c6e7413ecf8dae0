/*
 * Exposes the HTML rendering options of a native document as typed properties. Each property reads
 * or writes a named info key on object 0 of the wrapped NDoc, so the struct holds no option values
 * of its own. Copies of the struct share the same document, and equality and hashing go through
 * that document. FromData and ToData move the whole option set to and from a byte array, reading
 * and writing the fields in one fixed order. The two lists must stay in step, or every field after
 * the first mismatch is read into the wrong option.
 */
using System;
using System.IO;
using System.Security;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Internal
{
    /// <summary>
    /// LayoutKind.Auto leaves field placement to the runtime, so this struct cannot be marshalled
    /// to native code by layout.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    struct NHtmlOptions : INPtr
    {
        NDoc _doc;
        /// <summary>
        /// The constructor only stores doc; nothing is read from or written to the document until a
        /// property or method is used.
        /// </summary>
        internal NHtmlOptions(NDoc doc) { _doc = doc; }

        #region INPtr Members
        /// <summary>
        /// IsNull mirrors the wrapped document, so an options view is null exactly when its NDoc
        /// is.
        /// </summary>
        public bool IsNull { get { return _doc.IsNull; } }
        #endregion

        /// <summary>
        /// Two views are equal when they wrap equal NDoc values, which matches GetHashCode because
        /// that also uses only _doc.
        /// </summary>
        public override bool Equals(object obj) { return obj is NHtmlOptions && this == (NHtmlOptions)obj; }
        public override int GetHashCode() { return _doc.GetHashCode(); }
        public static bool operator ==(NHtmlOptions v0, NHtmlOptions v1) { return v0._doc == v1._doc; }
        public static bool operator !=(NHtmlOptions v0, NHtmlOptions v1) { return v0._doc != v1._doc; }

        /// <summary>
        /// Every property from here on is a live pass-through: a getter queries the document each
        /// time and a setter writes at once. Each uses GetInfoInt, GetInfoBool or GetInfo at id 0
        /// with the key string shown, so changing a key changes which native setting is touched.
        /// </summary>
        public int BrowserWidth { get { return _doc.GetInfoInt(0, "XHTMLWidth"); } set { _doc.SetInfoInt(0, "XHTMLWidth", value); } }
        public string LogonName { get { return _doc.GetInfo(0, "UserName"); } set { _doc.SetInfo(0, "UserName", value); } }
        public string LogonPassword { get { return _doc.GetInfo(0, "Password"); } set { _doc.SetInfo(0, "Password", value); } }
        public bool AddLinks { get { return _doc.GetInfoBool(0, "AddLinks"); } set { _doc.SetInfoBool(0, "AddLinks", value); } }
        public bool AddForms { get { return _doc.GetInfoBool(0, "AddForms"); } set { _doc.SetInfoBool(0, "AddForms", value); } }
        public bool AddMovies { get { return _doc.GetInfoBool(0, "AddMovies"); } set { _doc.SetInfoBool(0, "AddMovies", value); } }
        public bool AddTags { get { return _doc.GetInfoBool(0, "AddTags"); } set { _doc.SetInfoBool(0, "AddTags", value); } }
        /// <summary>
        /// UseTheme and NoTheme are read-only views of bits 0 and 1 of the UseTheme key; both are
        /// set together through SetTheme.
        /// </summary>
        public bool UseTheme { get { return (GetTheme() & 1) != 0; } }
        public bool NoTheme { get { return (GetTheme() & 2) != 0; } }
        public bool TargetLinks { get { return _doc.GetInfoBool(0, "TargetLinks"); } set { _doc.SetInfoBool(0, "TargetLinks", value); } }
        public bool MakeFieldNamesUnique { get { return _doc.GetInfoBool(0, "MakeFieldNamesUnique"); } set { _doc.SetInfoBool(0, "MakeFieldNamesUnique", value); } }
        public bool FontSubstitute { get { return _doc.GetInfoBool(0, "SubstituteFonts"); } set { _doc.SetInfoBool(0, "SubstituteFonts", value); } }
        public bool FontEmbed { get { return _doc.GetInfoBool(0, "AutoEmbedFonts"); } set { _doc.SetInfoBool(0, "AutoEmbedFonts", value); } }
        public bool FontSubset { get { return _doc.GetInfoBool(0, "SubsetFonts"); } set { _doc.SetInfoBool(0, "SubsetFonts", value); } }
        public bool FontProtection { get { return _doc.GetInfoBool(0, "FontProtection"); } set { _doc.SetInfoBool(0, "FontProtection", value); } }
        public int ImageQuality { get { return _doc.GetInfoInt(0, "ImageQuality"); } set { _doc.SetInfoInt(0, "ImageQuality", value); } }
        public int Timeout { get { return _doc.GetInfoInt(0, "URLTimeout"); } set { _doc.SetInfoInt(0, "URLTimeout", value); } }
        public int ContentCount { get { return _doc.GetInfoInt(0, "ContentCount"); } set { _doc.SetInfoInt(0, "ContentCount", value); } }
        public int RetryCount { get { return _doc.GetInfoInt(0, "AutoRetryCount"); } set { _doc.SetInfoInt(0, "AutoRetryCount", value); } }
        public bool Paged { get { return _doc.GetInfoBool(0, "XHTMLPaged"); } set { _doc.SetInfoBool(0, "XHTMLPaged", value); } }
        public bool HideBackground { get { return _doc.GetInfoBool(0, "HideHTMLBackground"); } set { _doc.SetInfoBool(0, "HideHTMLBackground", value); } }

        public string HttpAdditionalHeaders { get { return _doc.GetInfo(0, "HTTPAdditionalHeaders"); } set { _doc.SetInfo(0, "HTTPAdditionalHeaders", value); } }
        public string UserAgent { get { return _doc.GetInfo(0, "UserAgentString"); } set { _doc.SetInfo(0, "UserAgentString", value); } }
        public string OnLoadScript { get { return _doc.GetInfo(0, "OnLoadScript"); } set { _doc.SetInfo(0, "OnLoadScript", value); } }
        public int RequestMethod { get { return _doc.GetInfoInt(0, "URLRequestMethod"); } set { _doc.SetInfoInt(0, "URLRequestMethod", value); } }
        public bool NoCookie { get { return _doc.GetInfoBool(0, "NoCookie"); } set { _doc.SetInfoBool(0, "NoCookie", value); } }
        public bool ReloadPage { get { return _doc.GetInfoBool(0, "ReloadPage"); } set { _doc.SetInfoBool(0, "ReloadPage", value); } }
        public int Engine { get { return _doc.GetInfoInt(0, "HTMLEngine"); } set { _doc.SetInfoInt(0, "HTMLEngine", value); } }
        public int Media { get { return _doc.GetInfoInt(0, "Media"); } set { _doc.SetInfoInt(0, "Media", value); } }
        public int CoerceVector { get { return _doc.GetInfoInt(0, "CoerceVector"); } set { _doc.SetInfoInt(0, "CoerceVector", value); } }
        public int DisableVectorCoercion { get { return _doc.GetInfoInt(0, "DisableVectorCoercion"); } set { _doc.SetInfoInt(0, "DisableVectorCoercion", value); } }
        public bool HostWebBrowser { get { return _doc.GetInfoBool(0, "HostWebBrowser"); } set { _doc.SetInfoBool(0, "HostWebBrowser", value); } }
        public bool DeactivateWebBrowser { get { return _doc.GetInfoBool(0, "DeactivateWebBrowser"); } set { _doc.SetInfoBool(0, "DeactivateWebBrowser", value); } }
        public int PageLoadMethod { get { return _doc.GetInfoInt(0, "PageLoadMethod"); } set { _doc.SetInfoInt(0, "PageLoadMethod", value); } }
        public int TransferModule { get { return _doc.GetInfoInt(0, "TransferModule"); } set { _doc.SetInfoInt(0, "TransferModule", value); } }
        public bool UseScript { get { return _doc.GetInfoBool(0, "UseScript"); } set { _doc.SetInfoBool(0, "UseScript", value); } }
        public bool UseActiveX { get { return _doc.GetInfoBool(0, "UseActiveX"); } set { _doc.SetInfoBool(0, "UseActiveX", value); } }
        public bool UseJava { get { return _doc.GetInfoBool(0, "UseJava"); } set { _doc.SetInfoBool(0, "UseJava", value); } }
        public bool UseVideo { get { return _doc.GetInfoBool(0, "UseVideo"); } set { _doc.SetInfoBool(0, "UseVideo", value); } }
        public bool UseResync { get { return _doc.GetInfoBool(0, "UseResync"); } set { _doc.SetInfoBool(0, "UseResync", value); } }
        public bool UseNoCache { get { return _doc.GetInfoBool(0, "UseNoCache"); } set { _doc.SetInfoBool(0, "UseNoCache", value); } }
        public bool PageCacheEnabled { get { return _doc.GetInfoBool(0, "XHTMLUseCache"); } set { _doc.SetInfoBool(0, "XHTMLUseCache", value); } }
        public int PageCacheExpiry { get { return _doc.GetInfoInt(0, "CacheExpiryMS"); } set { _doc.SetInfoInt(0, "CacheExpiryMS", value); } }
        public int PageCacheSize { get { return _doc.GetInfoInt(0, "CacheSize"); } set { _doc.SetInfoInt(0, "CacheSize", value); } }
        public int MaxAtomicImageSize { get { return _doc.GetInfoInt(0, "MaxAtomicImageSize"); } set { _doc.SetInfoInt(0, "MaxAtomicImageSize", value); } }
        public bool DoMarkup { get { return _doc.GetInfoBool(0, "MarkupHTML"); } set { _doc.SetInfoBool(0, "MarkupHTML", value); } }
        public bool AdjustLayout { get { return _doc.GetInfoBool(0, "AdjustLayout"); } set { _doc.SetInfoBool(0, "AdjustLayout", value); } }
        public bool AutoTruncate { get { return _doc.GetInfoBool(0, "AutoTruncateHTML"); } set { _doc.SetInfoBool(0, "AutoTruncateHTML", value); } }
        public bool ImprovePageBreakAvoid { get { return _doc.GetInfoBool(0, "ImprovePageBreakAvoid"); } set { _doc.SetInfoBool(0, "ImprovePageBreakAvoid", value); } }
        public bool ImprovePageBreakInTable { get { return _doc.GetInfoBool(0, "ImprovePageBreakInTable"); } set { _doc.SetInfoBool(0, "ImprovePageBreakInTable", value); } }
        public bool NoDefaultBackground { get { return _doc.GetInfoBool(0, "NoDefaultHTMLBackground"); } set { _doc.SetInfoBool(0, "NoDefaultHTMLBackground", value); } }
        public bool NoSnapRounding { get { return _doc.GetInfoBool(0, "NoSnapRounding"); } set { _doc.SetInfoBool(0, "NoSnapRounding", value); } }
        public int InitialWidth { get { return _doc.GetInfoInt(0, "InitialWidthHTML"); } set { _doc.SetInfoInt(0, "InitialWidthHTML", value); } }
        public int BreakZoneSize { get { return _doc.GetInfoInt(0, "BreakZoneSize"); } set { _doc.SetInfoInt(0, "BreakZoneSize", value); } }
        public int BreakMethod { get { return _doc.GetInfoInt(0, "BreakMethod"); } set { _doc.SetInfoInt(0, "BreakMethod", value); } }
        public int AddImagePolicy { get { return _doc.GetInfoInt(0, "AddImagePolicy"); } set { _doc.SetInfoInt(0, "AddImagePolicy", value); } }
        public int MSHtmlBootstrap { get { return _doc.GetInfoInt(0, "MSHtmlBootstrap"); } set { _doc.SetInfoInt(0, "MSHtmlBootstrap", value); } }

        /// <summary>
        /// Returns the raw UseTheme bitmask, and SetTheme(int) stores any int, including bits other
        /// than 1 and 2, which the flag properties ignore.
        /// </summary>
        public int GetTheme() { return _doc.GetInfoInt(0, "UseTheme"); }
        public void SetTheme(int v) { _doc.SetInfoInt(0, "UseTheme", v); }
        /// <summary>
        /// Packs the two flags into the bitmask that UseTheme and NoTheme read back: useTheme alone
        /// gives 1, noTheme alone gives 2, both give 3 and neither gives 0.
        /// </summary>
        public void SetTheme(bool useTheme, bool noTheme)
        {
            int t = 0;
            if (useTheme) t |= 1;
            if (noTheme) t |= 2;
            SetTheme(t);
        }
        /// <summary>
        /// Each of these three actions works by reading a key: GetInfo is called for its effect and
        /// the returned string is discarded.
        /// </summary>
        public void PageCacheClear() { _doc.GetInfo(0, "ClearCache"); }
        public void PageCachePurge() { _doc.GetInfo(0, "PurgeCache"); }
        public void LinkPages() { _doc.GetInfo(0, "LinkPages"); }

        /// <summary>
        /// Reads the given object id, not 0, and hands the reply to
        /// Utilities.UnescapeStringToStringArray with ';' as separator, instead of splitting it
        /// directly as the rect readers do.
        /// </summary>
        public string[] GetTagIDs(int id)
        {
            string s = _doc.GetInfo(id, "taggednames;");
            return Utilities.UnescapeStringToStringArray(s, ";");
        }

        /// <summary>
        /// An empty reply gives null, not an empty array. Otherwise the reply is split on every
        /// ';', so "a;b;c" yields three entries, and a trailing ';' adds an empty last entry.
        /// </summary>
        public string[] GetTagRects(int id)
        {
            string s = _doc.GetInfo(id, "taggedrects;");
            if (s != "") return s.Split(';');
            return null;
        }

        /// <summary>
        /// Works like GetTagRects but for the taggeduntransrects key, so callers must handle the
        /// null returned for an empty reply.
        /// </summary>
        public string[] GetTagUntransformedRects(int id)
        {
            string s = _doc.GetInfo(id, "taggeduntransrects;");
            if (s != "") return s.Split(';');
            return null;
        }

        /// <summary>
        /// These per-object reads take the id of an added object rather than 0.
        /// </summary>
        public int GetHttpStatusCode(int id) { return _doc.GetInfoInt(id, "HTTPStatusCode"); }
        public string GetScriptReturn(int id) { return _doc.GetInfo(id, "ScriptReturn"); }

        /// <summary>
        /// Applies a byte array produced by ToData, setting each option on the document as it is
        /// read. A null array throws from MemoryStream, and a short one throws EndOfStreamException
        /// partway, leaving the options read so far already applied. Bytes after the last string
        /// are ignored, so an untrimmed ToData buffer reads back correctly.
        /// </summary>
        public void FromData(byte[] data)
        {
            using (MemoryStream m = new MemoryStream(data))
            using (BinaryReader r = new BinaryReader(m))
            {
                // Reads Engine first, then the remaining fields in the same sequence ToData writes
                // them; each bool takes one byte and each int four little-endian bytes.
                Engine = r.ReadInt32();
                AddForms = r.ReadBoolean();
                AddLinks = r.ReadBoolean();
                AddMovies = r.ReadBoolean();
                AddTags = r.ReadBoolean();
                AdjustLayout = r.ReadBoolean();
                AutoTruncate = r.ReadBoolean();
                BreakMethod = r.ReadInt32();
                BreakZoneSize = r.ReadInt32();
                BrowserWidth = r.ReadInt32();
                CoerceVector = r.ReadInt32();
                ContentCount = r.ReadInt32();
                DeactivateWebBrowser = r.ReadBoolean();
                DisableVectorCoercion = r.ReadInt32();
                DoMarkup = r.ReadBoolean();
                FontEmbed = r.ReadBoolean();
                FontProtection = r.ReadBoolean();
                FontSubset = r.ReadBoolean();
                FontSubstitute = r.ReadBoolean();
                HideBackground = r.ReadBoolean();
                HostWebBrowser = r.ReadBoolean();
                ImageQuality = r.ReadInt32();
                ImprovePageBreakAvoid = r.ReadBoolean();
                ImprovePageBreakInTable = r.ReadBoolean();
                InitialWidth = r.ReadInt32();
                MakeFieldNamesUnique = r.ReadBoolean();
                MaxAtomicImageSize = r.ReadInt32();
                Media = r.ReadInt32();
                NoCookie = r.ReadBoolean();
                NoDefaultBackground = r.ReadBoolean();
                NoSnapRounding = r.ReadBoolean();
                ReloadPage = r.ReadBoolean();
                PageCacheEnabled = r.ReadBoolean();
                PageCacheExpiry = r.ReadInt32();
                PageCacheSize = r.ReadInt32();
                Paged = r.ReadBoolean();
                PageLoadMethod = r.ReadInt32();
                RequestMethod = r.ReadInt32();
                RetryCount = r.ReadInt32();
                TargetLinks = r.ReadBoolean();
                // The theme is restored as the raw int through SetTheme(int), so both flag bits
                // travel together.
                SetTheme(r.ReadInt32());
                Timeout = r.ReadInt32();
                TransferModule = r.ReadInt32();
                UseActiveX = r.ReadBoolean();
                UseJava = r.ReadBoolean();
                UseNoCache = r.ReadBoolean();
                UseResync = r.ReadBoolean();
                UseScript = r.ReadBoolean();
                UseVideo = r.ReadBoolean();
                AddImagePolicy = r.ReadInt32();
                MSHtmlBootstrap = r.ReadInt32();
                // The strings are length-prefixed and UTF-8 encoded by BinaryWriter and
                // BinaryReader, and they come last, after all the fixed-size fields.
                HttpAdditionalHeaders = r.ReadString();
                UserAgent = r.ReadString();
                LogonName = r.ReadString();
                LogonPassword = r.ReadString();
                OnLoadScript = r.ReadString();
            }
        }

        /// <summary>
        /// Serialises every option in the order FromData reads them. With limitUnused false the
        /// result is the stream's whole internal buffer, which can be longer than the data. With
        /// limitUnused true it is copied down to the written length when the spare space is large.
        /// </summary>
        public byte[] ToData(bool limitUnused)
        {
            using (MemoryStream m = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(m))
            {
                w.Write(Engine);
                w.Write(AddForms);
                w.Write(AddLinks);
                w.Write(AddMovies);
                w.Write(AddTags);
                w.Write(AdjustLayout);
                w.Write(AutoTruncate);
                w.Write(BreakMethod);
                w.Write(BreakZoneSize);
                w.Write(BrowserWidth);
                w.Write(CoerceVector);
                w.Write(ContentCount);
                w.Write(DeactivateWebBrowser);
                w.Write(DisableVectorCoercion);
                w.Write(DoMarkup);
                w.Write(FontEmbed);
                w.Write(FontProtection);
                w.Write(FontSubset);
                w.Write(FontSubstitute);
                w.Write(HideBackground);
                w.Write(HostWebBrowser);
                w.Write(ImageQuality);
                w.Write(ImprovePageBreakAvoid);
                w.Write(ImprovePageBreakInTable);
                w.Write(InitialWidth);
                w.Write(MakeFieldNamesUnique);
                w.Write(MaxAtomicImageSize);
                w.Write(Media);
                w.Write(NoCookie);
                w.Write(NoDefaultBackground);
                w.Write(NoSnapRounding);
                w.Write(ReloadPage);
                w.Write(PageCacheEnabled);
                w.Write(PageCacheExpiry);
                w.Write(PageCacheSize);
                w.Write(Paged);
                w.Write(PageLoadMethod);
                w.Write(RequestMethod);
                w.Write(RetryCount);
                w.Write(TargetLinks);
                // Written as the raw bitmask so that FromData can restore it with SetTheme(int).
                w.Write(GetTheme());
                w.Write(Timeout);
                w.Write(TransferModule);
                w.Write(UseActiveX);
                w.Write(UseJava);
                w.Write(UseNoCache);
                w.Write(UseResync);
                w.Write(UseScript);
                w.Write(UseVideo);
                w.Write(AddImagePolicy);
                w.Write(MSHtmlBootstrap);
                // BinaryWriter.Write(string) throws on null, so each of these getters must return
                // a string for ToData to succeed.
                w.Write(HttpAdditionalHeaders);
                w.Write(UserAgent);
                w.Write(LogonName);
                w.Write(LogonPassword);
                w.Write(OnLoadScript);
                // Flush before touching the buffer so that every written byte is in the
                // MemoryStream.
                w.Flush();

                // GetBuffer returns the backing array itself, including any capacity beyond
                // m.Length, not a trimmed copy.
                byte[] b = m.GetBuffer();
                if (limitUnused)
                {
                    int fl = (int)m.Length;
                    // Trims only when the slack exceeds both 4096 bytes and an eighth of the data.
                    // With 10000 bytes in a 16384-byte buffer, the slack of 6384 passes both tests
                    // and a 10000-byte copy is made. With 1000 bytes in a 1024-byte buffer, the
                    // original array is kept.
                    if (b.Length - fl > 4096 && b.Length - fl > fl / 8)
                    {
                        b = new byte[fl];
                        Array.Copy(m.GetBuffer(), b, fl);
                    }
                }
                // The array stays valid after the using blocks dispose the stream and the writer.
                return b;
            }
        }
    }
}
