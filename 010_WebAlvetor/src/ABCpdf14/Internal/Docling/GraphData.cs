/*
 * Holds a graph's list of GraphCell wrappers and its list of GraphLink wrappers. When its
 * reference flags are non-zero, it releases both lists before the base class is disposed.
 */
using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class GraphData : CachingDependentRef
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RefAccessor _refFlags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DependentRefList<GraphCell> _cells;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DependentRefList<GraphLink> _links;

    public GraphData(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public GraphData(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    public override void Dispose()
    {
        if (_refFlags.HasRefFlags != 0)
        {
            _cells?.Dispose();
            _links?.Dispose();
        }

        base.Dispose();
    }
}
