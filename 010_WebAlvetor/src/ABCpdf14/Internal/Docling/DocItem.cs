using WebAlvetor.ABCpdf14.Internal.Python;
using WebAlvetor.PythonNet;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;


/// <summary>
/// DoclingDocument API <see cref="Docling.DocItem"/> hierarchy mapping.
/// </summary>
internal class DocItem : NodeItem
{
	/// <summary>
	/// Its flags show whether any sub-list such as _prov was created, which lets Dispose skip the
	/// checks.
	/// </summary>
	private CachingDependentRef.RefAccessor _refs; // copies of reference to sublists, various ordering

	private DependentRefList<ProvenanceItem>? _prov;


	public DocItem(DocumentCache cache, in NewReference reference)
		: base(cache, in reference)
	{
	}

	public DocItem(DocumentCache cache, BorrowedReference reference)
		: base(cache, reference)
	{
	}

	/// <summary>
	/// All the possible node-item types.
	/// </summary>
	public string? Label => GetAttrEnumValueStr(nameof(Label), _cache.DocItemLabelClass, null);

	public override void Dispose()
	{
		// Sub-lists are only created when a flag is set, so a zero flag value means nothing cached
		// to release.
		if (_refs.HasRefFlags != 0)
		{
			_prov?.Dispose();
		}
		base.Dispose();
	}

}
