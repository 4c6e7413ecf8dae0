using System;
using System.Collections;
using System.Collections.Generic;
using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf14.Internal.Python;
using WebAlvetor.PythonNet;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;


/// <summary>
/// List of <see cref="CachingDependentRef"/> backed dependent objects, where each object has its own Python reference cached for faster repeated access.
/// The list object lifetime is governed by the reference passed in at construction via <see cref="PythonDependentRef.ByRefT"/>.
/// </summary>
/// <typeparam name="T">PythonDependentRef type.</typeparam>
internal abstract class DependentRefListBase<T> : CachingDependentRef, IList<T>
	where T : class, IPythonDependentRef
{
	/// <summary>
	/// Cached wrappers by list index. A null entry means either not yet converted or a converted
	/// None; the flag at the same index tells which.
	/// </summary>
	private List<T?>? _elementCache;
	/// <summary>
	/// Flags run in step with _elementCache and may be longer than it, since they are sized from
	/// the Python list length at allocation time.
	/// </summary>
	private bool[]? _elementCacheFlags;

	/// <summary>
	/// Get <typeparamref name="T"/> from the resolved Python object reference.
	/// </summary>
	/// <param name="reference">Python object reference to convert.</param>
	/// <returns>PythonDependentRef instance.</returns>
	/// <exception cref="PythonException">Conversion failed.</exception>
	protected abstract T ToItem(BorrowedReference reference);

	protected DependentRefListBase(DocumentCache cache, PythonDependentRef.ByRefT byRef, ref NewReference reference)
		: base(cache, byRef, ref reference) {}

	protected DependentRefListBase(DocumentCache cache, in NewReference reference)
		: base(cache, in reference) {}

	protected DependentRefListBase(DocumentCache cache, BorrowedReference reference)
		: base(cache, reference) {}

	bool ICollection<T>.IsReadOnly => false;

	/// <summary>
	/// The number of elements contained in the collection.
	/// </summary>
	public int Count
	{
		get
		{
			nint size = Runtime.PyList_Size(BorrowedRef);
			if (size < 0)
				throw PythonException.ThrowLastAsClrException();

			// Python sizes are native-width; a list longer than int.MaxValue throws
			// OverflowException rather than wrapping to a negative count.
			return checked((int)size);
		}
	}

	/// <summary>
	/// Gets or sets the element at the specified index.
	/// </summary>
	/// <param name="index">Index of item to get or set.</param>
	/// <returns><typeparamref name="T"/> value at <paramref name="index"/>.</returns>
	/// <exception cref="OverflowException">Index larger than signed 32-bit allows.</exception>
	/// <exception cref="ArgumentOutOfRangeException">Index outside of list bounds.</exception>
	/// <exception cref="PythonException">Failed to get <paramref name="index"/> element, or convert.</exception>
	public T this[int index]
	{
		get => GetElement(index);
		set
		{
			// PyList_SetItem steals a reference, so a new strong reference is taken on the value
			// (or None) and handed over; a null value stores None.
			if (Runtime.PyList_SetItem(BorrowedRef, index, new NewReference(value is null ? Runtime.PyNone : value.BorrowedRef, false).Steal()) < 0)
				Runtime.CheckExceptionOccurred();
			// The old wrapper at this index no longer matches the Python item, so it is disposed
			// and the slot is marked unconverted for the next read.
			DisposeIndex(index, false);
		}
	}

	/// <summary>
	/// Dispose the Python reference.
	/// </summary>
	public override void Dispose()
	{
		// Converted elements are owned by this list, so each is disposed before the list's own
		// reference is released by the base class.
		if (_elementCache is not null)
		{
			for (int i = 0; i < _elementCache.Count; i++)
			{
				T? v = _elementCache[i];
				if (v is not null)
					v.Dispose();
			}
			_elementCache = null;
		}
		_elementCacheFlags = null;
		base.Dispose();
	}

	/// <summary>
	/// Remove all items from the collection.
	/// </summary>
	public void Clear()
	{
		if (_elementCache is not null)
		{
			for (int i = 0; i < _elementCache.Count; i++)
			{
				T? v = _elementCache[i];
				if (v is not null)
				{
					v.Dispose();
					_elementCache[i] = default(T);
				}
				// Flags are reset before the cache is emptied so a later regrowth never sees stale
				// true flags past the new count.
				_elementCacheFlags![i] = false;
			}
			_elementCache.Clear();
		}
		// Deleting the slice 0 to the maximum index empties the Python list whatever its length.
		if (Runtime.PyList_SetSlice(BorrowedRef, 0, new IntPtr(Runtime.IntPtrMaxValue), BorrowedReference.Null) < 0)
			Runtime.CheckExceptionOccurred();
	}

	/// <summary>
	/// Checks whether the collection contains the item.
	/// </summary>
	/// <returns><paramref name="item"/> found in collection.</returns>
	public bool Contains(T? item) => FindIndex(item) >= 0;

	/// <summary>
	/// Adds an item to the collection.
	/// </summary>
	/// <exception cref="PythonException">Element add error.</exception>
	public void Add(T? item)
	{
		// Appending leaves the cache untouched; the new tail index is converted lazily on first
		// read.
		if (Runtime.PyList_Append(BorrowedRef, item is null ? Runtime.PyNone : item.BorrowedRef) < 0)
			throw PythonException.ThrowLastAsClrException();
	}

	/// <summary>
	/// Removes the first sequence match of the item.
	/// </summary>
	/// <returns><paramref name="item"/> found and removed from collection.</returns>
	/// <seealso cref="RemoveAt(int)"/>
	public bool Remove(T? item)
	{
		nint index = FindIndex(item);
		if (index >= 0)
		{
			// Deletion goes through the sequence protocol; on failure the Python error is cleared
			// and false is returned instead of throwing.
			if (Runtime.PySequence_DelItem(BorrowedRef, index) >= 0)
			{
				// Sequence implementation compares reference identity, while we
				// may also need to dispose our cache entry in case of presence,
				// so a limited amount of redundancy is necessary.
				// But in case of too high index, better rely on sequence reports.
				if (index < int.MaxValue)
					DisposeIndex(index, true);
				return true;
			}
			Runtime.PyErr_Clear();
		}
		return false;
	}

	/// <summary>
	/// Copies all index-mapped items starting from <paramref name="arrayIndex"/>.
	/// </summary>
	/// <exception cref="ArgumentNullException"><paramref name="array"/> is <see langword="null"/>.</exception>
	/// <exception cref="ArgumentOutOfRangeException"><paramref name="arrayIndex"/> is negative.</exception>
	/// <exception cref="ArgumentException">The <paramref name="array"/> is too small.</exception>
	/// <exception cref="PythonException">Failed to get <paramref name="arrayIndex"/> elements, or convert.</exception>
	public void CopyTo(T[] array, int arrayIndex)
	{
		if (array is null)
			throw new ArgumentNullException(nameof(array));
		if (arrayIndex < 0)
			throw new ArgumentOutOfRangeException(nameof(arrayIndex));

		nint count = Runtime.PyList_Size(BorrowedRef);
		if (count < 0)
			throw PythonException.ThrowLastAsClrException();
		// Example: 5 items into an array of length 6 from arrayIndex 2 needs 7 slots, so this
		// throws before anything is copied.
		if (arrayIndex + count > array.Length)
			throw new ArgumentException("Destination array is too small.", nameof(array));

		for (nint pyIndex = 0; pyIndex < count; ++pyIndex)
			array[arrayIndex + pyIndex] = GetElement(pyIndex);
	}

	/// <summary>
	/// With remove false the slot is emptied in place; with remove true the slot is dropped and
	/// later flags shift down one, keeping both arrays aligned with the Python list. Indexes past
	/// the cache have nothing to release.
	/// </summary>
	private void DisposeIndex(nint index, bool remove)
	{
		if (_elementCache is not null && index < _elementCache.Count)
		{
			int i = (int)index;
			T? v = _elementCache[i];
			if (v is not null)
			{
				v.Dispose();
				if (!remove)
					_elementCache[i] = default(T);
			}
			// Remove from cache (flags in lockstep)
			if (remove)
			{
				_elementCache.RemoveAt(i);
				if (i < _elementCache.Count)
					Array.Copy(_elementCacheFlags!, i + 1, _elementCacheFlags!, i, _elementCache.Count - i);
				// After the shift the last meaningful flag slot is stale, so it is cleared.
				_elementCacheFlags![_elementCache.Count] = false;
			}
			else
				_elementCacheFlags![i] = false;
		}
	}

	/// <summary>
	/// Returns the cached wrapper when the flag says the index was converted; otherwise converts
	/// from Python and records it.
	/// </summary>
	private T GetElement(nint index)
	{
		// fast path
		if (_elementCache is not null && index >= 0 && index < _elementCache.Count)
		{
			T? item = _elementCache[(int)index];
			// A cached null with its flag set is a converted None, so it is returned without
			// another Python lookup.
			if (item is not null || _elementCacheFlags![(int)index])
				return item!;
		}

		if (index >= int.MaxValue)
			throw new OverflowException(nameof(index));

		BorrowedReference itemRef = Runtime.PyList_GetItem(BorrowedRef, index);
		if (itemRef.IsNull)
			throw PythonException.ThrowLastAsClrException();

		// given the cache, store the resolved value for future lookup
		int i = (int)index;
		if (_elementCacheFlags is null || i >= _elementCacheFlags.Length)
		{
			// need to reallocate the larger cache
			bool[] cacheFlags = new bool[Count];
			if (_elementCacheFlags is not null)
				Array.Copy(_elementCacheFlags, cacheFlags, _elementCacheFlags.Length);
			else if (_elementCache is null)
				_elementCache = new List<T?>(cacheFlags.Length);
			_elementCacheFlags = cacheFlags;
		}

		T? element = ToItem(itemRef);

		if (i < _elementCache!.Count)
			_elementCache[i] = element;
		else
		{
			// fill with nulls and flags up to index
			while (_elementCache.Count < i)
				_elementCache.Add(default(T));
			_elementCache.Add(element);
		}
		_elementCacheFlags![i] = true;
		return element!;
	}

	/// <summary>
	/// Determines the index of a specific item in the collection.
	/// </summary>
	/// <returns>The index of <paramref name="item"/>, or -1.</returns>
	/// <exception cref="PythonException">Failed to get sequence items, or convert.</exception>
	private nint FindIndex(T? item)
	{
		int i;
		if (_elementCache is not null)
		{
			// search cache
			for (i = 0; i < _elementCache.Count; ++i)
			{
				T? t = _elementCache[i];
				// Cached items match on Python object identity; a cached null matches only a null
				// search when its flag confirms a converted None.
				if (t is null ? (item is null && _elementCacheFlags![i]) : (item is not null && item.BorrowedRef == t.BorrowedRef))
					return i;
			}
		}

		nint count = Runtime.PyList_Size(BorrowedRef);
		if (count < 0)
			throw PythonException.ThrowLastAsClrException();
		if (count <= 0)
			return -1;

		BorrowedReference itemPtr = item is null ? Runtime.PyNone : item.BorrowedRef;
		for (nint pyIndex = 0; pyIndex < count; ++pyIndex)
		{
			// skip cached - we've already checked them
			if (_elementCache is not null && pyIndex < _elementCache.Count && _elementCacheFlags![(int)pyIndex])
				continue;

			BorrowedReference pyItem = Runtime.PyList_GetItem(BorrowedRef, pyIndex);
			if (pyItem.IsNull)
				throw PythonException.ThrowLastAsClrException();
			// Identity comparison, not Python equality: only the same object counts as found.
			if (pyItem == itemPtr)
				return pyIndex;
		}
		return -1;
	}

	/// <summary>
	/// Determines the index of a specific item in the collection.
	/// </summary>
	/// <returns>The index of <paramref name="item"/>, or -1.</returns>
	/// <exception cref="OverflowException">Item larger than signed 32-bit allows.</exception>
	/// <exception cref="PythonException">Failed to get sequence items, or convert.</exception>
	public int IndexOf(T item)
	{
		nint resultIndex = FindIndex(item);
		return checked((int)resultIndex);
	}

	/// <summary>
	/// Inserts an item at the specified list index.
	/// </summary>
	/// <exception cref="PythonException">Element add error.</exception>
	public void Insert(int index, T item)
	{
		if (Runtime.PyList_Insert(BorrowedRef, index, item is null ? Runtime.PyNone : item.BorrowedRef) < 0)
		{
			Runtime.CheckExceptionOccurred();
			return;
		}

		// Inserting past the cached range leaves the cache valid; inside it, the cache and flags
		// shift up by one from index.
		if (_elementCache is not null && index < _elementCache.Count)
		{
			// must grow the cache continuously: fill with null flags and values as necessary
			bool[] cacheFlags = _elementCache.Count >= _elementCacheFlags!.Length ? new bool[Count] : _elementCacheFlags;
			_elementCache.Insert(index, default(T));
			// cache only copy if we started a fresh allocation rather than in-place extend the flag cache size
			if (!ReferenceEquals(cacheFlags, _elementCacheFlags) && index > 0)
				Array.Copy(_elementCacheFlags!, cacheFlags, index);
			// Copies flags from index up one slot; Array.Copy handles the overlapping in-place
			// case correctly.
			Array.Copy(_elementCacheFlags!, index, cacheFlags, index + 1, _elementCache.Count - index - 1);
			_elementCacheFlags = cacheFlags;
			_elementCacheFlags[index] = false;
		}
	}

	/// <summary>
	/// Removes the item at the specified list index.
	/// </summary>
	/// <param name="index">Index to remove.</param>
	/// <exception cref="PythonException">Element remove error.</exception>
	/// <exception cref="ArgumentOutOfRangeException">Index outside of supported range.</exception>
	public void RemoveAt(int index)
	{
		if (Runtime.PySequence_DelItem(BorrowedRef, index) < 0)
		{
			Runtime.CheckExceptionOccurred();
			// If the index was within the list the Python error is left raised by
			// CheckExceptionOccurred's handling and the method returns; any other failure is
			// reported as an out-of-range index.
			if (index >= 0)
			{
				nint size = Runtime.PyList_Size(BorrowedRef);
				if (size < 0)
					throw PythonException.ThrowLastAsClrException();
				if (index < size)
					return;
			}
			Runtime.PyErr_Clear();
			throw new ArgumentOutOfRangeException(nameof(index));
		}
		else
			DisposeIndex(index, true);
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	/// <summary>
	/// Returns an enumerator that iterates through the collection.
	/// </summary>
	/// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
	/// <exception cref="PythonException">Python object malfunction, or value conversion error.</exception>
	public IEnumerator<T> GetEnumerator()
	{
		nint count = Runtime.PyList_Size(BorrowedRef);
		if (count < 0)
			throw PythonException.ThrowLastAsClrException();

		// The count is read once, so items added during enumeration are not visited and removals
		// can make GetElement throw.
		for (nint pyIndex = 0; pyIndex < count; ++pyIndex)
			yield return GetElement(pyIndex);
	}
}
