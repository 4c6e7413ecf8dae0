/*
 * Extends FloatingItem with a graph-data child that is released before the inherited lists.
 */
using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class FormItem : FloatingItem
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RefAccessor _refFlags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private GraphData _data;

    public FormItem(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public FormItem(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    /// <summary>
    /// Each class in this chain keeps its own private _refFlags, so this check covers only _data;
    /// FloatingItem checks its own flags for the lists.
    /// </summary>
    public override void Dispose()
    {
        if (_refFlags.HasRefFlags != 0)
        {
            _data?.Dispose();
        }

        base.Dispose();
    }
}
