/*
 * Lays out four managed delegates in declaration order so that native code can call back into
 * managed code through function pointers. The SWF bitmap, content stream, exporter and resource
 * manager callbacks are placed in a fixed order. Reordering or inserting fields changes which
 * callback each position in the native structure receives.
 */
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Internal.Flash;
using WebAlvetor.ABCpdf10.Internal.ManagedResource;
using NDoc = WebAlvetor.ABCpdf10.Internal.NDoc;
using NIndirectObject = WebAlvetor.ABCpdf10.Internal.NIndirectObject;

namespace WebAlvetor.ABCpdf10.Internal
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct ManagedMethodList
	{
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public CallWithSwfBitmapDelegate CallWithSwfBitmap;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public NDoc.GetContentStreamDelegate GetContentStream;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public NIndirectObject.CallExporterDelegate CallExporter;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ManagedResourceManager.InvokeDelegate InvokeResourceManager;

		/// <summary>
		/// The parameter is never read. The constructor binds every field to a static or singleton
		/// managed method, so a struct built with it has no null callbacks.
		/// </summary>
		public ManagedMethodList(bool dummy)
		{
			CallWithSwfBitmap = SwfImport.CallWithSwfBitmap;
            GetContentStream = NDoc.GetContentStream;
			CallExporter = NIndirectObject.CallExporter;
			InvokeResourceManager = ManagedResourceManager.Instance.Invoke;
		}
	}
}
