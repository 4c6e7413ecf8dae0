/*
 * Keeps a set of integral or enum values as a sorted array of disjoint closed intervals, so a run
 * of consecutive values takes one slot. CyclicComparer<T>.Default picks, by the type code of T, an
 * implementation that compares values, tests whether two are neighbours, subtracts them and steps
 * by an int offset. CyclicSet<T> binary-searches its Interval<T> array by Min through
 * Interval<T>.MinComparer. Include and Remove then use the neighbour test to extend, merge, shrink
 * or split intervals, so no two stored intervals touch or overlap. Count tracks single values and
 * IntervalCount tracks used slots, while CopyTo and the enumerator expand each interval by
 * stepping Min up one value at a time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal
{
    #region Cyclic
    /// <summary>
    /// Abstract base for the value operations CyclicSet relies on. Default is built once per closed
    /// type T by NewDefault in the static initializer. For an unsupported T, the
    /// NotSupportedException thrown there surfaces as a TypeInitializationException on first use of
    /// the type.
    /// </summary>
    internal abstract class CyclicComparer<T> : ICyclicComparer<T> where T : struct, IConvertible
    {
        static CyclicComparer<T> _default = NewDefault();
        static CyclicComparer<T> NewDefault()
        {
            // Type.GetTypeCode reports an enum by its underlying integral type, so an enum T lands
            // in that type's case. The typeof test then picks a variant that reads values through
            // IConvertible, while the exact primitive gets a class that does the arithmetic
            // directly.
            switch (Type.GetTypeCode(typeof(T)))
            {
                case TypeCode.Char:
                    return (typeof(T) != typeof(Char)) ? new SmallCyclicComparer<T>() as CyclicComparer<T>
                                                       : new CharCyclicComparer() as CyclicComparer<T>;

                case TypeCode.SByte:
                    return (typeof(T) != typeof(SByte)) ? new SmallCyclicComparer<T>() as CyclicComparer<T>
                                                        : new SByteCyclicComparer() as CyclicComparer<T>;

                case TypeCode.Byte:
                    return (typeof(T) != typeof(Byte)) ? new SmallCyclicComparer<T>() as CyclicComparer<T>
                                                       : new ByteCyclicComparer() as CyclicComparer<T>;

                case TypeCode.Int16:
                    return (typeof(T) != typeof(Int16)) ? new SmallCyclicComparer<T>() as CyclicComparer<T>
                                                        : new Int16CyclicComparer() as CyclicComparer<T>;

                case TypeCode.UInt16:
                    return (typeof(T) != typeof(UInt16)) ? new SmallCyclicComparer<T>() as CyclicComparer<T>
                                                         : new UInt16CyclicComparer() as CyclicComparer<T>;

                case TypeCode.Int32:
                    // From Int32 upward the converting variants are separate generic classes that
                    // compare without subtracting, rather than SmallCyclicComparer, whose int
                    // difference can only order values that fit an int.
                    return (typeof(T) != typeof(Int32)) ? new Int32CyclicComparer<T>() as CyclicComparer<T>
                                                        : new Int32CyclicComparer() as CyclicComparer<T>;

                case TypeCode.UInt32:
                    return (typeof(T) != typeof(UInt32)) ? new UInt32CyclicComparer<T>() as CyclicComparer<T>
                                                         : new UInt32CyclicComparer() as CyclicComparer<T>;

                case TypeCode.Int64:
                    return (typeof(T) != typeof(Int64)) ? new Int64CyclicComparer<T>() as CyclicComparer<T>
                                                        : new Int64CyclicComparer() as CyclicComparer<T>;

                case TypeCode.UInt64:
                    return (typeof(T) != typeof(UInt64)) ? new UInt64CyclicComparer<T>() as CyclicComparer<T>
                                                         : new UInt64CyclicComparer() as CyclicComparer<T>;

                default: throw new NotSupportedException("CyclicComparer does not support " + typeof(T).ToString() + ".");
            }
        }

        #region IComparerCyclic<T> Members

        /// <summary>
        /// Returns a negative, zero or positive int ordering v0 against v1.
        /// </summary>
        public abstract int Compare(T v0, T v1);
        /// <summary>
        /// Returns 0 when equal, -1 when v0 is exactly one below v1, 1 when exactly one above, and
        /// a same-signed value of larger magnitude otherwise. CyclicSet only tests the result
        /// against -1, 0 and 1, so the 32- and 64-bit classes return ±2 and the smaller types may
        /// return their raw difference.
        /// </summary>
        public abstract int CompareAdjacent(T v0, T v1);
        /// <summary>
        /// Returns v0 minus v1 as an int.
        /// </summary>
        public abstract int Subtract(T v0, T v1);
        /// <summary>
        /// Returns v moved by diff steps; CyclicSet calls it with 1 and -1 to walk into or out of
        /// an interval.
        /// </summary>
        public abstract T Add(T v, int diff);
        #endregion

        #region IComparer<T> Members
        public static CyclicComparer<T> Default { get { return _default; } }
        #endregion
    }

    /// <summary>
    /// Serves a T whose type code is one of the 16-bit-or-smaller integral codes but which is not
    /// that primitive itself. Such values fit an int, so the plain difference is exact and serves
    /// for both Compare and CompareAdjacent: 3 and 4 give -1 (neighbours), 3 and 7 give -4.
    /// </summary>
    internal sealed class SmallCyclicComparer<T> : CyclicComparer<T> where T : struct, IConvertible
    {

        public override int Compare(T v0, T v1)
        {
            return Subtract(v0, v1);
        }

        public override int CompareAdjacent(T v0, T v1)
        {
            return Subtract(v0, v1);
        }

        public override int Subtract(T v0, T v1)
        {
            return v0.ToInt32(System.Globalization.CultureInfo.InvariantCulture) - v1.ToInt32(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override T Add(T v, int diff)
        {
            // The int result is converted to T through Enum.ToObject, which handles any underlying
            // integral type of the enum.
            return (T)Enum.ToObject(typeof(T), v.ToInt32(System.Globalization.CultureInfo.InvariantCulture) + diff);
        }
    }

    /// <summary>
    /// The char operands are promoted to int, so the difference cannot overflow and doubles as the
    /// ordering and neighbour result. Add narrows the int sum back with a cast.
    /// </summary>
    internal sealed class CharCyclicComparer : CyclicComparer<Char>
    {

        public override int Compare(Char v0, Char v1)
        {
            return v0 - v1;
        }

        public override int CompareAdjacent(Char v0, Char v1)
        {
            return v0 - v1;
        }

        public override int Subtract(Char v0, Char v1)
        {
            return v0 - v1;
        }

        public override Char Add(Char v, int diff)
        {
            return (Char)(v + diff);
        }
    }

    /// <summary>
    /// Same scheme as CharCyclicComparer, with SByte operands promoted to int.
    /// </summary>
    internal sealed class SByteCyclicComparer : CyclicComparer<SByte>
    {

        public override int Compare(SByte v0, SByte v1)
        {
            return v0 - v1;
        }

        public override int CompareAdjacent(SByte v0, SByte v1)
        {
            return v0 - v1;
        }

        public override int Subtract(SByte v0, SByte v1)
        {
            return v0 - v1;
        }

        public override SByte Add(SByte v, int diff)
        {    
            return (SByte)(v + diff);
        }
    }

    /// <summary>
    /// Same scheme as CharCyclicComparer, with Byte operands promoted to int.
    /// </summary>
    internal sealed class ByteCyclicComparer : CyclicComparer<Byte>
    {

        public override int Compare(Byte v0, Byte v1)
        {
            return v0 - v1;
        }

        public override int CompareAdjacent(Byte v0, Byte v1)
        {
            return v0 - v1;
        }

        public override int Subtract(Byte v0, Byte v1)
        {
            return v0 - v1;
        }

        public override Byte Add(Byte v, int diff)
        {
            return (Byte)(v + diff);
        }
    }

    /// <summary>
    /// Same scheme as CharCyclicComparer, with Int16 operands promoted to int.
    /// </summary>
    internal sealed class Int16CyclicComparer : CyclicComparer<Int16>
    {

        public override int Compare(Int16 v0, Int16 v1)
        {
            return v0 - v1;
        }

        public override int CompareAdjacent(Int16 v0, Int16 v1)
        {
            return v0 - v1;
        }

        public override int Subtract(Int16 v0, Int16 v1)
        {
            return v0 - v1;
        }

        public override Int16 Add(Int16 v, int diff)
        {
            return (Int16)(v + diff);
        }
    }

    /// <summary>
    /// Same scheme as CharCyclicComparer, with UInt16 operands promoted to int.
    /// </summary>
    internal sealed class UInt16CyclicComparer : CyclicComparer<UInt16>
    {

        public override int Compare(UInt16 v0, UInt16 v1)
        {
            return v0 - v1;
        }

        public override int CompareAdjacent(UInt16 v0, UInt16 v1)
        {
            return v0 - v1;
        }

        public override int Subtract(UInt16 v0, UInt16 v1)
        {
            return v0 - v1;
        }

        public override UInt16 Add(UInt16 v, int diff)
        {
            return (UInt16)(v + diff);
        }
    }

    /// <summary>
    /// Serves an enum T whose underlying type is Int32, reading its values through ToInt32.
    /// </summary>
    internal sealed class Int32CyclicComparer<T> : CyclicComparer<T> where T : struct, IConvertible
    {

        public override int Compare(T v0, T v1)
        {
            Int32 i0 = v0.ToInt32(System.Globalization.CultureInfo.InvariantCulture);
            Int32 i1 = v1.ToInt32(System.Globalization.CultureInfo.InvariantCulture);
            // Compares rather than subtracting, because i0 - i1 can leave the int range, for
            // example int.MinValue minus 1.
            return (i0 < i1) ? -1 : ((i0 > i1) ? 1 : 0);
        }

        public override int CompareAdjacent(T v0, T v1)
        {
            Int32 i0 = v0.ToInt32(System.Globalization.CultureInfo.InvariantCulture);
            Int32 i1 = v1.ToInt32(System.Globalization.CultureInfo.InvariantCulture);
            // Traced: (5, 6) gives -1, (5, 9) gives -2, (9, 8) gives 1, (9, 5) gives 2, (7, 7)
            // gives 0. i0 + 1 is evaluated only when i0 < i1, and i0 - 1 only when i0 > i1, so
            // neither steps past the ends of the range.
            return (i0 < i1) ? ((i0 + 1 == i1) ? -1 : -2) : ((i0 > i1) ? ((i0 - 1 == i1) ? 1 : 2) : 0);
        }

        public override int Subtract(T v0, T v1)
        {
            return v0.ToInt32(System.Globalization.CultureInfo.InvariantCulture) - v1.ToInt32(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override T Add(T v, int diff)
        {
            // Boxes the int sum and unboxes it as T, which the runtime permits when T is an enum
            // whose underlying type is Int32.
            return (T)(object)(v.ToInt32(System.Globalization.CultureInfo.InvariantCulture) + diff);
        }
    }

    internal sealed class Int32CyclicComparer : CyclicComparer<Int32>
    {
        public override int Compare(Int32 v0, Int32 v1)
        {
            return (v0 < v1) ? -1 : ((v0 > v1) ? 1 : 0);
        }

        public override int CompareAdjacent(Int32 v0, Int32 v1)
        {
            Int32 i0 = v0, i1 = v1;
            return (i0 < i1) ? ((i0 + 1 == i1) ? -1 : -2) : ((i0 > i1) ? ((i0 - 1 == i1) ? 1 : 2) : 0);
        }

        public override int Subtract(Int32 v0, Int32 v1)
        {
            return (Int32)(v0 - v1);
        }

        public override Int32 Add(Int32 v, int diff)
        {
            return (Int32)(v + diff);
        }
    }

    /// <summary>
    /// Serves an enum T with an underlying UInt32. Comparisons are done on UInt32 values, so values
    /// above int.MaxValue still order correctly.
    /// </summary>
    internal sealed class UInt32CyclicComparer<T> : CyclicComparer<T> where T : struct, IConvertible
    {

        public override int Compare(T v0, T v1)
        {
            UInt32 i0 = v0.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
            UInt32 i1 = v1.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
            return (i0 < i1) ? -1 : ((i0 > i1) ? 1 : 0);
        }

        public override int CompareAdjacent(T v0, T v1)
        {
            UInt32 i0 = v0.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
            UInt32 i1 = v1.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
            // i0 < i1 guarantees i0 is below UInt32.MaxValue, so i0 + 1 cannot wrap to 0. Likewise
            // i0 > i1 guarantees that i0 - 1 does not go below 0.
            return (i0 < i1) ? ((i0 + 1 == i1) ? -1 : -2) : ((i0 > i1) ? ((i0 - 1 == i1) ? 1 : 2) : 0);
        }

        public override int Subtract(T v0, T v1)
        {
            // The UInt32 difference is cast to Int32. In unchecked arithmetic 3 minus 5 reads as
            // -2, so the result is the signed distance only while the two values lie within int
            // range of each other.
            return (Int32)(v0.ToUInt32(System.Globalization.CultureInfo.InvariantCulture) - v1.ToUInt32(System.Globalization.CultureInfo.InvariantCulture));
        }

        public override T Add(T v, int diff)
        {
            // A uint plus an int is evaluated as long, then narrowed to UInt32 and unboxed as T.
            return (T)(object)(UInt32)(v.ToUInt32(System.Globalization.CultureInfo.InvariantCulture) + diff);
        }
    }

    internal sealed class UInt32CyclicComparer : CyclicComparer<UInt32>
    {
        public override int Compare(UInt32 v0, UInt32 v1)
        {
            return (v0 < v1) ? -1 : ((v0 > v1) ? 1 : 0);
        }

        public override int CompareAdjacent(UInt32 v0, UInt32 v1)
        {
            UInt32 i0 = v0, i1 = v1;
            return (i0 < i1) ? ((i0 + 1 == i1) ? -1 : -2) : ((i0 > i1) ? ((i0 - 1 == i1) ? 1 : 2) : 0);
        }

        public override int Subtract(UInt32 v0, UInt32 v1)
        {
            return (Int32)(v0 - v1);
        }

        public override UInt32 Add(UInt32 v, int diff)
        {
            return (UInt32)(v + diff);
        }
    }

    /// <summary>
    /// Serves an enum T with an underlying Int64, reading values through ToInt64 and comparing them
    /// as Int64.
    /// </summary>
    internal sealed class Int64CyclicComparer<T> : CyclicComparer<T> where T : struct, IConvertible
    {

        public override int Compare(T v0, T v1)
        {
            Int64 i0 = v0.ToInt64(System.Globalization.CultureInfo.InvariantCulture);
            Int64 i1 = v1.ToInt64(System.Globalization.CultureInfo.InvariantCulture);
            return (i0 < i1) ? -1 : ((i0 > i1) ? 1 : 0);
        }

        public override int CompareAdjacent(T v0, T v1)
        {
            Int64 i0 = v0.ToInt64(System.Globalization.CultureInfo.InvariantCulture);
            Int64 i1 = v1.ToInt64(System.Globalization.CultureInfo.InvariantCulture);
            return (i0 < i1) ? ((i0 + 1 == i1) ? -1 : -2) : ((i0 > i1) ? ((i0 - 1 == i1) ? 1 : 2) : 0);
        }

        public override int Subtract(T v0, T v1)
        {
            // The Int64 difference is truncated to int by the cast, so the result is the distance
            // only when that distance fits in an int.
            return (int)(v0.ToInt64(System.Globalization.CultureInfo.InvariantCulture) - v1.ToInt64(System.Globalization.CultureInfo.InvariantCulture));
        }

        public override T Add(T v, int diff)
        {
            // The Int64 sum is boxed and unboxed as T, which requires T's underlying type to be
            // Int64.
            return (T)(object)(v.ToInt64(System.Globalization.CultureInfo.InvariantCulture) + diff);
        }
    }

    internal sealed class Int64CyclicComparer : CyclicComparer<Int64>
    {
        public override int Compare(Int64 v0, Int64 v1)
        {
            return (v0 < v1) ? -1 : ((v0 > v1) ? 1 : 0);
        }

        public override int CompareAdjacent(Int64 v0, Int64 v1)
        {
            Int64 i0 = v0, i1 = v1;
            return (i0 < i1) ? ((i0 + 1 == i1) ? -1 : -2) : ((i0 > i1) ? ((i0 - 1 == i1) ? 1 : 2) : 0);
        }

        public override int Subtract(Int64 v0, Int64 v1)
        {
            return (Int32)(v0 - v1);
        }

        public override Int64 Add(Int64 v, int diff)
        {
            return (Int64)(v + diff);
        }
    }

    /// <summary>
    /// Serves an enum T with an underlying UInt64, compared as UInt64 so the full unsigned range
    /// orders correctly.
    /// </summary>
    internal sealed class UInt64CyclicComparer<T> : CyclicComparer<T> where T : struct, IConvertible
    {

        public override int Compare(T v0, T v1)
        {
            UInt64 i0 = v0.ToUInt64(System.Globalization.CultureInfo.InvariantCulture);
            UInt64 i1 = v1.ToUInt64(System.Globalization.CultureInfo.InvariantCulture);
            return (i0 < i1) ? -1 : ((i0 > i1) ? 1 : 0);
        }

        public override int CompareAdjacent(T v0, T v1)
        {
            UInt64 i0 = v0.ToUInt64(System.Globalization.CultureInfo.InvariantCulture);
            UInt64 i1 = v1.ToUInt64(System.Globalization.CultureInfo.InvariantCulture);
            return (i0 < i1) ? ((i0 + 1 == i1) ? -1 : -2) : ((i0 > i1) ? ((i0 - 1 == i1) ? 1 : 2) : 0);
        }

        public override int Subtract(T v0, T v1)
        {
            return (int)(v0.ToUInt64(System.Globalization.CultureInfo.InvariantCulture) - v1.ToUInt64(System.Globalization.CultureInfo.InvariantCulture));
        }

        public override T Add(T v, int diff)
        {
            // diff is converted to UInt64 first. Under unchecked arithmetic a negative diff wraps
            // around, so 10 plus (UInt64)(-1) yields 9.
            return (T)(object)(v.ToUInt64(System.Globalization.CultureInfo.InvariantCulture) + (UInt64)diff);
        }
    }

    internal sealed class UInt64CyclicComparer : CyclicComparer<UInt64>
    {
        public override int Compare(UInt64 v0, UInt64 v1)
        {
            return (v0 < v1) ? -1 : ((v0 > v1) ? 1 : 0);
        }

        public override int CompareAdjacent(UInt64 v0, UInt64 v1)
        {
            UInt64 i0 = v0, i1 = v1;
            return (i0 < i1) ? ((i0 + 1 == i1) ? -1 : -2) : ((i0 > i1) ? ((i0 - 1 == i1) ? 1 : 2) : 0);
        }

        public override int Subtract(UInt64 v0, UInt64 v1)
        {
            return (Int32)(v0 - v1);
        }

        public override UInt64 Add(UInt64 v, int diff)
        {
            // As in the generic UInt64 variant, a negative diff steps down through unsigned
            // wrap-around.
            return (UInt64)(v + (UInt64)diff);
        }
    }
    #endregion

    /// <summary>
    /// A closed range from Min to Max with both ends included; a single value is stored with Min
    /// equal to Max. LayoutKind.Auto lets the runtime choose the field layout.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct Interval<T>
    {
        public Interval(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min;
        public T Max;

        /// <summary>
        /// Resets both ends to default(T). CyclicSet calls it on the slot vacated when an interval
        /// is removed, so unused slots hold default values.
        /// </summary>
        public void Clear()
        {
            Min = default(T);
            Max = default(T);
        }

        public void Assign(T min, T max)
        {
            Min = min; Max = max;
        }

        #region MinComparer
        /// <summary>
        /// Orders intervals by Min alone. CyclicSet searches with a probe interval (item, item), so
        /// a hit means some interval starts exactly at item, and a miss gives the insertion point
        /// among the interval starts.
        /// </summary>
        public sealed class MinComparer : IComparer<Interval<T>>
        {
            public MinComparer(IComparer<T> comparer)
            {
                _comparer = comparer;
            }

            private IComparer<T> _comparer;

            #region IComparer<Interval<T>> Members

            public int Compare(Interval<T> v0, Interval<T> v1)
            {
                return _comparer.Compare(v0.Min, v1.Min);
            }
            #endregion
        }
        #endregion
    }

    /// <summary>
    /// Include and Remove keep these rules: the first _intervalCount slots of _list are sorted by
    /// Min, each has Min &lt;= Max, and consecutive intervals are separated by at least one missing
    /// value. So [1,3] and [4,6] are stored as [1,6].
    /// </summary>
    internal sealed class CyclicSet<T> :
        System.Collections.Generic.ICollection<T>
        where T : struct, IConvertible
    {
        private ICyclicComparer<T> _comparer;
        private IComparer<Interval<T>> _minComparer;
        /// <summary>
        /// Number of individual values in the set, for example 5 for the intervals [1,3] and [8,9].
        /// </summary>
        private int _count;
        /// <summary>
        /// Number of used slots at the front of _list; the slots after them hold default values.
        /// </summary>
        private int _intervalCount;
        /// <summary>
        /// Null until the first Include or a positive capacity is given; grows by doubling when
        /// full.
        /// </summary>
        private Interval<T>[] _list;

        /// <summary>
        /// Initializes a new instance of the <see cref="CyclicSet&lt;T&gt;"/>, that is empty and has default capacity..
        /// </summary>
        public CyclicSet() : this(CyclicComparer<T>.Default) { }

        /// <summary>
        /// Leaves _list null; the first Include allocates four slots.
        /// </summary>
        public CyclicSet(ICyclicComparer<T> comparer)
        {
            _comparer = comparer;
            _minComparer = new Interval<T>.MinComparer(comparer);
        }

        public CyclicSet(int intervalCapacity) : this(CyclicComparer<T>.Default, intervalCapacity) { }

        /// <summary>
        /// A capacity of 0 also leaves _list null, and a negative capacity throws.
        /// </summary>
        public CyclicSet(ICyclicComparer<T> comparer, int intervalCapacity)
        {
            if (intervalCapacity < 0)
                throw new ArgumentOutOfRangeException("intervalCapacity", "intervalCapacity was less than zero.");

            _comparer = comparer;
            _minComparer = new Interval<T>.MinComparer(comparer);
            if (intervalCapacity > 0)
                _list = new Interval<T>[intervalCapacity];
        }

        #region #region Public Members
        public ICyclicComparer<T> Comparer { get { return _comparer; } }

        public int Count { get { return _count; } }

        bool System.Collections.Generic.ICollection<T>.IsReadOnly { get { return false; } }

        public int IntervalCount { get { return _intervalCount; } }

        /// <summary>
        /// Number of allocated slots, not of used ones.
        /// </summary>
        public int IntervalCapacity
        {
            get
            {
                return _list == null ? 0 : _list.Length;
            }
            set
            {
                // Setting the current length does nothing.
                if (_list != null && _list.Length == value)
                    return;

                if (value < _intervalCount)
                    throw new ArgumentOutOfRangeException("value", value, "IntervalCapacity was less than IntervalCount.");

                // With no used intervals there is nothing to copy, so the array is replaced
                // outright, or dropped for a value of 0.
                if (_intervalCount <= 0)
                {
                    _list = (value <= 0) ? null : new Interval<T>[value];
                    return;
                }

                // Copies only the used prefix into a new array of the requested size.
                Interval<T>[] keys = new Interval<T>[value];
                Array.Copy(_list, keys, _intervalCount);
                _list = keys;
            }
        }

        /// <summary>
        /// Returns the Min of the interval at index, and its Max through outMax. index counts
        /// intervals in ascending order, not values.
        /// </summary>
        public T GetInterval(int index, out T outMax)
        {
            if (index >= _intervalCount)
                throw new ArgumentOutOfRangeException("index", index, "Index was out of range.");
            outMax = _list[index].Max;
            return _list[index].Min;
        }

        #endregion

        #region ICollection<T> Members

        public void Clear()
        {
            // Nothing to clear when the set is empty; _list may also be null here.
            if (_intervalCount <= 0) return;

            // Only the used prefix is zeroed, which is enough because the remaining slots already
            // hold default values.
            Array.Clear(_list, 0, _intervalCount);
            _intervalCount = 0;
            _count = 0;
        }

        /// <summary>
        /// Writes every value in ascending order by expanding each interval.
        /// </summary>
        public void CopyTo(T[] array, int index)
        {
            if (array == null)
                throw new ArgumentNullException("array");

            // The room check uses _count, the number of values, since each interval expands to one
            // entry per value it covers.
            if (index < 0 || array.Length - index < _count)
                throw new ArgumentOutOfRangeException("index", index, "Index was out of range.");

            // range is a copy of the struct, so stepping its Min below leaves the stored interval
            // untouched.
            for (int i = 0; i < _intervalCount; i++)
            {
                Interval<T> range = _list[i];
                array[index] = range.Min;
                int ret = _comparer.CompareAdjacent(range.Min, range.Max);
                if (ret < 0)
                {
                    // Traced for [3,6]: 3 is written; CompareAdjacent(3,6) is -2, so 4 is written;
                    // (4,6) is -2, so 5 is written; (5,6) is -1, so the loop ends and Max 6 is
                    // written. A single-value interval gives 0 and writes only Min.
                    while (ret < -1)
                    {
                        range.Min = _comparer.Add(range.Min, 1);
                        array[++index] = range.Min;
                        ret = _comparer.CompareAdjacent(range.Min, range.Max);
                    }
                    array[++index] = range.Max;
                }
                // Moves past the last value written for this interval.
                index++;
            }
        }

        /// <summary>
        /// Writes each interval as a Min, Max pair, so list needs 2 * IntervalCount free slots from
        /// index.
        /// </summary>
        public void CopyIntervalsTo(T[] list, int index)
        {
            if (index < 0 || list.Length - index < (2 * _intervalCount))
                throw new ArgumentOutOfRangeException("index", index, "Index was out of range.");

            for (int i = 0; i < _intervalCount; i++)
            {
                list[index++] = _list[i].Min; list[index++] = _list[i].Max;
            }
        }

        /// <summary>
        /// Unlike Include, a value already present raises an error here.
        /// </summary>
        public void Add(T item)
        {
            if (!Include(item))
                throw new ArgumentException("The value already exists.", "item");
        }

        /// <summary>
        /// Adds item and returns true, or returns false when it was already present. Count grows by
        /// one only when true is returned.
        /// </summary>
        public bool Include(T item)
        {
            if (_intervalCount <= 0)
            {
                // The first insertion into a set with no array allocates four slots.
                if (_list == null)
                    _list = new Interval<T>[4];

                _list[0].Assign(item, item);
                _intervalCount = 1;
                _count = 1;

                return true;
            }

            // A hit means an interval starts at item, so item is already present.
            int index = Array.BinarySearch(_list, 0, _intervalCount, new Interval<T>(item, item), _minComparer);
            if (index >= 0) return false;

            // pos and neg hold the neighbour tests against the interval before (whose Min is below
            // item) and the one after (whose Min is above item). The starting value 2 stands for
            // there being no interval before.
            int pos = 2;
            index = ~index;
            if (index > 0)
            {
                // A result of 0 or less means item lies inside the previous interval, since that
                // interval's Min is already below item. A result of 1 means item equals the
                // previous Max plus one.
                pos = _comparer.CompareAdjacent(item, _list[index - 1].Max);
                if (pos <= 0) return false;
            }
            // A result of -1 means item equals the next Min minus one. Having no next interval
            // counts as not adjacent.
            int neg = (index >= _intervalCount) ? -2 : _comparer.CompareAdjacent(item, _list[index].Min);

            // Four cases follow. Touching only the next interval lowers its Min. Touching both
            // merges them. Touching only the previous interval raises its Max. Touching neither
            // inserts a new one-value interval.
            if (neg >= -1)
            {
                if (pos > 1)
                {
                    _list[index].Min = item;
                }
                else
                {
                    // Merge traced: with [1,3] and [5,7], including 4 gives index 1, pos 1 and neg
                    // -1. [1,3] takes Max 7, [5,7] is shifted out and the freed last slot is
                    // cleared, leaving [1,7].
                    _list[index - 1].Max = _list[index].Max;
                    Array.Copy(_list, index + 1, _list, index, _intervalCount - index - 1);
                    _list[--_intervalCount].Clear();
                }
            }
            else
            {
                if (pos <= 1)
                {
                    _list[index - 1].Max = item;
                }
                else
                {
                    // When there is room, the tail shifts right by one. Otherwise a new array of
                    // twice the used count is filled around the new slot.
                    if (_intervalCount < _list.Length)
                    {
                        Array.Copy(_list, index, _list, index + 1, _intervalCount - index);
                        _list[index].Assign(item, item);
                    }
                    else
                    {
                        // _list is full here, so _intervalCount equals its length and is at least
                        // 1.
                        Interval<T>[] copy = new Interval<T>[2 * _intervalCount];
                        Array.Copy(_list, copy, index);
                        copy[index].Assign(item, item);
                        Array.Copy(_list, index, copy, index + 1, _intervalCount - index);
                        _list = copy;
                    }
                    _intervalCount++;
                }
            }
            _count++;

            return true;
        }

        /// <summary>
        /// Removes item and returns true, or returns false when it is absent. An interval may
        /// shrink, vanish or split in two.
        /// </summary>
        public bool Remove(T item)
        {
            if (_intervalCount <= 0) return false;

            int index = Array.BinarySearch(_list, 0, _intervalCount, new Interval<T>(item, item), _minComparer);
            if (index >= 0)
            {
                // item is this interval's Min. If more values follow, Min moves to item + 1, which
                // is Max when pos is -1. Otherwise the interval held only item and is removed.
                int pos = _comparer.CompareAdjacent(item, _list[index].Max);
                if (pos < 0)
                {
                    _list[index].Min = (pos < -1) ? _comparer.Add(item, 1) : _list[index].Max;
                }

                else
                {
                    Array.Copy(_list, index + 1, _list, index, _intervalCount - index - 1);
                    _list[--_intervalCount].Clear();
                }
                _count--;
                return true;
            }
            else
            {
                // Otherwise only the interval before the insertion point can hold item, since its
                // Min is below item.
                index = ~index;
                if (index <= 0)
                    return false;

                int pos = _comparer.CompareAdjacent(item, _list[index - 1].Max);
                // A positive result means item lies past that interval's Max, so it is absent.
                if (pos > 0)
                    return false;

                // item equals Max, so the interval shrinks from the top.
                if (pos >= 0)
                {
                    _list[index - 1].Max = _comparer.Add(item, -1);
                }
                else
                {
                    // item lies strictly inside, so the interval splits into [Min, item - 1] and
                    // [item + 1, Max]. Removing 4 from [1,9] gives [1,3] and [5,9] and raises
                    // IntervalCount by one.
                    T v0 = (pos < -1) ? _comparer.Add(item, 1) : _list[index - 1].Max;
                    T v1 = _comparer.Add(item, -1);

                    if (_intervalCount < _list.Length)
                    {
                        Array.Copy(_list, index, _list, index + 1, _intervalCount - index);
                        // The upper half reads the old Max before the next line overwrites it, so
                        // these two lines must stay in this order.
                        _list[index].Assign(v0, _list[index - 1].Max);
                        _list[index - 1].Max = v1;
                    }
                    else
                    {
                        Interval<T>[] copy = new Interval<T>[2 * _intervalCount];

                        // Copies the intervals before the one being split, then writes both
                        // halves, then the tail shifted by one slot.
                        Array.Copy(_list, copy, index - 1);
                        copy[index - 1].Assign(_list[index - 1].Min, v1);
                        copy[index].Assign(v0, _list[index - 1].Max);
                        Array.Copy(_list, index, copy, index + 1, _intervalCount - index);
                        _list = copy;
                    }
                    _intervalCount++;
                }
                _count--;
                return true;
            }
        }

        /// <summary>
        /// True when item is the Min of an interval, or falls between the Min and Max of the
        /// interval just before the insertion point.
        /// </summary>
        public bool Contains(T item)
        {
            if (_intervalCount <= 0) return false;

            int index = Array.BinarySearch(_list, 0, _intervalCount, new Interval<T>(item, item), _minComparer);
            if (index >= 0) return true;

            index = ~index;
            return (index > 0) && (_comparer.Compare(item, _list[index - 1].Max) <= 0);
        }
        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// A lazy form of the CopyTo walk: yields each interval's Min, steps up while more than one
        /// value remains, then yields Max. It reads _list and _intervalCount at each step.
        /// </summary>
        public System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            int i = 0;
            while (i < _intervalCount)
            {
                Interval<T> item = _list[i];

                yield return item.Min;
                int ret = _comparer.CompareAdjacent(item.Min, item.Max);
                if (ret < 0)
                {
                    while (ret < -1)
                    {
                        item.Min = _comparer.Add(item.Min, 1);
                        yield return item.Min;
                        ret = _comparer.CompareAdjacent(item.Min, item.Max);
                    }
                    yield return item.Max;
                }
                i++;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
