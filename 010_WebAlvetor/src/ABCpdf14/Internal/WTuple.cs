/*
 * Defines value-type pairs and triples. Two tuples are equal only when every item matches under
 * its type's default equality, and ordering is lexicographic: the first item that compares as
 * non-zero decides. Both arities follow the same pattern and differ only in item count and hash
 * seed, which is 8 for pairs and 9 for triples. The structural interface methods repeat that logic
 * but hand each item to a comparer the caller supplies. The non-generic CompareTo goes through
 * StructuralCompareTo, which also handles null and objects of other types.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf14.Internal
{    
    /// <summary>
    /// Auto layout lets the runtime place the fields in any order, so the struct cannot be
    /// marshalled to unmanaged code.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct WTuple<T1, T2> : IComparable<WTuple<T1, T2>>,
                                     IEquatable<WTuple<T1, T2>>,
                                     IStructuralComparable,
                                     IStructuralEquatable {
        /// <summary>
        /// Items are public mutable fields, so changing one after the tuple is stored as a hash key
        /// changes its hash code and equality.
        /// </summary>
        public T1 Item1;
        public T2 Item2;

        /// <summary>
        /// Arguments arrive by read-only reference, so large item types are not copied on the call.
        /// </summary>
        public WTuple(in T1 item1, in T2 item2) {
            this.Item1 = item1;
            this.Item2 = item2;
        }

        public override string ToString() {
            return ad.bjx(1460765076) + Item1 + ad.bjx(1460735518) + Item2 + ad.bjx(1460732668);
        }

        public override int GetHashCode() {
            // A null item adds 0 instead of calling GetHashCode, so tuples holding null hash
            // without throwing and still agree with Equals, under which two nulls match.
            return Utilities.CombineHash(Utilities.CombineHash(8, Item1 == null ? 0 : Item1.GetHashCode()), Item2 == null ? 0 : Item2.GetHashCode());
        }

        public override bool Equals(object obj) {
            if (obj is WTuple<T1, T2>) {
                return Equals((WTuple<T1, T2>)obj);
            }
            return false;
        }

        public bool Equals(WTuple<T1, T2> other) {
            // EqualityComparer Default uses IEquatable when the item type implements it, and
            // treats two nulls as equal.
            return EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2);
        }

        public int CompareTo(WTuple<T1, T2> other) {
            int result;
            // The second items are compared only when the first ones compare as 0. For (1, 5)
            // against (1, 3), the first comparison gives 0, so the result is that of comparing 5
            // with 3, which is positive.
            return ((result = Comparer<T1>.Default.Compare(Item1, other.Item1)) != 0 ? result : Comparer<T2>.Default.Compare(Item2, other.Item2));
        }

        int IStructuralEquatable.GetHashCode(IEqualityComparer comparer) {
            // Uses the same seed and null rule as GetHashCode, but the supplied comparer hashes
            // each non-null item.
            return Utilities.CombineHash(Utilities.CombineHash(8, Item1 == null ? 0 : comparer.GetHashCode((object)Item1)), Item2 == null ? 0 : comparer.GetHashCode((object)Item2));
        }

        bool IStructuralEquatable.Equals(object other, IEqualityComparer comparer) {
            WTuple<T1, T2> tuple;
            // The cast into tuple runs only after the type test passes, because && stops at the
            // first false, so null or any other type gives false.
            return other is WTuple<T1, T2> && comparer.Equals(Item1, (tuple = (WTuple<T1, T2>)other).Item1) && comparer.Equals(Item2, tuple.Item2);
        }

        int IStructuralComparable.CompareTo(object other, IComparer comparer) {
            return StructuralCompareTo(ad.bjx(1461141301), other, comparer);
        }

        /// <summary>
        /// typeName is used only to build the exception message.
        /// </summary>
        internal int StructuralCompareTo(string typeName, object other, IComparer comparer) {
            int result;
            WTuple<T1, T2> tuple;
            if (other is WTuple<T1, T2>) {
                tuple = (WTuple<T1, T2>)other;
            } else {
                // A null other sorts before this tuple, so 1 is returned, while a non-null object
                // of another type throws.
                if (other != null) {
                    throw new ArgumentException(typeName + ad.bjx(1461141288) + typeName + ad.bjx(1460756105));
                }
                return 1;
            }
            return ((result = comparer.Compare(Item1, tuple.Item1)) != 0 ? result : comparer.Compare(Item2, tuple.Item2));
        }

    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct WTuple<T1, T2, T3> : IComparable<WTuple<T1, T2, T3>>,
                                     IEquatable<WTuple<T1, T2, T3>>,
                                     IStructuralComparable,
                                     IStructuralEquatable {
        public T1 Item1;
        public T2 Item2;
        public T3 Item3;

        public WTuple(in T1 item1, in T2 item2, in T3 item3) {
            this.Item1 = item1;
            this.Item2 = item2;
            this.Item3 = item3;
        }

        public override string ToString() {
            return ad.bjx(1460765076) + Item1 + ad.bjx(1460735518) + Item2 + ad.bjx(1460735518) + Item3 + ad.bjx(1460732668);
        }

        public override int GetHashCode() {
            return Utilities.CombineHash(Utilities.CombineHash(Utilities.CombineHash(9, Item1 == null ? 0 : Item1.GetHashCode()), Item2 == null ? 0 : Item2.GetHashCode()), Item3 == null ? 0 : Item3.GetHashCode());
        }

        public override bool Equals(object obj) {
            if (obj is WTuple<T1, T2, T3>) {
                return Equals((WTuple<T1, T2, T3>)obj);
            }
            return false;
        }

        public bool Equals(WTuple<T1, T2, T3> other) {
            return EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2) && EqualityComparer<T3>.Default.Equals(Item3, other.Item3);
        }

        public int CompareTo(WTuple<T1, T2, T3> other) {
            int result;
            // Three items extend the same order. For (2, 7, 1) against (2, 7, 4), the first two
            // items tie, so the third comparison decides and the result is negative.
            return ((result = Comparer<T1>.Default.Compare(Item1, other.Item1)) != 0 ? result : ((result = Comparer<T2>.Default.Compare(Item2, other.Item2)) != 0 ? result : Comparer<T3>.Default.Compare(Item3, other.Item3)));
        }

        int IStructuralEquatable.GetHashCode(IEqualityComparer comparer) {
            return Utilities.CombineHash(Utilities.CombineHash(Utilities.CombineHash(9, Item1 == null ? 0 : comparer.GetHashCode((object)Item1)), Item2 == null ? 0 : comparer.GetHashCode((object)Item2)), Item3 == null ? 0 : comparer.GetHashCode((object)Item3));
        }

        bool IStructuralEquatable.Equals(object other, IEqualityComparer comparer) {
            WTuple<T1, T2, T3> tuple;
            return other is WTuple<T1, T2, T3> && comparer.Equals(Item1, (tuple = (WTuple<T1, T2, T3>)other).Item1) && comparer.Equals(Item2, tuple.Item2) && comparer.Equals(Item3, tuple.Item3);
        }

        int IStructuralComparable.CompareTo(object other, IComparer comparer) {
            return StructuralCompareTo(ad.bjx(1461141301), other, comparer);
        }

        internal int StructuralCompareTo(string typeName, object other, IComparer comparer) {
            int result;
            WTuple<T1, T2, T3> tuple;
            if (other is WTuple<T1, T2, T3>) {
                tuple = (WTuple<T1, T2, T3>)other;
            } else {
                if (other != null) {
                    throw new ArgumentException(typeName + ad.bjx(1461141288) + typeName + ad.bjx(1460756105));
                }
                return 1;
            }
            return ((result = comparer.Compare(Item1, tuple.Item1)) != 0 ? result : ((result = comparer.Compare(Item2, tuple.Item2)) != 0 ? result : comparer.Compare(Item3, tuple.Item3)));
        }

    }
}
