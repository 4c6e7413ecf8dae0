/*
 * Reads a graph link's label against the GraphLinkLabel enum class from the cache, along with the
 * source and target cell ids.
 */
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class GraphLink : CachingDependentRef
{
    public GraphLink(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public GraphLink(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    public string Label => GetAttrEnumValueStr(nameof(Label), _cache.GraphLinkLabelClass, null);
    
    /// <summary>
    /// The -1L literal picks the long overload, as GraphCell.CellId does.
    /// </summary>
    public long SourceCellId => GetAttr(nameof(SourceCellId), -1L);
    
    public long TargetCellId => GetAttr(nameof(TargetCellId), -1L);
}
