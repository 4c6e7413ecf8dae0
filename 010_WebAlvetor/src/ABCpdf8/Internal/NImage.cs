/*
 * Wraps a native image handle in a value type and forwards each operation to a native DLL,
 * choosing the 32-bit or 64-bit export on every call from Product.Uses32Bit. New obtains the
 * handle, the Set methods pass it a file path, a byte buffer, a mask handle or integer settings,
 * the properties read values back, and Delete hands it to the native delete export. The only state
 * is the one pointer, and because the struct is copied by value every copy holds that same
 * pointer. Whoever calls Delete therefore ends the handle's use for all copies. The nested N class
 * holds the P/Invoke declarations, one 32-bit and one 64-bit declaration per native export.
 */
using System;
using System.Security.Permissions;
namespace WebAlvetor.ABCpdf8.Internal
{
	#pragma warning disable 1591
	/// <summary>
	/// With LayoutKind.Auto the runtime may arrange the fields freely, so this struct itself cannot
	/// be marshaled to native code; only its _p value ever crosses the boundary, as the first
	/// argument of each N call.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct NImage
	{
		/// <summary>
		/// The native handle; IntPtr.Zero for a default-constructed struct, otherwise whatever
		/// pointer New or the constructor was given.
		/// </summary>
		private System.IntPtr _p;
		
		/// <summary>
		/// Takes ownership of nothing and checks nothing: any pointer, including IntPtr.Zero, is
		/// stored as is.
		/// </summary>
		internal NImage(System.IntPtr p)
		{
			_p = p;
		}
		
		/// <summary>
		/// True only for IntPtr.Zero, which is what default(NImage) holds; Delete does not reset
		/// _p, so a deleted image still reports false here.
		/// </summary>
		public bool IsNull
		{
			get
			{
				return _p == System.IntPtr.Zero;
			}
		}
		
		// accessors
		internal System.IntPtr P { get { return _p; } }
		
		// overrides
		
		public override bool Equals(object obj)
		{
			// Boxed NImage values are unboxed and compared with ==, so two structs are equal
			// exactly when they carry the same pointer; any other type, or null, gives false.
			return obj is NImage && this == (NImage)obj;
		}
		
		/// <summary>
		/// Hashes the pointer alone, matching Equals so equal handles land in the same hash bucket.
		/// </summary>
		public override int GetHashCode()
		{
			return _p.GetHashCode();
		}
		
		/// <summary>
		/// Identity comparison of the raw handles; two images with identical pixels but separate
		/// native objects are not equal.
		/// </summary>
		public static bool operator ==(NImage v0, NImage v1)
		{
			return (System.IntPtr)v0._p == v1._p;
		}
		/// <summary>
		/// Exact negation of ==, both being plain IntPtr comparisons.
		/// </summary>
		public static bool operator !=(NImage v0, NImage v1)
		{
			return (System.IntPtr)v0._p != v1._p;
		}
		
		// factories
		
		#pragma warning disable CA2101
		public static NImage New()
		{
			// ManagedInvoke.Data is passed through unchanged to the native constructor export; the
			// returned pointer is stored without a zero check, so callers can use IsNull to test
			// the result.
			return new NImage(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data));
		}
		#pragma warning restore CA2101
		
		/// <summary>
		/// Passes the current handle to the native delete export but leaves _p intact, so this copy
		/// and every other copy still hold the old pointer and must not be passed to N again
		/// afterward.
		/// </summary>
		public void Delete()
		{
			if (Product.Uses32Bit) N.Delete_32(_p); else N.Delete_64(_p);
		}
		
		/// <summary>
		/// Errors come back through outErr rather than as exceptions; the caller inspects that
		/// string after each call.
		/// </summary>
		public void SetFile(string path, out string outErr)
		{
			// path is passed by ref, so this call may replace it, and the native side receives the
			// value as it stands after the call returns.
			XPath.DemandSpecial(FileIOPermissionAccess.Read, ref path);
			// The string is marshaled as a UTF-16 pointer because N declares CharSet.Unicode.
			if (Product.Uses32Bit) N.SetFile_32(_p, path, out outErr); else N.SetFile_64(_p, path, out outErr);
		}
		
		/// <summary>
		/// data is pinned or copied as a pointer to its first byte and len is passed as given;
		/// nothing here checks len against data.Length, so callers must keep len within the array.
		/// </summary>
		public void SetData(byte[] data, int len, out string outErr)
		{
			if (Product.Uses32Bit) N.SetData_32(_p, data, len, out outErr); else N.SetData_64(_p, data, len, out outErr);
		}
		
		/// <summary>
		/// Only msk's raw pointer is passed, so the mask image must still be live (not deleted) for
		/// the duration of the call; invert crosses as a 4-byte Win32 BOOL.
		/// </summary>
		public void SetMask(NImage msk, bool invert, out string outErr)
		{
			if (Product.Uses32Bit) N.SetMask_32(_p, msk._p, invert, out outErr); else N.SetMask_64(_p, msk._p, invert, out outErr);
		}
		
