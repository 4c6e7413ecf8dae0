/*
 * Wraps a WRune in a public value type and passes every operation to it. The constructors build
 * the WRune from a char, an int, a uint or a surrogate pair. Value, ToString, hashing, equality
 * and ordering all return what the wrapped WRune gives. Equality and comparison work only between
 * XRune values; the object overloads deal with null and other types before the WRune is reached.
 */
namespace WebAlvetor.ABCpdf14
{
    using System;
    using System.Diagnostics;
    using WebAlvetor.ABCpdf14.Internal;

    /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune"]/*'/>
    public struct XRune : IComparable, IComparable<XRune>, IEquatable<XRune>
    {
        /// <summary>
        /// The single field: every member reads it, so two XRune values hash, compare and test
        /// equal exactly as their WRune values do.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private WRune mRune;

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.Cons-1"]/*'/>
        public XRune(char ch)
        {
            // No checks here: whatever the WRune constructor accepts or rejects for this char is
            // what XRune accepts or rejects.
            mRune = new WRune(ch);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.Cons-2"]/*'/>
        public XRune(int value)
        {
            // The int is passed on unchanged, so the valid range is whatever WRune(int) enforces.
            mRune = new WRune(value);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.Cons-3"]/*'/>
        [CLSCompliant(false)]
        public XRune(uint value)
        {
            mRune = new WRune(value);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.Cons-4"]/*'/>
        public XRune(char highSurrogate, char lowSurrogate)
        {
            // Both halves go to WRune together; this constructor does not check the pair itself.
            mRune = new WRune(highSurrogate, lowSurrogate);
        }

        // internal
        internal XRune(WRune rune)
        {
            // Lets code in the assembly wrap an existing WRune without rebuilding it from a
            // number.
            mRune = rune;
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.Value"]/*'/>
        public int Value
        {
            get { return mRune.Value; }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.ToString-2"]/*'/>
        public override string ToString()
        {
            return mRune.ToString();
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.GetHashCode"]/*'/>
        public override int GetHashCode()
        {
            return mRune.GetHashCode();
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.Equals"]/*'/>
        public override bool Equals(object obj)
        {
            // A null, a boxed WRune or any other type gives false; only a boxed XRune reaches the
            // WRune comparison.
            if (obj is XRune)
            {
                XRune rune = (XRune)obj;
                return mRune.Equals(rune.mRune);
            }
            else
                return false;
        }

        /// <summary>
        /// Non-generic comparison for untyped sorting: null counts as smaller than any XRune
        /// (result 1), a value of another type throws ArgumentException, and an XRune is compared
        /// by its WRune.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            XRune rune;
            if (obj is XRune)
                rune = (XRune)obj;
            else if (obj == null)
                return 1;
            else
                throw new ArgumentException(ad.bjx(1461108873));
            return mRune.CompareTo(rune.mRune);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.IEQ"]/*'/>
        public bool Equals(XRune other)
        {
            return mRune.Equals(other.mRune);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.IComp"]/*'/>
        public int CompareTo(XRune other)
        {
            // Generic form without boxing; the sign of the result is that of the WRune comparison.
            return mRune.CompareTo(other.mRune);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_exp1"]/*'/>
        public static explicit operator XRune(char ch)
        {
            // The explicit casts are thin aliases for the matching constructors, so a cast fails
            // in the same cases as the constructor.
            return new XRune(ch);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_exp2"]/*'/>
        public static explicit operator XRune(int value)
        {
            return new XRune(value);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_exp3"]/*'/>
        [CLSCompliant(false)]
        public static explicit operator XRune(uint value)
        {
            return new XRune(value);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_eq"]/*'/>
        public static bool operator ==(XRune left, XRune right)
        {
            // Same result as Equals(XRune), so == and Equals never disagree, and != is its exact
            // negation.
            return left.Equals(right);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_ieq"]/*'/>
        public static bool operator !=(XRune left, XRune right)
        {
            return !left.Equals(right);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_lt"]/*'/>
        public static bool operator <(XRune left, XRune right)
        {
            // The four ordering operators use WRune's own relational operators on the inner values
            // instead of going through CompareTo.
            return left.mRune < right.mRune;
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_le"]/*'/>
        public static bool operator <=(XRune left, XRune right)
        {
            return left.mRune <= right.mRune;
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_gt"]/*'/>
        public static bool operator >(XRune left, XRune right)
        {
            return left.mRune > right.mRune;
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XRune.op_ge"]/*'/>
        public static bool operator >=(XRune left, XRune right)
        {
            return left.mRune >= right.mRune;
        }
    }
}
