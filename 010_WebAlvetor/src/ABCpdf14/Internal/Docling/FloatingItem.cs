/*
 * Base wrapper for items that carry caption, footnote and reference lists and an image reference,
 * built on DocItem. Dispose releases the three lists only when this class's own reference flags
 * are non-zero, then hands over to DocItem.
 */
using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal class FloatingItem : DocItem
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RefAccessor _refFlags;
    
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DependentRefList<RefItem> _Captions;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DependentRefList<RefItem> _footnotes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DependentRefList<RefItem> _references;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ImageRef _image;

    public FloatingItem(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public FloatingItem(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    /// <summary>
    /// Subclasses such as FormItem release their own children first and then call this, so these
    /// lists go after the subclass's data.
    /// </summary>
    public override void Dispose()
    {
        if (_refFlags.HasRefFlags != 0)
        {
            _Captions?.Dispose();
            _footnotes?.Dispose();
            _references?.Dispose();
        }

        base.Dispose();
    }
}