		/// <summary>
		/// The native side returns a BSTR, which the marshaller converts to a managed string and
		/// frees, so a fresh string is built on every read.
		/// </summary>
		public string Type { get { return Product.Uses32Bit ? N.get_Type_32(_p) : N.get_Type_64(_p); } }
		
		/// <summary>
		/// The integer is forwarded without range checks; its meaning is defined by the native
		/// export.
		/// </summary>
		public void SetModule(int val)
		{
			if (Product.Uses32Bit) N.SetModule_32(_p, val); else N.SetModule_64(_p, val);
		}
		
		/// <summary>
		/// errorHandling is passed straight through with no validation on this side.
		/// </summary>
		public void SetEPSDefaults(int errorHandling)
		{
			if (Product.Uses32Bit) N.SetEPSDefaults_32(_p, errorHandling); else N.SetEPSDefaults_64(_p, errorHandling);
		}
		
		/// <summary>
		/// Each read is a native call; cache the value in a local when using it inside a loop.
		/// </summary>
		public int FrameCount { get { return Product.Uses32Bit ? N.get_FrameCount_32(_p) : N.get_FrameCount_64(_p); } }
		
		/// <summary>
		/// Returned as a double straight from the native export, with no conversion here.
		/// </summary>
		public double FrameRate { get { return Product.Uses32Bit ? N.get_FrameRate_32(_p) : N.get_FrameRate_64(_p); } }
		
		/// <summary>
		/// Reading and writing both go to native code, so there is no managed copy that could drift
		/// from the native frame index.
		/// </summary>
		public int Frame { 
			// Fetched from native code on every access.
			get { return Product.Uses32Bit ? N.get_Frame_32(_p) : N.get_Frame_64(_p); } 
			// The value is forwarded without bounds checks against FrameCount.
			set { if (Product.Uses32Bit) N.put_Frame_32(_p, value); else N.put_Frame_64(_p, value); }
		}
		
		/// <summary>
		/// Read from native code on each access, like Height below.
		/// </summary>
		public int Width { get { return Product.Uses32Bit ? N.get_Width_32(_p) : N.get_Width_64(_p); } }
		
		public int Height { get { return Product.Uses32Bit ? N.get_Height_32(_p) : N.get_Height_64(_p); } }
		
		/// <summary>
		/// The native BOOL return is converted to a managed bool by default marshaling.
		/// </summary>
		public bool HasRealRes { get { return Product.Uses32Bit ? N.get_HasRealRes_32(_p) : N.get_HasRealRes_64(_p); } }
		
		/// <summary>
		/// Horizontal value read from native code on each call; HasRealRes is a separate query.
		/// </summary>
		public double HRes { get { return Product.Uses32Bit ? N.get_HRes_32(_p) : N.get_HRes_64(_p); } }
		
		/// <summary>
		/// Vertical counterpart of HRes, fetched the same way.
		/// </summary>
		public double VRes { get { return Product.Uses32Bit ? N.get_VRes_32(_p) : N.get_VRes_64(_p); } }
		
		/// <summary>
		/// The native call returns a pointer that is wrapped in a new NRect on each call, so two
		/// calls give two separate wrappers.
		/// </summary>
		public NRect get_Selection()
		{
			return new NRect(Product.Uses32Bit ? N.get_Selection_32(_p) : N.get_Selection_64(_p));
		}
		
		/// <summary>
		/// Same pattern as get_Selection: each call wraps a freshly returned pointer in a new
		/// NRect.
		/// </summary>
		public NRect get_BoundingBox()
		{
			return new NRect(Product.Uses32Bit ? N.get_BoundingBox_32(_p) : N.get_BoundingBox_64(_p));
		}
		
		/// <summary>
		/// Native BOOL marshaled to a managed bool on each read.
		/// </summary>
		public bool Indirect { get { return Product.Uses32Bit ? N.get_Indirect_32(_p) : N.get_Indirect_64(_p); } }
		
		/// <summary>
		/// Calls a different export than Delete and leaves _p unchanged, so the same handle is
		/// still what later calls on this struct pass; Delete is the only method here that invokes
		/// the native delete export.
		/// </summary>
		public void Clear()
		{
			if (Product.Uses32Bit) N.Clear_32(_p); else N.Clear_64(_p);
		}
		
		#pragma warning disable 1591
		/// <summary>
		/// SuppressUnmanagedCodeSecurity skips the runtime's per-call stack walk for unmanaged code
		/// permission on these declarations. Every pair shares one EntryPoint name, differing only
		/// in the DLL, and every declaration uses ExactSpelling (no A/W suffix search), Unicode
		/// strings, Cdecl and SetLastError, so Marshal.GetLastWin32Error reflects the last call.
		/// </summary>
		[System.Security.SuppressUnmanagedCodeSecurity]
		static class N
		{
			/// <summary>
			/// The 32-bit and 64-bit declarations need distinct managed names because both bind to
			/// the same export name in different DLLs.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_New", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern System.IntPtr New_32(System.IntPtr invoke);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_New", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern System.IntPtr New_64(System.IntPtr invoke);
			
