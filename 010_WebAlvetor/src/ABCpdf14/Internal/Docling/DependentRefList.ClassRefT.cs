using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf14.Internal.Python;
using WebAlvetor.PythonNet;
using WebAlvetor.PythonNet.Runtime;

#pragma warning disable CA1063   // Wrongly complains about not overriding IDisposable while implementing IDisposable (when actually DependentRefListBase does this).

namespace WebAlvetor.ABCpdf14.Internal.Docling;


/// <summary>
/// List of Python object references to objects of a given class type.
/// </summary>
/// <typeparam name="T">PythonDependentRef type.</typeparam>
/// <typeparam name="ClassRefT">Type of class reference holding better and earlier present class type.</typeparam>
internal sealed class DependentRefList<T, ClassRefT> : DependentRefListBase<T>
	where T : CachingDependentRef
	where ClassRefT : CachingDependentRef.IConvertToRef<T>
{
	/// <summary>
	/// Not readonly because ConvertToRef takes it by ref and may update the class reference it
	/// holds.
	/// </summary>
	private ClassRefT _classRef;


	public DependentRefList(DocumentCache cache, PythonDependentRef.ByRefT byRef, ref NewReference reference, in ClassRefT classRef)
		: base(cache, byRef, ref reference)
	{
		_classRef = classRef;
	}

	public DependentRefList(DocumentCache cache, in NewReference reference, in ClassRefT classRef)
		: base(cache, in reference)
	{
		_classRef = classRef;
	}

	public DependentRefList(DocumentCache cache, BorrowedReference reference, in ClassRefT classRef)
		: base(cache, reference)
	{
		_classRef = classRef;
	}

	/// <inheritdoc/>
	protected override T ToItem(BorrowedReference reference)
	{
		// Passing the field by ref lets state resolved during one conversion be kept for the next
		// element.
		return ConvertToRef<T, ClassRefT>(_cache, reference, ref _classRef);
	}
}
