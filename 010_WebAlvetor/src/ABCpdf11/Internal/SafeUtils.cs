/*
 * Thin static wrappers, under SecuritySafeCritical, around Marshal, GCHandle, GC, Type and
 * Environment calls, so other code reaches these platform operations through one class. Each
 * method forwards its arguments unchanged and returns the library result. The environment methods
 * first assert a code-access permission scoped to the named variable or to path discovery.
 */
namespace WebAlvetor.ABCpdf11.Internal {
	using System;
	using System.Resources;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Security.Permissions;

	[ SecuritySafeCritical ]
	internal static class SafeUtils {
		/// <summary>
		/// Bytes per UTF-16 code unit; Writer relies on the same size when it halves byte counts.
		/// </summary>
		public const int Marshal_WCharSize = 2;

		#region · Marshal Emulation Methods ·

		/// <summary>
		/// Converts the error saved from the last platform call into an HRESULT, so it must run
		/// before another such call overwrites that error.
		/// </summary>
		public static int Marshal_GetHRForLastWin32Error() {
			return Marshal.GetHRForLastWin32Error();
		}
		
		public static Exception Marshal_GetExceptionForHR( int error ) {
			return Marshal.GetExceptionForHR( error );
		}
		
		/// <summary>
		/// Returns the remaining reference count of the runtime callable wrapper.
		/// </summary>
		public static int Marshal_ReleaseComObject( object obj ) {
			return Marshal.ReleaseComObject( obj );
		}
		
		/// <summary>
		/// Frees memory from Marshal_SecureStringToCoTaskMemUnicode after zeroing it, so the two
		/// are used as a pair.
		/// </summary>
		public static void ZeroFreeCoTaskMemUnicode( IntPtr p ) {
			Marshal.ZeroFreeCoTaskMemUnicode( p );
		}
		
		public static IntPtr Marshal_SecureStringToCoTaskMemUnicode( System.Security.SecureString s ) {
			return Marshal.SecureStringToCoTaskMemUnicode( s );
		}
		
		public static string Marshal_PtrToStringAnsi( IntPtr p ) {
			return Marshal.PtrToStringAnsi( p );
		}
		
		public static string Marshal_PtrToStringAnsi( IntPtr p, int len ) {
			return Marshal.PtrToStringAnsi( p, len );
		}
		
		public static string Marshal_PtrToStringUni( IntPtr p ) {
			return Marshal.PtrToStringUni( p );
		}
		
		public static string Marshal_PtrToStringUni( IntPtr p, int len ) {
			return Marshal.PtrToStringUni( p, len );
		}
		
		/// <summary>
		/// The BSTR returned must be released with Marshal_FreeBSTR.
		/// </summary>
		public static IntPtr Marshal_StringToBSTR( string s ) {
			return Marshal.StringToBSTR( s );
		}
		
		public static void Marshal_FreeBSTR( IntPtr p ) {
			Marshal.FreeBSTR( p );
		}
		
		public static Delegate Marshal_GetDelegateForFunctionPointer( IntPtr p, Type type ) {
			return Marshal.GetDelegateForFunctionPointer( p, type );
		}
		
		/// <summary>
		/// The delegate must stay referenced for as long as native code may call the pointer, or
		/// the runtime may collect it.
		/// </summary>
		public static IntPtr Marshal_GetFunctionPointerForDelegate( Delegate method ) {
			return Marshal.GetFunctionPointerForDelegate( method );
		}
		
		public static void Marshal_DestroyStructure( IntPtr p, Type type ) {
			Marshal.DestroyStructure( p, type );
		}

		public static object Marshal_PtrToStructure( IntPtr p, Type type ) {
			return Marshal.PtrToStructure( p, type );
		}
		
		/// <summary>
		/// With deleteOld set, the library frees the old structure's contents at p before writing.
		/// </summary>
		public static void Marshal_StructureToPtr( object structure, IntPtr p, bool deleteOld ) {
			Marshal.StructureToPtr( structure, p, deleteOld );
		}

		public static byte Marshal_ReadByte( IntPtr p ) {
			return Marshal.ReadByte( p );
		}
		
		public static byte Marshal_ReadByte( IntPtr p, int offset ) {
			return Marshal.ReadByte( p, offset );
		}
		
		public static short Marshal_ReadInt16( IntPtr p, int offset ) {
			return Marshal.ReadInt16( p, offset );
		}
		public static int Marshal_ReadInt32( IntPtr p ) {
			return Marshal.ReadInt32( p );
		}
		
		public static int Marshal_ReadInt32( IntPtr p, int offset ) {
			return Marshal.ReadInt32( p, offset );
		}
		
		public static long Marshal_ReadInt64( IntPtr p ) {
			return Marshal.ReadInt64( p );
		}
		
		public static long Marshal_ReadInt64( IntPtr p, int offset ) {
			return Marshal.ReadInt64( p, offset );
		}
		
		public static IntPtr Marshal_ReadIntPtr( IntPtr p ) {
			return Marshal.ReadIntPtr( p );
		}
		
		public static IntPtr Marshal_ReadIntPtr( IntPtr p, int offset ) {
			return Marshal.ReadIntPtr( p, offset );
		}
		
		public static void Marshal_WriteByte( IntPtr p, byte v ) {
			Marshal.WriteByte( p, v );
		}
		
		public static void Marshal_WriteByte( IntPtr p, int offset, byte v ) {
			Marshal.WriteByte( p, offset, v );
		}
		
		public static void Marshal_WriteInt16( IntPtr p, short v ) {
			Marshal.WriteInt16( p, v );
		}
		
