/*
 * Adds to NodeItem a group name and a label, which is read as an enum value string against the
 * cache's GroupLabel class.
 */
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class GroupItem : NodeItem
{
    public GroupItem(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public GroupItem(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    public string Name => GetAttr(nameof(Name), (string)null);
    
    public string Label => GetAttrEnumValueStr(nameof(Label), _cache.GroupLabelClass, null);
}
