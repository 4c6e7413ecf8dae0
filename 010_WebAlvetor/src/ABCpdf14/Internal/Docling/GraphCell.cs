/*
 * Wraps one graph cell. It reads the cell's label as an enum value string, a numeric id and two
 * text attributes, and owns provenance and item-reference children that it disposes when its flags
 * are non-zero.
 */
using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class GraphCell : CachingDependentRef
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RefAccessor _refFlags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ProvenanceItem _Prov;
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RefItem _item_ref;

    public GraphCell(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public GraphCell(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    /// <summary>
    /// Passes the GraphCellLabel class from the cache; if no docling class has been read yet, this
    /// first use imports the docling module.
    /// </summary>
    public string Label => GetAttrEnumValueStr(nameof(Label), _cache.GraphCellLabelClass, null);
    
    /// <summary>
    /// The -1L literal picks the long overload of GetAttr for the id.
    /// </summary>
    public long CellId => GetAttr(nameof(CellId), -1L);
    
    public string Text => GetAttr(nameof(Text), (string)null);
    
    public string Orig => GetAttr(nameof(Orig), (string)null);

    public override void Dispose()
    {
        if (_refFlags.HasRefFlags != 0)
        {
            _Prov?.Dispose();
            _item_ref?.Dispose();
        }

        base.Dispose();
    }
}
