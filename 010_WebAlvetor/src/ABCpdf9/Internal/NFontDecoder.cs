/*
 * Wraps a native font decoder from the ABCpdf9 native library in a pointer-sized struct, and sends
 * each call to the 32-bit or 64-bit DLL depending on Product.Uses32Bit. New asks native code to
 * create the decoder, then takes a ManagedInvoke reference on the returned pointer. Delete frees
 * the native object and then drops that reference, so each New should be paired with one Delete.
 * Every query passes the page, font name bytes, font object and font atom pointers through
 * unchanged, together with the decoder's own pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf9.Internal
{
	#nullable enable

/// <summary>
/// Auto layout is harmless here because the struct itself never crosses into native code; only its
/// _p field is passed.
/// </summary>
[StructLayout(LayoutKind.Auto)]
[SecuritySafeCritical]
internal unsafe struct NFontDecoder : INOwnedPtr
{

	#region INPtr
	/// <summary>
	/// Native address of the decoder, zero for a default value. Copies of the struct share this
	/// address, so every copy refers to the same native object.
	/// </summary>
	private IntPtr _p;
	public bool IsNull { get { return _p == IntPtr.Zero; } }
	#endregion

	/// <summary>
	/// Private, so outside this struct New is the only way to get a non-default instance; the
	/// AddRef here is balanced by the DecRef in Delete.
	/// </summary>
	private NFontDecoder(IntPtr p)
	{
		_p = p;
		ManagedInvoke.AddRef(_p);
	}
	#region NObject
	/// <summary>
	/// Equality is by native address: two copies of one decoder compare equal, and two default
	/// values also compare equal because both hold zero.
	/// </summary>
	public override bool Equals(object? obj) { return obj is NFontDecoder && this == (NFontDecoder)obj; }
	/// <summary>
	/// Hashes the same address that == compares, so values that are equal always have equal hash
	/// codes.
	/// </summary>
	public override int GetHashCode() { return _p.GetHashCode(); }
	public static bool operator ==(NFontDecoder v0, NFontDecoder v1) { return (IntPtr)v0._p == v1._p; }
	public static bool operator !=(NFontDecoder v0, NFontDecoder v1) { return (IntPtr)v0._p != v1._p; }
	#endregion

	/// <summary>
	/// SuppressUnmanagedCodeSecurity skips the per-call code access security stack walk for these
	/// imports. Each entry point is declared twice, with the same EntryPoint name but a different
	/// DLL, and every wrapper method picks one by bitness.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	static class N
	{
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_New")]
		public extern static IntPtr New_32(IntPtr invoke);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_New")]
		public extern static IntPtr New_64(IntPtr invoke);
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_Delete")]
		public extern static void Delete_32(IntPtr invoke, IntPtr fontDecoder);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_Delete")]
		public extern static void Delete_64(IntPtr invoke, IntPtr fontDecoder);
		/// <summary>
		/// The bool return uses default Win32 BOOL marshalling, a 4-byte value where any nonzero
		/// value means true.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_GetFontPropInt32")]
		public extern static bool GetFontPropInt32_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, int type, int index, int flags, out int outV);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_GetFontPropInt32")]
		public extern static bool GetFontPropInt32_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, int type, int index, int flags, out int outV);
		/// <summary>
		/// CharSet.Unicode marshals inText as UTF-16; len is passed exactly as the caller gives it
		/// and is not taken from the string.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_ToFontChar")]
		public extern static bool ToFontChar_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, string inText, int len, out IntPtr outFontText, out int outLen);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_ToFontChar")]
		public extern static bool ToFontChar_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, string inText, int len, out IntPtr outFontText, out int outLen);
		/// <summary>
		/// outStr is marshalled from a BSTR, which the interop marshaller turns into a managed
		/// string and frees; outPath comes back as a raw pointer.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_GetGlyph")]
		public extern static int GetGlyph_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, uint fontCh, out char outCh, [MarshalAs(UnmanagedType.BStr)] out string? outStr, out bool outIsSpace, out IntPtr outPath);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_GetGlyph")]
		public extern static int GetGlyph_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, uint fontCh, out char outCh, [MarshalAs(UnmanagedType.BStr)] out string? outStr, out bool outIsSpace, out IntPtr outPath);
		/// <summary>
		/// The callback delegate is marshalled to a function pointer, and the marshaller keeps the
		/// delegate alive only until this call returns.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_GetEmbeddedGlyphWidths")]
		public extern static int GetEmbeddedGlyphWidths_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, int flags, uint[] fontChIntervals, int intervalCount, OperationCallbackDelegate? callback);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_GetEmbeddedGlyphWidths")]
		public extern static int GetEmbeddedGlyphWidths_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, int flags, uint[] fontChIntervals, int intervalCount, OperationCallbackDelegate? callback);
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_GetGlyphNames")]
		public extern static int GetGlyphNames_32(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, uint firstCh, uint lastCh, OperationCallbackDelegate? callback);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NFontDecoder_GetGlyphNames")]
		public extern static int GetGlyphNames_64(IntPtr page, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, uint firstCh, uint lastCh, OperationCallbackDelegate? callback);
	}

	/// <summary>
	/// ManagedInvoke.Data is handed to the native constructor. The returned pointer is wrapped as
	/// is, so a zero result gives a value whose IsNull is true.
	/// </summary>
	public static NFontDecoder New()
	{
		return new NFontDecoder(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data));
	}
	/// <summary>
	/// Frees the native decoder first and only then releases the reference taken in the
	/// constructor. _p is not cleared, so this value and its copies keep the old address and still
	/// report IsNull as false.
	/// </summary>
	public void Delete()
	{
		if (Product.Uses32Bit)
			N.Delete_32(ManagedInvoke.Data, _p);
		else
			N.Delete_64(ManagedInvoke.Data, _p);
		ManagedInvoke.DecRef(_p);
	}
	/// <summary>
	/// The type, index and flags codes go to native code unchanged; both the bool result and outV
	/// come straight from the native call.
	/// </summary>
	public bool GetFontPropInt32(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, int type, int index, int flags, out int outV)
	{
		return Product.Uses32Bit ? N.GetFontPropInt32_32(page.P, _p, fontName, fontObj.P, fontAtom.P, type, index, flags, out outV) : N.GetFontPropInt32_64(page.P, _p, fontName, fontObj.P, fontAtom.P, type, index, flags, out outV);
	}
	/// <summary>
	/// On return, outFontText is a native pointer and outLen a count, both produced by native code.
	/// Nothing in this method copies or frees that buffer.
	/// </summary>
	public bool ToFontChar(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, string text, int len, out IntPtr outFontText, out int outLen)
	{
		return Product.Uses32Bit ? N.ToFontChar_32(page.P, _p, fontName, fontObj.P, fontAtom.P, text, len, out outFontText, out outLen) : N.ToFontChar_64(page.P, _p, fontName, fontObj.P, fontAtom.P, text, len, out outFontText, out outLen);
	}
	/// <summary>
	/// Decodes a single font character code. The int result and outPath are passed back
	/// uninterpreted, and outPath is not wrapped in any owning type.
	/// </summary>
	public int GetGlyph(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, uint fontCh, out char outCh, out string? outStr, out bool outIsSpace, out IntPtr outPath)
	{
		return Product.Uses32Bit ? N.GetGlyph_32(page.P, _p, fontName, fontObj.P, fontAtom.P, fontCh, out outCh, out outStr, out outIsSpace, out outPath) : N.GetGlyph_64(page.P, _p, fontName, fontObj.P, fontAtom.P, fontCh, out outCh, out outStr, out outIsSpace, out outPath);
	}
	/// <summary>
	/// fontChIntervals and intervalCount are sent to native code together, so intervalCount, not
	/// the array length, is the count the native side receives.
	/// </summary>
	public int GetEmbeddedGlyphWidths(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, int flags, uint[] fontChIntervals, int intervalCount, OperationCallbackDelegate? callback)
	{
		return Product.Uses32Bit ? N.GetEmbeddedGlyphWidths_32(page.P, _p, fontName, fontObj.P, fontAtom.P, flags, fontChIntervals, intervalCount, callback) : N.GetEmbeddedGlyphWidths_64(page.P, _p, fontName, fontObj.P, fontAtom.P, flags, fontChIntervals, intervalCount, callback);
	}
	/// <summary>
	/// firstCh and lastCh go through as given; a null callback is passed through as a null function
	/// pointer.
	/// </summary>
	public int GetGlyphNames(NIndirectObject page, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, uint firstCh, uint lastCh, OperationCallbackDelegate? callback)
	{
		return Product.Uses32Bit ? N.GetGlyphNames_32(page.P, _p, fontName, fontObj.P, fontAtom.P, firstCh, lastCh, callback) : N.GetGlyphNames_64(page.P, _p, fontName, fontObj.P, fontAtom.P, firstCh, lastCh, callback);
	}
}
}
