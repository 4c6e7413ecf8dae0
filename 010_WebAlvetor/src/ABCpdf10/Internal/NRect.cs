/*
 * Wraps a native rectangle object held behind an IntPtr and exposes its coordinates, string form
 * and geometric operations as managed members. Each of those members forwards to a P/Invoke
 * export. Each forwarding member checks Product.Uses32Bit on every call and picks the 32-bit or
 * 64-bit library, so both libraries must export the same entry points. New and Clone create a
 * native object and register it with ManagedInvoke.AddRef, while Delete frees it and calls DecRef,
 * so each created rectangle needs one Delete. The nested D struct borrows the pointer of an
 * existing NRect without taking a reference, and reaches a separate set of NDRect_ exports through
 * ND.
 */
#region Using

using System;
using System.Security;
using System.Runtime.InteropServices;

#endregion

namespace WebAlvetor.ABCpdf10.Internal {
	/// <summary>
	/// Value type that holds only the native pointer, so copying an NRect copies the handle and not
	/// the rectangle. All copies address one native object, and a change made through one is seen
	/// through the others. Auto layout keeps the struct from being marshaled by value, so native
	/// calls receive only _p. SecuritySafeCritical lets transparent code call the members that
	/// reach unmanaged code.
	/// </summary>
	[SecuritySafeCritical]
	[StructLayout(LayoutKind.Auto)]
	internal struct NRect : INOwnedPtr, INPtr {
		/// <summary>
		/// The native object's address. It is IntPtr.Zero in default(NRect), which IsNull reports.
		/// No member resets it after Delete, so a deleted NRect still reports not null.
		/// </summary>
		IntPtr _p;

		/// <summary>
		/// Called by New and Clone only. It stores the freshly created pointer and registers it
		/// with ManagedInvoke.AddRef, and the DecRef in Delete balances that reference. Because the
		/// constructor is private, counted instances come only from those two factories.
		/// </summary>
		NRect (IntPtr p) {
			_p = p;
			ManagedInvoke.AddRef(_p);
		}

    /// <summary>
    /// Wraps a pointer obtained elsewhere and stores it as it is. Unlike the private constructor it
    /// does not call ManagedInvoke.AddRef, so building an NRect through here takes no reference of
    /// its own.
    /// </summary>
    internal NRect (Boolean ownPtr, IntPtr p) {
      _p = p;
    }
		/// <summary>
		/// True only for the zero pointer, as in default(NRect). The native side is not consulted,
		/// so it cannot tell whether a non-zero pointer has already been deleted.
		/// </summary>
		public Boolean IsNull {
			get { return _p == IntPtr.Zero; }
			}
		/// <summary>
		/// Formats the raw pointer through Utilities.GetAddressString. It reads only the address
		/// held here and makes no native rectangle call.
		/// </summary>
		public String AddressString {
			get { return Utilities.GetAddressString(_p); }
			}
		/// <summary>
		/// Raw pointer for internal code that passes this rectangle to native exports directly.
		/// Reading it copies the address without touching the reference count.
		/// </summary>
		internal IntPtr P {
			get { return _p; }
			}
		/// <summary>
		/// Identity equality: two NRects are equal when they hold the same pointer. Two distinct
		/// native rectangles with equal coordinates compare unequal here. Boxed values of any other
		/// type, NRect.D included, give false. ValueEquals compares contents instead.
		/// </summary>
		public override bool Equals (Object obj) { return obj is NRect && this == (NRect)obj; }
		/// <summary>
		/// Hashes the pointer to match Equals, so equal NRects hash alike. GetValueHash is the
		/// content-based counterpart.
		/// </summary>
		public override int GetHashCode () { return _p.GetHashCode(); }
		
