using System;
using System.Runtime.InteropServices;

namespace Inventor {
    /// <summary>
    /// The document as Documents.Open and the Documents indexer return it; the helper works with it
    /// through Document.
    /// </summary>
    [Guid("1fdebecc-0433-4dd8-bac1-160a59e34aa4")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _Document : Document {
    }
}
