/*
 * Wraps a native render-options handle so that callers can read and write rendering settings as
 * typed properties. Each property turns into one get or set call on a numeric option id from
 * XMethod. Product.Uses32Bit picks the 32-bit or 64-bit native library on every call. Metadata is
 * the exception: it is parsed into a managed dictionary on first use and only reaches the native
 * side as one escaped string when ApplyMetadata is called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
namespace WebAlvetor.ABCpdf9.Internal
{
	[StructLayout(LayoutKind.Auto), SecuritySafeCritical]
	internal struct NRenderOpts : INOwnedPtr, INPtr
	{
		/// <summary>
		/// Each native entry point is declared twice, once per library bitness, because a process
		/// can load only one of the two DLLs; the wrappers below choose between them at run time.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		private static class N
		{
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NRenderOpts_Delete", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void Delete_32(IntPtr opts);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NRenderOpts_Delete", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void Delete_64(IntPtr opts);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NRenderOpts_SetDouble", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void SetDouble_32(IntPtr opts, int option, double val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NRenderOpts_SetDouble", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void SetDouble_64(IntPtr opts, int option, double val);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NRenderOpts_SetString", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void SetString_32(IntPtr opts, int option, string val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NRenderOpts_SetString", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void SetString_64(IntPtr opts, int option, string val);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NRenderOpts_SetInt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void SetInt_32(IntPtr opts, int option, int val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NRenderOpts_SetInt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void SetInt_64(IntPtr opts, int option, int val);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NRenderOpts_GetDouble", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern double GetDouble_32(IntPtr opts, int option);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NRenderOpts_GetDouble", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern double GetDouble_64(IntPtr opts, int option);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NRenderOpts_GetString", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetString_32(IntPtr opts, int option);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NRenderOpts_GetString", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetString_64(IntPtr opts, int option);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NRenderOpts_GetInt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern int GetInt_32(IntPtr opts, int option);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NRenderOpts_GetInt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern int GetInt_64(IntPtr opts, int option);
			/// <summary>
			/// The crop rectangle is passed as the native pointer of an NRect rather than as
			/// values.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NRenderOpts_SetCropBox", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void SetCropBox_32(IntPtr opts, IntPtr rect);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NRenderOpts_SetCropBox", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
			public static extern void SetCropBox_64(IntPtr opts, IntPtr rect);
		}
		/// <summary>
		/// Native handle. Equality, hashing and IsNull all depend only on this value.
		/// </summary>
		private IntPtr _p;
		/// <summary>
		/// Reference-typed holder for the metadata cache. Copies of this struct share the same
		/// instance, so metadata read or set through one copy is seen by every copy. It stays null
		/// when the handle is zero.
		/// </summary>
		private NRenderOpts.ManagedOpts _options;
		/// <summary>
		/// Borrowing constructor: it registers an extra reference on the handle through
		/// ManagedInvoke.AddRef.
		/// </summary>
		internal NRenderOpts(IntPtr p)
		{
			this._p = p;
			this._options = ((this._p == IntPtr.Zero) ? null : new NRenderOpts.ManagedOpts());
			ManagedInvoke.AddRef(this._p);
		}
		/// <summary>
		/// Unlike the other constructor, this one does not call AddRef, so the new struct takes
		/// over the reference the caller already holds. The flag argument is not read.
		/// </summary>
		internal NRenderOpts(bool ownPtr, IntPtr p)
		{
			this._p = p;
			this._options = ((this._p == IntPtr.Zero) ? null : new NRenderOpts.ManagedOpts());
		}
		public bool IsNull
		{
			get
			{
				return this._p == IntPtr.Zero;
			}
		}
		internal IntPtr P
		{
			get
			{
				return this._p;
			}
		}
		/// <summary>
		/// Two wrappers are equal when they hold the same handle, whatever their metadata cache
		/// holds.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is NRenderOpts && this == (NRenderOpts)obj;
		}
		public override int GetHashCode()
		{
			return this._p.GetHashCode();
		}
		public static bool operator ==(NRenderOpts v0, NRenderOpts v1)
		{
			return v0._p == v1._p;
		}
		public static bool operator !=(NRenderOpts v0, NRenderOpts v1)
		{
			return v0._p != v1._p;
		}
		/// <summary>
		/// Releases the native object through the library for the current bitness, then drops the
		/// managed reference count with DecRef. The handle field is not cleared, so this copy and
		/// all others still hold the old pointer.
		/// </summary>
		public void Delete()
		{
			if (Product.Uses32Bit)
			{
				NRenderOpts.N.Delete_32(this._p);
			}
			else
			{
				NRenderOpts.N.Delete_64(this._p);
			}
			ManagedInvoke.DecRef(this._p);
		}
		private void SetDouble(int option, double val)
		{
			if (Product.Uses32Bit)
			{
				NRenderOpts.N.SetDouble_32(this._p, option, val);
				return;
			}
			NRenderOpts.N.SetDouble_64(this._p, option, val);
		}
		private void SetString(int option, string val)
		{
			if (Product.Uses32Bit)
			{
				NRenderOpts.N.SetString_32(this._p, option, val);
				return;
			}
			NRenderOpts.N.SetString_64(this._p, option, val);
		}
		private void SetInt(int option, int val)
		{
			if (Product.Uses32Bit)
			{
				NRenderOpts.N.SetInt_32(this._p, option, val);
				return;
			}
			NRenderOpts.N.SetInt_64(this._p, option, val);
		}
		/// <summary>
		/// Booleans travel as integer options: true is sent as 1 and false as 0.
		/// </summary>
		private void SetBool(int option, bool val)
		{
			this.SetInt(option, val ? 1 : 0);
		}
		private double GetDouble(int option)
		{
			if (!Product.Uses32Bit)
			{
				return NRenderOpts.N.GetDouble_64(this._p, option);
			}
			return NRenderOpts.N.GetDouble_32(this._p, option);
		}
		private string GetString(int option)
		{
			if (!Product.Uses32Bit)
			{
				return NRenderOpts.N.GetString_64(this._p, option);
			}
			return NRenderOpts.N.GetString_32(this._p, option);
		}
		private int GetInt(int option)
		{
			if (!Product.Uses32Bit)
			{
				return NRenderOpts.N.GetInt_64(this._p, option);
			}
			return NRenderOpts.N.GetInt_32(this._p, option);
		}
		/// <summary>
		/// Any nonzero integer from the native side reads as true, not just 1.
		/// </summary>
		private bool GetBool(int option)
		{
			return this.GetInt(option) != 0;
		}
		/// <summary>
		/// The rectangle must wrap a valid native pointer, since only rect.P is passed on.
		/// </summary>
		public void SetCropBox(NRect rect)
		{
			if (Product.Uses32Bit)
			{
				NRenderOpts.N.SetCropBox_32(this._p, rect.P);
				return;
			}
			NRenderOpts.N.SetCropBox_64(this._p, rect.P);
		}
		public double MinStrokedLineWidth
		{
			get
			{
				return this.GetDouble(XMethod.MinStrokedLineWidth);
			}
			set
			{
				this.SetDouble(XMethod.MinStrokedLineWidth, value);
			}
		}
		public double DotsPerInch
		{
			get
			{
				return this.GetDouble(XMethod.DotsPerInch);
			}
			set
			{
				this.SetDouble(XMethod.DotsPerInch, value);
			}
		}
		public double DotsPerInchX
		{
			get
			{
				return this.GetDouble(XMethod.DotsPerInchX);
			}
			set
			{
				this.SetDouble(XMethod.DotsPerInchX, value);
			}
		}
		public double DotsPerInchY
		{
			get
			{
				return this.GetDouble(XMethod.DotsPerInchY);
			}
			set
			{
				this.SetDouble(XMethod.DotsPerInchY, value);
			}
		}
		public string ColorSpaceString
		{
			get
			{
				return this.GetString(XMethod.ColorSpace);
			}
			set
			{
				this.SetString(XMethod.ColorSpace, value);
			}
		}
		public int BitsPerChannel
		{
			get
			{
				return this.GetInt(XMethod.BitsPerChannel);
			}
			set
			{
				this.SetInt(XMethod.BitsPerChannel, value);
			}
		}
		public int PaletteSize
		{
			get
			{
				return this.GetInt(XMethod.PaletteSize);
			}
			set
			{
				this.SetInt(XMethod.PaletteSize, value);
			}
		}
		public bool AntiAliasText
		{
			get
			{
				return this.GetBool(XMethod.AntiAliasText);
			}
			set
			{
				this.SetBool(XMethod.AntiAliasText, value);
			}
		}
		public bool AntiAliasPolygons
		{
			get
			{
				return this.GetBool(XMethod.AntiAliasPolygons);
			}
			set
			{
				this.SetBool(XMethod.AntiAliasPolygons, value);
			}
		}
		public bool AntiAliasImages
		{
			get
			{
				return this.GetBool(XMethod.AntiAliasImages);
			}
			set
			{
				this.SetBool(XMethod.AntiAliasImages, value);
			}
		}
		public bool AntiAliasScene
		{
			get
			{
				return this.GetBool(XMethod.AntiAliasScene);
			}
			set
			{
				this.SetBool(XMethod.AntiAliasScene, value);
			}
		}
		public bool ResizeImages
		{
			get
			{
				return this.GetBool(XMethod.ResizeImages);
			}
			set
			{
				this.SetBool(XMethod.ResizeImages, value);
			}
		}
		/// <summary>
		/// The property name differs from the option id: it reads and writes XMethod.AlphaChannel.
		/// </summary>
		public bool SaveAlpha
		{
			get
			{
				return this.GetBool(XMethod.AlphaChannel);
			}
			set
			{
				this.SetBool(XMethod.AlphaChannel, value);
			}
		}
		public int SaveQuality
		{
			get
			{
				return this.GetInt(XMethod.SaveQuality);
			}
			set
			{
				this.SetInt(XMethod.SaveQuality, value);
			}
		}
		public string IccGray
		{
			get
			{
				return this.GetString(XMethod.IccGray);
			}
			set
			{
				this.SetString(XMethod.IccGray, value);
			}
		}
		public string IccRgb
		{
			get
			{
				return this.GetString(XMethod.IccRgb);
			}
			set
			{
				this.SetString(XMethod.IccRgb, value);
			}
		}
		public string IccCmyk
		{
			get
			{
				return this.GetString(XMethod.IccCmyk);
			}
			set
			{
				this.SetString(XMethod.IccCmyk, value);
			}
		}
		public string IccOutput
		{
			get
			{
				return this.GetString(XMethod.IccOutput);
			}
			set
			{
				this.SetString(XMethod.IccOutput, value);
			}
		}
		public bool Overprint
		{
			get
			{
				return this.GetBool(XMethod.Overprint);
			}
			set
			{
				this.SetBool(XMethod.Overprint, value);
			}
		}
		public bool DrawAnnotations
		{
			get
			{
				return this.GetBool(XMethod.DrawAnnotations);
			}
			set
			{
				this.SetBool(XMethod.DrawAnnotations, value);
			}
		}
		public string NamedSeparation
		{
			get
			{
				return this.GetString(XMethod.NamedSeparation);
			}
			set
			{
				this.SetString(XMethod.NamedSeparation, value);
			}
		}
		public string DefaultHalftone
		{
			get
			{
				return this.GetString(XMethod.DefaultHalftone);
			}
			set
			{
				this.SetString(XMethod.DefaultHalftone, value);
			}
		}
		public bool UseEmbeddedHalftone
		{
			get
			{
				return this.GetBool(XMethod.UseEmbeddedHalftone);
			}
			set
			{
				this.SetBool(XMethod.UseEmbeddedHalftone, value);
			}
		}
		public bool AutoRotate
		{
			get
			{
				return this.GetBool(XMethod.AutoRotate);
			}
			set
			{
				this.SetBool(XMethod.AutoRotate, value);
			}
		}
		public int NumTiffStrips
		{
			get
			{
				return this.GetInt(XMethod.NumTiffStrips);
			}
			set
			{
				this.SetInt(XMethod.NumTiffStrips, value);
			}
		}
		public bool TextLayout
		{
			get
			{
				return this.GetBool(XMethod.TextLayout);
			}
			set
			{
				this.SetBool(XMethod.TextLayout, value);
			}
		}
		/// <summary>
		/// Read-only: there is no setter, so the log can only be read back from the native side.
		/// </summary>
		public string Log
		{
			get
			{
				return this.GetString(XMethod.Log);
			}
		}
		/// <summary>
		/// Depends on _options, so a wrapper built from a zero handle throws NullReferenceException
		/// here. The getter returns the cached dictionary, and can return null when no metadata
		/// exists.
		/// </summary>
		public IDictionary<string, string> Metadata
		{
			get
			{
				return this._options.GetMetadata(this);
			}
			// Assigning only replaces the managed cache. The native object is unchanged until
			// ApplyMetadata runs.
			set
			{
				this._options.SetMetadata(value);
			}
		}
		/// <summary>
		/// Writes the cached metadata back to the native object. This must follow any set or edit
		/// of Metadata, or the change is lost.
		/// </summary>
		public void ApplyMetadata()
		{
			this._options.ApplyMetadata(this);
		}

        /// <summary>
        /// Lazy cache for metadata. _hasMetadata records whether the cache has been filled, either
        /// by reading from native code or by assignment.
        /// </summary>
        private sealed class ManagedOpts {
            private bool _hasMetadata;
            private IDictionary<string, string> _metadata;

            /// <summary>
            /// Parses the native string only on the first call. Later calls return the cached
            /// dictionary, even if the native value has changed since.
            /// </summary>
            public IDictionary<string, string> GetMetadata(NRenderOpts options) {
                if (!_hasMetadata)
                {
                    _hasMetadata = true;
                    // The flag is set before parsing, so an empty or unparseable string is not
                    // fetched again, and later calls return null.
                    string v = options.GetString(XMethod.Metadata);
                    if (!string.IsNullOrEmpty(v))
                    {
                        Dictionary<string, string> md = null;
                        // The same two-slot array is passed to both unescape calls.
                        var splitChars = new char[2][];
                        // Entries are split on ';', and each entry is then split on '='. For
                        // example, "Title=A;Author=B;" yields Title→A and Author→B.
                        foreach (var p in Utilities.UnescapeStringToStringEnumerable(v, ";", splitChars, 1))
                        {
                            using (var kv = Utilities.UnescapeStringToStringEnumerable(p, "=", splitChars, 0).GetEnumerator())
                            {
                                // An entry with no '=' part, such as "Title", produces no second
                                // element and is skipped.
                                if (!kv.MoveNext()) continue;
                                var key = kv.Current;
                                if (!kv.MoveNext()) continue;
                                var val = kv.Current;
                                var theMd = md;
                                // The dictionary is created only when the first complete pair is
                                // found. If every entry is skipped, _metadata stays null.
                                if (theMd == null)
                                {
                                    md = theMd = new Dictionary<string, string>();
                                    _metadata = theMd;
                                }
                                // The indexer is used, so a repeated key keeps its last value
                                // instead of throwing.
                                theMd[key] = val;
                            }
                        }
                    }
                }
                return _metadata;
            }

            /// <summary>
            /// Stores the caller's dictionary by reference and marks the cache as filled, so a
            /// later GetMetadata returns it without reading native code. Null is accepted.
            /// </summary>
            public void SetMetadata(IDictionary<string, string> v) {
                _metadata = v;
                _hasMetadata = true;
            }

            /// <summary>
            /// If metadata was never read or assigned, nothing is sent, and the native value stays
            /// as it was.
            /// </summary>
            public void ApplyMetadata(NRenderOpts options) {
                if (!_hasMetadata)
                    return;
                // A null or empty dictionary is sent as an empty string, which clears the metadata
                // on the native side.
                var v = "";
                if (_metadata != null && _metadata.Count > 0)
                {
                    var sb = new StringBuilder();
                    // The helper can fill these escape arrays through ref, and the same arrays
                    // carry over to each later entry.
                    char[] findChars = null, replaceChars = null;
                    foreach (var kv in _metadata)
                    {
                        // A null value has no text of its own, so the literal "null" is written
                        // after '='. For example, Key→null becomes "Key=null;".
                        if (kv.Value == null)
                        {
                            Utilities.AppendEscapeString(sb, Utilities.EscapeString(kv.Key, '=', ref findChars), ';', ref replaceChars);
                            sb.Append("=null;");
                        }
                        else
                        {
                            // '=' is escaped in the key, and ';' is escaped across the whole
                            // "key=value" text. Each pair is followed by ';', so {"Title":"A"}
                            // becomes "Title=A;".
                            Utilities.AppendEscapeString(sb, Utilities.EscapeString(kv.Key, '=', ref findChars) + "=" + kv.Value, ';', ref replaceChars);
                            sb.Append(";");
                        }
                    }
                    v = sb.ToString();
                }
                options.SetString(XMethod.Metadata, v);
            }
        }
    }
}
