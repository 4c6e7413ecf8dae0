/*
 * Wraps a native rectangle object, held only by a pointer, and exposes its sides, size, string
 * form and geometric operations by forwarding each call to an exported function. On every call,
 * each member tests Product.Uses32Bit and picks the import bound to the 32-bit or the 64-bit
 * library; both libraries export the same entry point names. New and Clone make an owning NRect
 * whose pointer is registered through ManagedInvoke.AddRef, and Delete frees the native object and
 * then calls ManagedInvoke.DecRef, so each New or Clone should be matched by one Delete. The
 * nested D struct is a view over the same pointer that uses NDRect_ entry points and never
 * allocates or frees. Equality on both structs is pointer identity; comparing the rectangles'
 * contents goes through the native Compare and GetValueHash.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf9 {
	namespace Internal {
		/// <summary>
		/// LayoutKind.Auto lets the runtime order the fields as it likes; that is harmless here
		/// because only the _p value is ever handed to native code, never the struct itself.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		[SecuritySafeCritical]
		internal struct NRect : INOwnedPtr, INPtr {
			/// <summary>
			/// SuppressUnmanagedCodeSecurity on this class skips the runtime's unmanaged-code
			/// permission check on each call. Every function is imported twice, once from each
			/// library under the same EntryPoint. DllImport binds on first call, so only the
			/// library that matches Product.Uses32Bit is ever loaded.
			/// </summary>
			[SuppressUnmanagedCodeSecurity]
			private static class N {
				/// <summary>
				/// The first argument is ManagedInvoke.Data and the second is a source rectangle
				/// pointer. New passes IntPtr.Zero here and Clone passes _p. SetLastError = true,
				/// used on every import, makes the marshaller save the thread's last error after
				/// the call so Marshal.GetLastWin32Error can read it.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern IntPtr New_32(IntPtr invoke, IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern IntPtr New_64(IntPtr invoke, IntPtr rect);

				/// <summary>
				/// Takes only the pointer; the wrapper's Delete calls this before
				/// ManagedInvoke.DecRef.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Delete_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Delete_64(IntPtr rect);

				/// <summary>
				/// The third argument is a flag: ValueEquals passes 1 and Compare passes 0, and the
				/// returned int is interpreted by those wrappers.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_Compare", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern int Compare_32(IntPtr rect, IntPtr other, int flags);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_Compare", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern int Compare_64(IntPtr rect, IntPtr other, int flags);
				/// <summary>
				/// The hash is computed natively from the rectangle, unlike GetHashCode, which only
				/// hashes the pointer.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_GetValueHash", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern int GetValueHash_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_GetValueHash", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern int GetValueHash_64(IntPtr rect);
				/// <summary>
				/// With a BStr return, the marshaller builds a new managed string from the returned
				/// BSTR and then frees the BSTR, so the caller has nothing to release.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				[return: MarshalAs(UnmanagedType.BStr)]
				public static extern String get_String_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				[return: MarshalAs(UnmanagedType.BStr)]
				public static extern String get_String_64(IntPtr rect);
				/// <summary>
				/// Because of CharSet.Unicode, the managed string is passed as a UTF-16 pointer
				/// that is valid only for the duration of the call.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_String_32(IntPtr rect, String val);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_String_64(IntPtr rect, String val);

				/// <summary>
				/// Each side has its own getter and setter entry point, and every double is passed
				/// by value.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_get_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Top_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_get_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Top_64(IntPtr rect);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_put_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Top_32(IntPtr rect, double val);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_put_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Top_64(IntPtr rect, double val);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_get_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Left_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_get_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Left_64(IntPtr rect);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_put_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Left_32(IntPtr rect, double val);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_put_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Left_64(IntPtr rect, double val);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_get_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Bottom_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_get_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Bottom_64(IntPtr rect);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_put_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Bottom_32(IntPtr rect, double val);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_put_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Bottom_64(IntPtr rect, double val);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_get_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Right_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_get_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Right_64(IntPtr rect);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_put_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Right_32(IntPtr rect, double val);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_put_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Right_64(IntPtr rect, double val);
				/// <summary>
				/// Width and Height have their own entry points apart from the four sides; how
				/// setting one of them moves the sides is decided in native code, not here.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_get_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Width_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_get_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Width_64(IntPtr rect);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_put_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Width_32(IntPtr rect, double val);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_put_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Width_64(IntPtr rect, double val);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_get_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Height_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_get_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern double get_Height_64(IntPtr rect);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_put_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Height_32(IntPtr rect, double val);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_put_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Height_64(IntPtr rect, double val);

				/// <summary>
				/// The four coordinates are passed in the order x1, y1, x2, y2, exactly as the
				/// wrapper receives them.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_SetSides", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void SetSides_32(IntPtr rect, double x1, double y1, double x2, double y2);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_SetSides", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void SetSides_64(IntPtr rect, double x1, double y1, double x2, double y2);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_Move", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Move_32(IntPtr rect, double x, double y);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_Move", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Move_64(IntPtr rect, double x, double y);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_Magnify", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Magnify_32(IntPtr rect, double x, double y);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_Magnify", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Magnify_64(IntPtr rect, double x, double y);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_Position", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Position_32(IntPtr rect, double x, double y);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_Position", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Position_64(IntPtr rect, double x, double y);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_Inset", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Inset_32(IntPtr rect, double x, double y);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_Inset", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Inset_64(IntPtr rect, double x, double y);
				/// <summary>
				/// Pin is exchanged as a plain int; no range check happens on this side, so any
				/// value the caller sets reaches native code.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_get_Pin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern int get_Pin_32(IntPtr rect);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_get_Pin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern int get_Pin_64(IntPtr rect);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_put_Pin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Pin_32(IntPtr rect, int val);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_put_Pin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void put_Pin_64(IntPtr rect, int val);
				/// <summary>
				/// Resize passes only the new width and height, while ResizeAndPosition below
				/// passes position and size together in one call.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_Resize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Resize_32(IntPtr rect, double w, double h);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_Resize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Resize_64(IntPtr rect, double w, double h);
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_ResizeAndPosition", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void ResizeAndPosition_32(IntPtr rect, double x, double y, double w, double h);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_ResizeAndPosition", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void ResizeAndPosition_64(IntPtr rect, double x, double y, double w, double h);
				/// <summary>
				/// Takes two rectangle pointers in order; D.Intersect also calls these two imports.
				/// </summary>
				[DllImport("ABCpdf9-32.dll", EntryPoint = "NRect_Intersect", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Intersect_32(IntPtr rect, IntPtr other);
				[DllImport("ABCpdf9-64.dll", EntryPoint = "NRect_Intersect", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
				public static extern void Intersect_64(IntPtr rect, IntPtr other);
			}

			/// <summary>
			/// The only field. Zero means no native object, which is also what default(NRect)
			/// holds.
			/// </summary>
			private IntPtr _p;
			/// <summary>
			/// Used by New and Clone. AddRef registers the freshly returned pointer with
			/// ManagedInvoke, and Delete's DecRef balances it.
			/// </summary>
			private NRect(IntPtr p) { _p = p; ManagedInvoke.AddRef(_p); }
			/// <summary>
			/// Wraps a pointer obtained elsewhere without calling AddRef, so this wrapper is
			/// outside the AddRef/DecRef pairing done by New and Clone.
			/// </summary>
			internal NRect(bool ownPtr, IntPtr p) { _p = p; }
			/// <summary>
			/// Tests the pointer only. Delete does not reset _p, so IsNull stays false after Delete
			/// and cannot be used to detect a freed rectangle.
			/// </summary>
			public bool IsNull { get { return _p == IntPtr.Zero; } }
			/// <summary>
			/// Formats the pointer through Utilities.GetAddressString without any native call,
			/// which makes it usable in diagnostics even after Delete.
			/// </summary>
			public String AddressString { get { return Utilities.GetAddressString(_p); } }
			/// <summary>
			/// Hands the raw pointer to other internal code; the pointer's lifetime is still
			/// governed by this rectangle's Delete.
			/// </summary>
			internal IntPtr P { get { return _p; } }

			/// <summary>
			/// Returns false for any object that is not a boxed NRect, including a boxed D that
			/// holds the same pointer.
			/// </summary>
			public override bool Equals(object obj) { return obj is NRect && this == (NRect)obj; }
			/// <summary>
			/// Hashing the pointer keeps GetHashCode consistent with ==, because equal pointers
			/// give equal hashes. Two native rectangles with equal coordinates usually hash
			/// differently, so use GetValueHash when hashing by content.
			/// </summary>
			public override int GetHashCode() { return _p.GetHashCode(); }
			/// <summary>
			/// Compares pointers, not coordinates: a struct copy is equal to its source, but two
			/// separately created rectangles with the same sides are not. Use ValueEquals to
			/// compare content.
			/// </summary>
			public static bool operator ==(NRect v0, NRect v1) { return v0._p == v1._p; }
			public static bool operator !=(NRect v0, NRect v1) { return v0._p != v1._p; }

			/// <summary>
			/// Passes IntPtr.Zero as the source, so the native side creates a rectangle without
			/// copying one. The result is AddRef'd through the private constructor, and the caller
			/// owns it and must Delete it once.
			/// </summary>
			public static NRect New() {
				return new NRect(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, IntPtr.Zero) : N.New_64(ManagedInvoke.Data, IntPtr.Zero));
			}
			/// <summary>
			/// Calls the same native New as New() but passes this rectangle's pointer as the
			/// source. The clone gets its own AddRef and needs its own Delete. On a null rectangle
			/// the call is identical to New(), because _p is then IntPtr.Zero.
			/// </summary>
			public NRect Clone() {
				return new NRect(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, _p) : N.New_64(ManagedInvoke.Data, _p));
			}
			/// <summary>
			/// The native object is deleted first and ManagedInvoke.DecRef is called afterwards
			/// with the same pointer value. After this call neither this value nor any copy of it
			/// should be used.
			/// </summary>
			public void Delete() {
				if (Product.Uses32Bit) N.Delete_32(_p); else N.Delete_64(_p);
				ManagedInvoke.DecRef(_p);
			}
			/// <summary>
			/// Calls Compare with flag 1 and maps any nonzero result to true and zero to false.
			/// </summary>
			public bool ValueEquals(NRect other) {
				return (Product.Uses32Bit ? N.Compare_32(_p, other._p, 1) : N.Compare_64(_p, other._p, 1)) != 0;
			}
			/// <summary>
			/// Calls with flag 0 and returns the native result unchanged, with no normalisation on
			/// this side.
			/// </summary>
			public int Compare(NRect other) {
				return Product.Uses32Bit ? N.Compare_32(_p, other._p, 0) : N.Compare_64(_p, other._p, 0);
			}
			/// <summary>
			/// Content-based hash taken from native code; it pairs with ValueEquals rather than
			/// with ==.
			/// </summary>
			public int GetValueHash() {
				return Product.Uses32Bit ? N.GetValueHash_32(_p) : N.GetValueHash_64(_p);
			}

			/// <summary>
			/// Each get is a native call that returns a new managed string; each set sends the
			/// given string to native code as is.
			/// </summary>
			public String String {
				get { return Product.Uses32Bit ? N.get_String_32(_p) : N.get_String_64(_p); }
				set { if (Product.Uses32Bit) N.put_String_32(_p, value); else N.put_String_64(_p, value); }
			}
			/// <summary>
			/// Every read or write of a side is its own native call, so reading Top twice makes two
			/// calls. To change all four sides, SetSides does it in one call instead of four.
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
			public double Width {
				get { return Product.Uses32Bit ? N.get_Width_32(_p) : N.get_Width_64(_p); }
				set { if (Product.Uses32Bit) N.put_Width_32(_p, value); else N.put_Width_64(_p, value); }
			}
			public double Height {
				get { return Product.Uses32Bit ? N.get_Height_32(_p) : N.get_Height_64(_p); }
				set { if (Product.Uses32Bit) N.put_Height_32(_p, value); else N.put_Height_64(_p, value); }
			}

			/// <summary>
			/// Sends all four coordinates in a single call rather than through four separate
			/// property sets.
			/// </summary>
			public void SetSides(double x1,double y1,double x2,double y2) {
				if (Product.Uses32Bit) N.SetSides_32(_p, x1, y1, x2, y2); else N.SetSides_64(_p, x1, y1, x2, y2);
			}
			/// <summary>
			/// Forwards x and y unchanged, with no validation on this side.
			/// </summary>
			public void Move(double x,double y) {
				if (Product.Uses32Bit) N.Move_32(_p, x, y); else N.Move_64(_p, x, y);
			}
			/// <summary>
			/// Forwards both factors unchanged; zero or negative values are passed through to
			/// native code as given.
			/// </summary>
			public void Magnify(double x,double y) {
				if (Product.Uses32Bit) N.Magnify_32(_p, x, y); else N.Magnify_64(_p, x, y);
			}
			/// <summary>
			/// Forwards the target x and y unchanged in one native call.
			/// </summary>
			public void Position(double x,double y) {
				if (Product.Uses32Bit) N.Position_32(_p, x, y); else N.Position_64(_p, x, y);
			}
			/// <summary>
			/// Forwards both inset amounts unchanged; their sign is not checked here.
			/// </summary>
			public void Inset(double x,double y) {
				if (Product.Uses32Bit) N.Inset_32(_p, x, y); else N.Inset_64(_p, x, y);
			}
			/// <summary>
			/// Each get or set is a single native call with an int value.
			/// </summary>
			public int Pin {
				get { return Product.Uses32Bit ? N.get_Pin_32(_p) : N.get_Pin_64(_p); }
				set { if (Product.Uses32Bit) N.put_Pin_32(_p, value); else N.put_Pin_64(_p, value); }
			}
			/// <summary>
			/// Forwards the new width and height unchanged, with no check for zero or negative
			/// values.
			/// </summary>
			public void Resize(double w,double h) {
				if (Product.Uses32Bit) N.Resize_32(_p, w, h); else N.Resize_64(_p, w, h);
			}
			/// <summary>
			/// Sets position and size in one native call, passing x, y, w and h in that order.
			/// </summary>
			public void ResizeAndPosition(double x,double y,double w,double h) {
				if (Product.Uses32Bit) N.ResizeAndPosition_32(_p, x, y, w, h); else N.ResizeAndPosition_64(_p, x, y, w, h);
			}
			/// <summary>
			/// Static, and takes both rectangles by value. Only their pointers are passed, so
			/// whatever the native side changes lands in the native objects and is visible through
			/// every copy of either wrapper.
			/// </summary>
			public static void Intersect(NRect rect,NRect other) {
				if (Product.Uses32Bit) N.Intersect_32(rect._p, other._p); else N.Intersect_64(rect._p, other._p);
			}

			/// <summary>
			/// A non-owning view built from an NRect: it copies the pointer only, calls neither
			/// AddRef nor DecRef and has no Delete. It is valid only while the source rectangle has
			/// not been deleted.
			/// </summary>
			[StructLayout(LayoutKind.Auto)]
			[SecuritySafeCritical]
			internal struct D : INPtr {
				/// <summary>
				/// Imports the NDRect_ entry points for the same property and geometry members as
				/// N, plus GetSides. D has no Pin, Compare, hash or lifetime members.
				/// </summary>
				[SuppressUnmanagedCodeSecurity]
				private static class ND {
					/// <summary>
					/// As in N, the marshaller turns the returned BSTR into a managed string and
					/// frees the BSTR.
					/// </summary>
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					[return: MarshalAs(UnmanagedType.BStr)]
					public static extern String get_String_32(IntPtr rect);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					[return: MarshalAs(UnmanagedType.BStr)]
					public static extern String get_String_64(IntPtr rect);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_String_32(IntPtr rect, String val);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_String_64(IntPtr rect, String val);

					/// <summary>
					/// The side and size imports mirror N's signatures exactly; only the NDRect_
					/// entry point prefix differs.
					/// </summary>
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_get_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Top_32(IntPtr rect);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_get_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Top_64(IntPtr rect);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_put_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Top_32(IntPtr rect, double val);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_put_Top", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Top_64(IntPtr rect, double val);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_get_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Left_32(IntPtr rect);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_get_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Left_64(IntPtr rect);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_put_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Left_32(IntPtr rect, double val);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_put_Left", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Left_64(IntPtr rect, double val);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_get_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Bottom_32(IntPtr rect);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_get_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Bottom_64(IntPtr rect);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_put_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Bottom_32(IntPtr rect, double val);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_put_Bottom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Bottom_64(IntPtr rect, double val);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_get_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Right_32(IntPtr rect);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_get_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Right_64(IntPtr rect);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_put_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Right_32(IntPtr rect, double val);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_put_Right", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Right_64(IntPtr rect, double val);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_get_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Width_32(IntPtr rect);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_get_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Width_64(IntPtr rect);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_put_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Width_32(IntPtr rect, double val);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_put_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Width_64(IntPtr rect, double val);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_get_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Height_32(IntPtr rect);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_get_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern double get_Height_64(IntPtr rect);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_put_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Height_32(IntPtr rect, double val);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_put_Height", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void put_Height_64(IntPtr rect, double val);

					/// <summary>
					/// Each ref double is passed as the address of the caller's variable, and the
					/// native function writes the coordinates through those addresses. Because
					/// these are ref and not out, the caller must initialise the variables, and
					/// their starting values are visible to native code.
					/// </summary>
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_GetSides", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void GetSides_32(IntPtr rect, ref double outX1, ref double outY1, ref double outX2, ref double outY2);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_GetSides", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void GetSides_64(IntPtr rect, ref double outX1, ref double outY1, ref double outX2, ref double outY2);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_SetSides", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void SetSides_32(IntPtr rect, double x1, double y1, double x2, double y2);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_SetSides", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void SetSides_64(IntPtr rect, double x1, double y1, double x2, double y2);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_Move", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Move_32(IntPtr rect, double x, double y);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_Move", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Move_64(IntPtr rect, double x, double y);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_Magnify", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Magnify_32(IntPtr rect, double x, double y);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_Magnify", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Magnify_64(IntPtr rect, double x, double y);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_Position", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Position_32(IntPtr rect, double x, double y);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_Position", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Position_64(IntPtr rect, double x, double y);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_Inset", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Inset_32(IntPtr rect, double x, double y);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_Inset", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Inset_64(IntPtr rect, double x, double y);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_Resize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Resize_32(IntPtr rect, double w, double h);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_Resize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void Resize_64(IntPtr rect, double w, double h);
					[DllImport("ABCpdf9-32.dll", EntryPoint = "NDRect_ResizeAndPosition", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void ResizeAndPosition_32(IntPtr rect, double x, double y, double w, double h);
					[DllImport("ABCpdf9-64.dll", EntryPoint = "NDRect_ResizeAndPosition", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
					public static extern void ResizeAndPosition_64(IntPtr rect, double x, double y, double w, double h);
				}

				/// <summary>
				/// The pointer is copied when the view is built; later reassigning the source NRect
				/// variable does not change this view.
				/// </summary>
				private IntPtr _p;
				/// <summary>
				/// Takes the pointer from rect; a D built from a null NRect reports IsNull true.
				/// </summary>
				public D(NRect rect) { _p = rect._p; }
				public bool IsNull { get { return _p == IntPtr.Zero; } }

				/// <summary>
				/// Pointer identity as in NRect. A D and an NRect are different types, so Equals
				/// between them is always false even when they share a pointer.
				/// </summary>
				public override bool Equals(object obj) { return obj is D && this == (D)obj; }
				public override int GetHashCode() { return _p.GetHashCode(); }
				public static bool operator ==(D v0, D v1) { return v0._p == v1._p; }
				public static bool operator !=(D v0, D v1) { return v0._p != v1._p; }

				/// <summary>
				/// Each get is a native call returning a new managed string through the NDRect_
				/// entry point.
				/// </summary>
				public String String {
					get { return Product.Uses32Bit ? ND.get_String_32(_p) : ND.get_String_64(_p); }
					set { if (Product.Uses32Bit) ND.put_String_32(_p, value); else ND.put_String_64(_p, value); }
				}
				/// <summary>
				/// Each access is a separate native call through the NDRect_ entry points, exactly
				/// as in NRect.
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
				/// <summary>
				/// Width and Height are separate native properties here too; how they relate to the
				/// sides is settled natively.
				/// </summary>
				public double Width {
					get { return Product.Uses32Bit ? ND.get_Width_32(_p) : ND.get_Width_64(_p); }
					set { if (Product.Uses32Bit) ND.put_Width_32(_p, value); else ND.put_Width_64(_p, value); }
				}
				public double Height {
					get { return Product.Uses32Bit ? ND.get_Height_32(_p) : ND.get_Height_64(_p); }
					set { if (Product.Uses32Bit) ND.put_Height_32(_p, value); else ND.put_Height_64(_p, value); }
				}

				/// <summary>
				/// Fills the four caller variables in one native call, in the order x1, y1, x2, y2,
				/// matching the order SetSides takes.
				/// </summary>
				public void GetSides(ref double outX1,ref double outY1,ref double outX2,ref double outY2) {
					if (Product.Uses32Bit) ND.GetSides_32(_p, ref outX1, ref outY1, ref outX2, ref outY2); else ND.GetSides_64(_p, ref outX1, ref outY1, ref outX2, ref outY2);
				}
				/// <summary>
				/// Sends all four coordinates at once, in the same order that GetSides returns
				/// them.
				/// </summary>
				public void SetSides(double x1,double y1,double x2,double y2) {
					if (Product.Uses32Bit) ND.SetSides_32(_p, x1, y1, x2, y2); else ND.SetSides_64(_p, x1, y1, x2, y2);
				}
				/// <summary>
				/// Forwards x and y unchanged to NDRect_Move.
				/// </summary>
				public void Move(double x,double y) {
					if (Product.Uses32Bit) ND.Move_32(_p, x, y); else ND.Move_64(_p, x, y);
				}
				/// <summary>
				/// Forwards both factors unchanged to NDRect_Magnify.
				/// </summary>
				public void Magnify(double x,double y) {
					if (Product.Uses32Bit) ND.Magnify_32(_p, x, y); else ND.Magnify_64(_p, x, y);
				}
				/// <summary>
				/// Forwards the target x and y unchanged to NDRect_Position.
				/// </summary>
				public void Position(double x,double y) {
					if (Product.Uses32Bit) ND.Position_32(_p, x, y); else ND.Position_64(_p, x, y);
				}
				/// <summary>
				/// Forwards both inset amounts unchanged to NDRect_Inset.
				/// </summary>
				public void Inset(double x,double y) {
					if (Product.Uses32Bit) ND.Inset_32(_p, x, y); else ND.Inset_64(_p, x, y);
				}
				/// <summary>
				/// Forwards the width and height unchanged to NDRect_Resize.
				/// </summary>
				public void Resize(double w,double h) {
					if (Product.Uses32Bit) ND.Resize_32(_p, w, h); else ND.Resize_64(_p, w, h);
				}
				/// <summary>
				/// Sets position and size in one call to NDRect_ResizeAndPosition.
				/// </summary>
				public void ResizeAndPosition(double x,double y,double w,double h) {
					if (Product.Uses32Bit) ND.ResizeAndPosition_32(_p, x, y, w, h); else ND.ResizeAndPosition_64(_p, x, y, w, h);
				}
				/// <summary>
				/// ND declares no Intersect, so this calls N's NRect_Intersect imports, the same
				/// ones NRect.Intersect uses, passing both views' pointers in order.
				/// </summary>
				public static void Intersect(D rect,D other) {
					if (Product.Uses32Bit) NRect.N.Intersect_32(rect._p, other._p); else NRect.N.Intersect_64(rect._p, other._p);
				}
			}
		}
	}
}
