namespace WebAlvetor.ABCpdf14.Elements {

	using System;
	using System.Collections.Generic;

	using WebAlvetor.ABCpdf14.Atoms;
	using WebAlvetor.ABCpdf14.Objects;

	/// <summary>
	/// Typed view of a floating window parameters dictionary. Only /D is required; every other
	/// entry is optional and returns null when absent.
	/// </summary>
	public class FloatingWindowParametersElement : Element {

		#region Instance fields

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<int> mEntryD;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<string> mEntryTT;

		#endregion Instance fields

		#region Instance constructors

		public FloatingWindowParametersElement() : base() {
		}

		/// <summary>
		/// Create type from existing PDF object.
		/// </summary>
		/// <param name="atom">PDF atom or NULL.</param>
		/// <param name="host">PDF object owner of atom.  Parents must be hosted.</param>
		public FloatingWindowParametersElement(Atom atom, IndirectObject host) : this() {
			// Assign fails when the atom is not a dictionary, so a wrong type surfaces here as an
			// ArgumentException rather than as a later null dictionary.
			if (!Assign(atom, host)) {
				throw new ArgumentException(Res.ArgumentException_AtomOrWrongType);
			}
		}

		/// <summary>
		/// Create type from existing PDF object.
		/// </summary>
		/// <param name="obj">Indirect object containing object of this type.  The object must be hosted.</param>
		public FloatingWindowParametersElement(IndirectObject obj) : this() {
			if (!Assign(obj)) {
				throw new ArgumentException(Res.ArgumentException_ObjectOrWrongType);
			}
		}

		/// <summary>
		/// Create type from relation.
		/// </summary>
		/// <param name="relation">Relation to copy from.</param>
		/// <param name="options">Object creation options.</param>
		public FloatingWindowParametersElement(Element relation, CreationOptions options = CreationOptions.Default) : this() {
			// CreationOptions.Default leaves Indirect as the parameterless constructor set it;
			// only an explicit option overrides it.
			if (options == CreationOptions.Indirect) {
				Indirect = true;
			} else if (options == CreationOptions.Direct) {
				Indirect = false;
			}
			// The new dictionary is created in the same document as the relation, so the relation
			// must already be hosted.
			Create(relation.Host);
		}

		#endregion Instance constructors

		#region Instance properties - entries

		/// <summary>
		/// /Type value.
		/// </summary>
		public string EntryType { get {
			return GetName(Name.Type);
		} set {
			SetName(Name.Type, value);
		}}

		/// <summary>
		/// /D value.
		/// </summary>
		public IList<int> EntryD { get {
			// The wrapper is cached so that edits made through the returned list write back to the
			// same /D array; ClearCache drops it.
			if (mEntryD == null) {
				mEntryD = GetAtomicArrayElement<int>(Name.D, false, AtomicTypes.Numbers);
			}
			return mEntryD;
		} set {
			// The setter stores whatever wrapper SetAtomicArrayElement returns, keeping the cache
			// in step with the dictionary.
			mEntryD = SetAtomicArrayElement<int>(Name.D, AtomicTypes.Numbers, mEntryD, value);
		}}

		/// <summary>
		/// /RT value.
		/// </summary>
		public int? EntryRT { get {
			return GetNum(Name.RT);
		} set {
			SetNum(Name.RT, value);
		}}

		/// <summary>
		/// /P value.
		/// </summary>
		public int? EntryP { get {
			return GetNum(Name.P);
		} set {
			SetNum(Name.P, value);
		}}

		/// <summary>
		/// /O value.
		/// </summary>
		public int? EntryO { get {
			return GetNum(Name.O);
		} set {
			SetNum(Name.O, value);
		}}

		/// <summary>
		/// /T value.
		/// </summary>
		public bool? EntryT { get {
			return GetBool(Name.T);
		} set {
			SetBool(Name.T, value);
		}}

		/// <summary>
		/// /UC value.
		/// </summary>
		public bool? EntryUC { get {
			return GetBool(Name.UC);
		} set {
			SetBool(Name.UC, value);
		}}

		/// <summary>
		/// /R value.
		/// </summary>
		public int? EntryR { get {
			return GetNum(Name.R);
		} set {
			SetNum(Name.R, value);
		}}

		/// <summary>
		/// /TT value.
		/// </summary>
		public IList<string> EntryTT { get {
			if (mEntryTT == null) {
				mEntryTT = GetAtomicArrayElement<string>(Name.TT, false, AtomicTypes.Strings);
			}
			return mEntryTT;
		} set {
			mEntryTT = SetAtomicArrayElement<string>(Name.TT, AtomicTypes.Strings, mEntryTT, value);
		}}

		#endregion Instance properties - entries

		#region Instance methods

		/// <summary>
		/// Copy from another object. Use the atom and host provided instead
		/// of copying the current properties.
		/// </summary>
		/// <param name="atom">Nullable atom that must not be an indirect reference.</param>
		/// <param name="host">Nullable host which is owner of atom.</param>
		/// <returns>True if copy was successful.</returns>
		public override bool Assign(Atom atom, IndirectObject host) {
			// The base assignment must succeed first; the type check then rejects anything that is
			// not a dictionary, such as an array or a number.
			return (base.Assign(atom, host) && (Atom is DictAtom));
		}

