/*
 * Exposes a Python list as an IList of CachingDependentRef wrappers, converting each element on
 * first access with one fixed Python class reference. The three constructors differ only in the
 * ownership form of the list reference they pass to the base class.
 */
using System;
using WebAlvetor.ABCpdf14.Internal.Python;
using WebAlvetor.PythonNet;
using WebAlvetor.PythonNet.Runtime;

#pragma warning disable CA1063   // Wrongly complains about not overriding IDisposable while implementing IDisposable (when actually DependentRefListBase does this).

namespace WebAlvetor.ABCpdf14.Internal.Docling;


/// <summary>
/// Python list of <see cref="CachingDependentRef"/> values.
/// </summary>
/// <typeparam name="T">PythonDependentRef type.</typeparam>
internal sealed class DependentRefList<T> : DependentRefListBase<T>
	where T : CachingDependentRef
{
	/// <summary>
	/// Held as a borrowed reference, so this list never releases the class object.
	/// </summary>
	private readonly BorrowedReference _classRef;

	public DependentRefList(DocumentCache cache, PythonDependentRef.ByRefT byRef, ref NewReference reference, BorrowedReference classRef)
		: base(cache, byRef, ref reference)
	{
		_classRef = classRef;
	}

	public DependentRefList(DocumentCache cache, in NewReference reference, BorrowedReference classRef)
		: base(cache, in reference)
	{
		_classRef = classRef;
	}

	public DependentRefList(DocumentCache cache, BorrowedReference reference, BorrowedReference classRef)
		: base(cache, reference)
	{
		_classRef = classRef;
	}

	/// <inheritdoc/>
	protected override T ToItem(BorrowedReference reference)
	{
		// The base class calls this only for an index it has not cached yet and stores the result.
		// Each element is therefore converted once until it is replaced, removed or cleared.
		return ConvertToRef<T>(_cache, reference, _classRef);
	}
}
