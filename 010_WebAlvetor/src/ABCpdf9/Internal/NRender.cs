/*
 * Wraps a native render object held by pointer, and on each call chooses the 32-bit or 64-bit DLL
 * from Product.Uses32Bit. Instances are built from an existing pointer by the internal
 * constructor, which takes a ManagedInvoke reference. Delete releases that reference after the
 * native delete. Options wraps whatever options pointer the native side returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf9.Internal
{
	#nullable enable

[StructLayout(LayoutKind.Auto)]
[SecuritySafeCritical]
internal unsafe struct NRender : INOwnedPtr
{

	#region INPtr
	private IntPtr _p;
	public bool IsNull { get { return _p == IntPtr.Zero; } }
	#endregion

	/// <summary>
	/// Internal, and the struct has no factory, so the pointer comes from elsewhere; the AddRef is
	/// balanced by the DecRef in Delete.
	/// </summary>
	internal NRender(IntPtr p)
	{
		_p = p;
		ManagedInvoke.AddRef(_p);
	}
	/// <summary>
	/// Exposes the raw address so other wrappers can pass this render to native calls.
	/// </summary>
	internal IntPtr P { get { return _p; } }
	#region NObject
	public override bool Equals(object? obj) { return obj is NRender && this == (NRender)obj; }
	public override int GetHashCode() { return _p.GetHashCode(); }
	public static bool operator ==(NRender v0, NRender v1) { return (IntPtr)v0._p == v1._p; }
	public static bool operator !=(NRender v0, NRender v1) { return (IntPtr)v0._p != v1._p; }
	#endregion

	[SuppressUnmanagedCodeSecurity]
	static class N
	{
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRender_Delete")]
		public extern static void Delete_32(IntPtr render);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRender_Delete")]
		public extern static void Delete_64(IntPtr render);
		[DllImport("ABCpdf9-32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRender_GetOptions")]
		public extern static IntPtr GetOptions_32(IntPtr render);
		[DllImport("ABCpdf9-64.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NRender_GetOptions")]
		public extern static IntPtr GetOptions_64(IntPtr render);
	}

	public void Delete()
	{
		// Unlike the font decoder and render reference deletes, NRender_Delete takes no
		// ManagedInvoke.Data argument.
		if (Product.Uses32Bit)
			N.Delete_32(_p);
		else
			N.Delete_64(_p);
		ManagedInvoke.DecRef(_p);
	}
	/// <summary>
	/// Each read calls native code again and builds a new NRenderOpts around the returned pointer.
	/// </summary>
	public NRenderOpts Options { get { return new NRenderOpts(false, Product.Uses32Bit ? N.GetOptions_32(_p) : N.GetOptions_64(_p)); } }
}
}
