/*
 * Starts the native core engine once per AppDomain and keeps the handle it returns. The first read
 * of Data builds a StructSizeList (marshalled struct sizes, assembly version and runtime
 * directory) and a ManagedMethodList of delegates marshalled as function pointers. It checks the
 * engine's version against the assembly's and passes both structs by reference to
 * InitializeCoreEngine. The handle is released through FinalizeCoreEngine when the domain unloads.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using NDoc = WebAlvetor.ABCpdfEngine3.NDoc;
using NIndirectObject = WebAlvetor.ABCpdfEngine3.NIndirectObject;
using ManagedResourceManager = WebAlvetor.ABCpdf7.Internal.ManagedResource.ManagedResourceManager;

namespace WebAlvetor.ABCpdf7.Internal {
	/// <summary>
	/// The bool parameter only provides a constructor that fills every delegate, since a C# struct
	/// of this kind cannot declare a parameterless one.
	/// </summary>
	internal struct ManagedMethodList {
		[MarshalAs(UnmanagedType.FunctionPtr)] public WebAlvetor.ABCpdf7.Flash.CallWithSwfBitmapDelegate CallWithSwfBitmap;

		[MarshalAs(UnmanagedType.FunctionPtr)] public NDoc.GetContentStreamDelegate GetContentStream;
		[MarshalAs(UnmanagedType.FunctionPtr)] public NIndirectObject.CallWithPageContentDelegate CallWithPageContent;

		[MarshalAs(UnmanagedType.FunctionPtr)] public ManagedResourceManager.InvokeDelegate InvokeResourceManager;

		public ManagedMethodList(bool dummy) {
			CallWithSwfBitmap = Flash.SwfImport.CallWithSwfBitmap;
			GetContentStream = NDoc.GetContentStream;
			CallWithPageContent = NIndirectObject.CallWithPageContent;
			// This delegate is bound to the resource manager's singleton instance.
			InvokeResourceManager = ManagedResourceManager.Instance.Invoke;
		}
	}

	/// <summary>
	/// Gives native code the marshalled sizes of the structs the two sides exchange, plus the
	/// assembly version and the runtime directory.
	/// </summary>
	internal struct StructSizeList {
		public int StructSizeListSize;
		public int ManagedMethodListSize;
		public int FlashPlayerParamsSize;
		public int CallbackParamsSize;
		public int VersionMajor;
		public int VersionMinor;
		public int VersionBuild;
		public int VersionRevision;
		[MarshalAs(UnmanagedType.LPWStr)] public string RuntimeDirectory;
		public int ColorMatrixSize;

		/// <summary>
		/// Asserts path-discovery permission so that GetRuntimeDirectory can be called even when
		/// callers up the stack do not hold it.
		/// </summary>
		[FileIOPermission(SecurityAction.Assert, AllFiles = FileIOPermissionAccess.PathDiscovery)]
		public StructSizeList(bool dummy) {
			StructSizeListSize = Marshal.SizeOf(typeof(StructSizeList));
			ManagedMethodListSize = Marshal.SizeOf(typeof(ManagedMethodList));
			FlashPlayerParamsSize = Marshal.SizeOf(typeof(WebAlvetor.ABCpdf7.Flash.FlashPlayerParams));
			CallbackParamsSize = Marshal.SizeOf(typeof(WebAlvetor.ABCpdf7.Operations.Operation.CallbackParams));
			System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			VersionMajor = version.Major;
			VersionMinor = version.Minor;
			VersionBuild = version.Build;
			VersionRevision = version.Revision;
			RuntimeDirectory = RuntimeEnvironment.GetRuntimeDirectory();
			ColorMatrixSize = Marshal.SizeOf(typeof(ColorMatrixStruct));
		}
	}

	internal class ManagedInvoke {
		private static ManagedInvoke Instance;
		private readonly ManagedMethodList _methodList;
		private IntPtr _data;

		/// <summary>
		/// Double-checked lazy creation: the memory barrier makes the constructor's writes complete
		/// before Instance is published, and if the constructor throws, Instance stays null so the
		/// next read tries again.
		/// </summary>
		public static IntPtr Data {
			get {
				if (Instance == null) {
					lock (typeof(ManagedInvoke)) {
						if (Instance == null) {
							ManagedInvoke temp = new ManagedInvoke();
							System.Threading.Thread.MemoryBarrier();
							Instance = temp;
						}
					}
				}
				return Instance._data;
			}
		}

		private ManagedInvoke() {
			StructSizeList structSizeList = new StructSizeList(false);
			int managedVers = structSizeList.VersionMajor * 1000 + structSizeList.VersionMinor * 100 + structSizeList.VersionBuild * 10 + structSizeList.VersionRevision;
			int ceVers = XSettings.Version;
			// An engine older than the assembly is rejected before any initialisation is
			// attempted.
			if (ceVers < managedVers) {
				throw PDFException.Create(System.String.Format(System.Globalization.NumberFormatInfo.InvariantInfo,"{0} {1}-bit core engine version {2} is older than {0} .NET version {3}.{4}.{5}.{6}.","ABCpdf",System.IntPtr.Size <= 4 ? "32" : "64",ceVers,structSizeList.VersionMajor,structSizeList.VersionMinor,structSizeList.VersionBuild,structSizeList.VersionRevision));
			}
			_methodList = new ManagedMethodList(false);
			try {
				// Any exception from initialisation is rethrown with the incompatibility message
				// in front of it.
				_data = WebAlvetor.ABCpdfEngine3.NSettings.InitializeCoreEngine(AppDomain.CurrentDomain.Id,ref _methodList,ref structSizeList);
			}
			catch (Exception e) {
				string message = GetIncompatibleMessage(ceVers,ref structSizeList);
				throw PDFException.Transcode(message,message + ": ",e);
			}
			// A zero handle is also treated as an incompatible engine.
			if (_data == IntPtr.Zero) {
				throw PDFException.Create(GetIncompatibleMessage(ceVers,ref structSizeList));
			}
			AppDomain.CurrentDomain.DomainUnload += AppDomainUnload;
		}
		private static string GetIncompatibleMessage(int ceVers,ref StructSizeList structSizeList) {
			return String.Format(System.Globalization.NumberFormatInfo.InvariantInfo,"{0} {1}-bit core engine version {2} is not compatible with {0} .NET version {3}.{4}.{5}.{6}.","ABCpdf",System.IntPtr.Size <= 4 ? "32" : "64",ceVers,structSizeList.VersionMajor,structSizeList.VersionMinor,structSizeList.VersionBuild,structSizeList.VersionRevision);
		}
		private void AppDomainUnload(object sender, EventArgs e) {
			// _data is cleared before the engine is finalised, so Data returns IntPtr.Zero after
			// unload.
			IntPtr data = _data;
			_data = IntPtr.Zero;
			WebAlvetor.ABCpdfEngine3.NSettings.FinalizeCoreEngine(AppDomain.CurrentDomain.Id,data);
		}
	}
}