		/// <summary>
		/// Copy an existing object, returning either a reference to the same object
		/// or a direct copy, depending on whether or not the object is Shared, and
		/// a reference is requested.
		/// </summary>
		/// <returns>Copied object.</returns>
		public override object Clone() {
			return Element.Clone<FloatingWindowParametersElement>(this, Indirect);
		}

		/// <summary>
		/// Return required dictionary entries.
		/// </summary>
		/// <param name="entries"></param>
		internal override void GetRequiredEntries(List<string> entries) {
			base.GetRequiredEntries(entries);
			// Only /D is required here; /Type may be omitted and is accepted when null.
			entries.AddRange(new string[] {
				Name.D
			});
		}

		/// <summary>
		/// Get the PDF specification version that an entry was introduced.
		/// </summary>
		/// <param name="entry">Entry name to get version for.</param>
		/// <returns>Version or null if unknown.</returns>
		public override PDFVersion GetEntryVersion(string entry) {
			PDFVersion v = base.GetEntryVersion(entry);
			// Entries known to the base class keep the base answer; only names it does not
			// recognise are looked up here.
			if (v != PDFVersion.Unknown) {
				return v;
			}
			if (entry != null) {
				// The switch on length and then first character narrows the name cheaply, and an
				// exact compare against the Name constant confirms it. For example "RT" has length
				// 2 and starts with 'R', so only Name.RT is compared.
				switch (entry.Length) {
				case 1:
					switch (entry[0]) {
					case 'D':
					case 'O':
					case 'P':
					case 'R':
					case 'T':
						v = PDFVersion.PDF10;
						break;
					}
					break;
				case 2:
					switch (entry[0]) {
					case 'R':
						if (entry == Name.RT) {
							v = PDFVersion.PDF10;
						}
						break;
					case 'U':
						if (entry == Name.UC) {
							v = PDFVersion.PDF10;
						}
						break;
					case 'T':
						if (entry == Name.TT) {
							v = PDFVersion.PDF10;
						}
						break;
					}
					break;
				case 4:
					if (entry == Name.Type) {
						v = PDFVersion.PDF10;
					}
					break;
				}
			}
			return v;
		}

		/// <summary>
		/// Validate.
		/// </summary>
		/// <param name="validation">Validation state.</param>
		public override void Validate(Validation validation) {
			try {
				if (!validation.Start(this)) {
					return;
				}
				base.Validate(validation);
				// Set before the entries are read so that getters can report problems against this
				// validation; the finally block clears it again.
				ValidationContext = validation;
				int i;
				validation.Start(Name.Type);
				// A missing /Type is accepted; any value other than FWParams is reported.
				switch (EntryType) {
				case Name.FWParams:
				case null:
					break;
				default:
					validation.ReportIncorrectEntryValue(EntryType);
					break;
				}
				validation.Start(Name.D);
				IList<int> eD = EntryD;
				if (eD == null) {
					validation.ReportMissingRequiredEntry();
				}
				// Reaching here with a null /D has already been reported as missing, so only a
				// present array is checked further.
				if (eD != null) {
					int d = eD.Count;     // No type.
					// /D must hold exactly two numbers. A three-element array reports an expected
					// count of 2 and an actual count of 3, but each element is still checked.
					if (d != 2) {
						validation.ReportIncorrectNumberOfEntries(2, d);
					}
					try {
						// The array wrapper borrows the context only while its items are read, and
						// the finally block always clears it.
						mEntryD.ValidationContext = ValidationContext;
						for (i = 0; i < d; i++) {
							int z = eD[i];       // Auto.
							// Negative values are reported one by one, so [-1, -2] gives two
							// reports.
							if (z < 0) {
								validation.ReportIncorrectEntryValue(z.ToString());
							}
						}
					} finally {
						mEntryD.ValidationContext = null;
					}
				}
				validation.Start(Name.RT);
				// These entries are only read so that a conversion failure is reported under the
				// entry started just before.
				int? rt = EntryRT;       // Auto.  No recommendation.
				validation.Start(Name.P);
				int? p = EntryP;       // Auto.  No recommendation.
				validation.Start(Name.O);
				int? o = EntryO;       // Auto.  No recommendation.
				validation.Start(Name.T);
				bool? t = EntryT;       // Auto.  No recommendation.
				validation.Start(Name.UC);
				bool? uc = EntryUC;       // Auto.  No recommendation.
				validation.Start(Name.R);
				int? r = EntryR;       // Auto.  No recommendation.
				validation.Start(Name.TT);
				IList<string> eTT = EntryTT;
				if (eTT != null) {
					int tT = eTT.Count;     // No type.
					try {
						mEntryTT.ValidationContext = ValidationContext;
						for (i = 0; i < tT; i++) {
							string z = eTT[i];       // Auto.  No recommendation.
						}
					} finally {
						mEntryTT.ValidationContext = null;
					}
				}
			} catch (Exception e) {
				validation.ReportException(this, e);
			} finally {
				ValidationContext = null;
				// Finish pairs with Start and also runs after the early return when Start declined
				// this element.
				validation.Finish(this);
			}
		}

		/// <summary>
		/// Clear cache.  To be extended to clear all cached entries.
		/// </summary>
		public override void ClearCache() {
			base.ClearCache();
			// Only the cached wrappers are dropped; scalar entries are read from the dictionary on
			// each access and need no reset.
			mEntryD = null;
			mEntryTT = null;
		}

		#endregion Instance methods
	}
}
