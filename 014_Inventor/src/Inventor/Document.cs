/*
 * Declares the dispatch interface Module1 uses to read a document's kind, reach its print manager
 * and close it; calls go through IDispatch by the DispId shown, so those numbers must match the
 * server's.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Inventor {
    [Guid("70109AA1-63C1-11D2-B78B-0060B0EC020B")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Type")]
    public interface Document {
        [DispId(0)]
        ObjectTypeEnum Type { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(0)] get; }

        [DispId(50332172)]
        DocumentTypeEnum DocumentType { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50332172)] get; }

        [DispId(50332167)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void Close([In] bool SkipSave = false);

        /// <summary>
        /// Typed as the general manager; Module1 casts it to DrawingPrintManager when the document
        /// is a drawing.
        /// </summary>
        [DispId(50332209)]
        PrintManager PrintManager { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50332209)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
