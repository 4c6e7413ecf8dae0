/*
 * Wraps a native boolean atom: the constructors create an NAtom of type Bool, and Truth reads or
 * writes index 0 of its BoolValue property as 1 or 0. Equality and ordering are passed to the Atom
 * base class.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using WebAlvetor.ABCpdf14.Internal;

namespace WebAlvetor.ABCpdf11.Atoms {
	/// <summary>
	/// Contains a boolean value.
	/// </summary>
	[Category("Component"), Description("An Atom containing a boolean value."), DebuggerDisplay("{ToString()}")]
  public sealed class BoolAtom : Atom, IEquatable<BoolAtom>, IComparable<BoolAtom> {
		/// <summary>
		/// Wraps an NAtom supplied by the caller instead of creating a new one.
		/// </summary>
		internal BoolAtom(NAtom inAtom) : base(inAtom) { }
		[Category("Settings"), Description("Create a boolean atom.")]
		public BoolAtom() { mAtom = NAtom.NewFromType(AtomType.Bool); }
		[Category("Settings"), Description("Create a boolean atom from a boolean value.")]
		public BoolAtom(bool value) {
			mAtom = NAtom.NewFromType(AtomType.Bool);
			mAtom.set_PropInt32(AtomMethod.BoolValue, 0, value ? 1 : 0);
			// Keeps this wrapper reachable until the native write above has finished.
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Whether the boolean is true or false.
		/// </summary>
		[Category("Settings"), Description("Whether the boolean is true or false.")]
		public bool Truth {
			// Any nonzero stored value reads as true, not only 1.
			get { return XUtils.KeepAlive(this, mAtom.get_PropInt32(AtomMethod.BoolValue, 0)) != 0; }
			set {
				mAtom.set_PropInt32(AtomMethod.BoolValue, 0, value ? 1 : 0);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Test whether the two BoolAtoms are the same.
		/// </summary>
		[Category("Settings"), Description("Test whether the two BoolAtoms are the same.")]
		public bool Equals(BoolAtom other) { return base.Equals((Atom)other); }
		public int CompareTo(BoolAtom other) { return base.CompareTo(other); }
	}
}
