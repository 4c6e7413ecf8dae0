/*
 * Declares the dispatch interface for a drawing's print settings; Module1 gets it by casting
 * Document.PrintManager, assigns printer, copies, scale and colour mode, then calls SubmitPrint.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Inventor {
    [Guid("55C72DAA-3307-43D6-89F0-CBF7DD348E4D")]
    [ComImport]
    [DefaultMember("Type")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DrawingPrintManager {
        [DispId(0)]
        ObjectTypeEnum Type { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(0)] get; }

        /// <summary>
        /// Marshalled as a BSTR in both directions; Module1 assigns the printer name taken
        /// unchanged from the command line.
        /// </summary>
        [DispId(50351361)]
        string Printer { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50351361)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50351361)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Module1 only gets here with a count of at least 1, because Main exits earlier for
        /// smaller values.
        /// </summary>
        [DispId(50351362)]
        int NumberOfCopies { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50351362)] get; [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50351362)][param: In] set; }

        [DispId(50351368)]
        PrintColorModeEnum ColorMode { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50351368)] get; [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50351368)][param: In] set; }

        [DispId(50351369)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void SubmitPrint();

        [DispId(50351617)]
        PrintScaleModeEnum ScaleMode { [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50351617)] get; [MethodImpl(MethodImplOptions.PreserveSig)] [DispId(50351617)] [param: In] set; }
    }
}
