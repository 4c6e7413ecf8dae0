#pragma warning disable 0618
using System;
using System.Runtime;
using System.Security;
using System.Runtime.InteropServices;

using WebAlvetor.ABCpdf10.Atoms;

namespace WebAlvetor.ABCpdf10.Internal
{
	/// <summary>
	/// Auto layout lets the runtime arrange the single field. The struct itself is never passed to
	/// native code; only its pointer is.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	[SecuritySafeCritical()]
	internal struct NTransform : INOwnedPtr
	{
		/// <summary>
		/// Zero for default(NTransform), which IsNull reports. Copying the struct copies this
		/// pointer without touching any reference count, so all copies name one native object, and
		/// a Delete through any copy affects the rest.
		/// </summary>
		private IntPtr _p; // NTransform*
		/// <summary>
		/// Used by New and Clone. Stores the pointer and calls ManagedInvoke.AddRef, which pairs
		/// with the DecRef in Delete.
		/// </summary>
		private NTransform(IntPtr p)
		{
			_p = p;
			ManagedInvoke.AddRef(p);
		}
		/// <summary>
		/// Unlike the private constructor, this one stores the pointer without calling
		/// ManagedInvoke.AddRef.
		/// </summary>
		internal NTransform(bool ownPtr, IntPtr p)
		{
			_p = p;
		}
		public bool IsNull
		{
			get { return _p == IntPtr.Zero; }
		}
		/// <summary>
		/// True only for a boxed NTransform holding the same pointer. Two distinct native objects
		/// with equal contents are not Equal here; use ValueEquals for that.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is NTransform && this == (NTransform)obj;
		}
		/// <summary>
		/// Hashes the pointer, so it stays consistent with Equals and ==. It differs from
		/// GetValueHash, which is computed by the native library.
		/// </summary>
		public override int GetHashCode()
		{
			return _p.GetHashCode();
		}
		public static bool operator ==(NTransform v0, NTransform v1)
		{
			return v0._p == v1._p;
		}
		public static bool operator !=(NTransform v0, NTransform v1)
		{
			return v0._p != v1._p;
		}
		/// <summary>
		/// Passes IntPtr.Zero as the second native argument, where Clone passes this instance's
		/// pointer.
		/// </summary>
		public static NTransform New()
		{
			return new NTransform(Product.Uses32Bit
				? N.New_32(ManagedInvoke.Data, IntPtr.Zero)
				: N.New_64(ManagedInvoke.Data, IntPtr.Zero));
		}
		public NTransform Clone()
		{
			return new NTransform(Product.Uses32Bit
				? N.New_32(ManagedInvoke.Data, _p)
				: N.New_64(ManagedInvoke.Data, _p));
		}
		/// <summary>
		/// Calls the native Delete first, then DecRef on the same pointer value. _p is not cleared,
		/// so IsNull stays false afterwards, and this struct and its copies still hold the old
		/// pointer.
		/// </summary>
		public void Delete()
		{
			if (Product.Uses32Bit)
				N.Delete_32(_p);
			else
				N.Delete_64(_p);
			ManagedInvoke.DecRef(_p);
		}
		/// <summary>
		/// Calls the native Compare with flags 1 and maps the result to a bool. For example, a
		/// return of 1 gives true and 0 gives false; any nonzero value counts as equal.
		/// </summary>
		public bool ValueEquals(NTransform other)
		{
			return (Product.Uses32Bit
				? N.Compare_32(_p, other._p, 1)
				: N.Compare_64(_p, other._p, 1)) != 0;
		}
		/// <summary>
		/// Uses the same native Compare with flags 0 and returns its integer unchanged; what its
		/// sign means is decided natively.
		/// </summary>
		public int Compare(NTransform other)
		{
			return Product.Uses32Bit
				? N.Compare_32(_p, other._p, 0)
				: N.Compare_64(_p, other._p, 0);
		}
		public int GetValueHash()
		{
			return Product.Uses32Bit
				? N.GetValueHash_32(_p)
				: N.GetValueHash_64(_p);
		}
		/// <summary>
		/// The getter receives a BSTR, which interop converts to a managed string and then frees.
		/// The setter sends the string as UTF-16, per the Unicode CharSet on the import.
		/// </summary>
		public string String
		{
			get
			{
				return Product.Uses32Bit
					? N.get_String_32(_p)
					: N.get_String_64(_p);
			}
			set
			{
				if (Product.Uses32Bit)
					N.put_String_32(_p, value);
				else
					N.put_String_64(_p, value);
			}
		}
		/// <summary>
		/// Fills the six caller variables through ref parameters: the matrix entries 11, 12, 21 and
		/// 22, then the offsets X and Y, in the same order SetTransform takes them. Because they
		/// are ref rather than out, callers must initialize all six before the call.
		/// </summary>
		public void GetTransform(ref double out11, ref double out12, ref double out21, ref double out22, ref double outX, ref double outY)
		{
			if (Product.Uses32Bit)
				N.GetTransform_32(_p, ref out11, ref out12, ref out21, ref out22, ref outX, ref outY);
			else
				N.GetTransform_64(_p, ref out11, ref out12, ref out21, ref out22, ref outX, ref outY);
		}
		public void SetTransform(double m11, double m12, double m21, double m22, double x, double y)
		{
			if (Product.Uses32Bit)
				N.SetTransform_32(_p, m11, m12, m21, m22, x, y);
			else
				N.SetTransform_64(_p, m11, m12, m21, m22, x, y);
		}
		/// <summary>
		/// Returns one element chosen by a source index and a destination index. The valid index
		/// range is decided natively and is not checked here.
		/// </summary>
		public double GetElement(int sourceIndex, int destIndex)
		{
			return Product.Uses32Bit
				? N.GetElement_32(_p, sourceIndex, destIndex)
				: N.GetElement_64(_p, sourceIndex, destIndex);
		}
		public void Reset()
		{
			if (Product.Uses32Bit)
				N.Reset_32(_p);
			else
				N.Reset_64(_p);
		}
		public void Invert()
		{
			if (Product.Uses32Bit)
				N.Invert_32(_p);
			else
				N.Invert_64(_p);
		}
		public void Translate(double x, double y)
		{
			if (Product.Uses32Bit)
				N.Translate_32(_p, x, y);
			else
				N.Translate_64(_p, x, y);
		}
		/// <summary>
		/// Rotate takes degrees and RotateRadians takes radians, each turning about the given
		/// anchor point. Both return nothing, so the result is seen only through later calls on the
		/// same pointer.
		/// </summary>
		public void Rotate(double degrees, double anchorX, double anchorY)
		{
			if (Product.Uses32Bit)
				N.Rotate_32(_p, degrees, anchorX, anchorY);
			else
				N.Rotate_64(_p, degrees, anchorX, anchorY);
		}
		public void RotateRadians(double radians, double anchorX, double anchorY)
		{
			if (Product.Uses32Bit)
				N.RotateRadians_32(_p, radians, anchorX, anchorY);
			else
				N.RotateRadians_64(_p, radians, anchorX, anchorY);
		}
		public void Magnify(double scaleX, double scaleY, double anchorX, double anchorY)
		{
			if (Product.Uses32Bit)
				N.Magnify_32(_p, scaleX, scaleY, anchorX, anchorY);
			else
				N.Magnify_64(_p, scaleX, scaleY, anchorX, anchorY);
		}
		public void Skew(double skewX, double skewY, double anchorX, double anchorY)
		{
			if (Product.Uses32Bit)
				N.Skew_32(_p, skewX, skewY, anchorX, anchorY);
			else
				N.Skew_64(_p, skewX, skewY, anchorX, anchorY);
		}
		
