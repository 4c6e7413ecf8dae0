using System;
using System.Runtime.InteropServices;

namespace Inventor {
    /// <summary>
    /// Print manager of any document; drawings hand out one that is also a DrawingPrintManager.
    /// </summary>
    [Guid("0afc8a83-c438-4ae4-bdd3-711b7b22efe8")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface PrintManager {
        string Printer { get; set; }

        int NumberOfCopies { get; set; }

        PrintColorModeEnum ColorMode { get; set; }

        /// <summary>
        /// Sends the job with the printer, copies and color mode set before this call.
        /// </summary>
        void SubmitPrint();
    }
}