		public static void Marshal_WriteInt16( IntPtr p, int offset, short v ) {
			Marshal.WriteInt16( p, offset, v );
		}
		
		/// <summary>
		/// Writes a char as its 16-bit value, matching Marshal_WCharSize.
		/// </summary>
		public static void Marshal_WriteInt16( IntPtr p, int offset, char v ) {
			Marshal.WriteInt16( p, offset, v );
		}
		
		public static void Marshal_WriteInt32( IntPtr p, int v ) {
			Marshal.WriteInt32( p, v );
		}
		
		public static void Marshal_WriteInt32( IntPtr p, int offset, int v ) {
			Marshal.WriteInt32( p, offset, v );
		}
		
		public static void Marshal_WriteInt64( IntPtr p, long v ) {
			Marshal.WriteInt64( p, v );
		}
		
		public static void Marshal_WriteInt64( IntPtr p, int offset, long v ) {
			Marshal.WriteInt64( p, offset, v );
		}

		public static void Marshal_WriteIntPtr( IntPtr p, IntPtr v ) {
			Marshal.WriteIntPtr( p, v );
		}
		
		public static void Marshal_WriteIntPtr( IntPtr p, int offset, IntPtr v ) {
			Marshal.WriteIntPtr( p, offset, v );
		}

		public static void Marshal_Copy( byte[] source, int index, IntPtr dest, int length ) {
			Marshal.Copy( source, index, dest, length );
		}
		
		public static void Marshal_Copy( IntPtr source, byte[] dest, int index, int length ) {
			Marshal.Copy( source, dest, index, length );
		}
		
		/// <summary>
		/// Here length counts chars, not bytes, which is why Writer passes half its byte counts.
		/// </summary>
		public static void Marshal_Copy( IntPtr source, char[] dest, int index, int length ) {
			Marshal.Copy( source, dest, index, length );
		}
		
		public static void Marshal_Copy( IntPtr source, int[] dest, int index, int length ) {
			Marshal.Copy( source, dest, index, length );
		}
		
		public static void Marshal_Copy( IntPtr source, IntPtr[] dest, int index, int length ) {
			Marshal.Copy( source, dest, index, length );
		}
		
		public static void Marshal_Copy( IntPtr source, float[] dest, int index, int length ) {
			Marshal.Copy( source, dest, index, length );
		}
		
		public static void Marshal_Copy( IntPtr source, double[] dest, int index, int length ) {
			Marshal.Copy( source, dest, index, length );
		}
		#endregion

		#region · Type Emulation Methods ·

		public static Type Type_GetTypeFromProgID( string progID ) {
			return Type.GetTypeFromProgID( progID );
		}

		#endregion

		#region · GC Emulation Methods ·

		/// <summary>
		/// The pressure added stays counted until GC_RemoveMemoryPressure is called with the same
		/// size.
		/// </summary>
		public static void GC_AddMemoryPressure( long size ) {
			GC.AddMemoryPressure( size );
		}

		public static void GC_RemoveMemoryPressure( long size ) {
			GC.RemoveMemoryPressure( size );
		}

		#endregion

		#region · GCHandle Emulation Methods ·

		public static GCHandle GCHandle_Alloc( object v, GCHandleType type ) {
			return GCHandle.Alloc( v, type );
		}

		/// <summary>
		/// Passed by ref because GCHandle is a struct, so Free and SetTarget act on the caller's
		/// handle and not on a copy.
		/// </summary>
		public static void GCHandle_Free( ref GCHandle handle ) {
			handle.Free();
		}

		/// <summary>
		/// Valid only for a handle allocated with GCHandleType.Pinned.
		/// </summary>
		public static IntPtr GCHandle_AddrOfPinnedObject( ref GCHandle handle ) {
			return handle.AddrOfPinnedObject();
		}

		public static void GCHandle_SetTarget( ref GCHandle handle, object v ) {
			handle.Target = v;
		}

		#endregion

		#region · Environment Emulation Methods ·

		public static string GetEnvironmentVariable( string envVar ) {
			// The assert lets the read of just this variable pass a permission demand even when
			// callers lack that permission, for the rest of the method.
			new EnvironmentPermission( EnvironmentPermissionAccess.Read, envVar ).Assert();
			return Environment.GetEnvironmentVariable( envVar );
		}

		public static void SetEnvironmentVariable( string envVar, string v ) {
			new EnvironmentPermission( EnvironmentPermissionAccess.Write, envVar ).Assert();
			Environment.SetEnvironmentVariable( envVar, v );
		}

		/// <summary>
		/// Only the variable named by envVar is asserted, while s is the text whose references get
		/// expanded.
		/// </summary>
		public static string ExpandEnvironmentVariables( string envVar, string s ) {
			new EnvironmentPermission( EnvironmentPermissionAccess.Read, envVar ).Assert();
			return Environment.ExpandEnvironmentVariables( s );
		}

		/// <summary>
		/// The attribute asserts path discovery for all files, so GetFolderPath can report the
		/// folder regardless of caller permissions.
		/// </summary>
		[ FileIOPermission( SecurityAction.Assert, AllFiles = FileIOPermissionAccess.PathDiscovery ) ]
		public static string Environment_GetFolderPath( Environment.SpecialFolder folder ) {
			return Environment.GetFolderPath( folder );
		}

		#endregion

		/// <summary>
		/// Wraps p and len in a PtrStream opened with FileAccess.Read.
		/// </summary>
		public static PtrStream NewReadPtrStream( IntPtr p, long len ) {
			return new PtrStream( p, len, System.IO.FileAccess.Read );
		}
	}
}