		/// <summary>
		/// Holds the raw imports. Each entry point is declared twice under the same native name,
		/// once against Product.Dll32 and once against Product.Dll64, and the wrappers above pick
		/// one by Product.Uses32Bit. SuppressUnmanagedCodeSecurity skips the runtime security stack
		/// walk on these calls.
		/// </summary>
		[SuppressUnmanagedCodeSecurity()]
		static class N
		{
			/// <summary>
			/// Cdecl must match the native export. ExactSpelling makes the runtime look up the
			/// EntryPoint name exactly as written, without A or W suffixes. SetLastError lets
			/// callers read Marshal.GetLastWin32Error after the call.
			/// </summary>
			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_New")]
			public extern static IntPtr New_32(IntPtr invoke, IntPtr inTrans); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_New")]
			public extern static IntPtr New_64(IntPtr invoke, IntPtr inTrans); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Delete")]
			public extern static void Delete_32(IntPtr trans); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Delete")]
			public extern static void Delete_64(IntPtr trans); // NTransform*

			/// <summary>
			/// flags selects the kind of comparison: ValueEquals passes 1 and Compare passes 0.
			/// </summary>
			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Compare")]
			public extern static int Compare_32(IntPtr trans, IntPtr other, int flags); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Compare")]
			public extern static int Compare_64(IntPtr trans, IntPtr other, int flags); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_GetValueHash")]
			public extern static int GetValueHash_32(IntPtr trans); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_GetValueHash")]
			public extern static int GetValueHash_64(IntPtr trans); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_get_String")]
			[return: MarshalAs(UnmanagedType.BStr)]
			public extern static string get_String_32(IntPtr trans); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_get_String")]
			[return: MarshalAs(UnmanagedType.BStr)]
			public extern static string get_String_64(IntPtr trans); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_put_String")]
			public extern static void put_String_32(IntPtr trans, string val); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_put_String")]
			public extern static void put_String_64(IntPtr trans, string val); // NTransform*

