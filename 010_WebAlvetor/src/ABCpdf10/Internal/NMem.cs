/*
 * Wraps a pointer to a native memory block, sending each call to the 32-bit or 64-bit library
 * entry point as Product.Uses32Bit selects. Creating a wrapper registers the pointer with
 * ManagedInvoke.AddRef, and Delete frees the block and calls DecRef. Because the struct holds only
 * the pointer, copies share one block, and equality and hashing compare addresses, not contents.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf10.Internal
{
[StructLayout(LayoutKind.Auto)]
[SecuritySafeCritical]
internal struct NMem : INOwnedPtr, INPtr
{
	[SuppressUnmanagedCodeSecurity]
	private static class N
	{
		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NMem_New", ExactSpelling=true)]
		public static extern IntPtr New_32(IntPtr invoke, Int64 len, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NMem_New", ExactSpelling=true)]
		public static extern IntPtr New_64(IntPtr invoke, Int64 len, [MarshalAs(UnmanagedType.BStr)] out string outErr);

		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NMem_Delete", ExactSpelling=true)]
		public static extern void Delete_32(IntPtr invoke, IntPtr mem);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NMem_Delete", ExactSpelling=true)]
		public static extern void Delete_64(IntPtr invoke, IntPtr mem);

		[DllImport("ABCpdf10-32.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NMem_Resize", ExactSpelling=true)]
		public static extern IntPtr Resize_32(IntPtr invoke, IntPtr mem, Int64 len, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		[DllImport("ABCpdf10-64.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true, CharSet=CharSet.Unicode, EntryPoint="NMem_Resize", ExactSpelling=true)]
		public static extern IntPtr Resize_64(IntPtr invoke, IntPtr mem, Int64 len, [MarshalAs(UnmanagedType.BStr)] out string outErr);
	}

	private IntPtr _p;

	/// <summary>
	/// The pointer is registered with ManagedInvoke as soon as it is wrapped, including pointers
	/// just returned by New.
	/// </summary>
	internal NMem(IntPtr p)
	{
		_p = p;
		ManagedInvoke.AddRef(_p);
	}

	// --- INOwnedPtr ---

	public bool IsNull { get { return _p == IntPtr.Zero; } }

	public IntPtr P
	{
		get { return _p; }
		set
		{
			// Setting zero drops the reference held for the old pointer, and setting a value over
			// zero adds one; replacing one non-zero pointer with another, as MemStream.P may do,
			// leaves the count alone.
			if (value != _p) {
				if (value == IntPtr.Zero) { ManagedInvoke.DecRef(_p); }
				else if (_p == IntPtr.Zero) { ManagedInvoke.AddRef(value); }
			}
			_p = value;
		}
	}

	public override bool Equals(object obj) { return obj is NMem && (NMem)obj == this; }
	public override int  GetHashCode() { return _p.GetHashCode(); }
	public static bool operator ==(NMem v0, NMem v1) { return v0._p == v1._p; }
	public static bool operator !=(NMem v0, NMem v1) { return v0._p != v1._p; }

	// --- Statics ---

	public static NMem New(Int64 len, out string outErr)
	{
		// Failure is reported through outErr rather than thrown, so callers such as MemStream must
		// check it.
		return new NMem(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, len, out outErr) : N.New_64(ManagedInvoke.Data, len, out outErr));
	}

	// --- Methods ---

	public void Delete()
	{
		if (Product.Uses32Bit) { N.Delete_32(ManagedInvoke.Data, _p); }
		else { N.Delete_64(ManagedInvoke.Data, _p); }
		// The reference is dropped only after the native block is freed.
		ManagedInvoke.DecRef(_p);
	}

	public void Resize(Int64 len, out string outErr)
	{
		// The native resize may return a new address, so MemStream.SetLength compares P before and
		// after this call to find out whether the block moved.
		_p = Product.Uses32Bit ? N.Resize_32(ManagedInvoke.Data, _p, len, out outErr) : N.Resize_64(ManagedInvoke.Data, _p, len, out outErr);
	}
}
}
