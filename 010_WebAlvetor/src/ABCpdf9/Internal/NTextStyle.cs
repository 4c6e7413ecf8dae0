/*
 * Wraps a native text style handle and exposes its settings as typed properties. Each property
 * reads or writes one native property, identified by an XMethod code at index 0. Calls go through
 * private getters and setters for string, int and double values, which pick the 32-bit or 64-bit
 * native library according to Product.Uses32Bit. Booleans are stored as the ints 0 and 1. New
 * creates a style and calls ManagedInvoke.AddRef, and Delete releases it and then calls
 * ManagedInvoke.DecRef, so each created style should be deleted exactly once.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf9.Objects;
using WebAlvetor.ABCpdf9.Atoms;
using BStr = System.Runtime.InteropServices.UnmanagedType;

namespace WebAlvetor.ABCpdf9.Internal
{
	[StructLayout( LayoutKind.Auto )]
	[SecuritySafeCritical]
	internal struct NTextStyle : INOwnedPtr, INPtr
	{
		/// <summary>
		/// Native handle, where IntPtr.Zero means there is no style. Copies of the struct share
		/// this handle, so calling Delete on one copy affects every other copy.
		/// </summary>
		IntPtr _p;
		/// <summary>
		/// Private, and reached through New, which pairs this AddRef with the DecRef in Delete.
		/// </summary>
		NTextStyle( IntPtr p )
		{
			_p = p;
			ManagedInvoke.AddRef( _p );
		}
		/// <summary>
		/// Wraps an existing pointer without calling ManagedInvoke.AddRef.
		/// </summary>
		internal NTextStyle( bool ownPtr, IntPtr p )
		{
			_p = p;
		}
		public bool IsNull {
			get { return _p == IntPtr.Zero; }
		}
		/// <summary>
		/// Formats the raw handle through Utilities.GetAddressString. Nothing is read from the
		/// native style itself.
		/// </summary>
		public string AddressString {
			get { return Utilities.GetAddressString( _p ); }
		}

		/// <summary>
		/// Equality is pointer identity. Two wrappers are equal when they hold the same native
		/// handle, and two null wrappers are equal to each other.
		/// </summary>
		public override bool Equals( object obj )
		{
			return obj is NTextStyle && this == (NTextStyle)obj;
		}
		public override int GetHashCode() { return _p.GetHashCode(); }
		public static bool operator ==( NTextStyle v0, NTextStyle v1 )
		{
			return v0._p == v1._p;
		}
		public static bool operator !=( NTextStyle v0, NTextStyle v1 )
		{
			return v0._p != v1._p;
		}

		public static NTextStyle New()
		{
			// A zero native result still passes through AddRef and gives a wrapper whose IsNull is
			// true.
			return new NTextStyle( Product.Uses32Bit ? N.New_32( ManagedInvoke.Data ) : N.New_64( ManagedInvoke.Data ) );
		}
		/// <summary>
		/// The native delete runs first, then DecRef. _p keeps its old value, so IsNull stays false
		/// after deletion and this copy must not be used again.
		/// </summary>
		public void Delete()
		{
			if ( Product.Uses32Bit )
				N.Delete_32( _p );
			else
				N.Delete_64( _p );
			ManagedInvoke.DecRef( _p );
		}

		/// <summary>
		/// Every property below maps to one XMethod code at index 0. Nothing is cached, so each
		/// read or write crosses into native code again.
		/// </summary>
		public string String {
			get { return get_PropString( (int)XMethod.String, 0 ); }
			set { set_PropString( (int)XMethod.String, 0, value ); }
		}
		public double Size {
			get { return get_PropDouble( (int)XMethod.Size, 0 ); }
			set { set_PropDouble( (int)XMethod.Size, 0, value ); }
		}
		/// <summary>
		/// Rounds Size by adding 0.5 and truncating, so 11.5 gives 12 and 11.4 gives 11. Truncation
		/// goes toward zero, so a negative size rounds differently: -1.4 gives 0 and -2.0 gives -1.
		/// </summary>
		public int SizeInt {
			get { return (int)( Size + 0.5 ); }
		}
		public double Indent {
			get { return get_PropDouble( (int)XMethod.Indent, 0 ); }
			set { set_PropDouble( (int)XMethod.Indent, 0, value ); }
		}
		public double CharSpacing {
			get { return get_PropDouble( (int)XMethod.CharSpacing, 0 ); }
			set { set_PropDouble( (int)XMethod.CharSpacing, 0, value ); }
		}
		public double WordSpacing {
			get { return get_PropDouble( (int)XMethod.WordSpacing, 0 ); }
			set { set_PropDouble( (int)XMethod.WordSpacing, 0, value ); }
		}
		public double LineSpacing {
			get { return get_PropDouble( (int)XMethod.LineSpacing, 0 ); }
			set { set_PropDouble( (int)XMethod.LineSpacing, 0, value ); }
		}
		public double ParaSpacing {
			get { return get_PropDouble( (int)XMethod.ParaSpacing, 0 ); }
			set { set_PropDouble( (int)XMethod.ParaSpacing, 0, value ); }
		}
		/// <summary>
		/// Ascender is an int property, unlike the double spacing values around it, so it goes
		/// through the Int32 accessors.
		/// </summary>
		public int Ascender {
			get { return get_PropInt32( (int)XMethod.Ascender, 0 ); }
			set { set_PropInt32( (int)XMethod.Ascender, 0, value ); }
		}
		public double Justification {
			get { return get_PropDouble( (int)XMethod.Justification, 0 ); }
			set { set_PropDouble( (int)XMethod.Justification, 0, value ); }
		}
		/// <summary>
		/// Underline, Strike and Strike2 are separate flags, each with its own XMethod code. They
		/// are stored as ints through set_PropBool.
		/// </summary>
		public bool Underline {
			get { return get_PropBool( (int)XMethod.Underline, 0 ); }
			set { set_PropBool( (int)XMethod.Underline, 0, value ); }
		}
		public bool Strike {
			get { return get_PropBool( (int)XMethod.Strike, 0 ); }
			set { set_PropBool( (int)XMethod.Strike, 0, value ); }
		}
		public bool Strike2 {
			get { return get_PropBool( (int)XMethod.Strike2, 0 ); }
			set { set_PropBool( (int)XMethod.Strike2, 0, value ); }
		}
		public double Outline {
			get { return get_PropDouble( (int)XMethod.Outline, 0 ); }
			set { set_PropDouble( (int)XMethod.Outline, 0, value ); }
		}
		public bool Italic {
			get { return get_PropBool( (int)XMethod.Italic, 0 ); }
			set { set_PropBool( (int)XMethod.Italic, 0, value ); }
		}
		public bool Bold {
			get { return get_PropBool( (int)XMethod.Bold, 0 ); }
			set { set_PropBool( (int)XMethod.Bold, 0, value ); }
		}
		public bool PreserveSpace {
			get { return get_PropBool( (int)XMethod.PreserveSpace, 0 ); }
			set { set_PropBool( (int)XMethod.PreserveSpace, 0, value ); }
		}
		/// <summary>
		/// Kerning and CharUsage are plain ints, not bools, so any value, including ones other than
		/// 0 and 1, passes through unchanged.
		/// </summary>
		public int Kerning {
			get { return get_PropInt32( (int)XMethod.Kerning, 0 ); }
			set { set_PropInt32( (int)XMethod.Kerning, 0, value ); }
		}
		public int CharUsage {
			get { return get_PropInt32( (int)XMethod.CharUsage, 0 ); }
			set { set_PropInt32( (int)XMethod.CharUsage, 0, value ); }
		}
		public double LeftMargin {
			get { return get_PropDouble( (int)XMethod.LeftMargin, 0 ); }
			set { set_PropDouble( (int)XMethod.LeftMargin, 0, value ); }
		}
		/// <summary>
		/// Direction and Font are also passed through as raw ints, with no range check on this
		/// side.
		/// </summary>
		public int Direction {
			get { return get_PropInt32( (int)XMethod.Direction, 0 ); }
			set { set_PropInt32( (int)XMethod.Direction, 0, value ); }
		}
		public int Font {
			get { return get_PropInt32( (int)XMethod.Font, 0 ); }
			set { set_PropInt32( (int)XMethod.Font, 0, value ); }
		}
		public double HPos {
			get { return get_PropDouble( (int)XMethod.HPos, 0 ); }
			set { set_PropDouble( (int)XMethod.HPos, 0, value ); }
		}
		public double VPos {
			get { return get_PropDouble( (int)XMethod.VPos, 0 ); }
			set { set_PropDouble( (int)XMethod.VPos, 0, value ); }
		}
		/// <summary>
		/// The native call returns a BSTR. The marshaller copies it into a managed string and frees
		/// the native copy, and a null BSTR comes back as null.
		/// </summary>
		string get_PropString( int prop, int index )
		{
			return Product.Uses32Bit ? N.get_PropString_32( _p, prop, index ) : N.get_PropString_64( _p, prop, index );
		}
		/// <summary>
		/// CharSet.Unicode makes the string travel as a UTF-16 pointer that is only valid for the
		/// duration of the call.
		/// </summary>
		void set_PropString( int prop, int index, string val )
		{
			if ( Product.Uses32Bit )
				N.set_PropString_32( _p, prop, index, val );
			else
				N.set_PropString_64( _p, prop, index, val );
		}
		/// <summary>
		/// Picks the _32 or _64 entry on every call, based on Product.Uses32Bit. The bool accessors
		/// below are built on this method.
		/// </summary>
		int get_PropInt32( int prop, int index )
		{
			return Product.Uses32Bit ? N.get_PropInt32_32( _p, prop, index ) : N.get_PropInt32_64( _p, prop, index );
		}
		void set_PropInt32( int prop, int index, int val )
		{
			if ( Product.Uses32Bit )
				N.set_PropInt32_32( _p, prop, index, val );
			else
				N.set_PropInt32_64( _p, prop, index, val );
		}
		/// <summary>
		/// Any nonzero native value reads as true, so a stored 2 comes back as true. Writes only
		/// ever store 1 or 0.
		/// </summary>
		bool get_PropBool( int prop, int index )
		{
			return get_PropInt32( prop, index ) != 0;
		}
		void set_PropBool( int prop, int index, bool val )
		{
			set_PropInt32( prop, index, val ? 1 : 0 );
		}
		/// <summary>
		/// Double values cross the native boundary as they are, with no conversion or rounding on
		/// this side.
		/// </summary>
		double get_PropDouble( int prop, int index )
		{
			return Product.Uses32Bit ? N.get_PropDouble_32( _p, prop, index ) : N.get_PropDouble_64( _p, prop, index );
		}
		void set_PropDouble( int prop, int index, double val )
		{
			if ( Product.Uses32Bit )
				N.set_PropDouble_32( _p, prop, index, val );
			else
				N.set_PropDouble_64( _p, prop, index, val );
		}
		/// <summary>
		/// Native entry points, where each _32 and _64 pair shares one entry name. P/Invoke loads a
		/// library only on its first call, so the DLL whose bitness is not selected is never
		/// touched. SuppressUnmanagedCodeSecurity skips the runtime security stack walk on these
		/// calls.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		static class N
		{
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NTextStyle_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern IntPtr New_32( IntPtr invoke );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NTextStyle_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern IntPtr New_64( IntPtr invoke );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NTextStyle_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void Delete_32( IntPtr ts );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NTextStyle_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void Delete_64( IntPtr ts );
			/// <summary>
			/// MarshalAs BStr tells the marshaller that the return value is a BSTR, which the
			/// marshaller then owns and frees after copying.
			/// </summary>
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NTextStyle_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			[return: MarshalAs( BStr.BStr )]
			public static extern string get_PropString_32( IntPtr ts, int prop, int index );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NTextStyle_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			[return: MarshalAs( BStr.BStr )]
			public static extern string get_PropString_64( IntPtr ts, int prop, int index );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NTextStyle_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void set_PropString_32( IntPtr ts, int prop, int index, string val );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NTextStyle_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void set_PropString_64( IntPtr ts, int prop, int index, string val );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NTextStyle_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int get_PropInt32_32( IntPtr ts, int prop, int index );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NTextStyle_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern int get_PropInt32_64( IntPtr ts, int prop, int index );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NTextStyle_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void set_PropInt32_32( IntPtr ts, int prop, int index, int val );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NTextStyle_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void set_PropInt32_64( IntPtr ts, int prop, int index, int val );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NTextStyle_get_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern double get_PropDouble_32( IntPtr ts, int prop, int index );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NTextStyle_get_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern double get_PropDouble_64( IntPtr ts, int prop, int index );
			[DllImport( "ABCpdf9-32.dll", EntryPoint = "NTextStyle_set_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void set_PropDouble_32( IntPtr ts, int prop, int index, double val );
			[DllImport( "ABCpdf9-64.dll", EntryPoint = "NTextStyle_set_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
			public static extern void set_PropDouble_64( IntPtr ts, int prop, int index, double val );
		}
	}
}
