/*
 * Declares the dispatch interfaces for the application object and its document collection; Module1
 * gets an Application, turns on SilentOperation, opens one file through Documents.Open and quits
 * the application only when it started it itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Inventor {
    [Guid("70109AA0-63C1-11D2-B78B-0060B0EC020B")]
    [ComImport]
    [DefaultMember("Type")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Application {
        [DispId(0)]
        ObjectTypeEnum Type { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(0)] get; }

        [DispId(50331907)]
        Documents Documents { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50331907)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(50331916)]
        bool Visible { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50331916)] get; [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50331916)] [param: In] set; }

        /// <summary>
        /// Module1 saves the current value, sets it to true for the print run and restores the
        /// saved value in a finally block.
        /// </summary>
        [DispId(50331954)]
        bool SilentOperation { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50331954)] get; [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50331954)] [param: In] set; }

        /// <summary>
        /// Module1 calls this only on an instance it created, not on one it attached to.
        /// </summary>
        [DispId(50331913)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void Quit();
    }

    [Guid("70109AA2-63C1-11D2-B78B-0060B0EC020B")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Documents : IEnumerable {
        [DispId(0)]
        _Document this[[In] int Index] { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Module1 passes -1 != 0, which is true and the same as the default, and assigns the
        /// result to a Document variable.
        /// </summary>
        [DispId(50332418)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.Interface)]
        _Document Open([In] [MarshalAs(UnmanagedType.BStr)] string FullDocumentName, [In] bool OpenVisible = true);
    }
}
