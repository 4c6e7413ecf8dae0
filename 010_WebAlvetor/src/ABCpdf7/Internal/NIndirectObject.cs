/*
 * Declares platform-invoke bindings to a native library that works with objects through IntPtr
 * handles, and wraps each binding in a public static method that asserts unmanaged-code permission
 * before calling it. Native objects are created by NewFromString or NewFromTypeCode, the only
 * calls handed ManagedInvoke.Data; most other calls take such a handle as their first argument,
 * and Delete takes one back. Properties are read and written by a type code and index pair, while
 * the render, color, font and page-box calls pass native pointers, buffers and counts through
 * without copying or checking them. Page content flows back through CallWithPageContent, which
 * turns a numeric message index and a raw data block into a message object and hands it to an
 * IPageContentSink.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using WebAlvetor.ABCpdf7;
using WebAlvetor.ABCpdf7.Internal;
using WebAlvetor.ABCpdf7.Internal.Render;

namespace WebAlvetor.ABCpdf7.Internal
{
	/// <summary>
	/// Stateless holder of the bindings: nothing here caches handles or tracks their lifetimes, so
	/// every handle, pointer and buffer passed in or returned stays the caller's to keep valid and
	/// to release.
	/// </summary>
	internal static class NIndirectObject
	{
		/// <summary>
		/// Every binding shares the same settings: cdecl calling convention, strings marshalled as
		/// UTF-16, ExactSpelling so the runtime looks up only the given entry point name, and
		/// SetLastError so Marshal.GetLastWin32Error can be read right after a call.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_NewFromString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _NewFromString(IntPtr inInvoke, string inVal);

		/// <summary>
		/// Builds a new native object from an integer type code rather than from text; the returned
		/// handle is what the other calls expect as inTS.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_NewFromTypeCode", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _NewFromTypeCode(IntPtr inInvoke, int inType);

		/// <summary>
		/// The IntPtr that Delete returns is handed back by the wrapper unchanged and is not
		/// interpreted anywhere in this class.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _Delete(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_UnwrappedObject", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _get_UnwrappedObject(IntPtr inTS);

		/// <summary>
		/// Clone returns a second handle, separate from inTS, so each of the two can be passed to
		/// Delete independently.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_Clone", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _Clone(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_ID", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_ID(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_Gen", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_Gen(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_Version", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_Version(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_set_Version", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _set_Version(IntPtr inTS, int inVers);

		/// <summary>
		/// A bool return with no MarshalAs is read as a 4-byte Win32 BOOL, so the native side must
		/// return a full int where any nonzero value means true; both ref ints are passed in and
		/// read back after the call.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_AdbeExtLevel", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_AdbeExtLevel(IntPtr inTS, ref int outBaseVers, ref int outExtLevel);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_set_AdbeExtLevel", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _set_AdbeExtLevel(IntPtr inTS, int inBaseVers, int inExtLevel);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_Alive", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_Alive(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_Type", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_Type(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_Hash", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_Hash(IntPtr inTS);

		/// <summary>
		/// Atom values travel only as opaque IntPtr values, both when read here and when stored by
		/// set_Atom.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_Atom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _get_Atom(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_set_Atom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _set_Atom(IntPtr inTS, IntPtr inAtom);

		/// <summary>
		/// The Prop getters and setters all address a value by the pair (inType, inIndex); the same
		/// pair used with set_PropInt32 and get_PropInt32 targets the same slot.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_PropInt32(IntPtr inTS, int inType, int inIndex);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _set_PropInt32(IntPtr inTS, int inType, int inIndex, int inVal);

		/// <summary>
		/// A returned BSTR is converted to a managed string by the marshaller, which then frees the
		/// native BSTR, so callers receive an ordinary string with nothing left to release.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _get_PropString(IntPtr inTS, int inType, int inIndex);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _set_PropString(IntPtr inTS, int inType, int inIndex, string inVal);

		/// <summary>
		/// Only a raw pointer and a byte count come back; no managed copy is made here, so a caller
		/// reads the bytes through Marshal.Copy or similar while that memory is still valid.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _get_PropData(IntPtr inTS, int inType, int inIndex, out IntPtr outData, out int outLen);

		/// <summary>
		/// The byte[] overload lets the marshaller pin or copy the array just for the length of the
		/// call; inLen is passed separately and is not checked against the array length.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_set_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _set_PropData(IntPtr inTS, int inType, int inIndex, byte[] inData, int inLen);

		/// <summary>
		/// Same native entry point as the overload above, but the caller supplies unmanaged memory
		/// directly, which must stay valid until the call returns.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_set_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _set_PropData(IntPtr inTS, int inType, int inIndex, IntPtr inData, int inLen);

		/// <summary>
		/// Generic dispatch call: parameters go in as a single string and the result comes back as
		/// a BSTR string, selected by the same type and index pair the Prop calls use plus a flags
		/// value.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_InvokeMethod", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _InvokeMethod(IntPtr inTS, int inType, int inIndex, int inFlags, string inParams);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_FreeData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _FreeData(IntPtr inData);

		/// <summary>
		/// Passes the managed sink interface and a render pointer to the native side; the string
		/// result is returned to the caller as is.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_EnumeratePageContent", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _EnumeratePageContent(IntPtr inTS, IPageContentSink contentSink, IntPtr render);

		/// <summary>
		/// Reports raw stream bytes as a pointer and an unsigned 32-bit size, with success
		/// signalled by the 4-byte BOOL return.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_GetStreamRawData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _GetStreamRawData(IntPtr inTS, out IntPtr outData, out uint outSize);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_ClearStreamRawData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _ClearStreamRawData(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_NewColorPipeMap", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _NewColorPipeMap(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_DeleteColorPipeMap", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _DeleteColorPipeMap(IntPtr inTS, IntPtr inPipeMap);

		/// <summary>
		/// Looks up a color pipe inside a pipe map for a pair of color space pointers, a rendering
		/// intent and flags; all four pointer arguments are opaque to this class.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_GetColorPipe", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _GetColorPipe(IntPtr inTS,
			IntPtr inPipeMap, int inFlags, int inRenderingIntent, IntPtr inSrcColorSpace, IntPtr inDestColorSpace);

		/// <summary>
		/// inComps and inSize are counts that go with the two double arrays; the wrapper checks
		/// neither against the actual array lengths, so callers must keep them in range.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_ConvertColor", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _ConvertColor(IntPtr inTS, IntPtr inPipe, double[] inColor, int inComps, double[] outColor, int inSize);

		/// <summary>
		/// Font details come back as two ints and a BSTR name that the marshaller converts and
		/// frees.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_GetFontInfo", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _GetFontInfo(IntPtr inTS,
			IntPtr inFontObj, IntPtr inFontAtom, int inFlags,
			out int outFlags, out int outWeight, [MarshalAs(UnmanagedType.BStr)] out string outName
		);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_NewFontDecoder", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _NewFontDecoder(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_DeleteFontDecoder", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _DeleteFontDecoder(IntPtr inTS, IntPtr inFontDecoder);

		/// <summary>
		/// Text goes in as a UTF-16 string with an explicit length, and the converted font text
		/// comes back as a pointer plus a length, not as a managed copy.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_ToFontChar", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _ToFontChar(IntPtr inTS, IntPtr inFontDecoder, byte[] inFontName, IntPtr inFontObj, IntPtr inFontAtom, string inText, int inLen, out IntPtr outFontText, out int outLen);

		/// <summary>
		/// A single call yields a char, a BSTR string, a space flag and a path pointer for one font
		/// character code, along with an int result.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_GetGlyph", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern int _GetGlyph(IntPtr inTS,
			IntPtr inFontDecoder, byte[] inFontName, IntPtr inFontObj, IntPtr inFontAtom, uint inFontCh,
			out char outCh, [MarshalAs(UnmanagedType.BStr)] out string outStr, out bool outIsSpace, out IntPtr outPath
		);

		/// <summary>
		/// The five box getters share one shape: the caller supplies memory at rect, and the BOOL
		/// result is passed straight back.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_MediaBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_MediaBox(IntPtr inTS, IntPtr rect);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_CropBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_CropBox(IntPtr inTS, IntPtr rect);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_TrimBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_TrimBox(IntPtr inTS, IntPtr rect);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_ArtBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_ArtBox(IntPtr inTS, IntPtr rect);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_BleedBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_BleedBox(IntPtr inTS, IntPtr rect);

		/// <summary>
		/// Returns a double directly; no pointer or buffer is involved.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_UserUnit", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_UserUnit(IntPtr inTS);

		/// <summary>
		/// RenderInit returns an options handle that RenderSave, RenderData, GetRenderBitmapInfo
		/// and RenderBitmap take as inRenOpts.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_RenderInit", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _RenderInit(IntPtr inTS);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_RenderDelete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _RenderDelete(IntPtr inRenOpts, IntPtr inRef);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_RenderSave", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _RenderSave(IntPtr inTS, [MarshalAs(UnmanagedType.BStr)] string path, IntPtr inRenOpts);

		/// <summary>
		/// Produces rendered output as a data pointer, a length and an extra handle in outRef, all
		/// returned untouched; the string result comes from a BSTR that the marshaller converts and
		/// frees.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_RenderData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _RenderData(IntPtr inTS, [MarshalAs(UnmanagedType.BStr)] string path, IntPtr inRenOpts, out int outLen, out IntPtr outData, out IntPtr outRef);

		/// <summary>
		/// Despite the in- prefix, all three int parameters are out values filled by the native
		/// call.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_GetRenderBitmapInfo", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _GetRenderBitmapInfo(IntPtr inTS, IntPtr inRenOpts, out int inPixelFormat, out int inWidth, out int inHeight);

		/// <summary>
		/// Renders into caller-owned pixel memory at inScan, described by pixel format, width,
		/// height and stride (bytes per row); the buffer must stay allocated for the whole call.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_RenderBitmap", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _RenderBitmap(IntPtr inTS, [MarshalAs(UnmanagedType.BStr)] string path, IntPtr inRenOpts, int inPixelFormat, int inWidth, int inHeight, int inStride, IntPtr inScan);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NThing_get_Vertical", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _get_Vertical(IntPtr inTS, out int vertical);

		/// <summary>
		/// Asserting UnmanagedCode stops the code access security stack walk at this frame, so
		/// callers further up the stack that lack that permission can still reach the native call;
		/// every public wrapper below repeats the same assertion.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr NewFromString(string inVal) { return _NewFromString(ManagedInvoke.Data, inVal); }

		/// <summary>
		/// Like NewFromString, this creation call gets ManagedInvoke.Data as its first argument
		/// instead of an object handle.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr NewFromTypeCode(int inType) { return _NewFromTypeCode(ManagedInvoke.Data, (int)inType); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr Delete(IntPtr inTS) { return _Delete(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_UnwrappedObject(IntPtr inTS) { return _get_UnwrappedObject(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr Clone(IntPtr inTS) { return _Clone(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_ID(IntPtr inTS) { return _get_ID(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Gen(IntPtr inTS) { return _get_Gen(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Version(IntPtr inTS) { return _get_Version(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void set_Version(IntPtr inTS, int inVers) { _set_Version(inTS, inVers); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_AdbeExtLevel(IntPtr inTS, ref int outBaseVers, ref int outExtLevel) { return _get_AdbeExtLevel(inTS, ref outBaseVers, ref outExtLevel); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void set_AdbeExtLevel(IntPtr inTS, int inBaseVers, int inExtLevel) { _set_AdbeExtLevel(inTS, inBaseVers, inExtLevel); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Alive(IntPtr inTS) { return _get_Alive(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Type(IntPtr inTS) { return _get_Type(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Hash(IntPtr inTS) { return _get_Hash(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_Atom(IntPtr inTS) { return _get_Atom(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void set_Atom(IntPtr inTS, IntPtr inAtom) { _set_Atom(inTS, inAtom); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_PropInt32(IntPtr inTS, int inType, int inIndex) { return _get_PropInt32(inTS, inType, inIndex); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void set_PropInt32(IntPtr inTS, int inType, int inIndex, int inVal) { _set_PropInt32(inTS, inType, inIndex, inVal); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string get_PropString(IntPtr inTS, int inType, int inIndex) { return _get_PropString(inTS, inType, inIndex); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void set_PropString(IntPtr inTS, int inType, int inIndex, string inVal) { _set_PropString(inTS, inType, inIndex, inVal); }

		/// <summary>
		/// The out pointer and length go straight back to the caller; nothing is copied or released
		/// in between.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void get_PropData(IntPtr inTS, int inType, int inIndex, out IntPtr outData, out int outLen) { _get_PropData(inTS, inType, inIndex, out outData, out outLen); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void set_PropData(IntPtr inTS, int inType, int inIndex, byte[] inData, int inLen) { _set_PropData(inTS, inType, inIndex, inData, inLen); }

		/// <summary>
		/// This overload is chosen when the data already lives in unmanaged memory, avoiding the
		/// pinning or copying of a managed array.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void set_PropData(IntPtr inTS, int inType, int inIndex, IntPtr inData, int inLen) { _set_PropData(inTS, inType, inIndex, inData, inLen); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string InvokeMethod(IntPtr inTS, int inType, int inIndex, int inFlags, string inParams) { return _InvokeMethod(inTS, inType, inIndex, inFlags, inParams); }

		/// <summary>
		/// Takes a native data pointer; it is passed through as given, with no null check.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void FreeData(IntPtr inData) { _FreeData(inData); }

		/// <summary>
		/// While this call is running the native side can report content to the sink, and its
		/// string result is forwarded unchanged.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string EnumeratePageContent(IntPtr inTS, IPageContentSink contentSink, IntPtr render) { return _EnumeratePageContent(inTS, contentSink, render); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool GetStreamRawData(IntPtr inTS, out IntPtr outData, out uint outSize) { return _GetStreamRawData(inTS, out outData, out outSize); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void ClearStreamRawData(IntPtr inTS) { _ClearStreamRawData(inTS); }

		/// <summary>
		/// Creates a native pipe map; DeleteColorPipeMap takes the same object handle together with
		/// the map pointer.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr NewColorPipeMap(IntPtr inTS) { return _NewColorPipeMap(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void DeleteColorPipeMap(IntPtr inTS, IntPtr inPipeMap) { _DeleteColorPipeMap(inTS, inPipeMap); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr GetColorPipe(IntPtr inTS,
			IntPtr inPipeMap, int inFlags, int inRenderingIntent, IntPtr inSrcColorSpace, IntPtr inDestColorSpace
		) { return _GetColorPipe(inTS, inPipeMap, inFlags, inRenderingIntent, inSrcColorSpace, inDestColorSpace); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int ConvertColor(IntPtr inTS,
			IntPtr inPipe, double[] inColor, int inComps, double[] outColor, int inSize
		) { return _ConvertColor(inTS, inPipe, inColor, inComps, outColor, inSize); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void GetFontInfo(IntPtr inTS,
			IntPtr inFontObj, IntPtr inFontAtom, int inFlags,
			out int outFlags, out int outWeight, [MarshalAs(UnmanagedType.BStr)] out string outName
		) { _GetFontInfo(inTS, inFontObj, inFontAtom, inFlags, out outFlags, out outWeight, out outName); }

		/// <summary>
		/// Creates a native font decoder that ToFontChar and GetGlyph accept as inFontDecoder, and
		/// DeleteFontDecoder takes back with its object handle.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr NewFontDecoder(IntPtr inTS) { return _NewFontDecoder(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void DeleteFontDecoder(IntPtr inTS, IntPtr inFontDecoder) { _DeleteFontDecoder(inTS, inFontDecoder); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void ToFontChar(IntPtr inTS, IntPtr inFontDecoder, byte[] inFontName, IntPtr inFontObj, IntPtr inFontAtom, string inText, int inLen, out IntPtr outFontText, out int outLen) { 
			_ToFontChar(inTS, inFontDecoder, inFontName, inFontObj, inFontAtom, inText, inLen, out outFontText, out outLen);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int GetGlyph(IntPtr inTS,
			IntPtr inFontDecoder, byte[] inFontName, IntPtr inFontObj, IntPtr inFontAtom, uint inFontCh,
			out char outCh, out string outStr, out bool outIsSpace, out IntPtr outPath
		) { return _GetGlyph(inTS, inFontDecoder, inFontName, inFontObj, inFontAtom, inFontCh, out outCh, out outStr, out outIsSpace, out outPath); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_MediaBox(IntPtr inTS, IntPtr rect) { return _get_MediaBox(inTS, rect); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_CropBox(IntPtr inTS, IntPtr rect) { return _get_CropBox(inTS, rect); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_TrimBox(IntPtr inTS, IntPtr rect) { return _get_TrimBox(inTS, rect); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_ArtBox(IntPtr inTS, IntPtr rect) { return _get_ArtBox(inTS, rect); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_BleedBox(IntPtr inTS, IntPtr rect) { return _get_BleedBox(inTS, rect); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static double get_UserUnit(IntPtr inTS) { return _get_UserUnit(inTS); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr RenderInit(IntPtr inTS) { return _RenderInit(inTS); }

		/// <summary>
		/// Takes the options handle and a separate reference handle, with no object handle in
		/// front, unlike most other calls here.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void RenderDelete(IntPtr inRenOpts, IntPtr inRef) { _RenderDelete(inRenOpts, inRef); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string RenderSave(IntPtr inTS, string path, IntPtr inRenOpts) { return _RenderSave(inTS, path, inRenOpts); }

		/// <summary>
		/// All three out values are passed through untouched, so any reading of outData must use
		/// outLen as its byte count.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string RenderData(IntPtr inTS, string path, IntPtr inRenOpts, out int outLen, out IntPtr outData, out IntPtr outRef) { return _RenderData(inTS, path, inRenOpts, out outLen, out outData, out outRef); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string GetRenderBitmapInfo(IntPtr inTS, IntPtr inRenOpts, out int inPixelFormat, out int inWidth, out int inHeight) { return _GetRenderBitmapInfo(inTS, inRenOpts, out inPixelFormat, out inWidth, out inHeight); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string RenderBitmap(IntPtr inTS, string path, IntPtr inRenOpts, int inPixelFormat, int inWidth, int inHeight, int inStride, IntPtr inScan) { return _RenderBitmap(inTS, path, inRenOpts, inPixelFormat, inWidth, inHeight, inStride, inScan); }

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void get_Vertical(IntPtr inTS, out int vertical) { _get_Vertical(inTS, out vertical); }

		/// <summary>
		/// The return value is marshalled as a single byte (U1), not the 4-byte BOOL that the bool
		/// returns of the extern declarations use, so native code calling through this delegate
		/// must expect a 1-byte result.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public delegate bool CallWithPageContentDelegate(IPageContentSink contentSink, int index, IntPtr data, int length);

		/// <summary>
		/// Matches CallWithPageContentDelegate in signature; it turns one page content notification
		/// into a message object, decodes it and runs it against the sink, returning true only when
		/// decoding succeeds and the message's Do returns true.
		/// </summary>
		public static bool CallWithPageContent(IPageContentSink contentSink, int index, IntPtr data, int length)
		{
			// Left unassigned on purpose: every case in the switch either assigns it or returns,
			// which satisfies definite assignment before use.
			Message message;
			// Maps indices 0 to 14 to one message type each; for example index 3 creates an
			// AddPathMessage, which then decodes data and length before being applied to the sink.
			switch (index)
			{
				case 0:
					message = new StartPageMessage();
					break;
				case 1:
					message = new EndPageMessage();
					break;
				case 2:
					message = new AddTextMessage();
					break;
				case 3:
					message = new AddPathMessage();
					break;
				case 4:
					message = new AddBitmapMessage();
					break;
				case 5:
					message = new AddCachedBitmapMessage();
					break;
				case 6:
					message = new AddClipMessage();
					break;
				case 7:
					message = new SaveGSMessage();
					break;
				case 8:
					message = new RestoreGSMessage();
					break;
				case 9:
					message = new SubstituteFontMessage();
					break;
				case 10:
					message = new PaintShadeMessage();
					break;
				case 11:
					message = new RefreshColorMessage();
					break;
				case 12:
					message = new PushTransparencyGroupMessage();
					break;
				case 13:
					message = new PopTransparencyGroupMessage();
					break;
				case 14:
					message = new RecycleSoftMaskMessage();
					break;
				// Any index outside 0 to 14, such as -1 or 15, returns false at once without
				// reading data.
				default:
					return false;
			}
			// Decoding and applying happen inside one try, so a failure in either step ends up in
			// the same false result.
			try
			{
				// Decode reads length bytes starting at data, so the pointer must remain valid
				// while this line runs.
				message.Decode(data, length);
				// The result of Do becomes the callback's return value as given.
				return message.Do(contentSink);
			}
			catch (Exception)
			{
				// Every exception is swallowed and turned into false, so none escapes into the
				// native frames that invoke this callback; the cost is that the cause of the
				// failure is discarded.
				return false;
			}
		}
	}
}
