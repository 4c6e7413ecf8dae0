/*
 * Declares the managed entry points into a native PDF library, with one sealed class of static
 * extern methods for each native object type: rectangle, settings, item collection, text style and
 * transform. The handle-based types share one pattern: New returns an opaque IntPtr, every getter,
 * setter and operation takes that IntPtr as its first argument, and Delete releases it, so the
 * caller owns the native object between those two calls. The settings calls take no handle at all.
 * The rectangle, collection, text-style and transform exports use Cdecl with plain names, while
 * the settings exports use StdCall with decorated names. None of these methods has a body, so
 * arguments and results pass through the marshaller with no checks.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace WebAlvetor.ABCpdf4
{
	//
	// INTEROP FOR: NRect
	//
	internal sealed class NRect
	{
		
		/// <summary>
		/// The native library is loaded on the first call to any of these methods, not at startup,
		/// so a missing DLL shows up as DllNotFoundException at that first call. The IntPtr
		/// returned here is the only link to the native rectangle and nothing in managed code frees
		/// it, so it must reach Delete exactly once.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr New();
		
		/// <summary>
		/// Takes the handle from New; after this call the same IntPtr must not be passed to any
		/// other NRect method, because it is a raw pointer the runtime cannot invalidate.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr Delete( IntPtr inRect );
		
		/// <summary>
		/// The BStr return tells the marshaller to build a managed string from the native BSTR and
		/// then free that BSTR, so the caller never frees it; a null BSTR comes back as null.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[return: MarshalAs( UnmanagedType.BStr )]
		public static extern String get_String( IntPtr inRect);
		
		/// <summary>
		/// CharSet.Unicode sends the managed string as a UTF-16 pointer that is valid only for the
		/// duration of this call, so the native side must copy it if it keeps the text.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_String( IntPtr inRect, String inVal);
		
		/// <summary>
		/// A zero IntPtr is not rejected here; it goes straight to the native export, so callers
		/// must only pass handles that New returned and that have not yet been passed to Delete.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_get_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Top( IntPtr inRect);
		
		/// <summary>
		/// Each edge and size has its own setter, so reading values back after a change is the only
		/// way to see how the native object combined them; values cached on the managed side can go
		/// stale.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_put_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Top( IntPtr inRect, Double inVal);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_get_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Left( IntPtr inRect);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_put_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Left( IntPtr inRect, Double inVal);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_get_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Bottom( IntPtr inRect);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_put_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Bottom( IntPtr inRect, Double inVal);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_get_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Right( IntPtr inRect);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_put_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Right( IntPtr inRect, Double inVal);
		
		/// <summary>
		/// Width and Height have getters and setters alongside the four edges, and all are plain
		/// doubles passed by value.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_get_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Width( IntPtr inRect);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_put_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Width( IntPtr inRect, Double inVal);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_get_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Height( IntPtr inRect);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_put_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Height( IntPtr inRect, Double inVal);
		
		/// <summary>
		/// Move, Magnify, Position and Inset all take the handle followed by an X and a Y double,
		/// in that order; because every argument is a Double, swapping X and Y still compiles
		/// without a warning.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_Move", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Move( IntPtr inRect, Double inX, Double inY);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_Magnify", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Magnify( IntPtr inRect, Double inX, Double inY);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_Position", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Position( IntPtr inRect, Double inX, Double inY);
		
		/// <summary>
		/// Inset follows the same handle, X, Y argument order as Move.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_Inset", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Inset( IntPtr inRect, Double inX, Double inY);
		
		/// <summary>
		/// Pin is exchanged as a raw Int32 with no enum mapping on this side, so any integer
		/// reaches the native code unchanged.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_get_Pin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Int32 get_Pin( IntPtr inRect);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_put_Pin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Pin( IntPtr inRect, Int32 inVal);
		
		/// <summary>
		/// The arguments are width then height, which is the reverse of the order an X, Y call
		/// might suggest for a size.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_Resize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Resize( IntPtr inRect, Double inW, Double inH);
		
		/// <summary>
		/// Five positional doubles in the order X, Y, W, H after the handle; a call site that swaps
		/// any two still compiles because all four share one type.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NRect_ResizeAndPosition", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void ResizeAndPosition( IntPtr inRect, Double inX, Double inY, Double inW, Double inH);
	}
	
	//
	// INTEROP FOR: NSettings
	//
	internal sealed class NSettings
	{
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "_NSettings_get_License@0", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall )]
		[return: MarshalAs( UnmanagedType.BStr )]
		public static extern String get_License();
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "_NSettings_put_License@4", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall )]
		public static extern void put_License( String val);
		
		/// <summary>
		/// Boolean is marshalled by default as a 4-byte Win32 BOOL, so any nonzero native value
		/// reads as true.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "_NSettings_get_LogErrors@0", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall )]
		public static extern Boolean get_LogErrors();
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "_NSettings_put_LogErrors@4", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall )]
		public static extern void put_LogErrors( Boolean val);
		
		/// <summary>
		/// Returned as a raw Int32, with no conversion into a version object here.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "_NSettings_get_Version@0", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall )]
		public static extern Int32 get_Version();
		
		/// <summary>
		/// The Int32 result comes back unchecked, so callers must inspect it themselves.
		/// SetLastError makes the runtime save the thread's last error after the call, which
		/// PDFException.Create later reads through Marshal.GetHRForLastWin32Error.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "_NSettings_Register@0", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall )]
		public static extern Int32 Register();
	}
	
	//
	// INTEROP FOR: NSoup
	//
	internal sealed class NSoup
	{
		
		/// <summary>
		/// Creates a native indexed collection whose handle is owned by the caller until it is
		/// passed to Delete.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NSoup_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr New();
		
		/// <summary>
		/// Releases the collection handle from New; any item pointers obtained from get_Item should
		/// not be used after this, since they were read from this collection.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NSoup_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr Delete( IntPtr inTS );
		
		/// <summary>
		/// Indices for get_Item, put_Item and Remove are plain Int32 values, and any bounds check
		/// against this count happens only on the native side.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NSoup_get_Count", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Int32 get_Count( IntPtr inTS);
		
		/// <summary>
		/// Returns a raw pointer to an element, not a handle from New, so it should not be passed
		/// to any Delete method in this file.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NSoup_get_Item", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr get_Item( IntPtr inTS, Int32 inItem);
		
		/// <summary>
		/// Stores a native pointer at an index and returns an Int32 status or position that is not
		/// interpreted on the managed side.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NSoup_put_Item", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Int32 put_Item( IntPtr inTS, Int32 inIndex, IntPtr inThing);
		
		/// <summary>
		/// Returns an Int32 that callers must check themselves, because no exception is raised on
		/// this side.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NSoup_Remove", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Int32 Remove( IntPtr inTS, Int32 inItem);
	}
	
	//
	// INTEROP FOR: NTextStyle
	//
	internal sealed class NTextStyle
	{
		
		/// <summary>
		/// Creates a native text style; like the other handle types, the caller pairs it with
		/// Delete.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr New();
		
		/// <summary>
		/// The style handle must not be used after this call.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr Delete( IntPtr inTS );
		
		/// <summary>
		/// Returns the style as a BSTR that the marshaller converts and frees.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[return: MarshalAs( UnmanagedType.BStr )]
		public static extern String get_String( IntPtr inTS);
		
		/// <summary>
		/// The UTF-16 string pointer is valid only for the duration of this call.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_String( IntPtr inTS, String val);
		
		/// <summary>
		/// Size, Indent and the spacing values are Doubles passed by value in both directions.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Size", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Size( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Size", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Size( IntPtr inTS, Double val);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Indent", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Indent( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Indent", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Indent( IntPtr inTS, Double val);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_CharSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_CharSpacing( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_CharSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_CharSpacing( IntPtr inTS, Double val);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_WordSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_WordSpacing( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_WordSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_WordSpacing( IntPtr inTS, Double val);
		
		/// <summary>
		/// LineSpacing and ParaSpacing are separate native values, so setting one leaves the other
		/// as it was on the managed side.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_LineSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_LineSpacing( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_LineSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_LineSpacing( IntPtr inTS, Double val);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_ParaSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_ParaSpacing( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_ParaSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_ParaSpacing( IntPtr inTS, Double val);
		
		/// <summary>
		/// Justification is a Double rather than an enum or Boolean, so callers pass whatever
		/// number the native side expects.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Justification", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Justification( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Justification", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Justification( IntPtr inTS, Double val);
		
		/// <summary>
		/// Underline, Strike, Strike2, Italic and Bold travel as 4-byte BOOLs, where nonzero reads
		/// back as true.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Underline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Boolean get_Underline( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Underline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Underline( IntPtr inTS, Boolean val);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Strike", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Boolean get_Strike( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Strike", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Strike( IntPtr inTS, Boolean val);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Strike2", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Boolean get_Strike2( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Strike2", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Strike2( IntPtr inTS, Boolean val);
		
		/// <summary>
		/// Outline takes a Double, unlike the Boolean style flags around it, so code that passes
		/// true here will not compile.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Outline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_Outline( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Outline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Outline( IntPtr inTS, Double val);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Italic", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Boolean get_Italic( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Italic", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Italic( IntPtr inTS, Boolean val);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_Bold", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Boolean get_Bold( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_Bold", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_Bold( IntPtr inTS, Boolean val);
		
		/// <summary>
		/// LeftMargin uses the same Double getter and setter pattern as Indent.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_get_LeftMargin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern Double get_LeftMargin( IntPtr inTS);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTextStyle_put_LeftMargin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_LeftMargin( IntPtr inTS, Double val);
	}
	
	//
	// INTEROP FOR: NTransform
	//
	internal sealed class NTransform
	{
		
		/// <summary>
		/// Creates a native transform whose handle the caller owns until Delete.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr New();
		
		/// <summary>
		/// Releases the transform; every later call with this handle would pass a freed pointer to
		/// native code.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern IntPtr Delete( IntPtr inTrans );
		
		/// <summary>
		/// Converts and frees the native BSTR; a null BSTR becomes a null string.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[return: MarshalAs( UnmanagedType.BStr )]
		public static extern String get_String( IntPtr inTrans);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void put_String( IntPtr inTrans, String val);
		
		/// <summary>
		/// Reset and Invert take only the handle and change the native transform in place,
		/// returning nothing to check.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_Reset", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Reset( IntPtr inTrans);
		
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_Invert", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Invert( IntPtr inTrans);
		
		/// <summary>
		/// Offsets are passed as X then Y doubles with no conversion on this side.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_Translate", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Translate( IntPtr inTrans, Double inX, Double inY);
		
		/// <summary>
		/// The angle and the anchor point are passed exactly as given; no conversion between angle
		/// units happens before the native call.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_Rotate", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Rotate( IntPtr inTrans, Double inDegrees, Double inAnchorX, Double inAnchorY);
		
		/// <summary>
		/// The two scale factors come before the anchor coordinates, and all five arguments are
		/// doubles, so a wrong order still compiles.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_Magnify", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Magnify( IntPtr inTrans, Double inScaleX, Double inScaleY, Double inAnchorX, Double inAnchorY);
		
		/// <summary>
		/// Skew follows the same order as Magnify: two skew values, then the anchor X and Y.
		/// </summary>
		[DllImport( "ABCpdfCE4.dll", EntryPoint = "NTransform_Skew", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		public static extern void Skew( IntPtr inTrans, Double inSkewX, Double inSkewY, Double inAnchorX, Double inAnchorY);
	}
}
