/*
 * Wraps one native object pointer and exposes the native library's operations on it as managed
 * members. Each member forwards to one of two P/Invoke declarations in the nested class N, chosen
 * on every call from Product.Uses32Bit, and passes the wrapped pointer _p as the first argument.
 * NewFromString, NewFromTypeCode, Clone and Transcode build wrappers through the constructor that
 * calls ManagedInvoke.AddRef, and Delete calls the native delete and then ManagedInvoke.DecRef.
 * RenderInit yields the NRenderOpts that the render members take. CallExporter matches
 * CallExporterDelegate and turns a numbered message plus a raw data block into one call on an
 * IExporter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using WebAlvetor.ABCpdf10.Exporters;

#pragma warning disable 56500

namespace WebAlvetor.ABCpdf10.Internal {
	/// <summary>
	/// The struct holds nothing but the native pointer, so every copy refers to the same native
	/// object and no copy frees anything by itself. Equality and hashing go by pointer value, so
	/// calling Delete through one copy leaves every other copy still holding the same pointer
	/// value.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	[SecuritySafeCritical]
	internal struct NIndirectObject : INOwnedPtr, INPtr {
		/// <summary>
		/// Each entry point is declared twice with the same EntryPoint name, once against the
		/// 32-bit DLL and once against the 64-bit DLL, and only the one matching Product.Uses32Bit
		/// is ever called by the wrappers below. SuppressUnmanagedCodeSecurity skips the runtime's
		/// unmanaged-code permission stack walk on each call. String arguments go in as
		/// null-terminated UTF-16 (LPWStr); string results come back as BSTRs, which the marshaler
		/// converts to a managed string and then frees.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		static class N {
			/// <summary>
			/// Unlike most entry points, FreeData and the two NewFrom functions take
			/// ManagedInvoke.Data as their first argument instead of an object pointer.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_FreeData", ExactSpelling=true)]
			public static extern void FreeData_32(IntPtr invoke, IntPtr data);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_FreeData", ExactSpelling=true)]
			public static extern void FreeData_64(IntPtr invoke, IntPtr data);
			/// <summary>
			/// Returns a fresh native pointer that the managed NewFromString wraps with the AddRef
			/// constructor.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_NewFromString", ExactSpelling=true)]
			public static extern IntPtr NewFromString_32(IntPtr invoke, [MarshalAs(UnmanagedType.LPWStr)] string val);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_NewFromString", ExactSpelling=true)]
			public static extern IntPtr NewFromString_64(IntPtr invoke, [MarshalAs(UnmanagedType.LPWStr)] string val);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_NewFromTypeCode", ExactSpelling=true)]
			public static extern IntPtr NewFromTypeCode_32(IntPtr invoke, int type);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_NewFromTypeCode", ExactSpelling=true)]
			public static extern IntPtr NewFromTypeCode_64(IntPtr invoke, int type);
			/// <summary>
			/// Takes only the object pointer; the managed Delete pairs it with
			/// ManagedInvoke.DecRef.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Delete", ExactSpelling=true)]
			public static extern void Delete_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Delete", ExactSpelling=true)]
			public static extern void Delete_64(IntPtr thing);
			/// <summary>
			/// The flags argument is always 0 from DataEquals; a result of 0 is read as equal.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Compare", ExactSpelling=true)]
			public static extern Int32 Compare_32(IntPtr thing, IntPtr other, int flags);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Compare", ExactSpelling=true)]
			public static extern Int32 Compare_64(IntPtr thing, IntPtr other, int flags);
			/// <summary>
			/// Returns a bare pointer that NativeSame compares to tell whether two wrappers reach
			/// one underlying object.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_UnwrappedObject", ExactSpelling=true)]
			public static extern IntPtr get_UnwrappedObject_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_UnwrappedObject", ExactSpelling=true)]
			public static extern IntPtr get_UnwrappedObject_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Clone", ExactSpelling=true)]
			public static extern IntPtr Clone_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Clone", ExactSpelling=true)]
			public static extern IntPtr Clone_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Transcode", ExactSpelling=true)]
			public static extern IntPtr Transcode_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Transcode", ExactSpelling=true)]
			public static extern IntPtr Transcode_64(IntPtr thing);

			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_ID", ExactSpelling=true)]
			public static extern int get_ID_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_ID", ExactSpelling=true)]
			public static extern int get_ID_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Gen", ExactSpelling=true)]
			public static extern int get_Gen_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Gen", ExactSpelling=true)]
			public static extern int get_Gen_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Version", ExactSpelling=true)]
			public static extern int get_Version_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Version", ExactSpelling=true)]
			public static extern int get_Version_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_Version", ExactSpelling=true)]
			public static extern void set_Version_32(IntPtr thing, int vers);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_Version", ExactSpelling=true)]
			public static extern void set_Version_64(IntPtr thing, int vers);
			/// <summary>
			/// The bool return uses the default four-byte BOOL marshaling, and both ref ints are
			/// passed in and may be overwritten by the native side.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_AdbeExtLevel", ExactSpelling=true)]
			public static extern bool get_AdbeExtLevel_32(IntPtr thing, ref int outBaseVers, ref int outExtLevel);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_AdbeExtLevel", ExactSpelling=true)]
			public static extern bool get_AdbeExtLevel_64(IntPtr thing, ref int outBaseVers, ref int outExtLevel);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_AdbeExtLevel", ExactSpelling=true)]
			public static extern void set_AdbeExtLevel_32(IntPtr thing, int baseVers, int extLevel);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_AdbeExtLevel", ExactSpelling=true)]
			public static extern void set_AdbeExtLevel_64(IntPtr thing, int baseVers, int extLevel);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Alive", ExactSpelling=true)]
			public static extern int get_Alive_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Alive", ExactSpelling=true)]
			public static extern int get_Alive_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Type", ExactSpelling=true)]
			public static extern int get_Type_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Type", ExactSpelling=true)]
			public static extern int get_Type_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Hash", ExactSpelling=true)]
			public static extern int get_Hash_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Hash", ExactSpelling=true)]
			public static extern int get_Hash_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Atom", ExactSpelling=true)]
			public static extern IntPtr get_Atom_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Atom", ExactSpelling=true)]
			public static extern IntPtr get_Atom_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_Atom", ExactSpelling=true)]
			public static extern void set_Atom_32(IntPtr thing, IntPtr atom);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_Atom", ExactSpelling=true)]
			public static extern void set_Atom_64(IntPtr thign, IntPtr atom);
			/// <summary>
			/// Copies from the second pointer into the first; a result of 0 is read as success by
			/// CopyData.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_CopyData", ExactSpelling=true)]
			public static extern Int32 CopyData_32(IntPtr dest, IntPtr source);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_CopyData", ExactSpelling=true)]
			public static extern Int32 CopyData_64(IntPtr dest, IntPtr source);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetInfo", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetInfo_32(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string type);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetInfo", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetInfo_64(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string type);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_SetInfo", ExactSpelling=true)]
			public static extern void SetInfo_32(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string type, [MarshalAs(UnmanagedType.LPWStr)] string value);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_SetInfo", ExactSpelling=true)]
			public static extern void SetInfo_64(IntPtr thign, [MarshalAs(UnmanagedType.LPWStr)] string type, [MarshalAs(UnmanagedType.LPWStr)] string value);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropInt32", ExactSpelling=true)]
			public static extern Int32 get_PropInt32_32(IntPtr thing, int type, int index);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropInt32", ExactSpelling=true)]
			public static extern Int32 get_PropInt32_64(IntPtr thing, int type, int index);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropInt32", ExactSpelling=true)]
			public static extern void set_PropInt32_32(IntPtr thing, int type, int index, int val);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropInt32", ExactSpelling=true)]
			public static extern void set_PropInt32_64(IntPtr thing, int type, int index, int val);
			/// <summary>
			/// Besides the BSTR result, the delegate and context let the native side push the value
			/// out in chunks; get_PropString passes null and get_PropCompressibleString passes a
			/// writer callback.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropString", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_PropString_32(IntPtr thing, int type, int index, int id, WriteStreamDelegate writeStream, IntPtr writeContext);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropString", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_PropString_64(IntPtr thing, int type, int index, int id, WriteStreamDelegate writeStream, IntPtr writeContext);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropString", ExactSpelling=true)]
			public static extern void set_PropString_32(IntPtr thing, int type, int index, [MarshalAs(UnmanagedType.LPWStr)] string val);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropString", ExactSpelling=true)]
			public static extern void set_PropString_64(IntPtr thing, int type, int index, [MarshalAs(UnmanagedType.LPWStr)] string val);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropData", ExactSpelling=true)]
			public static extern void get_PropData_32(IntPtr thing, int type, int index, int id, out IntPtr outData, out Int32 outLen);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropData", ExactSpelling=true)]
			public static extern void get_PropData_64(IntPtr thing, int type, int index, int id, out IntPtr outData, out Int32 outLen);
			
			/// <summary>
			/// Two overloads share the NThing_set_PropData entry point: this one marshals a managed
			/// byte array for the duration of the call, the IntPtr one below passes an existing
			/// native buffer unchanged.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropData", ExactSpelling=true)]
			public static extern void set_PropData_32(IntPtr thing, int type, int index, Byte[] data, int len);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropData", ExactSpelling=true)]
			public static extern void set_PropData_64(IntPtr thing, int type, int index, Byte[] data, int len);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropData", ExactSpelling=true)]
			public static extern void set_PropData_32(IntPtr thing, int type, int index, IntPtr data, int len);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropData", ExactSpelling=true)]
			public static extern void set_PropData_64(IntPtr thing, int type, int index, IntPtr data, int len);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_InvokeMethod", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string InvokeMethod_32(IntPtr thing, int type, int index, int flags, [MarshalAs(UnmanagedType.LPWStr)] string parameters);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_InvokeMethod", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string InvokeMethod_64(IntPtr thing, int type, int index, int flags, [MarshalAs(UnmanagedType.LPWStr)] string parameters);
			/// <summary>
			/// The IExporter is marshaled under the default rules for interface parameters, and the
			/// render argument is the raw pointer taken from an NRender.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_EnumeratePageContent", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string EnumeratePageContent_32(IntPtr thing, IExporter exporter, IntPtr render, int flags);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_EnumeratePageContent", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string EnumeratePageContent_64(IntPtr thing, IExporter exporter, IntPtr render, int flags);
			/// <summary>
			/// Hands back a raw data pointer and an unsigned 32-bit size through out parameters
			/// plus a bool result.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetStreamRawData", ExactSpelling=true)]
			public static extern bool GetStreamRawData_32(IntPtr thing, out IntPtr outData, out UInt32 outSize);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetStreamRawData", ExactSpelling=true)]
			public static extern bool GetStreamRawData_64(IntPtr thing, out IntPtr outData, out UInt32 outSize);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_ClearStreamRawData", ExactSpelling=true)]
			public static extern void ClearStreamRawData_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_ClearStreamRawData", ExactSpelling=true)]
			public static extern void ClearStreamRawData_64(IntPtr thing);
			/// <summary>
			/// Besides the object pointer, takes a font object pointer and a font atom pointer, and
			/// returns flags, weight and a BSTR name through out parameters.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetFontInfo", ExactSpelling=true)]
			public static extern void GetFontInfo_32(IntPtr thing, IntPtr fontObj, IntPtr fontAtom, int flags, out int outFlags, out int outWeight, [MarshalAs(UnmanagedType.BStr)] out string outName);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetFontInfo", ExactSpelling=true)]
			public static extern void GetFontInfo_64(IntPtr thing, IntPtr fontObj, IntPtr fontAtom, int flags, out int outFlags, out int outWeight, [MarshalAs(UnmanagedType.BStr)] out string outName);
			/// <summary>
			/// The box getters write into the native rectangle behind outRect and return a bool;
			/// the caller supplies that rectangle.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_MediaBox", ExactSpelling=true)]
			public static extern Boolean get_MediaBox_32(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_MediaBox", ExactSpelling=true)]
			public static extern Boolean get_MediaBox_64(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_CropBox", ExactSpelling=true)]
			public static extern Boolean get_CropBox_32(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_CropBox", ExactSpelling=true)]
			public static extern Boolean get_CropBox_64(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_TrimBox", ExactSpelling=true)]
			public static extern Boolean get_TrimBox_32(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_TrimBox", ExactSpelling=true)]
			public static extern Boolean get_TrimBox_64(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_ArtBox", ExactSpelling=true)]
			public static extern Boolean get_ArtBox_32(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_ArtBox", ExactSpelling=true)]
			public static extern Boolean get_ArtBox_64(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_BleedBox", ExactSpelling=true)]
			public static extern Boolean get_BleedBox_32(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_BleedBox", ExactSpelling=true)]
			public static extern Boolean get_BleedBox_64(IntPtr thing, IntPtr outRect);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_UserUnit", ExactSpelling=true)]
			public static extern Double get_UserUnit_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_UserUnit", ExactSpelling=true)]
			public static extern Double get_UserUnit_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderInit", ExactSpelling=true)]
			public static extern IntPtr RenderInit_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderInit", ExactSpelling=true)]
			public static extern IntPtr RenderInit_64(IntPtr thing);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderSave", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderSave_32(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string parameters, IntPtr renderOpts);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderSave", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderSave_64(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string parameters, IntPtr renderOpts);
			/// <summary>
			/// Returns a BSTR plus three outs: a byte length, a data pointer and a pointer the
			/// managed wrapper turns into an NRenderRef.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderData", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderData_32(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string parameters, IntPtr renderOpts, out Int32 outLen, out IntPtr outData, out IntPtr outRef);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderData", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderData_64(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string parameters, IntPtr renderOpts, out Int32 outLen, out IntPtr outData, out IntPtr outRef);
			/// <summary>
			/// Its three outs line up with the pixelFormat, width and height parameters that
			/// RenderBitmap takes.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetRenderBitmapInfo", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetRenderBitmapInfo_32(IntPtr thing, IntPtr renderOpts, out Int32 outPixelFormat, out Int32 outWidth, out Int32 outHeight);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetRenderBitmapInfo", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetRenderBitmapInfo_64(IntPtr thing, IntPtr renderOpts, out Int32 outPixelFormat, out Int32 outWidth, out Int32 outHeight);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderBitmap", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderBitmap_32(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string parameters, IntPtr renderOpts, int pixelFormat, int width, int height, int stride, IntPtr scan);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderBitmap", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderBitmap_64(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string parameters, IntPtr renderOpts, int pixelFormat, int width, int height, int stride, IntPtr scan);

			/// <summary>
			/// The DL entry points work on a separate handle: RenderCaptureDL hands one out through
			/// retDL, the info and bitmap variants take it as inDL, and RenderDisposeDL takes only
			/// that handle.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetRenderBitmapInfoDL", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetRenderBitmapInfoDL_32(IntPtr thing, IntPtr renderOpts, IntPtr inDL, out Int32 outPixelFormat, out Int32 outWidth, out Int32 outHeight);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_GetRenderBitmapInfoDL", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetRenderBitmapInfoDL_64(IntPtr thing, IntPtr renderOpts, IntPtr inDL, out Int32 outPixelFormat, out Int32 outWidth, out Int32 outHeight);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderCaptureDL", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderCaptureDL_32(IntPtr thing, IntPtr renderOpts, out IntPtr retDL);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderCaptureDL", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderCaptureDL_64(IntPtr thing, IntPtr renderOpts, out IntPtr retDL);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderDisposeDL", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderDisposeDL_32(IntPtr inDL);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderDisposeDL", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderDisposeDL_64(IntPtr inDL);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderBitmapFromDL", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderBitmapFromDL_32(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string parameters, IntPtr renderOpts, IntPtr inDL, int pixelFormat, int width, int height, int stride, IntPtr scan);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_RenderBitmapFromDL", ExactSpelling=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderBitmapFromDL_64(IntPtr thing, [MarshalAs(UnmanagedType.LPWStr)] string parameters, IntPtr renderOpts, IntPtr inDL, int pixelFormat, int width, int height, int stride, IntPtr scan);
			[DllImport("ABCpdf10-32.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Vertical", ExactSpelling=true)]
			public static extern Boolean get_Vertical_32(IntPtr thing);
			[DllImport("ABCpdf10-64.dll", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Vertical", ExactSpelling=true)]
			public static extern Boolean get_Vertical_64(IntPtr thing);
		}
		
		/// <summary>
		/// Callback shape for streamed output: a chunk pointer, a 64-bit length and the context
		/// pointer given to the native call, which is IntPtr.Zero everywhere in this struct.
		/// </summary>
		public delegate void WriteStreamDelegate(IntPtr data, Int64 len, IntPtr context);
		/// <summary>
		/// Marshaling the return as U1 makes the bool travel as a single byte instead of the
		/// four-byte BOOL used by the default rules; CallExporter has exactly this signature.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)] public delegate bool CallExporterDelegate(IExporter exporter, int index, IntPtr data, int length);
		/// <summary>
		/// Static because it needs no object pointer, only ManagedInvoke.Data and the block to
		/// free.
		/// </summary>
		public static void FreeData(IntPtr data) {
			if (Product.Uses32Bit) N.FreeData_32(ManagedInvoke.Data, data);
			else N.FreeData_64(ManagedInvoke.Data, data);
		}
		
		/// <summary>
		/// The only state: the native pointer every member passes on; IntPtr.Zero for a
		/// default-constructed value.
		/// </summary>
		IntPtr _p;
		/// <summary>
		/// Used by every factory and by Clone, Transcode, so each wrapper they return has gone
		/// through ManagedInvoke.AddRef.
		/// </summary>
		internal NIndirectObject(IntPtr p) {
			_p = p;
			ManagedInvoke.AddRef(_p);
		}
		
		/// <summary>
		/// Stores the pointer without the ManagedInvoke.AddRef call that the other constructor
		/// makes.
		/// </summary>
		internal NIndirectObject(bool ownPtr, IntPtr p) {
			this._p = p;
		}
		/// <summary>
		/// True for default(NIndirectObject), since _p then stays IntPtr.Zero.
		/// </summary>
		public bool IsNull { get { return _p == IntPtr.Zero; } }
		/// <summary>
		/// Compares against Utilities.MinusOnePtr, a value distinct from both null and a real
		/// pointer.
		/// </summary>
		public bool IsMinusOne { get { return _p == Utilities.MinusOnePtr; } }
		public string AddressString { get { return Utilities.GetAddressString(_p); } }
		/// <summary>
		/// Raw pointer for other wrappers that must pass this object to their own native calls.
		/// </summary>
		internal IntPtr P { get { return _p; } }
		/// <summary>
		/// Any obj that is not a boxed NIndirectObject, null included, gives false; otherwise it
		/// defers to the pointer comparison in ==.
		/// </summary>
		public override bool Equals(object obj) { return obj is NIndirectObject && (NIndirectObject)this == (NIndirectObject)obj; }
		/// <summary>
		/// Hashes the pointer, so it agrees with == and Equals: equal wrappers always share a hash.
		/// </summary>
		public override int GetHashCode() { return _p.GetHashCode(); }
		/// <summary>
		/// Pointer identity only; two different native pointers with identical contents compare
		/// unequal here, unlike DataEquals or NativeSame.
		/// </summary>
		public static bool operator == (NIndirectObject v0, NIndirectObject v1) { return v0._p == v1._p; }
		public static bool operator != (NIndirectObject v0, NIndirectObject v1) { return v0._p != v1._p; }
		/// <summary>
		/// Null cases are settled before any native call: both null gives true, exactly one null
		/// gives false. Only when both are non-null does it compare UnwrappedObject, so wrappers A
		/// and B with different pointers that unwrap to the same address count as the same even
		/// though A == B is false.
		/// </summary>
		public static bool NativeSame(NIndirectObject v0, NIndirectObject v1) { return v0.IsNull ? v1.IsNull : !v1.IsNull && v0.UnwrappedObject == v1.UnwrappedObject; }
		/// <summary>
		/// The string goes to the native side as UTF-16; the returned pointer is wrapped with the
		/// AddRef constructor.
		/// </summary>
		public static NIndirectObject NewFromString(string val) {
			return new NIndirectObject(Product.Uses32Bit
				? N.NewFromString_32(ManagedInvoke.Data, val)
				: N.NewFromString_64(ManagedInvoke.Data, val));
		}
		/// <summary>
		/// The enum is cast to its integer value, which is all the native side receives.
		/// </summary>
		public static NIndirectObject NewFromTypeCode(ObjectType type) {
			return new NIndirectObject(Product.Uses32Bit
				? N.NewFromTypeCode_32(ManagedInvoke.Data, (int)type)
				: N.NewFromTypeCode_64(ManagedInvoke.Data, (int)type));
		}
		/// <summary>
		/// Native delete runs first, then ManagedInvoke.DecRef on the same pointer value; the field
		/// itself is not cleared, so this copy still reports IsNull as false afterwards.
		/// </summary>
		public void Delete() {
			if (Product.Uses32Bit) N.Delete_32(_p);
			else N.Delete_64(_p);
			ManagedInvoke.DecRef(_p);
		}
		/// <summary>
		/// Asks the native side to compare contents with flags 0; only a result of exactly 0 means
		/// equal, so any nonzero result of either sign gives false.
		/// </summary>
		public bool DataEquals(NIndirectObject other) {
			int rv = Product.Uses32Bit
				? N.Compare_32(_p, other._p, 0)
				: N.Compare_64(_p, other._p, 0);
			return rv==0;
		}
		/// <summary>
		/// Returned as a bare IntPtr with no wrapper and no AddRef, so it is only good for
		/// comparison or for passing straight back to native code.
		/// </summary>
		public IntPtr UnwrappedObject {
			get {
			return Product.Uses32Bit
					? N.get_UnwrappedObject_32(_p)
					: N.get_UnwrappedObject_64(_p);
			}
		}
		/// <summary>
		/// Returns a separate wrapper built with AddRef; its pointer normally differs from this
		/// one, so == fails even though DataEquals may succeed.
		/// </summary>
		public NIndirectObject Clone() {
			return new NIndirectObject(Product.Uses32Bit
				? N.Clone_32(_p)
				: N.Clone_64(_p));
		}
		/// <summary>
		/// Wrapped exactly like Clone: the native result goes through the AddRef constructor.
		/// </summary>
		public NIndirectObject Transcode() {
			return new NIndirectObject(Product.Uses32Bit
				? N.Transcode_32(_p)
				: N.Transcode_64(_p));
		}
		/// <summary>
		/// ID, Gen and the other getters below read straight from the native object on each access;
		/// nothing is cached in the struct.
		/// </summary>
		public int ID {
			get {
				return Product.Uses32Bit
					? N.get_ID_32(_p)
					: N.get_ID_64(_p);
			}
		}
		public int Gen {
			get {
				return Product.Uses32Bit
					? N.get_Gen_32(_p)
					: N.get_Gen_64(_p);
			}
		}
		/// <summary>
		/// The setter writes through immediately, so a later get reflects whatever the native side
		/// stored.
		/// </summary>
		public int Version {
			get {
				return Product.Uses32Bit
					? N.get_Version_32(_p)
					: N.get_Version_64(_p);
			}
			set {
				if (Product.Uses32Bit) N.set_Version_32(_p, value);
				else N.set_Version_64(_p, value);
			}
		}
		/// <summary>
		/// Both ref arguments carry the caller's values in and may come back overwritten; the bool
		/// result comes straight from the native call.
		/// </summary>
		public bool get_AdbeExtLevel(ref int outBaseVers, ref int outExtLevel) {
			return Product.Uses32Bit
					? N.get_AdbeExtLevel_32(_p, ref outBaseVers, ref outExtLevel)
					: N.get_AdbeExtLevel_64(_p, ref outBaseVers, ref outExtLevel);
		}
		/// <summary>
		/// Sends the base version and extension level together in one call.
		/// </summary>
		public void set_AdbeExtLevel(int baseVers, int extLevel) {
			if (Product.Uses32Bit) N.set_AdbeExtLevel_32(_p, baseVers, extLevel);
			else N.set_AdbeExtLevel_64(_p, baseVers, extLevel);
		}
		public int Alive {
			get {
				return Product.Uses32Bit
					? N.get_Alive_32(_p)
					: N.get_Alive_64(_p);
			}
		}
		/// <summary>
		/// Casts the native integer to ObjectType without checking that it names a defined member,
		/// which C# allows for any int.
		/// </summary>
		public ObjectType Type {
			get {
				return (ObjectType)(Product.Uses32Bit
					? N.get_Type_32(_p)
					: N.get_Type_64(_p));
			}
		}
		/// <summary>
		/// Distinct from GetHashCode: this is the native object's own hash, while GetHashCode
		/// hashes the pointer.
		/// </summary>
		public int Hash {
			get {
				return Product.Uses32Bit
					? N.get_Hash_32(_p)
					: N.get_Hash_64(_p);
			}
		}
		/// <summary>
		/// Wraps the returned atom pointer in a new NAtom on each call.
		/// </summary>
		public NAtom get_Atom() {
			return new NAtom(Product.Uses32Bit
				? N.get_Atom_32(_p)
				: N.get_Atom_64(_p));
		}
		/// <summary>
		/// Only atom.P crosses to the native side.
		/// </summary>
		public void set_Atom(NAtom atom) {
			if (Product.Uses32Bit) N.set_Atom_32(_p, atom.P);
			else N.set_Atom_64(_p, atom.P);
		}
		/// <summary>
		/// Direction is source into this object; true only when the native call returns 0.
		/// </summary>
		public bool CopyData(NIndirectObject source) {
			return Product.Uses32Bit
				? N.CopyData_32(_p, source._p)==0
				: N.CopyData_64(_p, source._p)==0;
		}
		/// <summary>
		/// The key string selects which piece of information the native side returns as a BSTR.
		/// </summary>
		public string GetInfo(string type) {
			return Product.Uses32Bit
				? N.GetInfo_32(_p, type)
				: N.GetInfo_64(_p, type);
		}
		public void SetInfo(string type, string value) {
			if (Product.Uses32Bit) N.SetInfo_32(_p, type, value);
			else N.SetInfo_64(_p, type, value);
		}
		/// <summary>
		/// The type and index pair select the property; the same pair addresses it in the setter
		/// and in the bool helpers below.
		/// </summary>
		public int get_PropInt32(int type, int index) {
			return Product.Uses32Bit
				? N.get_PropInt32_32(_p, type, index)
				: N.get_PropInt32_64(_p, type, index);
		}
		public void set_PropInt32(int type, int index, int val) {
			if (Product.Uses32Bit) N.set_PropInt32_32(_p, type, index, val);
			else N.set_PropInt32_64(_p, type, index, val);
		}
		/// <summary>
		/// Any nonzero integer reads as true, so a stored 2 gives true and only 0 gives false.
		/// </summary>
		public bool get_PropBool(int type, int index) {
			return get_PropInt32(type, index)!=0;
		}
		/// <summary>
		/// Always stores 1 for true and 0 for false.
		/// </summary>
		public void set_PropBool(int type, int index, bool val) {
			set_PropInt32(type, index, val ? 1 : 0);
		}
		/// <summary>
		/// Passes id 0 and no callback, so the value comes back only as the returned BSTR.
		/// </summary>
		public string get_PropString(int type, int index) {
			return Product.Uses32Bit
				? N.get_PropString_32(_p, type, index, 0, null, IntPtr.Zero)
				: N.get_PropString_64(_p, type, index, 0, null, IntPtr.Zero);
		}
		/// <summary>
		/// Streams the property through a writer instead of returning it as one string; compressLen
		/// goes to the writer's constructor and id to the native call. The native string result is
		/// ignored here, and the using block disposes the writer only after the result has been
		/// built.
		/// </summary>
		public CompressibleString get_PropCompressibleString(int type, int index, int id, int compressLen) {
			using (CompressibleString.Writer wh = new CompressibleString.Writer(compressLen)) {
				// The delegate is created inline; the marshaler keeps it alive for the duration of
				// the call, which is the only time the native side may invoke it here.
				if (Product.Uses32Bit) N.get_PropString_32(_p, type, index, id, new WriteStreamDelegate(wh.Write), IntPtr.Zero);
				else N.get_PropString_64(_p, type, index, id, new WriteStreamDelegate(wh.Write), IntPtr.Zero);
				// Flush comes before NewCompressibleString so that data still held in the writer
				// is part of the returned value.
				wh.Flush();
				return wh.NewCompressibleString();
			}
		}
		public void set_PropString(int type, int index, string val) {
			if (Product.Uses32Bit) N.set_PropString_32(_p, type, index, val);
			else N.set_PropString_64(_p, type, index, val);
		}
		/// <summary>
		/// Returns the raw pointer and length as the native side gives them; nothing here copies or
		/// frees that memory.
		/// </summary>
		public void get_PropData(int type, int index, out IntPtr outData, out int outLen) {
			if (Product.Uses32Bit) N.get_PropData_32(_p, type, index, 0, out outData, out outLen);
			else N.get_PropData_64(_p, type, index, 0, out outData, out outLen);
		}
		/// <summary>
		/// len is passed as given and is not taken from data.Length.
		/// </summary>
		public void set_PropData(int type, int index, Byte[] data, int len) {
			if (Product.Uses32Bit) N.set_PropData_32(_p, type, index, data, len);
			else N.set_PropData_64(_p, type, index, data, len);
		}
		/// <summary>
		/// Passes a caller-owned native buffer; the caller keeps ownership of it.
		/// </summary>
		public void set_PropData(int type, int index, IntPtr data, int len) {
			if (Product.Uses32Bit) N.set_PropData_32(_p, type, index, data, len);
			else N.set_PropData_64(_p, type, index, data, len);
		}
		/// <summary>
		/// type, index and flags pick the method and parameters carries its arguments as one
		/// string; the result comes back as a BSTR.
		/// </summary>
		public string InvokeMethod(int type, int index, int flags, string parameters) {
			return Product.Uses32Bit
				? N.InvokeMethod_32(_p, type, index, flags, parameters)
				: N.InvokeMethod_64(_p, type, index, flags, parameters);
		}
		/// <summary>
		/// Hands the exporter and the render pointer to the native enumeration and returns its
		/// string result.
		/// </summary>
		public string EnumeratePageContent(IExporter exporter, NRender render, int flags) {
			return Product.Uses32Bit
				? N.EnumeratePageContent_32(_p, exporter, render.P, flags)
				: N.EnumeratePageContent_64(_p, exporter, render.P, flags);
		}
		/// <summary>
		/// Both outs are raw native values; the bool says whether the call produced data, and the
		/// buffer is neither copied nor freed here.
		/// </summary>
		public bool GetStreamRawData(out IntPtr outData, out UInt32 outSize) {
			return Product.Uses32Bit
				? N.GetStreamRawData_32(_p, out outData, out outSize)
				: N.GetStreamRawData_64(_p, out outData, out outSize);
		}
		/// <summary>
		/// A single native call on this object with no result.
		/// </summary>
		public void ClearStreamRawData() {
			if (Product.Uses32Bit) N.ClearStreamRawData_32(_p);
			else N.ClearStreamRawData_64(_p);
		}
		/// <summary>
		/// Combines this object, a font object pointer and a font atom pointer; all three results
		/// come back through out parameters.
		/// </summary>
		public void GetFontInfo(NIndirectObject fontObj, NAtom fontAtom, int flags, out int outFlags, out int outWeight, out string outName) {
			if (Product.Uses32Bit) N.GetFontInfo_32(_p, fontObj._p, fontAtom.P, flags, out outFlags, out outWeight, out outName);
			else N.GetFontInfo_64(_p, fontObj._p, fontAtom.P, flags, out outFlags, out outWeight, out outName);
		}
		/// <summary>
		/// Only outRect.P is passed, so the caller must supply an already allocated NRect that the
		/// native side fills; the same holds for the other box getters.
		/// </summary>
		public bool get_MediaBox(NRect outRect) {
			return Product.Uses32Bit
				? N.get_MediaBox_32(_p, outRect.P)
				: N.get_MediaBox_64(_p, outRect.P);
		}
		public bool get_CropBox(NRect outRect) {
			return Product.Uses32Bit
				? N.get_CropBox_32(_p, outRect.P)
				: N.get_CropBox_64(_p, outRect.P);
		}
		public bool get_TrimBox(NRect outRect) {
			return Product.Uses32Bit
				? N.get_TrimBox_32(_p, outRect.P)
				: N.get_TrimBox_64(_p, outRect.P);
		}
		public bool get_ArtBox(NRect outRect) {
			return Product.Uses32Bit
				? N.get_ArtBox_32(_p, outRect.P)
				: N.get_ArtBox_64(_p, outRect.P);
		}
		public bool get_BleedBox(NRect outRect) {
			return Product.Uses32Bit
				? N.get_BleedBox_32(_p, outRect.P)
				: N.get_BleedBox_64(_p, outRect.P);
		}
		/// <summary>
		/// Read fresh on each access as a double.
		/// </summary>
		public double UserUnit {
			get {
				return Product.Uses32Bit
					? N.get_UserUnit_32(_p)
					: N.get_UserUnit_64(_p);
			}
		}
		/// <summary>
		/// Wraps the pointer returned by native RenderInit in an NRenderOpts for the render calls
		/// that follow.
		/// </summary>
		public NRenderOpts RenderInit() {
			return new NRenderOpts(Product.Uses32Bit
				? N.RenderInit_32(_p)
				: N.RenderInit_64(_p));
		}
		/// <summary>
		/// parameters and the options pointer go to native RenderSave; its string result is
		/// returned unchanged.
		/// </summary>
		public string RenderSave(string parameters, NRenderOpts renderOpts) {
			return Product.Uses32Bit
				? N.RenderSave_32(_p, parameters, renderOpts.P)
				: N.RenderSave_64(_p, parameters, renderOpts.P);
		}
		/// <summary>
		/// The native call needs an IntPtr out slot, so the reference handle lands in the local
		/// label first and is wrapped in NRenderRef only after the call returns.
		/// </summary>
		public string RenderData(string parameters, NRenderOpts renderOpts, out int outLen, out IntPtr outData, out NRenderRef outRef) {
			IntPtr label = IntPtr.Zero;
			var rv = Product.Uses32Bit
				? N.RenderData_32(_p, parameters, renderOpts.P, out outLen, out outData, out label)
				: N.RenderData_64(_p, parameters, renderOpts.P, out outLen, out outData, out label);
			outRef = new NRenderRef(label);
			return rv;
		}
		/// <summary>
		/// Fills in the pixel format, width and height; these match the arguments RenderBitmap
		/// expects.
		/// </summary>
		public string GetRenderBitmapInfo(NRenderOpts renderOpts, out int outPixelFormat, out int outWidth, out int outHeight) {
			return Product.Uses32Bit
				? N.GetRenderBitmapInfo_32(_p, renderOpts.P, out outPixelFormat, out outWidth, out outHeight)
				: N.GetRenderBitmapInfo_64(_p, renderOpts.P, out outPixelFormat, out outWidth, out outHeight);
		}
		/// <summary>
		/// stride and scan describe a pixel buffer owned by the caller, which the native side
		/// renders into; nothing here allocates or checks that buffer.
		/// </summary>
		public string RenderBitmap(string parameters, NRenderOpts renderOpts, int pixelFormat, int width, int height, int stride, IntPtr scan) {
			return Product.Uses32Bit
				? N.RenderBitmap_32(_p, parameters, renderOpts.P, pixelFormat, width, height, stride, scan)
				: N.RenderBitmap_64(_p, parameters, renderOpts.P, pixelFormat, width, height, stride, scan);
		}
		/// <summary>
		/// Read fresh on each access; the bool uses the default four-byte BOOL marshaling.
		/// </summary>
		public bool Vertical {
			get {
				return Product.Uses32Bit
					? N.get_Vertical_32(_p)
					: N.get_Vertical_64(_p);
			}
		}
		/// <summary>
		/// Routes a numbered message to one handler on Message, which is built from the raw data
		/// pointer and length before the try, so an exception from that constructor still reaches
		/// the caller.
		/// </summary>
		public static bool CallExporter(IExporter exporter, int index, IntPtr data, int length) {
			var message = new Message(data, length);
			try {
				// Index -1 goes to Initialize and 0 to 14 to the handlers below in order; for
				// example, index 3 calls AddPath and its bool result is returned unchanged.
				switch (index) {
					case -1: return message.Initialize(exporter);
					case 0: return message.StartPage(exporter);
					case 1: return message.EndPage(exporter);
					case 2: return message.AddText(exporter);
					case 3: return message.AddPath(exporter);
					case 4: return message.AddBitmap(exporter);
					case 5: return message.AddCachedBitmap(exporter);
					case 6: return message.AddClip(exporter);
					case 7: return message.SaveGraphicsState(exporter);
					case 8: return message.RestoreGraphicsState(exporter);
					case 9: return message.SetCurrentFont(exporter);
					case 10: return message.PaintShade(exporter);
					case 11: return message.SetCurrentColor(exporter);
					case 12: return message.PushTransparencyGroup(exporter);
					case 13: return message.PopTransparencyGroup(exporter);
					case 14: return message.RecycleSoftMask(exporter);
				}
			}
			catch (Exception) {
			}
			// Reached for any index outside -1 to 14, such as 15 or -2, and after a caught
			// exception; both return false.
			return false;
		}
	}
}
