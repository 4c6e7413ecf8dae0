/*
 * Wraps a native stream converter: New has the 32- or 64-bit native library (chosen by
 * Product.Uses32Bit on each call) create a converter, Convert runs byte-array ranges through it,
 * and Delete frees it. The struct holds only the raw pointer, so copies share one native object.
 * The constructor takes a ManagedInvoke reference that Delete releases, so each New should be
 * matched by one Delete, and Convert should not be called after it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
namespace WebAlvetor.ABCpdf9.Internal
{
	/// <summary>
	/// NStreamConvert provides native stream (de)compression.
	/// </summary>
	[StructLayout(LayoutKind.Auto), SecuritySafeCritical]
	internal struct NStreamConvert : INOwnedPtr, INPtr
	{
		public const Int32 Zlib = 0x7a6c6962;
		/// <summary>
		/// FlagCompress is zero, so it adds no bit when flags are combined.
		/// </summary>
		public const Int32 FlagCompress = 0;
		public const Int32 FlagDecompress = 1;
		public const Int32 FlagAdvanced = 2;

		/// <summary>
		/// Native converter pointer and the struct's only state; zero means no converter, which
		/// IsNull reports.
		/// </summary>
		private nint _p;

		[SuppressUnmanagedCodeSecurity]
		private static class N
		{
			/// <summary>
			/// DllImport names a fixed library, so each entry point is declared once per bitness
			/// and callers pick the pair through Product.Uses32Bit.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NDoc_NewStreamConvert", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public extern static nint New_32(nint invoke, Int32 type, Int32 index, Int32 flags, String parameters);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NDoc_NewStreamConvert", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public extern static nint New_64(nint invoke, Int32 type, Int32 index, Int32 flags, String parameters);

			[DllImport("ABCpdf9-32.dll", EntryPoint = "NDoc_DeleteStreamConvert", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public extern static void Delete_32(nint convert);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NDoc_DeleteStreamConvert", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public extern static void Delete_64(nint convert);

			[DllImport("ABCpdf9-32.dll", EntryPoint = "NDoc_ConvertStream", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public extern static Int32 Convert_32(nint convert, int flags, Byte[] data, Int32 index, Int32 len, Byte[] outData, Int32 outIndex, Int32 outSize, out Int32 outLen);

			[DllImport("ABCpdf9-64.dll", EntryPoint = "NDoc_ConvertStream", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public extern static Int32 Convert_64(nint convert, int flags, Byte[] data, Int32 index, Int32 len, Byte[] outData, Int32 outIndex, Int32 outSize, out Int32 outLen);
		}

		private NStreamConvert(nint p)
		{
			_p = p;
			// Takes a ManagedInvoke reference on the pointer that lasts until Delete.
			ManagedInvoke.AddRef(_p);
		}
		#region Properties
		public Boolean IsNull
		{
			get
			{
				return _p == IntPtr.Zero;
			}
		}

		#endregion

		#region Operators

		public override Boolean Equals(object obj)
		{
			return obj is NStreamConvert && this == (NStreamConvert)obj;
		}
		public override Int32 GetHashCode()
		{
			return _p.GetHashCode();
		}
		/// <summary>
		/// Two values are equal only when they wrap the same native pointer.
		/// </summary>
		public static Boolean operator ==(NStreamConvert v0, NStreamConvert v1)
		{
			return (IntPtr)v0._p == v1._p;
		}
		public static Boolean operator !=(NStreamConvert v0, NStreamConvert v1)
		{
			return (IntPtr)v0._p != v1._p;
		}
		#endregion

		#region New, Delete

		public static NStreamConvert New(Int32 type, Int32 index, Int32 flags, String parameters)
		{
			return new NStreamConvert(Product.Uses32Bit ?
									  N.New_32(ManagedInvoke.Data, type, index, flags, parameters) :
									  N.New_64(ManagedInvoke.Data, type, index, flags, parameters));
		}

		public void Delete()
		{
			if (Product.Uses32Bit)
				N.Delete_32(_p);
			else
				N.Delete_64(_p);
			// Releases the reference taken in the constructor, after the native delete has run.
			ManagedInvoke.DecRef(_p);
		}

		#endregion

		#region Methods
		/// <summary>
		/// Passes len bytes of data from index, and outData from outIndex with outSize bytes of
		/// room; outLen receives the native output length, and the native Int32 result is returned
		/// unchanged.
		/// </summary>
		public Int32 Convert(Int32 flags, Byte[] data, Int32 index, Int32 len, Byte[] outData, Int32 outIndex, Int32 outSize, out Int32 outLen)
		{
			return Product.Uses32Bit ?
				N.Convert_32(_p, flags, data, index, len, outData, outIndex, outSize, out outLen) :
				N.Convert_64(_p, flags, data, index, len, outData, outIndex, outSize, out outLen);
		}
		#endregion
	}
}
