/*
 * Presents a list of base objects as a list of wrapper objects and creates each wrapper lazily.
 * _baseList is the real storage and defines Count. _list caches wrappers at the same indexes; it
 * may be shorter and may be padded with nulls. Reads go through the indexer, which asks the
 * ITypeAccessor to Create a wrapper on first access. Writes unwrap with GetBase and update both
 * lists so indexes stay aligned.
 */
#region Using directives

using System.Collections;
using System.Collections.Generic;

#endregion

// ReSharper disable CheckNamespace
namespace WebAlvetor.ABCpdf11.Internal
// ReSharper restore CheckNamespace
{
    sealed class TypeWrapperList<T, BaseT> : IList<T> where T : class where BaseT : class
    {
        #region Constructor(s)

        public TypeWrapperList(IList<BaseT> baseList, ITypeAccessor accessor)
        {
            _baseList = baseList;
            _accessor = accessor;
        }

        #endregion

        #region Public members

        /// <summary>
        /// When the cache has no entry or a null one, the wrapper is created from the base item and
        /// stored; a null base item returns null and caches nothing. Example: with an empty cache,
        /// index 3 pads slots 0 to 2 with null and then adds the wrapper at 3.
        /// </summary>
        public T this[int index]
        {
            get
            {
                T item = _list != null && index < _list.Count ? _list[index] : null;
                if (item == null)
                {
                    BaseT baseItem = _baseList[index];
                    if (baseItem != null)
                    {
                        if (_list == null)
                            _list = new List<T>(_baseList.Count);
                        if (index < _list.Count)
                            _list[index] = item = _accessor.Create(baseItem);
                        else
                        {
                            GrowTo(index, index + 1);
                            _list.Add(item = _accessor.Create(baseItem));
                        }
                    }
                }
                return item;
            }
            // Setting null writes null to the base list and clears any cached wrapper. Otherwise
            // the cache is first padded up to the index, so both lists hold the new value at the
            // same position.
            set
            {
                if (value == null)
                {
                    _baseList[index] = null;
                    if (_list != null && index < _list.Count)
                        _list[index] = value;
                    return;
                }
                if (_list == null)
                    _list = new List<T>(_baseList.Count);
                if (index >= _list.Count)
                    GrowTo(index + 1, index + 1);
                _baseList[index] = _accessor.GetBase(value);
                _list[index] = value;
            }
        }

        #endregion

        #region ICollection<T> Members

        public int Count
        {
            get { return _baseList.Count; }
        }

        public bool IsReadOnly
        {
            get { return _baseList.IsReadOnly; }
        }

        /// <summary>
        /// Pads the cache with nulls to count entries. Capacity is raised only when it is more than
        /// 16 short of what is needed, and then to 1.5 times that amount: capacity 0 with a need of
        /// 20 gives 30.
        /// </summary>
        void GrowTo(int count, int capacity)
        {
            if (_list.Capacity + 16 < capacity)
                _list.Capacity = capacity * 3 / 2;
            while (count > _list.Count)
                _list.Add(null);
        }

        /// <summary>
        /// Pads the cache to the base count before appending, so the new wrapper lands at the same
        /// index as its base item. A null item goes only to the base list and leaves the cache one
        /// short, which the indexer handles.
        /// </summary>
        public void Add(T item)
        {
            if (item == null)
            {
                _baseList.Add(null);
                return;
            }
            if (_list == null)
                _list = new List<T>(_baseList.Count);
            if (_baseList.Count > _list.Count)
                GrowTo(_baseList.Count, _baseList.Count + 1);
            _baseList.Add(_accessor.GetBase(item));
            _list.Add(item);
        }

        public void Clear()
        {
            _baseList.Clear();
            if (_list != null)
                _list.Clear();
        }

        /// <summary>
        /// Non-null items are searched only among cached wrappers, so a wrapper not yet read
        /// through the indexer or added is not found. IndexOf follows the same rule.
        /// </summary>
        public bool Contains(T item)
        {
            return item == null ? _baseList.Contains(null) : _list != null && _list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            if (array == null)
                throw new System.ArgumentNullException("array");
            if (arrayIndex < 0 || _baseList != null && array.Length - arrayIndex < _baseList.Count)
                throw new System.ArgumentOutOfRangeException("arrayIndex", arrayIndex, "Index was out of range.");
            // Reading through the indexer creates and caches every wrapper as it copies.
            for (int n = 0; n < _baseList.Count; n++)
                array[arrayIndex + n] = this[n];
        }

        #endregion

        #region IList<T> Members

        public int IndexOf(T item)
        {
            return item == null ? _baseList.IndexOf(null) : _list != null ? _list.IndexOf(item) : -1;
        }

        /// <summary>
        /// The cache is padded to the index before inserting, so both lists shift the same entries.
        /// A null item is inserted into the cache only when the cache already reaches that index.
        /// </summary>
        public void Insert(int index, T item)
        {
            if (item == null)
            {
                _baseList.Insert(index, null);
                if (_list != null && index < _list.Count)
                    _list.Insert(index, item);
                return;
            }
            if (_list == null)
                _list = new List<T>(_baseList.Count);
            if (index > _list.Count)
                GrowTo(index, index + 1);
            _baseList.Insert(index, _accessor.GetBase(item));
            _list.Insert(index, item);
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// The cache may be shorter than the base list, so it is trimmed only when it holds that
        /// index.
        /// </summary>
        public void RemoveAt(int index)
        {
            _baseList.RemoveAt(index);
            if (_list != null && index < _list.Count)
                _list.RemoveAt(index);
        }

        #endregion

        #region IEnumerable<T> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new Enumerator(this);
        }

        #endregion

        #region Nested types

        public interface ITypeAccessor
        {
            T Create(BaseT b);
            BaseT GetBase(T v);
        }

        sealed class Enumerator : IEnumerator<T>, IEnumerator
        {
            public Enumerator(TypeWrapperList<T, BaseT> list)
            {
                _list = list;
                _i    = -1;
            }
            #region IEnumerator<T> Members

            public T Current
            {
                get { return _list[_i]; }
            }

            #endregion
            #region IEnumerator Members

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public void Dispose() { }

            /// <summary>
            /// Advances while the index is below Count, reading Count on each call. Current goes
            /// through the indexer, so enumeration creates wrappers. Changes to the list during a
            /// loop raise no exception.
            /// </summary>
            public bool MoveNext()
            {
                return _i < _list.Count && ++_i < _list.Count;
            }

            public void Reset()
            {
                _i = -1;
            }
            #endregion

            TypeWrapperList<T, BaseT> _list;
            int _i;
        }
        #endregion

        #region Data members

        IList<BaseT> _baseList;
        ITypeAccessor _accessor;
        List<T> _list;

        #endregion
    }
}
