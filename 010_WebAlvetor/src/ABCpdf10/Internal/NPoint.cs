/*
 * Wraps a native point object, sending every call to the 32-bit or 64-bit library entry point as
 * Product.Uses32Bit selects. The struct holds only the native pointer, so copies share one point.
 * The == operator and GetHashCode compare that pointer, while ValueEquals, Compare and
 * GetValueHash go to the native side. New and Clone create native points and register them with
 * ManagedInvoke, and Delete frees the point and removes that registration.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf10.Internal
{
[StructLayout(LayoutKind.Auto)]
[SecuritySafeCritical]
internal struct NPoint : INOwnedPtr, INPtr
{
	/// <summary>
	/// Each native function is declared twice, once per library bitness, under the same entry name;
	/// callers pick one by Product.Uses32Bit.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	private static class N
	{
		/// <summary>
		/// New passes a zero point here and Clone passes its own pointer, which makes this one
		/// entry point serve both creation and copying.
		/// </summary>
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_New", ExactSpelling=true)]
		public static extern IntPtr New_32(IntPtr invoke, IntPtr point);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_New", ExactSpelling=true)]
		public static extern IntPtr New_64(IntPtr invoke, IntPtr point);

		/// <summary>
		/// Unlike the other entry points, delete, compare, hash and property access take no
		/// ManagedInvoke.Data argument.
		/// </summary>
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_Delete", ExactSpelling=true)]
		public static extern void Delete_32(IntPtr point);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_Delete", ExactSpelling=true)]
		public static extern void Delete_64(IntPtr point);

		/// <summary>
		/// Flags select the comparison: ValueEquals passes 1 and treats any non-zero result as
		/// equal, while Compare passes 0 and returns the raw result.
		/// </summary>
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_Compare", ExactSpelling=true)]
		public static extern Int32 Compare_32(IntPtr point, IntPtr other, Int32 flags);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_Compare", ExactSpelling=true)]
		public static extern Int32 Compare_64(IntPtr point, IntPtr other, Int32 flags);
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_GetValueHash", ExactSpelling=true)]
		public static extern Int32 GetValueHash_32(IntPtr point);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_GetValueHash", ExactSpelling=true)]
		public static extern Int32 GetValueHash_64(IntPtr point);

		/// <summary>
		/// The BStr return is turned into a managed string by the interop marshaler.
		/// </summary>
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_get_String", ExactSpelling=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String_32(IntPtr point);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_get_String", ExactSpelling=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String_64(IntPtr point);
		/// <summary>
		/// The string is sent as UTF-16 because CharSet is Unicode.
		/// </summary>
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_put_String", ExactSpelling=true)]
		public static extern void put_String_32(IntPtr point, string val);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_put_String", ExactSpelling=true)]
		public static extern void put_String_64(IntPtr point, string val);
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_get_X", ExactSpelling=true)]
		public static extern Double get_X_32(IntPtr point);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_get_X", ExactSpelling=true)]
		public static extern Double get_X_64(IntPtr point);
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_put_X", ExactSpelling=true)]
		public static extern void put_X_32(IntPtr point, Double val);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_put_X", ExactSpelling=true)]
		public static extern void put_X_64(IntPtr point, Double val);
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_get_Y", ExactSpelling=true)]
		public static extern Double get_Y_32(IntPtr point);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_get_Y", ExactSpelling=true)]
		public static extern Double get_Y_64(IntPtr point);
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_put_Y", ExactSpelling=true)]
		public static extern void put_Y_32(IntPtr point, Double val);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_put_Y", ExactSpelling=true)]
		public static extern void put_Y_64(IntPtr point, Double val);
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_CopyPoint", ExactSpelling=true)]
		public static extern void CopyPoint_32(IntPtr point, IntPtr other);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NPoint_CopyPoint", ExactSpelling=true)]
		public static extern void CopyPoint_64(IntPtr point, IntPtr other);
	}

	private IntPtr _p;

	/// <summary>
	/// Used only by New and Clone, whose pointers are newly created, so a reference is registered
	/// for each.
	/// </summary>
	private NPoint(IntPtr p)
	{
		_p = p;
		ManagedInvoke.AddRef(_p);
	}
	/// <summary>
	/// Wraps p without calling AddRef, so this wrapper does not add a registration for the pointer,
	/// unlike New and Clone.
	/// </summary>
	internal NPoint(bool ownPtr, IntPtr p)
	{
		_p = p;
	}

	// --- INOwnedPtr ---

	public bool IsNull { get { return _p == IntPtr.Zero; } }
	/// <summary>
	/// Text form of the pointer address from Utilities, not of the point's coordinates.
	/// </summary>
	public string AddressString { get { return Utilities.GetAddressString(_p); } }
	
	// --- General ---

	public override bool Equals(object obj) { return obj is NPoint && (NPoint)obj == this; }
	public override int  GetHashCode() { return _p.GetHashCode(); }
	/// <summary>
	/// Identity comparison: two wrappers are equal only when they hold the same native pointer,
	/// even if their coordinates match.
	/// </summary>
	public static bool operator ==(NPoint v0, NPoint v1) { return v0._p == v1._p; }
	public static bool operator !=(NPoint v0, NPoint v1) { return v0._p != v1._p; }

	// --- Statics ---

	public static NPoint New()
	{
		return new NPoint(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, IntPtr.Zero) : N.New_64(ManagedInvoke.Data, IntPtr.Zero));
	}

	// --- Methods ---

	public NPoint Clone()
	{
		// Produces a separate native point with its own registration, so the clone needs its own
		// Delete.
		return new NPoint(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, _p) : N.New_64(ManagedInvoke.Data, _p));
	}

	public void Delete()
	{
		// The native point is freed first and the ManagedInvoke reference is dropped afterward;
		// the wrapper keeps its old pointer value.
		if (Product.Uses32Bit) { N.Delete_32(_p); }
		else { N.Delete_64(_p); }
		ManagedInvoke.DecRef(_p);
	}

	public bool ValueEquals(NPoint other)
	{
		// Compares values natively rather than pointers, so two distinct points can be value-equal
		// while == reports them as different.
		return (Product.Uses32Bit ? N.Compare_32(_p, other._p, 1) : N.Compare_64(_p, other._p, 1)) != 0;
	}

	public int Compare(NPoint other)
	{
		// Returns the native comparison result unchanged, for callers that need an ordering rather
		// than a yes or no.
		return Product.Uses32Bit ? N.Compare_32(_p, other._p, 0) : N.Compare_64(_p, other._p, 0);
	}

	public int GetValueHash()
	{
		// Native hash, separate from GetHashCode, which hashes only the pointer.
		return Product.Uses32Bit ? N.GetValueHash_32(_p) : N.GetValueHash_64(_p);
	}
	
	// --- Properties ---

	public string String { get { return Product.Uses32Bit ? N.get_String_32(_p) : N.get_String_64(_p); } set { if (Product.Uses32Bit) { N.put_String_32(_p, value); } else { N.put_String_64(_p, value); } } }
	public Double X { get { return Product.Uses32Bit ? N.get_X_32(_p) : N.get_X_64(_p); } set { if (Product.Uses32Bit) { N.put_X_32(_p, value); } else { N.put_X_64(_p, value); } } }
	public Double Y { get { return Product.Uses32Bit ? N.get_Y_32(_p) : N.get_Y_64(_p); } set { if (Product.Uses32Bit) { N.put_Y_32(_p, value); } else { N.put_Y_64(_p, value); } } }

	// --- Internal ---

	public static void CopyPoint(NPoint point, NPoint other)
	{
		if (Product.Uses32Bit) { N.CopyPoint_32(point._p, other._p); } else { N.CopyPoint_64(point._p, other._p); }
	}
}
}