			/// <summary>
			/// Each double is passed by reference, so values the native side writes land directly
			/// in the caller's variables.
			/// </summary>
			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_GetTransform")]
			public extern static void GetTransform_32(IntPtr trans, ref double out11, ref double out12, ref double out21, ref double out22, ref double outX, ref double outY); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_GetTransform")]
			public extern static void GetTransform_64(IntPtr trans, ref double out11, ref double out12, ref double out21, ref double out22, ref double outX, ref double outY); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_SetTransform")]
			public extern static void SetTransform_32(IntPtr trans, double m11, double m12, double m21, double m22, double x, double y); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_SetTransform")]
			public extern static void SetTransform_64(IntPtr trans, double m11, double m12, double m21, double m22, double x, double y); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_GetElement")]
			public extern static double GetElement_32(IntPtr trans, int sourceIndex, int destIndex); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_GetElement")]
			public extern static double GetElement_64(IntPtr trans, int sourceIndex, int destIndex); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Reset")]
			public extern static void Reset_32(IntPtr trans); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Reset")]
			public extern static void Reset_64(IntPtr trans); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Invert")]
			public extern static void Invert_32(IntPtr trans); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Invert")]
			public extern static void Invert_64(IntPtr trans); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Translate")]
			public extern static void Translate_32(IntPtr trans, double x, double y); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Translate")]
			public extern static void Translate_64(IntPtr trans, double x, double y); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Rotate")]
			public extern static void Rotate_32(IntPtr trans, double degrees, double anchorX, double anchorY); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Rotate")]
			public extern static void Rotate_64(IntPtr trans, double degrees, double anchorX, double anchorY); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_RotateRadians")]
			public extern static void RotateRadians_32(IntPtr trans, double radians, double anchorX, double anchorY); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_RotateRadians")]
			public extern static void RotateRadians_64(IntPtr trans, double radians, double anchorX, double anchorY); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Magnify")]
			public extern static void Magnify_32(IntPtr trans, double scaleX, double scaleY, double anchorX, double anchorY); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Magnify")]
			public extern static void Magnify_64(IntPtr trans, double scaleX, double scaleY, double anchorX, double anchorY); // NTransform*

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Skew")]
			public extern static void Skew_32(IntPtr trans, double skewX, double skewY, double anchorX, double anchorY); // NTransform*
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NTransform_Skew")]
			public extern static void Skew_64(IntPtr trans, double skewX, double skewY, double anchorX, double anchorY); // NTransform*
		}
	}
}
#pragma warning restore 0618
