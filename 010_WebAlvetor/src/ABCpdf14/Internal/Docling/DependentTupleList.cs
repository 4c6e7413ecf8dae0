using WebAlvetor.ABCpdf14.Internal.Python;
using WebAlvetor.PythonNet;
using WebAlvetor.PythonNet.Runtime;


namespace WebAlvetor.ABCpdf14.Internal.Docling;


/// <summary>
/// Python list of tuples.
/// </summary>
/// <typeparam name="T1">First type in the 2-tuple.</typeparam>
/// <typeparam name="T2">Second type in the 2-tuple.</typeparam>
internal sealed class DependentTupleList<T1, T2> : DependentRefListBase<PythonTuple<T1, T2>>
{
	/// <summary>
	/// Defaults applied to tuples lacking a value; they affect only elements converted after
	/// SetTupleDefault, not ones already cached.
	/// </summary>
	private T1? _tuple1Default;
	private T2? _tuple2Default;

	public DependentTupleList(DocumentCache cache, PythonDependentRef.ByRefT byRef, ref NewReference reference)
		: base(cache, byRef, ref reference)
	{
	}

	public DependentTupleList(DocumentCache cache, in NewReference reference)
		: base(cache, in reference)
	{
	}

	public DependentTupleList(DocumentCache cache, BorrowedReference reference)
		: base(cache, reference)
	{
	}

	/// <inheritdoc/>
	protected override PythonTuple<T1, T2>? ToItem(BorrowedReference reference)
	{
		// A null conversion result is passed through, so the cache records it as a converted null.
		return ConvertToTuple<T1, T2>(reference)?.SetDefault(_tuple1Default, _tuple2Default);
	}

	/// <summary>
	/// Sets the default values to initialize <see cref="PythonTuple{T1, T2}"/> instances missing these values, when created from Python tuple pairs.
	/// </summary>
	/// <param name="v1">First item default value.</param>
	/// <param name="v2">Second item default value.</param>
	/// <returns>Self.</returns>
	public DependentTupleList<T1, T2> SetTupleDefault(T1? v1, T2? v2)
	{
		_tuple1Default = v1;
		_tuple2Default = v2;
		return this;
	}
}