			/// <summary>
			/// Receives the raw handle from NImage.Delete.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_Delete", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void Delete_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_Delete", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void Delete_64(System.IntPtr img);
			
			/// <summary>
			/// path goes in as a UTF-16 pointer; outErr comes back as a BSTR that the marshaller
			/// turns into a managed string and frees.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_SetFile", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetFile_32(System.IntPtr img, string path, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string outErr);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_SetFile", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetFile_64(System.IntPtr img, string path, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string outErr);
			
			/// <summary>
			/// LPArray with U1 elements passes the byte array as a pointer to unsigned bytes; len
			/// travels separately because the native side receives no array length.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_SetData", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetData_32(System.IntPtr img, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType=System.Runtime.InteropServices.UnmanagedType.U1)] byte[] data, int len, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string outErr);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_SetData", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetData_64(System.IntPtr img, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType=System.Runtime.InteropServices.UnmanagedType.U1)] byte[] data, int len, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string outErr);
			
			/// <summary>
			/// Both handles are raw pointers; the managed bool is marshaled as a 4-byte BOOL.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_SetMask", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetMask_32(System.IntPtr img, System.IntPtr msk, bool invert, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string outErr);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_SetMask", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetMask_64(System.IntPtr img, System.IntPtr msk, bool invert, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string outErr);
			
			/// <summary>
			/// The return attribute makes the marshaller treat the result as a BSTR, converting and
			/// releasing it.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_Type", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public static extern string get_Type_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_Type", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public static extern string get_Type_64(System.IntPtr img);
			
			/// <summary>
			/// A plain int argument, forwarded from SetModule unchanged.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_SetModule", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetModule_32(System.IntPtr img, int val);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_SetModule", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetModule_64(System.IntPtr img, int val);
			/// <summary>
			/// Forwarded from SetEPSDefaults without conversion.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_SetEPSDefaults", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetEPSDefaults_32(System.IntPtr img, int errorHandling);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_SetEPSDefaults", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void SetEPSDefaults_64(System.IntPtr img, int errorHandling);
			
			/// <summary>
			/// Returns a 32-bit int on both platforms.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_FrameCount", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern int get_FrameCount_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_FrameCount", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern int get_FrameCount_64(System.IntPtr img);
			
			/// <summary>
			/// double return values travel by value with no marshaling work.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_FrameRate", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern double get_FrameRate_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_FrameRate", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern double get_FrameRate_64(System.IntPtr img);
			
			/// <summary>
			/// Getter export for the Frame property; the setter is the put_Frame pair below.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_Frame", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern int get_Frame_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_Frame", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern int get_Frame_64(System.IntPtr img);
			/// <summary>
			/// The setter takes the handle and the new frame index.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_put_Frame", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void put_Frame_32(System.IntPtr img, int val);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_put_Frame", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void put_Frame_64(System.IntPtr img, int val);
			
			/// <summary>
			/// Width and Height are separate exports, each costing one native call.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_Width", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern int get_Width_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_Width", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern int get_Width_64(System.IntPtr img);
			
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_Height", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern int get_Height_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_Height", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern int get_Height_64(System.IntPtr img);
			
			/// <summary>
			/// A bool return is read as a 4-byte Win32 BOOL by default marshaling.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_HasRealRes", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern bool get_HasRealRes_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_HasRealRes", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern bool get_HasRealRes_64(System.IntPtr img);
			
			/// <summary>
			/// Returns a double for the horizontal value.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_HRes", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern double get_HRes_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_HRes", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern double get_HRes_64(System.IntPtr img);
			
			/// <summary>
			/// Returns a double for the vertical value.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_VRes", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern double get_VRes_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_VRes", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern double get_VRes_64(System.IntPtr img);
			
			/// <summary>
			/// Returns a raw pointer that NImage.get_Selection wraps in NRect.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_Selection", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern System.IntPtr get_Selection_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_Selection", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern System.IntPtr get_Selection_64(System.IntPtr img);
			
			/// <summary>
			/// Returns a raw pointer that NImage.get_BoundingBox wraps in NRect.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_BoundingBox", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern System.IntPtr get_BoundingBox_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_BoundingBox", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern System.IntPtr get_BoundingBox_64(System.IntPtr img);
			
			/// <summary>
			/// Same BOOL-to-bool marshaling as get_HasRealRes.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_get_Indirect", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern bool get_Indirect_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_get_Indirect", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern bool get_Indirect_64(System.IntPtr img);
			
			/// <summary>
			/// Called by NImage.Clear; takes only the handle and returns nothing.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("ABCpdf8-32.dll", EntryPoint="NImage_Clear", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void Clear_32(System.IntPtr img);
			[System.Runtime.InteropServices.DllImport("ABCpdf8-64.dll", EntryPoint="NImage_Clear", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError=true)]
			public static extern void Clear_64(System.IntPtr img);
		}
		#pragma warning restore 1591
		
	}
	#pragma warning restore 1591
}
