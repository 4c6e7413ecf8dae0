/*
 * Describes to native code, in sequential layout, the callback it may call and the unmanaged sizes
 * of the structs shared across the boundary, together with the executing assembly's version.
 */
using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf6.Flash;
namespace WebAlvetor.ABCpdf6.Internal {
	[StructLayout(LayoutKind.Sequential)]
	internal struct ManagedMethodList {
		/// <summary>
		/// The delegate is marshaled as a native function pointer, which does not keep the delegate
		/// alive, so managed code must keep this instance referenced while native code may still
		/// call it.
		/// </summary>
		[MarshalAs(UnmanagedType.FunctionPtr)]
		public CallWithSwfBitmapDelegate CallWithSwfBitmap;
		public ManagedMethodList(CallWithSwfBitmapDelegate callWithSwfBitmap) {
			CallWithSwfBitmap = callWithSwfBitmap;
		}
	}
	[StructLayout(LayoutKind.Sequential)]
	internal struct StructSizeList {
		public int StructSizeListSize;
		public int ManagedMethodListSize;
		public int FlashPlayerParamsSize;
		public int RecolorCallbackParamsSize;
		public int VersionMajor;
		public int VersionMinor;
		public int VersionBuild;
		public int VersionRevision;
		/// <summary>
		/// The bool argument is unused; it exists because a struct here cannot declare a
		/// parameterless constructor, and each size comes from Marshal.SizeOf, which gives the
		/// unmanaged layout size.
		/// </summary>
		public StructSizeList(bool dummy) {
			StructSizeListSize = Marshal.SizeOf(typeof(StructSizeList));
			ManagedMethodListSize = Marshal.SizeOf(typeof(ManagedMethodList));
			FlashPlayerParamsSize = Marshal.SizeOf(typeof(FlashPlayerParams));
			RecolorCallbackParamsSize = Marshal.SizeOf(typeof(WebAlvetor.ABCpdf6.Operations.Operation.CallbackParams));
			VersionMajor = _version.Major;
			VersionMinor = _version.Minor;
			VersionBuild = _version.Build;
			VersionRevision = _version.Revision;
		}
		private static System.Version _version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
	}
}
