using System;
using System.ComponentModel;
using WebAlvetor.ABCpdf14.Internal;
using WebAlvetor.ABCpdf14.Objects;
namespace WebAlvetor.ABCpdf14.Atoms {
	/// <summary>
	/// An atom which references an IndirectObject.
	/// </summary>
	[Category("Component")]
	[Description("An atom which references an IndirectObject.")]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public sealed class RefAtom : Atom, IEquatable<RefAtom>, IComparable<RefAtom> {
		
		//
		// CREATION
		//
		
		internal RefAtom(NAtom inAtom) : base(inAtom) {}
		
		/// <summary>
		/// Create a reference atom.
		/// </summary>
		[Category("Settings")]
		[Description("Create a reference atom.")]
		public RefAtom() {
			mAtom = NAtom.NewFromType(AtomType.Ref);
		}
		
		/// <summary>
		/// Create a reference atom pointing to a IndirectObject.
		/// </summary>
		[Category("Settings")]
		[Description("Create a reference atom pointing to a IndirectObject.")]
		public RefAtom(IndirectObject value) {
			mAtom = NAtom.NewFromType(AtomType.Ref);
			// A null object leaves a reference atom with whatever default ID and generation the
			// native atom starts with; no exception is thrown.
			if (value != null) {
				mAtom.set_PropInt32(AtomMethod.RefID, 0, value.ID);
				mAtom.set_PropInt32(AtomMethod.RefGen, 0, value.Gen);
			}
			// Keeps this wrapper reachable until the native calls above finish, so a finalizer
			// cannot release mAtom while it is still in use.
			GC.KeepAlive(this);
		}

		//
		// PROPERTIES
		//

		// settings
		
		/// <summary>
		/// The ID of the referenced IndirectObject.
		/// </summary>
		[Category("Settings")]
		[Description("The ID of the referenced IndirectObject.")]
		public int ID {
			// The value is read first and then passed through KeepAlive, so the wrapper stays
			// alive until the native read returns.
			get { return XUtils.KeepAlive(this, mAtom.get_PropInt32(AtomMethod.RefID, 0)); }
			set {
				mAtom.set_PropInt32(AtomMethod.RefID, 0, value);
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// The generation of the referenced IndirectObject.
		/// </summary>
		[Category("Settings")]
		[Description("The generation of the referenced IndirectObject.")]
		public int Gen {
			get { return XUtils.KeepAlive(this, mAtom.get_PropInt32(AtomMethod.RefGen, 0)); }
			set {
				mAtom.set_PropInt32(AtomMethod.RefGen, 0, value);
				GC.KeepAlive(this);
			}
		}

		//
		// LOOKUP
		//
		
		/// <summary>
		/// Set the IndirectObject that the reference should point to.
		/// </summary>
		[Category("Settings")]
		[Description("Set the IndirectObject that the reference should point to.")]
		public void Assign(IndirectObject value) {
			// Unlike the constructor, a null value is not checked here and the ID access throws.
			mAtom.set_PropInt32(AtomMethod.RefID, 0, value.ID);
			mAtom.set_PropInt32(AtomMethod.RefGen, 0, value.Gen);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Get the IndirectObject that the reference is pointing to.
		/// </summary>
		[Category("Settings")]
		[Description("Get the IndirectObject that the reference is pointing to.")]
		public IndirectObject Resolve(ObjectSoup objects) { return objects == null ? null : objects.ResolveObject(this); }
		
		//
		// COMPARISONS
		//

		/// <summary>
		/// Test whether the two RefAtoms are the same.
		/// </summary>
		[Category("Settings")]
		[Description("Test whether the two RefAtoms are the same.")]
		public bool Equals(RefAtom other) { return base.Equals(other); }
		/// <summary>
		/// Ordering and equality are both taken from the base atom comparison, so they agree with
		/// each other.
		/// </summary>
		public int CompareTo(RefAtom other) { return base.CompareTo(other); }
    }
}