		/// <summary>
		/// Compares pointers only, so default(NRect) == default(NRect) is true because both hold
		/// zero.
		/// </summary>
		public static bool operator == (NRect v0, NRect v1) { return v0._p == v1._p; }
		public static bool operator != (NRect v0, NRect v1) { return v0._p != v1._p; }
		/// <summary>
		/// Holds the P/Invoke declarations. Each export is declared twice, once against the 32-bit
		/// library and once against the 64-bit one, with the same entry point and signature, and
		/// callers choose by Product.Uses32Bit. All use cdecl, Unicode strings, exact entry-point
		/// spelling and SetLastError, so Marshal.GetLastWin32Error can be read after a call.
		/// SuppressUnmanagedCodeSecurity skips the per-call stack walk for unmanaged-code
		/// permission.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		static class N {
			/// <summary>
			/// The first argument is always ManagedInvoke.Data. The second is a source rectangle:
			/// New passes IntPtr.Zero and Clone passes this instance's pointer.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_New", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern IntPtr New_32(IntPtr invoke, IntPtr rect) /*nameof(NRect.New)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_New", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern IntPtr New_64(IntPtr invoke, IntPtr rect) /*nameof(NRect.New)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_Delete", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Delete_32(IntPtr rect) /*nameof(NRect.Delete)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_Delete", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Delete_64(IntPtr rect) /*nameof(NRect.Delete)*/;
			/// <summary>
			/// Takes a flags argument. ValueEquals passes 1 and treats any non-zero result as
			/// equal. Compare passes 0 and returns the result unchanged as an ordering.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_Compare", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern int Compare_32(IntPtr rect, IntPtr other, int flags) /*nameof(NRect.Compare)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_Compare", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern int Compare_64(IntPtr rect, IntPtr other, int flags) /*nameof(NRect.Compare)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_GetValueHash", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern int GetValueHash_32(IntPtr rect) /*nameof(NRect.GetValueHash)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_GetValueHash", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern int GetValueHash_64(IntPtr rect) /*nameof(NRect.GetValueHash)*/;
			/// <summary>
			/// The BStr return attribute makes the marshaler convert the returned BSTR to a managed
			/// string and then free the native BSTR. Each read therefore yields a new managed
			/// string.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_get_String", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] [return: MarshalAs(UnmanagedType.BStr)] public static extern String get_String_32(IntPtr rect) /*nameof(NRect.String)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_get_String", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] [return: MarshalAs(UnmanagedType.BStr)] public static extern String get_String_64(IntPtr rect) /*nameof(NRect.String)*/;
			/// <summary>
			/// With CharSet.Unicode the string argument is marshaled as a UTF-16 pointer that is
			/// valid only for the duration of the call. A null value arrives as a null pointer.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_put_String", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_String_32(IntPtr rect, String val) /*nameof(NRect.String)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_put_String", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_String_64(IntPtr rect, String val) /*nameof(NRect.String)*/;
			/// <summary>
			/// Side and size getters return a double directly. The matching put exports take the
			/// pointer first and the new value second.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_get_Top", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Top_32(IntPtr rect) /*nameof(NRect.Top)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_get_Top", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Top_64(IntPtr rect) /*nameof(NRect.Top)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_put_Top", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Top_32(IntPtr rect, double val) /*nameof(NRect.Top)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_put_Top", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Top_64(IntPtr rect, double val) /*nameof(NRect.Top)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_get_Left", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Left_32(IntPtr rect) /*nameof(NRect.Left)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_get_Left", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Left_64(IntPtr rect) /*nameof(NRect.Left)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_put_Left", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Left_32(IntPtr rect, double val) /*nameof(NRect.Left)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_put_Left", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Left_64(IntPtr rect, double val) /*nameof(NRect.Left)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_get_Bottom", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Bottom_32(IntPtr rect) /*nameof(NRect.Bottom)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_get_Bottom", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Bottom_64(IntPtr rect) /*nameof(NRect.Bottom)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_put_Bottom", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Bottom_32(IntPtr rect, double val) /*nameof(NRect.Bottom)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_put_Bottom", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Bottom_64(IntPtr rect, double val) /*nameof(NRect.Bottom)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_get_Right", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Right_32(IntPtr rect) /*nameof(NRect.Right)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_get_Right", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Right_64(IntPtr rect) /*nameof(NRect.Right)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_put_Right", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Right_32(IntPtr rect, double val) /*nameof(NRect.Right)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_put_Right", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Right_64(IntPtr rect, double val) /*nameof(NRect.Right)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_get_Width", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Width_32(IntPtr rect) /*nameof(NRect.Width)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_get_Width", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Width_64(IntPtr rect) /*nameof(NRect.Width)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_put_Width", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Width_32(IntPtr rect, double val) /*nameof(NRect.Width)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_put_Width", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Width_64(IntPtr rect, double val) /*nameof(NRect.Width)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_get_Height", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Height_32(IntPtr rect) /*nameof(NRect.Height)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_get_Height", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Height_64(IntPtr rect) /*nameof(NRect.Height)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_put_Height", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Height_32(IntPtr rect, double val) /*nameof(NRect.Height)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_put_Height", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Height_64(IntPtr rect, double val) /*nameof(NRect.Height)*/;
			/// <summary>
			/// Four doubles in x1, y1, x2, y2 order, matching the parameters of SetSides on NRect
			/// and D.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_SetSides", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void SetSides_32(IntPtr rect, double x1, double y1, double x2, double y2) /*nameof(NRect.SetSides)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_SetSides", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void SetSides_64(IntPtr rect, double x1, double y1, double x2, double y2) /*nameof(NRect.SetSides)*/;
			/// <summary>
			/// Move, Magnify, Position and Inset all share the shape pointer, x, y.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_Move", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Move_32(IntPtr rect, double x, double y) /*nameof(NRect.Move)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_Move", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Move_64(IntPtr rect, double x, double y) /*nameof(NRect.Move)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_Magnify", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Magnify_32(IntPtr rect, double x, double y) /*nameof(NRect.Magnify)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_Magnify", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Magnify_64(IntPtr rect, double x, double y) /*nameof(NRect.Magnify)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_Position", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Position_32(IntPtr rect, double x, double y) /*nameof(NRect.Position)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_Position", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Position_64(IntPtr rect, double x, double y) /*nameof(NRect.Position)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_Inset", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Inset_32(IntPtr rect, double x, double y) /*nameof(NRect.Inset)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_Inset", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Inset_64(IntPtr rect, double x, double y) /*nameof(NRect.Inset)*/;
			/// <summary>
			/// Pin is an int, unlike the double-valued side and size exports.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_get_Pin", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern int get_Pin_32(IntPtr rect) /*nameof(NRect.Pin)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_get_Pin", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern int get_Pin_64(IntPtr rect) /*nameof(NRect.Pin)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_put_Pin", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Pin_32(IntPtr rect, int val) /*nameof(NRect.Pin)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_put_Pin", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Pin_64(IntPtr rect, int val) /*nameof(NRect.Pin)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_Resize", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Resize_32(IntPtr rect, double w, double h) /*nameof(NRect.Resize)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_Resize", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Resize_64(IntPtr rect, double w, double h) /*nameof(NRect.Resize)*/;
			/// <summary>
			/// Arguments follow the pointer in x, y, w, h order, the same order ResizeAndPosition
			/// uses.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_ResizeAndPosition", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void ResizeAndPosition_32(IntPtr rect, double x, double y, double w, double h) /*nameof(NRect.ResizeAndPosition)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_ResizeAndPosition", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void ResizeAndPosition_64(IntPtr rect, double x, double y, double w, double h) /*nameof(NRect.ResizeAndPosition)*/;
			/// <summary>
			/// Takes two rectangle pointers and returns nothing, so any result stays in the native
			/// objects. NRect.D.Intersect also calls this declaration.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NRect_Intersect", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Intersect_32(IntPtr rect, IntPtr other) /*nameof(NRect.Intersect)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NRect_Intersect", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Intersect_64(IntPtr rect, IntPtr other) /*nameof(NRect.Intersect)*/;
			}
		/// <summary>
		/// Calls the New export with a zero source pointer and wraps the result through the private
		/// constructor, which takes a reference. The caller owns the result and must call Delete
		/// once for the shared pointer, not once per copy.
		/// </summary>
		public static NRect New () {
			return new NRect(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, IntPtr.Zero) : N.New_64(ManagedInvoke.Data, IntPtr.Zero));
			}
		/// <summary>
		/// Passes this rectangle's pointer as the source to the New export and wraps the returned
		/// pointer through the private constructor. The result is counted like New's and needs its
		/// own Delete, separate from this instance's.
		/// </summary>
		public NRect Clone () {
			return new NRect(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, _p) : N.New_64(ManagedInvoke.Data, _p));
			}
		/// <summary>
		/// Calls the native delete first, then ManagedInvoke.DecRef with the same pointer value,
		/// balancing the AddRef taken at construction. _p is left unchanged, so this value and
		/// every copy of it still hold the freed address and must not be used afterwards.
		/// </summary>
		public void Delete () {
			if (Product.Uses32Bit)
				N.Delete_32(_p);
			else
				N.Delete_64(_p);
			// DecRef receives the address only as a value. This struct does not read the native
			// object again after the delete.
			ManagedInvoke.DecRef(_p);
			}
		/// <summary>
		/// Compares this <see cref="NRect" /> to another.
		/// </summary>
		/// <param name="other">The other <see cref="NRect" />.</param>
		/// <returns>Whether this <see cref="NRect" /> equals <paramref name="other" />.</returns>
		public bool ValueEquals(NRect other) { return (Product.Uses32Bit ? N.Compare_32(_p, other._p, 1) : N.Compare_64(_p, other._p, 1)) != 0; }
		/// <summary>
		/// Performs a relative comparison of this <see cref="NRect" /> to another, sorting them by their internal values.
		/// </summary>
		/// <param name="other">The other <see cref="NRect" />.</param>
		/// <returns>Returns zero if the two objects are identical in value. Returns a value less than zero if this <see cref="NRect" /> has a value that is less than <paramref name="other" />. Returns a value greater than zero if this <see cref="NRect" /> has a value that is greather than <paramref name="other" />.</returns>
		public int Compare(NRect other) { return Product.Uses32Bit ? N.Compare_32(_p, other._p, 0) : N.Compare_64(_p, other._p, 0); }
		/// <summary>
		/// Content hash from the native side, the counterpart to ValueEquals. GetHashCode hashes
		/// the pointer instead, so a Dictionary keyed on NRect groups entries by identity, not by
		/// coordinates.
		/// </summary>
		public int GetValueHash() { return Product.Uses32Bit ? N.GetValueHash_32(_p) : N.GetValueHash_64(_p); }
		/// <summary>
		/// Round-trips the rectangle's string form through the native get_String and put_String
		/// exports. Reads allocate a new managed string each time.
		/// </summary>
		public String String {
			get { return Product.Uses32Bit ? N.get_String_32(_p) : N.get_String_64(_p); }
			set { if (Product.Uses32Bit) N.put_String_32(_p, value); else N.put_String_64(_p, value); }
			}
		/// <summary>
		/// Each side and size property is one native call per read and one per write, so reading
		/// several sides issues several calls. A write is seen through every copy of this NRect
		/// because they share the pointer.
		/// </summary>
		public double Top {
			get { return Product.Uses32Bit ? N.get_Top_32(_p) : N.get_Top_64(_p); }
			set { if (Product.Uses32Bit) N.put_Top_32(_p, value); else N.put_Top_64(_p, value); }
			}
		public double Left {
			get { return Product.Uses32Bit ? N.get_Left_32(_p) : N.get_Left_64(_p); }
			set { if (Product.Uses32Bit) N.put_Left_32(_p, value); else N.put_Left_64(_p, value); }
			}
		public double Bottom {
			get { return Product.Uses32Bit ? N.get_Bottom_32(_p) : N.get_Bottom_64(_p); }
			set { if (Product.Uses32Bit) N.put_Bottom_32(_p, value); else N.put_Bottom_64(_p, value); }
			}
		public double Right {
			get { return Product.Uses32Bit ? N.get_Right_32(_p) : N.get_Right_64(_p); }
			set { if (Product.Uses32Bit) N.put_Right_32(_p, value); else N.put_Right_64(_p, value); }
			}
		/// <summary>
		/// Width and Height have their own put exports, so setting one of them is a single native
		/// call rather than a pair of side writes.
		/// </summary>
		public double Width {
			get { return Product.Uses32Bit ? N.get_Width_32(_p) : N.get_Width_64(_p); }
			set { if (Product.Uses32Bit) N.put_Width_32(_p, value); else N.put_Width_64(_p, value); }
			}
		public double Height {
			get { return Product.Uses32Bit ? N.get_Height_32(_p) : N.get_Height_64(_p); }
			set { if (Product.Uses32Bit) N.put_Height_32(_p, value); else N.put_Height_64(_p, value); }
			}
		/// <summary>
		/// Sets all four values in one native call instead of four property writes. NRect has no
		/// GetSides, so reading them back takes the property getters or a D built from this
		/// instance.
		/// </summary>
		public void SetSides (double x1, double y1, double x2, double y2) { if (Product.Uses32Bit) N.SetSides_32(_p, x1, y1, x2, y2); else N.SetSides_64(_p, x1, y1, x2, y2); }
		/// <summary>
		/// Forwards x and y unchanged to the matching export with no managed checks, so NaN,
		/// infinities or negative values reach the native code as given. Magnify, Position and
		/// Inset below follow the same pattern.
		/// </summary>
		public void Move (double x, double y) { if (Product.Uses32Bit) N.Move_32(_p, x, y); else N.Move_64(_p, x, y); }
		public void Magnify (double x, double y) { if (Product.Uses32Bit) N.Magnify_32(_p, x, y); else N.Magnify_64(_p, x, y); }
		public void Position (double x, double y) { if (Product.Uses32Bit) N.Position_32(_p, x, y); else N.Position_64(_p, x, y); }
		public void Inset (double x, double y) { if (Product.Uses32Bit) N.Inset_32(_p, x, y); else N.Inset_64(_p, x, y); }
		/// <summary>
		/// Integer property read and written through the get_Pin and put_Pin exports. D exposes no
		/// Pin, so it has to be read from the owning NRect.
		/// </summary>
		public int Pin {
			get { return Product.Uses32Bit ? N.get_Pin_32(_p) : N.get_Pin_64(_p); }
			set { if (Product.Uses32Bit) N.put_Pin_32(_p, value); else N.put_Pin_64(_p, value); }
			}
		/// <summary>
		/// Forwards width and height. ResizeAndPosition below passes position and size together in
		/// one call.
		/// </summary>
		public void Resize (double w, double h) { if (Product.Uses32Bit) N.Resize_32(_p, w, h); else N.Resize_64(_p, w, h); }
		public void ResizeAndPosition (double x, double y, double w, double h) { if (Product.Uses32Bit) N.ResizeAndPosition_32(_p, x, y, w, h); else N.ResizeAndPosition_64(_p, x, y, w, h); }
		/// <summary>
		/// Static, taking both rectangles as arguments. Since copies share one pointer, any change
		/// the export makes to either native object is seen through every copy of that argument.
		/// </summary>
		public static void Intersect(NRect rect, NRect other) { if (Product.Uses32Bit) N.Intersect_32(rect._p, other._p); else N.Intersect_64(rect._p, other._p); }
		/// <summary>
		/// View over an NRect's native pointer. Its constructor copies the pointer without
		/// ManagedInvoke.AddRef and it has no Delete, so it holds no reference and is usable only
		/// until the NRect it came from is deleted. It calls the NDRect_ exports through ND and
		/// adds GetSides. It lacks Clone, Compare, value hashing and Pin.
		/// </summary>
		[SecuritySafeCritical]
		[StructLayout(LayoutKind.Auto)]
		internal struct D : INPtr {
			/// <summary>
			/// Same address as the source NRect's _p. It is zero when the D is default or built
			/// from a null NRect.
			/// </summary>
			IntPtr _p;
			/// <summary>
			/// Copies the pointer only, so changes made through this D and through the source NRect
			/// reach the same native object.
			/// </summary>
			public D (NRect rect) {
				_p = rect._p;
				}
			/// <summary>
			/// Checks only for the zero pointer, as NRect.IsNull does.
			/// </summary>
			public Boolean IsNull {
				get { return _p == IntPtr.Zero; }
				}
			/// <summary>
			/// Pointer equality among D values. A boxed NRect is not a D, so Equals gives false
			/// when comparing a D with the NRect it was built from, even though both hold the same
			/// address.
			/// </summary>
			public override bool Equals (Object obj) { return obj is NRect.D && this == (NRect.D)obj; }
			/// <summary>
			/// Hashes the pointer, consistent with the pointer comparison in Equals and the
			/// operators.
			/// </summary>
			public override int GetHashCode () { return _p.GetHashCode(); }

			public static bool operator == (NRect.D v0, NRect.D v1) { return v0._p == v1._p; }
			public static bool operator != (NRect.D v0, NRect.D v1) { return v0._p != v1._p; }
			/// <summary>
			/// Uses the NDRect_get_String and NDRect_put_String exports rather than NRect's, with
			/// the same BStr and UTF-16 marshaling.
			/// </summary>
			public String String {
				get { return Product.Uses32Bit ? ND.get_String_32(_p) : ND.get_String_64(_p); }
				set { if (Product.Uses32Bit) ND.put_String_32(_p, value); else ND.put_String_64(_p, value); }
				}
			/// <summary>
			/// Each D property maps to the NDRect_ export of the same name, chosen by
			/// Product.Uses32Bit on every access.
			/// </summary>
			public double Top {
				get { return Product.Uses32Bit ? ND.get_Top_32(_p) : ND.get_Top_64(_p); }
				set { if (Product.Uses32Bit) ND.put_Top_32(_p, value); else ND.put_Top_64(_p, value); }
				}
			public double Left {
				get { return Product.Uses32Bit ? ND.get_Left_32(_p) : ND.get_Left_64(_p); }
				set { if (Product.Uses32Bit) ND.put_Left_32(_p, value); else ND.put_Left_64(_p, value); }
				}
			public double Bottom {
				get { return Product.Uses32Bit ? ND.get_Bottom_32(_p) : ND.get_Bottom_64(_p); }
				set { if (Product.Uses32Bit) ND.put_Bottom_32(_p, value); else ND.put_Bottom_64(_p, value); }
				}
			public double Right {
				get { return Product.Uses32Bit ? ND.get_Right_32(_p) : ND.get_Right_64(_p); }
				set { if (Product.Uses32Bit) ND.put_Right_32(_p, value); else ND.put_Right_64(_p, value); }
				}
			public double Width {
				get { return Product.Uses32Bit ? ND.get_Width_32(_p) : ND.get_Width_64(_p); }
				set { if (Product.Uses32Bit) ND.put_Width_32(_p, value); else ND.put_Width_64(_p, value); }
				}
			public double Height {
				get { return Product.Uses32Bit ? ND.get_Height_32(_p) : ND.get_Height_64(_p); }
				set { if (Product.Uses32Bit) ND.put_Height_32(_p, value); else ND.put_Height_64(_p, value); }
				}
			/// <summary>
			/// The only member that reads all four values in one call. Because the parameters are
			/// ref, C# requires the caller's variables to be assigned before the call. Their values
			/// afterwards are whatever the export leaves in them.
			/// </summary>
			public void GetSides (ref double outX1, ref double outY1, ref double outX2, ref double outY2) { if (Product.Uses32Bit) ND.GetSides_32(_p, ref outX1, ref outY1, ref outX2, ref outY2); else ND.GetSides_64(_p, ref outX1, ref outY1, ref outX2, ref outY2); }
			/// <summary>
			/// Same x1, y1, x2, y2 order as GetSides, so values read with GetSides can be passed
			/// straight back.
			/// </summary>
			public void SetSides (double x1, double y1, double x2, double y2) { if (Product.Uses32Bit) ND.SetSides_32(_p, x1, y1, x2, y2); else ND.SetSides_64(_p, x1, y1, x2, y2); }
			public void Move (double x, double y) { if (Product.Uses32Bit) ND.Move_32(_p, x, y); else ND.Move_64(_p, x, y); }
			public void Magnify (double x, double y) { if (Product.Uses32Bit) ND.Magnify_32(_p, x, y); else ND.Magnify_64(_p, x, y); }
			public void Position (double x, double y) { if (Product.Uses32Bit) ND.Position_32(_p, x, y); else ND.Position_64(_p, x, y); }
			public void Inset (double x, double y) { if (Product.Uses32Bit) ND.Inset_32(_p, x, y); else ND.Inset_64(_p, x, y); }
			public void Resize (double w, double h) { if (Product.Uses32Bit) ND.Resize_32(_p, w, h); else ND.Resize_64(_p, w, h); }
			public void ResizeAndPosition (double x, double y, double w, double h) { if (Product.Uses32Bit) ND.ResizeAndPosition_32(_p, x, y, w, h); else ND.ResizeAndPosition_64(_p, x, y, w, h); }
			/// <summary>
			/// Calls N.Intersect, the same NRect_Intersect export that NRect.Intersect uses,
			/// because ND declares no intersect entry. The two D pointers are passed as they are.
			/// </summary>
			public static void Intersect(NRect.D rect, NRect.D other) { if (Product.Uses32Bit) N.Intersect_32(rect._p, other._p); else N.Intersect_64(rect._p, other._p); }
			}
		/// <summary>
		/// Import declarations for the D view. They mirror N's pairing of 32-bit and 64-bit imports
		/// and its attributes, but bind to NDRect_ entry points and add GetSides.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		static class ND {
			/// <summary>
			/// Same BStr return handling as N's string getter: the marshaler converts the native
			/// string and then frees it.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_get_String", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] [return: MarshalAs(UnmanagedType.BStr)] public static extern String get_String_32(IntPtr rect) /*nameof(NRect.D.String)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_get_String", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] [return: MarshalAs(UnmanagedType.BStr)] public static extern String get_String_64(IntPtr rect) /*nameof(NRect.D.String)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_put_String", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_String_32(IntPtr rect, String val) /*nameof(NRect.D.String)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_put_String", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_String_64(IntPtr rect, String val) /*nameof(NRect.D.String)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_get_Top", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Top_32(IntPtr rect) /*nameof(NRect.D.Top)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_get_Top", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Top_64(IntPtr rect) /*nameof(NRect.D.Top)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_put_Top", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Top_32(IntPtr rect, double val) /*nameof(NRect.D.Top)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_put_Top", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Top_64(IntPtr rect, double val) /*nameof(NRect.D.Top)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_get_Left", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Left_32(IntPtr rect) /*nameof(NRect.D.Left)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_get_Left", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Left_64(IntPtr rect) /*nameof(NRect.D.Left)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_put_Left", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Left_32(IntPtr rect, double val) /*nameof(NRect.D.Left)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_put_Left", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Left_64(IntPtr rect, double val) /*nameof(NRect.D.Left)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_get_Bottom", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Bottom_32(IntPtr rect) /*nameof(NRect.D.Bottom)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_get_Bottom", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Bottom_64(IntPtr rect) /*nameof(NRect.D.Bottom)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_put_Bottom", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Bottom_32(IntPtr rect, double val) /*nameof(NRect.D.Bottom)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_put_Bottom", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Bottom_64(IntPtr rect, double val) /*nameof(NRect.D.Bottom)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_get_Right", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Right_32(IntPtr rect) /*nameof(NRect.D.Right)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_get_Right", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Right_64(IntPtr rect) /*nameof(NRect.D.Right)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_put_Right", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Right_32(IntPtr rect, double val) /*nameof(NRect.D.Right)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_put_Right", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Right_64(IntPtr rect, double val) /*nameof(NRect.D.Right)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_get_Width", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Width_32(IntPtr rect) /*nameof(NRect.D.Width)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_get_Width", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Width_64(IntPtr rect) /*nameof(NRect.D.Width)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_put_Width", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Width_32(IntPtr rect, double val) /*nameof(NRect.D.Width)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_put_Width", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Width_64(IntPtr rect, double val) /*nameof(NRect.D.Width)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_get_Height", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Height_32(IntPtr rect) /*nameof(NRect.D.Height)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_get_Height", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern double get_Height_64(IntPtr rect) /*nameof(NRect.D.Height)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_put_Height", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Height_32(IntPtr rect, double val) /*nameof(NRect.D.Height)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_put_Height", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void put_Height_64(IntPtr rect, double val) /*nameof(NRect.D.Height)*/;
			/// <summary>
			/// The four ref doubles are marshaled as pointers to the caller's variables, so the
			/// export can both read and overwrite them.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_GetSides", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void GetSides_32(IntPtr rect, ref double outX1, ref double outY1, ref double outX2, ref double outY2) /*nameof(NRect.D.GetSides)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_GetSides", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void GetSides_64(IntPtr rect, ref double outX1, ref double outY1, ref double outX2, ref double outY2) /*nameof(NRect.D.GetSides)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_SetSides", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void SetSides_32(IntPtr rect, double x1, double y1, double x2, double y2) /*nameof(NRect.D.SetSides)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_SetSides", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void SetSides_64(IntPtr rect, double x1, double y1, double x2, double y2) /*nameof(NRect.D.SetSides)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_Move", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Move_32(IntPtr rect, double x, double y) /*nameof(NRect.D.Move)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_Move", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Move_64(IntPtr rect, double x, double y) /*nameof(NRect.D.Move)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_Magnify", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Magnify_32(IntPtr rect, double x, double y) /*nameof(NRect.D.Magnify)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_Magnify", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Magnify_64(IntPtr rect, double x, double y) /*nameof(NRect.D.Magnify)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_Position", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Position_32(IntPtr rect, double x, double y) /*nameof(NRect.D.Position)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_Position", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Position_64(IntPtr rect, double x, double y) /*nameof(NRect.D.Position)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_Inset", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Inset_32(IntPtr rect, double x, double y) /*nameof(NRect.D.Inset)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_Inset", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Inset_64(IntPtr rect, double x, double y) /*nameof(NRect.D.Inset)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_Resize", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Resize_32(IntPtr rect, double w, double h) /*nameof(NRect.D.Resize)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_Resize", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void Resize_64(IntPtr rect, double w, double h) /*nameof(NRect.D.Resize)*/;
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NDRect_ResizeAndPosition", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void ResizeAndPosition_32(IntPtr rect, double x, double y, double w, double h) /*nameof(NRect.D.ResizeAndPosition)*/;
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NDRect_ResizeAndPosition", CallingConvention=CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)] public static extern void ResizeAndPosition_64(IntPtr rect, double x, double y, double w, double h) /*nameof(NRect.D.ResizeAndPosition)*/;
			}
		}
	}
