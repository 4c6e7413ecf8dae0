/*
 * Reads an image's MIME type and dpi, and owns a size child and a URI child that is either a URL
 * or a Python path wrapper. Both children are released before the base class when its reference
 * flags are non-zero.
 */
using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class ImageRef : CachingDependentRef
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RefAccessor _refFlags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Size _Size;
    
    /// <summary>
    /// The union type lets this one field hold either wrapper, and disposal goes through the union
    /// rather than the concrete type.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IRefUnion<BaseUrl, PythonPath> _uri;

    public ImageRef(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public ImageRef(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    public string MimeType => GetAttr(nameof(MimeType), (string)null);
    
    public long Dpi => GetAttr(nameof(Dpi), -1L);

    public override void Dispose()
    {
        if (_refFlags.HasRefFlags != 0)
        {
            _Size?.Dispose();
            _uri?.Dispose();
        }

        base.Dispose();
    }
}
