/*
 * Wraps a native atom handle that holds a boolean as an integer, 1 for true and 0 for false, at
 * index 0 of the BoolValue property. Constructors either adopt an existing handle or create a new
 * Bool-typed one, and Truth reads and writes that integer.
 */
using WebAlvetor.ABCpdf14.Internal;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf10.Atoms {
    [Category("Component"),
    Description("An Atom containing a boolean value."),
    DebuggerDisplay("{ToString()}")]
    public sealed class BoolAtom : Atom, IEquatable<BoolAtom>, IComparable<BoolAtom> {

        #region constructors
        /// <summary>
        /// Adopts an existing native atom as is and sets no value.
        /// </summary>
        internal BoolAtom(NAtom inAtom) : base(inAtom) { }
        [Category("Settings"),
        Description("Create a boolean atom.")]
        public BoolAtom() {
            mAtom = NAtom.NewFromType(AtomType.Bool);
        }
        [Category("Settings"),
        Description("Create a boolean atom from a boolean value.")]
        public BoolAtom(bool value) {
            mAtom = NAtom.NewFromType(AtomType.Bool);
            mAtom.set_PropInt32(AtomMethod.BoolValue, 0, value ? 1 : 0);
            // Keeps this wrapper reachable until the native call above has returned.
            GC.KeepAlive(this);
        }
        #endregion

        #region properties
        [Category("Settings"),
        Description("Whether the boolean is true or false.")]
        public bool Truth {
            // Any nonzero stored integer reads as true; for example, 2 gives true.
            get { return (0 != XUtils.KeepAlive(this, mAtom.get_PropInt32(AtomMethod.BoolValue, 0))); }
            set {
                mAtom.set_PropInt32(AtomMethod.BoolValue, 0, value ? 1 : 0);
                GC.KeepAlive(this);
            }
        }
        #endregion

        [Category("Settings"),
        Description("Test whether the two BoolAtoms are the same.")]
        public bool Equals(BoolAtom other) {
            // The cast selects the base Atom overload, so equality is decided there.
            return base.Equals((Atom)other);
        }
        public int CompareTo(BoolAtom other) {
            return base.CompareTo(other);
        }
    }
}
