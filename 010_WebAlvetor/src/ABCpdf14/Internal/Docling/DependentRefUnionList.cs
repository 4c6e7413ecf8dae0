/*
 * Exposes a Python list whose elements may belong to either of two classes as an IList of
 * IRefUnion<T1, T2>. Each element is converted lazily through the base class's cached element
 * lookup. Every constructor wraps the two Python class references in ClassRef holders and passes
 * the list reference, with its ownership form, to the base class.
 */
using System;
using WebAlvetor.ABCpdf14.Internal.Python;
using WebAlvetor.PythonNet;
using WebAlvetor.PythonNet.Runtime;

#pragma warning disable CA1063   // Wrongly complains about not overriding IDisposable while implementing IDisposable (when actually DependentRefListBase does this).

namespace WebAlvetor.ABCpdf14.Internal.Docling;


/// <summary>
/// Python list of union object type references.
/// </summary>
/// <typeparam name="T1">First ref type in the list union.</typeparam>
/// <typeparam name="T2">Second ref type in the list union.</typeparam>
internal sealed class DependentRefUnionList<T1, T2> :DependentRefListBase<IRefUnion<T1, T2>>
	where T1 : CachingDependentRef, IRefUnion<T1, T2>
	where T2 : CachingDependentRef, IRefUnion<T1, T2>
{
	/// <summary>
	/// These fields are mutable rather than readonly because ToItem passes them by ref. A readonly
	/// field could not be passed that way, and any change the conversion makes to a holder carries
	/// over to later calls.
	/// </summary>
	private CachingDependentRef.ClassRef<T1> _classRef1;
	private CachingDependentRef.ClassRef<T2> _classRef2;

	/// <summary>
	/// The list reference is owned according to byRef, as handled by the base class; both class
	/// references are only borrowed.
	/// </summary>
	public DependentRefUnionList(DocumentCache cache, PythonDependentRef.ByRefT byRef, ref NewReference reference, BorrowedReference classRef1, BorrowedReference classRef2)
		: base(cache, byRef, ref reference)
	{
		_classRef1 = new CachingDependentRef.ClassRef<T1>(classRef1);
		_classRef2 = new CachingDependentRef.ClassRef<T2>(classRef2);
	}

	public DependentRefUnionList(DocumentCache cache, in NewReference reference, BorrowedReference classRef1, BorrowedReference classRef2)
		: base(cache, in reference)
	{
		_classRef1 = new CachingDependentRef.ClassRef<T1>(classRef1);
		_classRef2 = new CachingDependentRef.ClassRef<T2>(classRef2);
	}

	public DependentRefUnionList(DocumentCache cache, BorrowedReference reference, BorrowedReference classRef1, BorrowedReference classRef2)
		: base(cache, reference)
	{
		_classRef1 = new CachingDependentRef.ClassRef<T1>(classRef1);
		_classRef2 = new CachingDependentRef.ClassRef<T2>(classRef2);
	}

	protected override IRefUnion<T1, T2> ToItem(BorrowedReference reference)
	{
		// ConvertToRefUnion decides which of the two class holders the element matches. The base
		// class caches the result, so this runs once per index until that entry is invalidated.
		return ConvertToRefUnion<T1, T2, CachingDependentRef.ClassRef<T1>,  CachingDependentRef.ClassRef<T2>>(_cache, reference, ref _classRef1, ref _classRef2);
	}
}
