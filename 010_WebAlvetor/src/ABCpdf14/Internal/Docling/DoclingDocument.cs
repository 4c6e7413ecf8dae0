/*
 * Wraps a Python document object, reading Version and Name as string attributes. It holds optional
 * wrappers for the document's origin, body, item lists and page dictionary. Dispose releases those
 * child wrappers before the document's own reference.
 */
using WebAlvetor.ABCpdf14.Internal.Python;
using WebAlvetor.PythonNet;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;


internal sealed class DoclingDocument : CachingDependentRef
{
	private CachingDependentRef.RefAccessor _refs; // children, porvenances & seq ordering

	private DocumentOrigin? _origin;
	private GroupItem? _body;
	private DependentRefList<GroupItem>? _groups;
	private DependentRefList<TextItem>? _texts;
	private DependentRefList<PictureItem>? _pictures;
	private DependentRefList<TableItem>? _tables;
	private DependentRefList<KeyValueItem>? _keyValueItems;
	private DependentRefList<FormItem>? _formItems;
	/// <summary>
	/// Pages are keyed by a long value rather than by list position.
	/// </summary>
	private DependentRefDict<long, PageItem>? _pages;


	public DoclingDocument(DocumentCache cache, in NewReference reference)
		: base(cache, in reference)
	{
	}

	public DoclingDocument(DocumentCache cache, BorrowedReference reference)
		: base(cache, reference)
	{
	}

	public string? Version => GetAttr<string>(nameof(Version), null);

	public string? Name => GetAttr<string>(nameof(Name), null);

	public override void Dispose()
	{
		// Child wrappers are released only when _refs reports a nonzero flag set. Null children
		// are skipped by the null-conditional calls.
		if (_refs.HasRefFlags != 0)
		{
			_origin?.Dispose();
			_body?.Dispose();
			_groups?.Dispose();
			_texts?.Dispose();
			_pictures?.Dispose();
			_tables?.Dispose();
			_keyValueItems?.Dispose();
			_formItems?.Dispose();
			_pages?.Dispose();
		}
		// The base disposal runs last, after every child wrapper has been released.
		base.Dispose();
	}
}
