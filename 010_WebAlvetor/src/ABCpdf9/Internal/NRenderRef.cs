/*
 * Holds a native render reference pointer whose only operation is deletion through the
 * NThing_DeleteRenderRef entry point. The 32-bit or 64-bit DLL for that call is chosen by
 * Product.Uses32Bit. The internal constructor takes a ManagedInvoke reference, and Delete releases
 * it after the native delete.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf9.Internal
{
	#nullable enable

[StructLayout(LayoutKind.Auto)]
[SecuritySafeCritical]
internal unsafe struct NRenderRef : INOwnedPtr
{

	#region INPtr
	private IntPtr _p;
	public bool IsNull { get { return _p == IntPtr.Zero; } }
	#endregion

	/// <summary>
	/// Wraps a pointer obtained elsewhere; the struct exposes no P property, so the address is not
	/// handed on to other native calls.
	/// </summary>
	internal NRenderRef(IntPtr p)
	{
		_p = p;
		ManagedInvoke.AddRef(_p);
	}
	#region NObject
	/// <summary>
	/// Equality compares native addresses, so two default values, both zero, compare equal.
	/// </summary>
	public override bool Equals(object? obj) { return obj is NRenderRef && this == (NRenderRef)obj; }
	public override int GetHashCode() { return _p.GetHashCode(); }
	public static bool operator ==(NRenderRef v0, NRenderRef v1) { return (IntPtr)v0._p == v1._p; }
	public static bool operator !=(NRenderRef v0, NRenderRef v1) { return (IntPtr)v0._p != v1._p; }
	#endregion

	[SuppressUnmanagedCodeSecurity]
	static class N
	{
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NThing_DeleteRenderRef")]
		public extern static void Delete_32(IntPtr invoke, IntPtr renderRef);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NThing_DeleteRenderRef")]
		public extern static void Delete_64(IntPtr invoke, IntPtr renderRef);
	}

	/// <summary>
	/// The native delete runs before DecRef, and _p is left unchanged afterwards.
	/// </summary>
	public void Delete()
	{
		if (Product.Uses32Bit)
			N.Delete_32(ManagedInvoke.Data, _p);
		else
			N.Delete_64(ManagedInvoke.Data, _p);
		ManagedInvoke.DecRef(_p);
	}
}
}
