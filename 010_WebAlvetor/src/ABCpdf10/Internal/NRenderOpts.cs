/*
 * Wraps a native render-options handle as a value type. Each typed property passes an XMethod
 * option id to a private Get/Set helper, and the helper calls the 32-bit or 64-bit native export
 * according to Product.Uses32Bit. Metadata works differently: a ManagedOpts object caches it on
 * the managed side. Reading Metadata parses the native Metadata string once, assigning it only
 * replaces the cache, and nothing reaches the native side until ApplyMetadata serialises the cache
 * back. The IntPtr constructor registers a reference with ManagedInvoke, and Delete frees the
 * native object and then drops that reference.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
using System.Text;

namespace WebAlvetor.ABCpdf10.Internal
{
    [StructLayoutAttribute(LayoutKind.Auto)]
    [SecuritySafeCritical]
    internal struct NRenderOpts : INOwnedPtr, INPtr
    {
        /// <summary>
        /// True for default(NRenderOpts) and for any wrapper built around a zero pointer.
        /// </summary>
        public bool IsNull { get { return _p == IntPtr.Zero; } }
        internal IntPtr P { get { return _p; } }

        /// <summary>
        /// Adds a ManagedInvoke reference for the pointer, which Delete later releases. For a zero
        /// pointer _options stays null, so Metadata and ApplyMetadata require a non-zero handle.
        /// </summary>
        internal NRenderOpts(IntPtr p)
        {
            _p = p;
            _options = _p == IntPtr.Zero ? null : new ManagedOpts();
            ManagedInvoke.AddRef(_p);
        }

        /// <summary>
        /// The ownPtr argument is never read. Unlike the single-argument constructor, this one
        /// calls no AddRef, although Delete still calls DecRef.
        /// </summary>
        internal NRenderOpts(bool ownPtr, IntPtr p)
        {
            _p = p;
            _options = _p == IntPtr.Zero ? null : new ManagedOpts();
        }

        /// <summary>
        /// Identity is the native pointer alone. Two wrappers built separately around the same
        /// pointer compare equal but hold separate ManagedOpts caches. Copies of one wrapper share
        /// both the pointer and the cache, since ManagedOpts is a class.
        /// </summary>
        public override bool Equals(Object obj) { return obj is NRenderOpts && this == (NRenderOpts)obj; }
        public override int GetHashCode() { return _p.GetHashCode(); }
        public static bool operator ==(NRenderOpts v0, NRenderOpts v1) { return v0._p == v1._p; }
        public static bool operator !=(NRenderOpts v0, NRenderOpts v1) { return v0._p != v1._p; }

        /// <summary>
        /// The native object is deleted before its ManagedInvoke reference is dropped. Any copy of
        /// this struct still holds the same pointer afterwards.
        /// </summary>
        public void Delete()
        {
            if (Product.Uses32Bit)
            {
                N.Delete_32(_p);
            }
            else
            {
                N.Delete_64(_p);
            }   
            ManagedInvoke.DecRef(_p);
        }

        /// <summary>
        /// Both native exports use the entry point NRenderOpts_SetDouble and differ only in the DLL
        /// loaded. The other Get/Set helpers make the same 32/64 choice.
        /// </summary>
        void SetDouble(int option, double val)
        {
            if (Product.Uses32Bit){N.SetDouble_32(_p, option, val);}else{N.SetDouble_64(_p, option, val);}
        }
        void SetString(int option, String val)
        {
            if (Product.Uses32Bit){N.SetString_32(_p, option, val);}else{N.SetString_64(_p, option, val);}
        }
        void SetInt(int option, Int32 val)
        {
            if (Product.Uses32Bit){N.SetInt_32(_p, option, val);}else{N.SetInt_64(_p, option, val);}
        }
        /// <summary>
        /// Booleans travel as integers: true is stored as 1 and false as 0.
        /// </summary>
        void SetBool(int option, bool val) { SetInt(option, val ? 1 : 0); }

        double GetDouble(int option)
        {
            if (Product.Uses32Bit){return(N.GetDouble_32(_p, option));}else{return(N.GetDouble_64(_p, option));}
        }
        String GetString(int option)
        {
            if (Product.Uses32Bit){return(N.GetString_32(_p, option));}else{return(N.GetString_64(_p, option));}
        }
        Int32 GetInt(int option)
        {
            if (Product.Uses32Bit){return(N.GetInt_32(_p, option));}else{return(N.GetInt_64(_p, option));}
        }
        /// <summary>
        /// Any non-zero value counts as true, so a native value of 2 reads back as true.
        /// </summary>
        bool GetBool(int option) { return GetInt(option) != 0; }

        /// <summary>
        /// Passes the rectangle's native pointer rather than its coordinates, so rect must wrap a
        /// live native object.
        /// </summary>
        public void SetCropBox(NRect rect)
        {
            if (Product.Uses32Bit){N.SetCropBox_32(_p, rect.P);}else{N.SetCropBox_64(_p, rect.P);}
        }

        public double MinStrokedLineWidth
        {
            get { return GetDouble(XMethod.MinStrokedLineWidth); }
            set { SetDouble(XMethod.MinStrokedLineWidth, value); }
        }
        public double DotsPerInch
        {
            get { return GetDouble(XMethod.DotsPerInch); }
            set { SetDouble(XMethod.DotsPerInch, value); }
        }
        public double DotsPerInchX
        {
           get { return GetDouble(XMethod.DotsPerInchX); }
           set { SetDouble(XMethod.DotsPerInchX, value); }
        }
        public double DotsPerInchY
        {
            get { return GetDouble(XMethod.DotsPerInchY); }
            set { SetDouble(XMethod.DotsPerInchY, value); }
        }
        public string ColorSpaceString
        {
            get { return GetString(XMethod.ColorSpace); }
            set { SetString(XMethod.ColorSpace, value); }
        }
        public int BitsPerChannel
        {
            get { return GetInt(XMethod.BitsPerChannel); }
            set { SetInt(XMethod.BitsPerChannel, value); }
        }
        public int PaletteSize
        {
            get { return GetInt(XMethod.PaletteSize); }
            set { SetInt(XMethod.PaletteSize, value); }
        }
        public bool AntiAliasText
        {
            get { return GetBool(XMethod.AntiAliasText); }
            set { SetBool(XMethod.AntiAliasText, value); }
        }
        public bool AntiAliasPolygons
        {
            get { return GetBool(XMethod.AntiAliasPolygons); }
            set { SetBool(XMethod.AntiAliasPolygons, value); }
        }
        public bool AntiAliasImages
        {
            get { return GetBool(XMethod.AntiAliasImages); }
            set { SetBool(XMethod.AntiAliasImages, value); }
        }
        public bool AntiAliasScene
        {
            get { return GetBool(XMethod.AntiAliasScene); }
            set { SetBool(XMethod.AntiAliasScene, value); }
        }
        public bool ResizeImages
        {
            get { return GetBool(XMethod.ResizeImages); }
            set { SetBool(XMethod.ResizeImages, value); }
        }
        public bool SaveAlpha
        {
            get { return GetBool(XMethod.AlphaChannel); }
            set { SetBool(XMethod.AlphaChannel, value); }
        }
        public int SaveQuality
        {
            get { return GetInt(XMethod.SaveQuality); }
            set { SetInt(XMethod.SaveQuality, value); }
        }
        public string IccGray
        {
            get { return GetString(XMethod.IccGray); }
            set { SetString(XMethod.IccGray, value); }
        }
        public string IccRgb
        {
            get { return GetString(XMethod.IccRgb); }
            set { SetString(XMethod.IccRgb, value); }
        }
        public string IccCmyk
        {
            get { return GetString(XMethod.IccCmyk); }
            set { SetString(XMethod.IccCmyk, value); }
        }
        public string IccOutput
        {
            get { return GetString(XMethod.IccOutput); }
            set { SetString(XMethod.IccOutput, value); }
        }
        public bool Overprint
        {
            get { return GetBool(XMethod.Overprint); }
            set { SetBool(XMethod.Overprint, value); }
        }
        public bool DrawAnnotations
        {
            get { return GetBool(XMethod.DrawAnnotations); }
            set { SetBool(XMethod.DrawAnnotations, value); }
        }
        public string NamedSeparation
        {
            get { return GetString(XMethod.NamedSeparation); }
            set { SetString(XMethod.NamedSeparation, value); }
        }
        public string DefaultHalftone
        {
            get { return GetString(XMethod.DefaultHalftone); }
            set { SetString(XMethod.DefaultHalftone, value); }
        }
        public bool UseEmbeddedHalftone
        {
            get { return GetBool(XMethod.UseEmbeddedHalftone); }
            set { SetBool(XMethod.UseEmbeddedHalftone, value); }
        }
        public bool AutoRotate
        {
            get { return GetBool(XMethod.AutoRotate); }
            set { SetBool(XMethod.AutoRotate, value); }
        }
        public int NumTiffStrips
        {
            get { return GetInt(XMethod.NumTiffStrips); }
            set { SetInt(XMethod.NumTiffStrips, value); }
        }
        public bool TextLayout
        {
            get { return GetBool(XMethod.TextLayout); }
            set { SetBool(XMethod.TextLayout, value); }
        }
        /// <summary>
        /// Read-only, since no setter exists for the Log option.
        /// </summary>
        public string Log
        {
            get { return GetString(XMethod.Log); }
        }

        /// <summary>
        /// The getter may read the native Metadata string on first use. The setter only replaces
        /// the managed cache, so a new dictionary has no native effect until ApplyMetadata is
        /// called.
        /// </summary>
        public IDictionary<string, string> Metadata
        {
            get { return _options.GetMetadata(this); }
            set { _options.SetMetadata(value); }
        }
        public void ApplyMetadata()
        {
			_options.ApplyMetadata(this);
        }

        /// <summary>
        /// Holds the metadata cache for one handle. _hasMetadata records whether the cache has been
        /// loaded or assigned, and _metadata may legitimately be null even when that flag is true.
        /// </summary>
        private sealed class ManagedOpts
        {
            /// <summary>
            /// The flag is set before parsing, so the native string is read at most once per cache.
            /// A null result is cached as well, and a later ApplyMetadata does not reset the flag.
            /// </summary>
            public IDictionary<string, string> GetMetadata(NRenderOpts options)
            {
                if (!_hasMetadata)
                {
                    _hasMetadata = true;
                    // An empty or null native string leaves _metadata unchanged, which is null
                    // unless SetMetadata assigned it earlier.
                    string metadataStr = options.GetString(XMethod.Metadata);
                    if (!string.IsNullOrEmpty(metadataStr))
                    {
                        Dictionary<string, string> d = null;
                        // The same two-slot array is shared by both splits: slot 1 is passed for
                        // the ';' level and slot 0 for the '=' level.
                        char[][] escapeTags = new char[2][];
                        IEnumerable<string> outerList = Utilities.UnescapeStringToStringEnumerable(metadataStr, ";", escapeTags, 1);
                        foreach (string pair in outerList)
                        {
                            // Only the first two parts of each pair are used. If the split yields
                            // "a", "1", "x", the key is a and the value is 1, and the rest is
                            // ignored.
                            IEnumerable<string> innerList = Utilities.UnescapeStringToStringEnumerable(pair, "=", escapeTags, 0);
                            using (IEnumerator<string> enumerator = innerList.GetEnumerator())
                            {
                                // A pair with no parts, or with a key but no value, is skipped.
                                // For example, parts "a","1" followed by parts "b" give only a→1.
                                if (!enumerator.MoveNext())
                                    continue;
                                string key = enumerator.Current;
                                if (!enumerator.MoveNext())
                                    continue;
                                string val = enumerator.Current;
                                // The dictionary is created on the first valid pair. If no pair
                                // has two parts, _metadata stays null instead of becoming empty.
                                if (d == null)
                                {
                                    d = new Dictionary<string, string>();
                                    _metadata = d;
                                }
                                // Indexer assignment means a repeated key keeps the value that
                                // appears last in the string.
                                d[key] = val;
                            }
                        }
                    }
                }
                return (_metadata);
            }
            /// <summary>
            /// Stores the caller's dictionary reference itself, so later changes the caller makes
            /// to that dictionary are included by ApplyMetadata. Passing null still sets the flag,
            /// which makes ApplyMetadata write an empty string.
            /// </summary>
            public void SetMetadata(IDictionary<string, string> v)
            {
                _metadata = v;
                _hasMetadata = true;
            }
            /// <summary>
            /// Writes the native Metadata option only when the cache has been read or assigned. A
            /// null or empty dictionary writes "", and each entry is appended as key, '=', value
            /// and ';'.
            /// </summary>
            public void ApplyMetadata(NRenderOpts options)
            {
                // Without this early return, an untouched wrapper would overwrite the native
                // metadata with an empty string.
                if (!_hasMetadata)
                    return;

                string metadataStr = "";
                if (null != _metadata && 0 < _metadata.Count)
                {
                    StringBuilder sb = new StringBuilder();
                    // These ref buffers persist across loop iterations within one call and are
                    // handed back to each Utilities call.
                    char[] escapeChars = null;
                    char[] indexChars = null;
                    foreach (KeyValuePair<string, string> pair in _metadata)
                    {
                        // For a null value, only the '='-escaped key goes through the ';'
                        // escaping, and the literal text "=null;" is appended after it.
                        if (null == pair.Value)
                        {
                            Utilities.AppendEscapeString(sb, Utilities.EscapeString(pair.Key, '=', ref escapeChars), ';', ref indexChars);
                            sb.Append("=null;");
                        }
                        else
                        {
                            // The key is escaped for '=' first. The whole "key=value" text is then
                            // escaped for ';', so the value gets only the ';' escaping.
                            Utilities.AppendEscapeString(sb, Utilities.EscapeString(pair.Key, '=', ref escapeChars) + "=" + pair.Value, ';', ref indexChars);
                            sb.Append(";");
                        }
                    }
                    metadataStr = sb.ToString();
                }
                // Overwrites whatever metadata string the native object held before.
                options.SetString(XMethod.Metadata, metadataStr);
            }
            private bool _hasMetadata;
            private IDictionary<string, string> _metadata;
        }

        /// <summary>
        /// Native handle shared by value with every copy of this struct.
        /// </summary>
        IntPtr _p;
        /// <summary>
        /// Null exactly when the pointer passed to the constructor was zero, and also for
        /// default(NRenderOpts).
        /// </summary>
        ManagedOpts _options;

        /// <summary>
        /// Each native function is declared twice, once against the 32-bit DLL and once against the
        /// 64-bit DLL, under the same entry point name. Only the pair matching Product.Uses32Bit is
        /// ever called.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        static class N
        {
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NRenderOpts_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_32(IntPtr opts);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NRenderOpts_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_64(IntPtr opts);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NRenderOpts_SetDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetDouble_32(IntPtr opts, Int32 option, double val);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NRenderOpts_SetDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetDouble_64(IntPtr opts, Int32 option, double val);
            /// <summary>
            /// CharSet.Unicode marshals the managed string as a UTF-16 string for the native side.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NRenderOpts_SetString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetString_32(IntPtr opts, Int32 option, String val);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NRenderOpts_SetString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetString_64(IntPtr opts, Int32 option, String val);
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NRenderOpts_SetInt", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetInt_32(IntPtr opts, Int32 option, Int32 val);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NRenderOpts_SetInt", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetInt_64(IntPtr opts, Int32 option, Int32 val);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NRenderOpts_GetDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern double GetDouble_32(IntPtr opts, Int32 option);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NRenderOpts_GetDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern double GetDouble_64(IntPtr opts, Int32 option);
            /// <summary>
            /// The native side returns a BSTR, which the marshaller converts to a managed string
            /// and then frees.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NRenderOpts_GetString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern String GetString_32(IntPtr opts, Int32 option);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NRenderOpts_GetString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern String GetString_64(IntPtr opts, Int32 option);
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NRenderOpts_GetInt", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 GetInt_32(IntPtr opts, Int32 option);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NRenderOpts_GetInt", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 GetInt_64(IntPtr opts, Int32 option);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NRenderOpts_SetCropBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetCropBox_32(IntPtr opts, IntPtr rect);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NRenderOpts_SetCropBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetCropBox_64(IntPtr opts, IntPtr rect);
 				}
		}
}
