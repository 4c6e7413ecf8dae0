/*
 * Reads the MIME type, binary hash and file name of a wrapped Python object through the base
 * class's attribute access, and owns a URL wrapper that it releases on disposal when its reference
 * flags are non-zero.
 */
using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class DocumentOrigin : CachingDependentRef
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RefAccessor _refFlags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private BaseUrl _Uri;

    public DocumentOrigin(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public DocumentOrigin(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    public string MimeType => GetAttr(nameof(MimeType), (string)null);
    
    /// <summary>
    /// The ulong literal 0ul picks the unsigned overload of GetAttr for the hash.
    /// </summary>
    public ulong BinaryHash => GetAttr(nameof(BinaryHash), 0ul);
    
    public string FileName => GetAttr(nameof(FileName), (string)null);
    

    public override void Dispose()
    {
        if (_refFlags.HasRefFlags != 0)
        {
            _Uri?.Dispose();
        }

        base.Dispose();
    }
}
