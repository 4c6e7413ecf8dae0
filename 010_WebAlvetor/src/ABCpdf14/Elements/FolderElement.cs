namespace WebAlvetor.ABCpdf14.Elements {

	using System;
	using System.Collections.Generic;

	using WebAlvetor.ABCpdf14.Atoms;
	using WebAlvetor.ABCpdf14.Objects;

	/// <summary>
	/// Typed view of a portfolio folder dictionary. Folders link to one another through /Parent,
	/// /Child and /Next, which are kept as indirect references.
	/// </summary>
	public class FolderElement : Element {

		#region Instance fields

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected FolderElement mEntryParent;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected FolderElement mEntryChild;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected FolderElement mEntryNext;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected CollectionItemElement mEntryCI;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected ImageXObjectElement mEntryThumb;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected AtomicArrayElement<double> mEntryFree;

		#endregion Instance fields

		#region Instance constructors

		public FolderElement() : base() {
			// A folder defaults to indirect because other folders refer to it by reference. The
			// relation constructor may still override this with CreationOptions.Direct.
			Indirect = true;
		}

		/// <summary>
		/// Create type from existing PDF object.
		/// </summary>
		/// <param name="atom">PDF atom or NULL.</param>
		/// <param name="host">PDF object owner of atom.  Parents must be hosted.</param>
		public FolderElement(Atom atom, IndirectObject host) : this() {
			if (!Assign(atom, host)) {
				throw new ArgumentException(Res.ArgumentException_AtomOrWrongType);
			}
		}

		/// <summary>
		/// Create type from existing PDF object.
		/// </summary>
		/// <param name="obj">Indirect object containing object of this type.  The object must be hosted.</param>
		public FolderElement(IndirectObject obj) : this() {
			if (!Assign(obj)) {
				throw new ArgumentException(Res.ArgumentException_ObjectOrWrongType);
			}
		}

		/// <summary>
		/// Create type from relation.
		/// </summary>
		/// <param name="relation">Relation to copy from.</param>
		/// <param name="options">Object creation options.</param>
		public FolderElement(Element relation, CreationOptions options = CreationOptions.Default) : this() {
			if (options == CreationOptions.Indirect) {
				Indirect = true;
			} else if (options == CreationOptions.Direct) {
				Indirect = false;
			}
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
		/// /ID value.
		/// </summary>
		public int? EntryID { get {
			return GetNum(Name.ID);
		} set {
			SetNum(Name.ID, value);
		}}

		/// <summary>
		/// /N value.
		/// </summary>
		public string EntryName { get {
			return GetString(Name.N);
		} set {
			SetString(Name.N, value);
		}}

		/// <summary>
		/// /Parent value.
		/// </summary>
		public FolderElement EntryParent { get {
			if (mEntryParent == null) {
				// The true flag asks for an indirect element, matching the references that folders
				// use for one another.
				mEntryParent = GetElement<FolderElement>(Name.Parent, true, null);
			}
			return mEntryParent;
		} set {
			mEntryParent = SetElement<FolderElement>(Name.Parent, true, null, value);
		}}

		/// <summary>
		/// /Child value.
		/// </summary>
		public FolderElement EntryChild { get {
			if (mEntryChild == null) {
				mEntryChild = GetElement<FolderElement>(Name.Child, true, null);
			}
			return mEntryChild;
		} set {
			mEntryChild = SetElement<FolderElement>(Name.Child, true, null, value);
		}}

		/// <summary>
		/// /Next value.
		/// </summary>
		public FolderElement EntryNext { get {
			if (mEntryNext == null) {
				mEntryNext = GetElement<FolderElement>(Name.Next, true, null);
			}
			return mEntryNext;
		} set {
			mEntryNext = SetElement<FolderElement>(Name.Next, true, null, value);
		}}

		/// <summary>
		/// /CI value.
		/// </summary>
		public CollectionItemElement EntryCI { get {
			if (mEntryCI == null) {
				// /CI is read as a direct element, unlike the folder links and /Thumb.
				mEntryCI = GetElement<CollectionItemElement>(Name.CI, false, null);
			}
			return mEntryCI;
		} set {
			mEntryCI = SetElement<CollectionItemElement>(Name.CI, false, null, value);
		}}

		/// <summary>
		/// /Desc value.
		/// </summary>
		public string EntryDesc { get {
			return GetString(Name.Desc);
		} set {
			SetString(Name.Desc, value);
		}}

		/// <summary>
		/// /CreationDate value.
		/// </summary>
		public string EntryCreationDate { get {
			return GetString(Name.CreationDate);
		} set {
			SetString(Name.CreationDate, value);
		}}

		/// <summary>
		/// /ModDate value.
		/// </summary>
		public string EntryModDate { get {
			return GetString(Name.ModDate);
		} set {
			SetString(Name.ModDate, value);
		}}

		/// <summary>
		/// /Thumb value.
		/// </summary>
		public ImageXObjectElement EntryThumb { get {
			if (mEntryThumb == null) {
				mEntryThumb = GetElement<ImageXObjectElement>(Name.Thumb, true, null);
			}
			return mEntryThumb;
		} set {
			mEntryThumb = SetElement<ImageXObjectElement>(Name.Thumb, true, null, value);
		}}

		/// <summary>
		/// /Free value.
		/// </summary>
		public IList<double> EntryFree { get {
			if (mEntryFree == null) {
				mEntryFree = GetAtomicArrayElement<double>(Name.Free, false, AtomicTypes.Numbers);
			}
			return mEntryFree;
		} set {
			mEntryFree = SetAtomicArrayElement<double>(Name.Free, AtomicTypes.Numbers, mEntryFree, value);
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
			return (base.Assign(atom, host) && (Atom is DictAtom));
		}

		/// <summary>
		/// Copy an existing object, returning either a reference to the same object
		/// or a direct copy, depending on whether or not the object is Shared, and
		/// a reference is requested.
		/// </summary>
		/// <returns>Copied object.</returns>
		public override object Clone() {
			return Element.Clone<FolderElement>(this, Indirect);
		}

		/// <summary>
		/// Return required dictionary entries.
		/// </summary>
		/// <param name="entries"></param>
		internal override void GetRequiredEntries(List<string> entries) {
			base.GetRequiredEntries(entries);
			// /ID, /N, /Parent, /Child and /Next are all listed as required, yet the validation
			// below reports only a missing /ID or /N as a missing required entry.
			entries.AddRange(new string[] {
				Name.ID,
				Name.N,
				Name.Parent,
				Name.Child,
				Name.Next
			});
		}

		/// <summary>
		/// Get the PDF specification version that an entry was introduced.
		/// </summary>
		/// <param name="entry">Entry name to get version for.</param>
		/// <returns>Version or null if unknown.</returns>
		public override PDFVersion GetEntryVersion(string entry) {
			PDFVersion v = base.GetEntryVersion(entry);
			// Names already known to the base class keep the base version; everything this class
			// adds maps to PDF17Extension3.
			if (v != PDFVersion.Unknown) {
				return v;
			}
			if (entry != null) {
				switch (entry.Length) {
				case 2:
					switch (entry[0]) {
					case 'I':
						if (entry == Name.ID) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					case 'C':
						if (entry == Name.CI) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					}
					break;
				case 4:
					// Among the four-letter names, the third character tells them apart: "Free"
					// has 'e', "Name" has 'm', "Type" has 'p', "Desc" has 's' and "Next" has 'x'.
					// The equality test against the Name constant still decides the match. A name
					// with a matching third letter, such as "Item", falls through as unknown.
					switch (entry[2]) {
					case 'e':
						if (entry == Name.Free) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					case 'm':
						if (entry == Name.N) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					case 'p':
						if (entry == Name.Type) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					case 's':
						if (entry == Name.Desc) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					case 'x':
						if (entry == Name.Next) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					}
					break;
				case 5:
					switch (entry[0]) {
					case 'C':
						if (entry == Name.Child) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					case 'T':
						if (entry == Name.Thumb) {
							v = PDFVersion.PDF17Extension3;
						}
						break;
					}
					break;
				case 6:
					if (entry == Name.Parent) {
						v = PDFVersion.PDF17Extension3;
					}
					break;
				case 12:
					if (entry == Name.CreationDate) {
						v = PDFVersion.PDF17Extension3;
					}
					break;
				case 7:
					if (entry == Name.ModDate) {
						v = PDFVersion.PDF17Extension3;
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
				ValidationContext = validation;
				int i;
				validation.Start(Name.Type);
				switch (EntryType) {
				case Name.Folder:
				case null:
					break;
				default:
					validation.ReportIncorrectEntryValue(EntryType);
					break;
				}
				validation.Start(Name.ID);
				// Auto.
				int? id = EntryID;
				if (id == null) {
					validation.ReportMissingRequiredEntry();
				}
				// A null /ID compares false here in lifted int? comparison, so a missing /ID gives
				// only the missing-entry report. A value of -1 reports "-1".
				if (id < 0) {
					validation.ReportIncorrectEntryValue(id.ToString());
				}
				validation.Start(Name.N);
				// Auto.
				string n = EntryName;
				if (n == null) {
					validation.ReportMissingRequiredEntry();
				}
				validation.Start(Name.Parent);
				// Auto.
				FolderElement pa = EntryParent;
				if (pa != null) {
					// The folder links must be indirect objects. A direct dictionary has no Ref,
					// which is reported only while a validation context is set.
					if (pa.Ref == null && ValidationContext != null) {
						ValidationContext.ReportNotIndirectObject();
					}
					// Linked folders are validated recursively. Because the /Parent, /Child and
					// /Next links can form cycles, termination relies on validation.Start
					// returning false for an element it has already started.
					pa.Validate(validation);
				}
				validation.Start(Name.Child);
				// Auto.
				FolderElement ch = EntryChild;
				if (ch != null) {
					if (ch.Ref == null && ValidationContext != null) {
						ValidationContext.ReportNotIndirectObject();
					}
					ch.Validate(validation);
				}
				validation.Start(Name.Next);
				// Auto.
				FolderElement ne = EntryNext;
				if (ne != null) {
					if (ne.Ref == null && ValidationContext != null) {
						ValidationContext.ReportNotIndirectObject();
					}
					ne.Validate(validation);
				}
				validation.Start(Name.CI);
				CollectionItemElement ci = EntryCI;
				if (ci != null) {
					ci.Validate(validation);
				}
				validation.Start(Name.Desc);
				string desc = EntryDesc;     // Auto.  No recommendation.
				validation.Start(Name.CreationDate);
				string cd = EntryCreationDate;     // Auto.  No recommendation.
				validation.Start(Name.ModDate);
				string md = EntryModDate;     // Auto.  No recommendation.
				validation.Start(Name.Thumb);
				// Auto.
				ImageXObjectElement th = EntryThumb;
				if (th != null) {
					if (th.Ref == null && ValidationContext != null) {
						ValidationContext.ReportNotIndirectObject();
					}
					// The thumbnail is checked for being indirect in the same way as the folder
					// links, and then validated as an image.
					th.Validate(validation);
				}
				validation.Start(Name.Free);
				IList<double> f = EntryFree;
				if (f != null) {
					int fc = f.Count;     // No type.
					try {
						// /Free items are only read so that non-numeric items are reported through
						// the borrowed context, which is always released in finally.
						mEntryFree.ValidationContext = ValidationContext;
						for (i = 0; i < fc; i++) {
							double z = f[i];     // Auto.  No recommendation.
						}
					} finally {
						mEntryFree.ValidationContext = null;
					}
				}
			} catch (Exception e) {
				validation.ReportException(this, e);
			} finally {
				ValidationContext = null;
				validation.Finish(this);
			}
		}

		/// <summary>
		/// Clear cache.  To be extended to clear all cached entries.
		/// </summary>
		public override void ClearCache() {
			base.ClearCache();
			// Every cached element and array wrapper is dropped, so the next access re-reads the
			// dictionary.
			mEntryParent = null;
			mEntryChild = null;
			mEntryNext = null;
			mEntryCI = null;
			mEntryThumb = null;
			mEntryFree = null;
		}

		#endregion Instance methods
	}
}
