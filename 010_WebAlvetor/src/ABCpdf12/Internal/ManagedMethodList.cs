using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf12.Internal
{
    /// <summary>
    /// Table of managed callbacks passed to native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ManagedMethodList
    {
        /// <summary>Managed callback (Flash.SwfImport).</summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public WebAlvetor.ABCpdf12.Internal.Flash.CallWithSwfBitmapDelegate CallWithSwfBitmap;
        /// <summary>Managed callback (NDoc.GetContentStream).</summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public NDoc.GetContentStreamDelegate GetContentStream;
        /// <summary>Managed callback (NIndirectObject.CallExporter).</summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public NIndirectObject.CallExporterDelegate CallExporter;
        /// <summary>Managed callback (Internal.ManagedResource.ManagedResourceManager.Instance.Invoke).</summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public WebAlvetor.ABCpdf12.Internal.ManagedResource.ManagedResourceManager.InvokeDelegate InvokeResourceManager;
        /// <summary>Managed callback (PDFException.Throw).</summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PDFException.ThrowDelegate ThrowManagedException;
        /// <summary>Managed callback; left unset by the constructor.</summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public GetStrDelegate GetErrorMessage;
        /// <summary>Sets all callbacks except GetErrorMessage, which stays null.</summary>
        public ManagedMethodList(bool init)
        {
            // A struct constructor must assign every field before returning, so the unused
            // callback is still set explicitly to null.
            GetErrorMessage = null;
            // Each assignment creates a new delegate instance; native code holds only the
            // resulting function pointers, so this struct or its delegates must stay reachable
            // while native code may call them, or the garbage collector can free them.
            CallWithSwfBitmap = WebAlvetor.ABCpdf12.Internal.Flash.SwfImport.CallWithSwfBitmap;
            GetContentStream = NDoc.GetContentStream;
            CallExporter = NIndirectObject.CallExporter;
            // Binds to the current Instance at construction time; a later change of Instance does
            // not alter this callback.
            InvokeResourceManager = WebAlvetor.ABCpdf12.Internal.ManagedResource.ManagedResourceManager.Instance.Invoke;
            ThrowManagedException = PDFException.Throw;
        }
    }
}
