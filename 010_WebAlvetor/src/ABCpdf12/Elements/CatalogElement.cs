/*
 * Wraps one dictionary atom and exposes its entries as typed properties, creating or caching a
 * child element for each entry that has structure of its own. The entry getters load from the
 * dictionary on first access and keep the result in an m-prefixed field; ClearCache drops every
 * one of those fields, so the next read rebuilds them from the atoms. Validate walks the entries
 * in a fixed order: it calls validation.Start for each key, then hands any present child to that
 * child's own Validate. GetEntryVersion maps each known key to the PDFVersion that introduced it,
 * falling back to the base table first.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf12.Objects;
using WebAlvetor.ABCpdf12.Atoms;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf12.Elements
{
	/// <summary>
	/// Mostly a property bag over DictAtom. Only some entries are cached as child elements; plain
	/// names, strings and the bool are read through fresh on every access.
	/// </summary>
	public class CatalogElement : Element
	{
		/// <summary>
		/// Every other constructor chains here, so an element starts out indirect unless the
		/// CreationOptions constructor overrides it.
		/// </summary>
		public CatalogElement()
		{
			Indirect = true;
		}
		/// <summary>
		/// Binds to an existing atom inside host. It throws ArgumentException when Assign rejects
		/// it, for example when the atom is not a dictionary.
		/// </summary>
		public CatalogElement(Atom atom, IndirectObject host) : this()
		{
			if (Assign(atom, host)==false)
				throw new ArgumentException(ad.bjx(1460745371));
		}
		/// <summary>
		/// Same as the atom overload, but wraps an indirect object directly. A false result from
		/// Assign becomes an ArgumentException.
		/// </summary>
		public CatalogElement(IndirectObject obj) : this()
		{
			if (Assign(obj)==false)
				throw new ArgumentException(ad.bjx(1460743007));
		}
		/// <summary>
		/// Builds a fresh element in the same host as relation, so relation must not be null.
		/// Default keeps the indirect flag set by this(); only Indirect or Direct change it.
		/// </summary>
		public CatalogElement(Element relation, CreationOptions options = CreationOptions.Default) : this()
		{
			if (options == CreationOptions.Indirect)
				Indirect = true;
			if (options == CreationOptions.Direct)
				Indirect = false;
			Create(relation.Host);
		}
		
		/// <summary>
		/// Narrows the base check: binding succeeds only when the base accepts it and the resulting
		/// Atom is a DictAtom. Both constructors that bind depend on this to reject other atom
		/// kinds.
		/// </summary>
		public override bool Assign(Atom atom, IndirectObject host)
		{
			return (base.Assign(atom, host) && Atom is DictAtom);
		}
		/// <summary>
		/// Passes the current Indirect flag along, so a direct catalog clones as direct and an
		/// indirect one as indirect.
		/// </summary>
		public override object Clone()
		{
			return Clone<CatalogElement>(this, Indirect);
		}
		/// <summary>
		/// The base entries come first, then the two keys used by EntryType and EntryPages, which
		/// Validate also reports as missing when absent.
		/// </summary>
		internal override void GetRequiredEntries(List<string> entries)
		{
			base.GetRequiredEntries(entries);
			entries.AddRange(new string[] { ad.bjx(1460759067), ad.bjx(1460743591) });
		}
		/// <summary>
		/// Two-level dispatch: first the key length, then one distinguishing character, and only
		/// then a full string comparison. Any key not matched leaves version at zero, which is what
		/// the base returned. A null entry also returns that value.
		/// </summary>
		public override PDFVersion GetEntryVersion(string entry)
		{
			PDFVersion version = base.GetEntryVersion(entry);
			// A nonzero version from the base table wins, so keys known to the base are never
			// looked up here.
			if (version != 0) return version;
			if (entry != null)
			{
				// Adding a key means placing it under its exact length and its distinguishing
				// character. Otherwise it falls through and yields zero.
				switch (entry.Length)
				{
				case 4:
					switch (entry[0])
					{
					case 'L':
						if (entry == ad.bjx(1460742462/*Lang*/))
							version = PDFVersion.PDF14;
						break;
					case 'T':
						if (entry == ad.bjx(1460759067/*Type*/))
							version = PDFVersion.PDF10;
						break;
					}
					break;
				case 7:
					switch (entry[0])
					{
					case 'T':
						if (entry == ad.bjx(1460743565/*Threads*/))
							version = PDFVersion.PDF11;
						break;
					case 'V':
						if (entry == ad.bjx(1460743579/*Version*/))
							version = PDFVersion.PDF14;
						break;
					}
					break;
				case 10:
					switch (entry[0])
					{
					case 'C':
						if (entry == ad.bjx(1460743210/*Collection*/))
							version = PDFVersion.PDF17;
						break;
					case 'E':
						if (entry == ad.bjx(1460743295/*Extensions*/))
							version = PDFVersion.PDF10;
						break;
					case 'O':
						if (entry == ad.bjx(1460743244/*OpenAction*/))
							version = PDFVersion.PDF11;
						break;
					case 'P':
						if (entry == ad.bjx(1460743278/*PageLabels*/))
							version = PDFVersion.PDF13;
						else if (entry == ad.bjx(1460743261/*PageLayout*/))
							version = PDFVersion.PDF10;
						break;
					case 'S':
						if (entry == ad.bjx(1460743227/*SpiderInfo*/))
							version = PDFVersion.PDF13;
						break;
					}
					break;
				case 5:
					switch (entry[0])
					{
					case 'D':
						if (entry == ad.bjx(1460743181/*Dests*/))
							version = PDFVersion.PDF11;
						break;
					case 'L':
						if (entry == ad.bjx(1460743169/*Legal*/))
							version = PDFVersion.PDF15;
						break;
					case 'N':
						if (entry == ad.bjx(1460763239/*Names*/))
							version = PDFVersion.PDF12;
						break;
					case 'P':
						if (entry == ad.bjx(1460743591/*Pages*/))
							version = PDFVersion.PDF10;
						else if (entry == ad.bjx(1460743193/*Perms*/))
							version = PDFVersion.PDF15;
						break;
					}
					break;
				// The 8-character keys are told apart by their fourth character (index 3) rather
				// than the first. With the first character, two of them would share 'P' and two
				// would share 'M'... instead each of these five gets a distinct letter at index 3.
				case 8:
					switch (entry[3])
					{
					case 'a':
						if (entry == ad.bjx(1460743344/*Metadata*/))
							version = PDFVersion.PDF14;
						break;
					case 'e':
						if (entry == ad.bjx(1460743389/*PageMode*/))
							version = PDFVersion.PDF10;
						break;
					case 'k':
						if (entry == ad.bjx(1460743329/*MarkInfo*/))
							version = PDFVersion.PDF14;
						break;
					case 'l':
						if (entry == ad.bjx(1460743374/*Outlines*/))
							version = PDFVersion.PDF10;
						break;
					case 'o':
						if (entry == ad.bjx(1460743359/*AcroForm*/))
							version = PDFVersion.PDF12;
						break;
					}
					break;
				// For 2-character keys, index 1 is used: both keys tested here share their first
				// character, so only the second separates them.
				case 2:
					switch (entry[1])
					{
					case 'A':
						if (entry == ad.bjx(1460743314/*AA*/))
							version = PDFVersion.PDF14;
						break;
					case 'F':
						if (entry == ad.bjx(1460742418/*AF*/))
							version = PDFVersion.PDF20;
						break;
					}
					break;
				case 3:
					switch (entry[0])
					{
					case 'D':
						if (entry == ad.bjx(1460743305/*DSS*/))
							version = PDFVersion.PDF20;
						break;
					case 'F':
						if (entry == ad.bjx(1460740991/*FDF*/))
							version = PDFVersion.PDF10;
						break;
					case 'U':
						if (entry == ad.bjx(1460743051/*URI*/))
							version = PDFVersion.PDF11;
						break;
					}
					break;
				case 14:
					switch (entry[0])
					{
					case 'N':
						// The result combines two flags. It marks both the version that introduced
						// the key and its deprecated status in the later version, so callers must
						// treat PDFVersion as a bit set here, not a single value.
						if (entry == ad.bjx(1460740960/*NeedsRendering*/))
							version = (PDFVersion.PDF17 | PDFVersion.PDF20Deprecated);
						break;
					case 'S':
						if (entry == ad.bjx(1460740981/*StructTreeRoot*/))
							version = PDFVersion.PDF13;
						break;
					}
					break;
				case 9:
					switch (entry[0])
					{
					case 'D':
						if (entry == ad.bjx(1460740903/*DPartRoot*/))
							version = PDFVersion.PDF20;
						break;
					case 'P':
						if (entry == ad.bjx(1460740919/*PieceInfo*/))
							version = PDFVersion.PDF14;
						break;
					}
					break;
				case 12:
					switch (entry[0])
					{
					case 'O':
						if (entry == ad.bjx(1460740887/*OCProperties*/))
							version = PDFVersion.PDF15;
						break;
					case 'R':
						if (entry == ad.bjx(1460740868/*Requirements*/))
							version = PDFVersion.PDF17;
						break;
					}
					break;
				case 17:
					if (entry == ad.bjx(1460743413/*ViewerPreferences*/))
						version = PDFVersion.PDF12;
					break;
				case 13:
					if (entry == ad.bjx(1460740939/*OutputIntents*/))
						version = PDFVersion.PDF14;
					break;
				}
			}
			// Example: an entry of length 5 beginning with 'P' reaches case 5, then case 'P', and
			// is compared against the EntryPages key and then the EntryPerms key. If neither
			// matches, it returns zero.
			return version;
		}

		/// <summary>
		/// Checks each entry in a fixed order. Before each check, validation.Start names the entry
		/// being checked, so any report that follows is attached to that key. A single try covers
		/// everything, so an exception from any child stops the remaining checks and is reported
		/// via ReportException.
		/// </summary>
		public override void Validate(Validation validation)
		{
			try
			{
				// When Start declines this element, the early return still runs the finally block,
				// so ValidationContext is cleared and Finish is called for it.
				if (validation.Start(this)==false)
					return;

				base.Validate(validation);

				// Set here so the ReportNotIndirectObject calls below, and the array elements that
				// borrow it, can report against this validation. It is reset in finally.
				ValidationContext = validation;

				// Type, required, name, must be Catalog.
				validation.Start(ad.bjx(1460759067));
				// A missing value is reported as missing. Any other value that differs from the
				// expected type name is reported as incorrect, so null never reaches the second
				// report.
				var type = EntryType;
				if (type == null) validation.ReportMissingRequiredEntry();
				if (type != ad.bjx(1460741105/*Catalog*/) && type != null)
					validation.ReportIncorrectEntryValue(type);

				// Version, optional, name.
				validation.Start(ad.bjx(1460743579));
				// The value is read and discarded. No check of its content is made here beyond
				// whatever GetName itself does.
				_ = EntryVersion;

				// Extensions has no comment in this sequence, but it follows the same pattern: it
				// is validated only when present.
				validation.Start(ad.bjx(1460743295));
				var extensions = EntryExtensions;
				if (extensions!=null) extensions.Validate(validation);

				// Pages, required, dictionary.
				validation.Start(ad.bjx(1460743591));
				// This is the one dictionary entry reported when missing. Everything after it is
				// optional and skipped when null.
				var pages = EntryPages;
				if (pages == null) validation.ReportMissingRequiredEntry();
				if (pages != null) {
					// Flags the page tree node as the root before its own Validate runs, so it can
					// apply root-specific rules.
					pages.ValidateAsRoot = true;
					// A null Ref means the page tree node is stored directly inside this
					// dictionary rather than as an indirect object. That is reported, but
					// validation of its content still continues.
					if (pages.Ref == null && ValidationContext!=null)
						ValidationContext.ReportNotIndirectObject();
					pages.Validate(validation);
				}

				// PageLabels, optional, dictionary,
				validation.Start(ad.bjx(1460743278));
				var pageLabels = EntryPageLabels;
				if (pageLabels!=null) pageLabels.Validate(validation);

				validation.Start(ad.bjx(1460763239));
				var names = EntryNames;
				if (names!=null) names.Validate(validation);

				validation.Start(ad.bjx(1460743181));
				var dests = EntryDests;
				// Each value in the Dests dictionary is validated on its own. Null values are
				// skipped rather than reported.
				if (dests!=null) foreach (var de in dests) {
					if (de.Value!=null) de.Value.Validate(validation);
				}

				// ViewerPreferences, optional, dictionary.
				validation.Start(ad.bjx(1460743413));
				var viewerPreferences = EntryViewerPreferences;
				if (viewerPreferences != null)
					viewerPreferences.Validate(validation);

				// PageLayout, optional, name.
				validation.Start(ad.bjx(1460743261));
				{
					// A null (absent) value is accepted. Anything other than the six accepted
					// names listed is reported with the offending value.
					var value = EntryPageLayout;
					if (value != ad.bjx(1460741091/*SinglePage*/)
						&& value != ad.bjx(1460741074/*OneColumn*/)
						&& value != ad.bjx(1460741058/*TwoColumnLeft*/)
						&& value != ad.bjx(1460741038/*TwoColumnRight*/)
						&& value != ad.bjx(1460741017/*TwoPageLeft*/)
						&& value != ad.bjx(1460740999/*TwoPageRight*/)
						&& value != null)
					{
						validation.ReportIncorrectEntryValue(value);
					}
				}

				// PageMode, optional, name.
				validation.Start(ad.bjx(1460743389));
				{
					var value = EntryPageMode;
					if (value != ad.bjx(1460740724/*UseNone*/)
						&& value != ad.bjx(1460740710/*UseOutlines*/)
						&& value != ad.bjx(1460740692/*UseThumbs*/)
						&& value != ad.bjx(1460740676/*FullScreen*/)
						&& value != ad.bjx(1460740659/*UseOC*/)
						&& value != ad.bjx(1460740647/*UseAttachments*/)
						&& value != null)
					{
						validation.ReportIncorrectEntryValue(value);
					}
				}

				// Same indirect-object rule as Pages: a directly embedded outline is reported,
				// then still validated.
				validation.Start(ad.bjx(1460743374));
				var outlines = EntryOutlines;
				if (outlines!=null) {
					if (outlines.Ref == null && ValidationContext!=null)
						ValidationContext.ReportNotIndirectObject();
					outlines.Validate(validation);
				}

				// Threads, optional, array of dictionaries.
				validation.Start(ad.bjx(1460743565));
				// threads is the same object as mEntryThreads, since the getter returns the cached
				// field. That is why the field can be used below to lend the context.
				var threads = EntryThreads;
				if (threads != null) {
					int count = threads.Count;
					try {
						// Lends this element's ValidationContext to the array for the length of
						// the loop. The finally block clears it even if a thread's Validate
						// throws. The OutputIntents, Requirements and AF blocks below follow the
						// same pattern.
						mEntryThreads.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++) {
							var thread = threads[i];
							if (thread != null)
								thread.Validate(validation);
						}
					}
					finally { mEntryThreads.ValidationContext = null; }
				}

				// The getter decides whether the entry is an action or a destination, so Validate
				// here runs on whichever element type was built.
				validation.Start(ad.bjx(1460743244));
				var openAction = EntryOpenAction;
				if (openAction!=null) openAction.Validate(validation);

				// AA, optional, dictionary.
				validation.Start(ad.bjx(1460743314));
				var aa = EntryAA;
				if (aa!=null) aa.Validate(validation);

				// URI, optional, dictionary.
				validation.Start(ad.bjx(1460743051));
				var uri = EntryURI;
				if (uri!=null) uri.Validate(validation);

				// AcroForm, optional, dictionary.
				validation.Start(ad.bjx(1460743359));
				var acroForm = EntryAcroForm;
				if (acroForm!=null) acroForm.Validate(validation);

				// Metadata, optional, stream.
				validation.Start(ad.bjx(1460743344));
				var metadata = EntryMetadata;
				if (metadata != null) {
					if (metadata.Ref == null && ValidationContext != null)
						ValidationContext.ReportNotIndirectObject();
					metadata.Validate(validation);
				}

				validation.Start(ad.bjx(1460740981));
				var structTreeRoot = EntryStructTreeRoot;
				if (structTreeRoot!=null) structTreeRoot.Validate(validation);

				validation.Start(ad.bjx(1460743329));
				var markInfo = EntryMarkInfo;
				if (markInfo!=null) markInfo.Validate(validation);

				// As with the version entry, the language string is only read, not checked for
				// content.
				validation.Start(ad.bjx(1460742462));
				_ = EntryLang;

				validation.Start(ad.bjx(1460743227));
				var spiderInfo = EntrySpiderInfo;
				if (spiderInfo!=null) spiderInfo.Validate(validation);

				// OutputIntents, optional, array of dictionaries.
				validation.Start(ad.bjx(1460740939));
				var outputIntents = EntryOutputIntents;
				if (outputIntents != null) {
					int count = outputIntents.Count;
					try {
						mEntryOutputIntents.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++) {
							var outputIntent = outputIntents[i];
							if (outputIntent != null)
								outputIntent.Validate(validation);
						}
					}
					finally { mEntryOutputIntents.ValidationContext = null; }
				}

				// PieceInfo, optional, dictionary.
				validation.Start(ad.bjx(1460740919));
				var pieceInfo = EntryPieceInfo;
				if (pieceInfo!=null) pieceInfo.Validate(validation);

				// OCProperties, optional, dictionary.
				validation.Start(ad.bjx(1460740887));
				var ocProperties = EntryOCProperties;
				if (ocProperties != null) ocProperties.Validate(validation);

				// Perms, optional, dictionary.
				validation.Start(ad.bjx(1460743193));
				var perms = EntryPerms;
				if (perms != null) perms.Validate(validation);

				// Legal, optional, dictionary.
				validation.Start(ad.bjx(1460743169/*Legal*/));
				var legal = EntryLegal;
				if (legal != null) legal.Validate(validation);

				// Requirements, optional, array of dictionaries.
				validation.Start(ad.bjx(1460740868));
				var requirements = EntryRequirements;
				if (requirements != null) {
					int count = requirements.Count;
					try {
						mEntryRequirements.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++) {
							var requirement = requirements[i];
							if (requirement != null)
								requirement.Validate(validation);
						}
					}
					finally { mEntryRequirements.ValidationContext = null; }
				}

				// Collection, optional, dictionary.
				validation.Start(ad.bjx(1460743210));
				var collection = EntryCollection;
				if (collection != null) collection.Validate(validation);

				// NeedsRendering, optional, boolean.
				validation.Start(ad.bjx(1460740960));
				// A null result means the entry is absent. The bool is only read here, not
				// compared against anything.
				_ = EntryNeedsRendering;

				// DSS, optional, dictionary.
				validation.Start(ad.bjx(1460743305));
				var dss = EntryDSS;
				if (dss != null) dss.Validate(validation);

				// AF, optional, array of dictionaries.
				validation.Start(ad.bjx(1460742418));
				var af = EntryAF;
				if (af != null) {
					int count = af.Count;
					try {
						mEntryAF.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++) {
							var fileSpecification = af[i];
							if (fileSpecification != null)
								fileSpecification.Validate(validation);
						}
					}
					finally { mEntryAF.ValidationContext = null; }
				}

				// DPartRoot, optional, dictionary.
				validation.Start(ad.bjx(1460740903));
				var dPartRoot = EntryDPartRoot;
				if (dPartRoot != null) dPartRoot.Validate(validation);

				// FDF, optional, dictionary.
				validation.Start(ad.bjx(1460740991));
				var fdf = EntryFDF;
				if (fdf != null) fdf.Validate(validation);
			}
			catch (Exception ex)
			{
				// Turns any exception from a child into a report against this element instead of
				// letting it escape Validate.
				validation.ReportException(this, ex);
			}
			finally {
				// Runs on every path, including the early return, so the shared context never
				// outlives this call.
				ValidationContext = null;
				validation.Finish(this);
			}
		}

		/// <summary>
		/// Not cached: each read and write goes straight to the dictionary through GetName and
		/// SetName.
		/// </summary>
		public string? EntryType
		{
			get { return GetName(ad.bjx(1460759067/*Type*/)); }
			set { SetName(ad.bjx(1460759067/*Type*/), value); }
		}
		public string? EntryVersion
		{
			get { return GetName(ad.bjx(1460743579/*Version*/)); }
			set { SetName(ad.bjx(1460743579/*Version*/), value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected ExtensionsElement? mEntryExtensions;
		/// <summary>
		/// Lazy cache pattern used by every element-valued entry below. The getter loads only while
		/// the field is null, so an absent entry is looked up again on every read. The setter
		/// writes the dictionary and stores whatever SetElement returns as the new cached value.
		/// </summary>
		public ExtensionsElement? EntryExtensions
		{
			get
			{
				if (mEntryExtensions == null)
					mEntryExtensions = GetElement<ExtensionsElement>(ad.bjx(1460743295/*Extensions*/), false);
				return mEntryExtensions;
			}
			set { mEntryExtensions = SetElement(ad.bjx(1460743295/*Extensions*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected PageTreeNodeElement? mEntryPages;
		/// <summary>
		/// The boolean passed to both GetElement and SetElement is true only for Pages, Outlines
		/// and Threads, and the same value is used on read and write.
		/// </summary>
		public PageTreeNodeElement? EntryPages
		{
			get
			{
				if (mEntryPages == null)
					mEntryPages = GetElement<PageTreeNodeElement>(ad.bjx(1460743591/*Pages*/), true);
				return mEntryPages;
			}
			set { mEntryPages = SetElement(ad.bjx(1460743591/*Pages*/), true, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected NumberTreeNodeElement<PageLabelElement>? mEntryPageLabels;
		public NumberTreeNodeElement<PageLabelElement>? EntryPageLabels
		{
			get
			{
				// The factory is cleared only on the first successful load. A value assigned
				// through the setter keeps whatever factory SetElement gave it.
				if (mEntryPageLabels == null) {
					mEntryPageLabels = GetElement<NumberTreeNodeElement<PageLabelElement>>(ad.bjx(1460743278/*PageLabels*/), false);
					if (mEntryPageLabels != null) mEntryPageLabels.ElementFactory = null;
				}
				return mEntryPageLabels;
			}
			set { mEntryPageLabels = SetElement(ad.bjx(1460743278/*PageLabels*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected NameDictionaryElement? mEntryNames;
		public NameDictionaryElement? EntryNames
		{
			get
			{
				if (mEntryNames == null)
					mEntryNames = GetElement<NameDictionaryElement>(ad.bjx(1460763239/*Names*/), false);
				return mEntryNames;
			}
			set { mEntryNames = SetElement(ad.bjx(1460763239/*Names*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected DictElement<Element>? mEntryDests;
		/// <summary>
		/// Values are built through NamedDestinationFactory, the same factory on get and set, so
		/// every value in the dictionary is typed as a plain Element.
		/// </summary>
		public DictElement<Element>? EntryDests
		{
			get
			{
				if (mEntryDests == null)
					mEntryDests = GetDictElement<Element>(ad.bjx(1460743181/*Dests*/), false,
						ElementFactories.NamedDestinationFactory);
				return mEntryDests;
			}
			set {
				mEntryDests = SetDictElement<Element>(ad.bjx(1460743181/*Dests*/), false,
					ElementFactories.NamedDestinationFactory, value);
			}
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected ViewerPreferencesElement? mEntryViewerPreferences;
		public ViewerPreferencesElement? EntryViewerPreferences
		{
			get
			{
				if (mEntryViewerPreferences == null)
					mEntryViewerPreferences = GetElement<ViewerPreferencesElement>(ad.bjx(1460743413/*ViewerPreferences*/), false);
				return mEntryViewerPreferences;
			}
			set { mEntryViewerPreferences = SetElement(ad.bjx(1460743413/*ViewerPreferences*/), false, null, value); }
		}
		/// <summary>
		/// Read fresh from the dictionary on each access; Validate compares the value against a
		/// fixed set of names.
		/// </summary>
		public string? EntryPageLayout
		{
			get { return GetName(ad.bjx(1460743261/*PageLayout*/)); }
			set { SetName(ad.bjx(1460743261/*PageLayout*/), value); }
		}
		public string? EntryPageMode
		{
			get { return GetName(ad.bjx(1460743389/*PageMode*/)); }
			set { SetName(ad.bjx(1460743389/*PageMode*/), value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected OutlineElement? mEntryOutlines;
		public OutlineElement? EntryOutlines
		{
			get
			{
				if (mEntryOutlines == null)
					mEntryOutlines = GetElement<OutlineElement>(ad.bjx(1460743374/*Outlines*/), true);
				return mEntryOutlines;
			}
			set { mEntryOutlines = SetElement(ad.bjx(1460743374/*Outlines*/), true, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected ArrayElement<ThreadElement>? mEntryThreads;
		/// <summary>
		/// The three trailing arguments are the same on get and set. No element factory is
		/// supplied, unlike EntryAF.
		/// </summary>
		public ArrayElement<ThreadElement>? EntryThreads
		{
			get
			{
				if (mEntryThreads == null)
					mEntryThreads = GetArrayElement<ThreadElement>(ad.bjx(1460743565/*Threads*/), true, false, false, null);
				return mEntryThreads;
			}
			set { mEntryThreads = SetArrayElement(ad.bjx(1460743565/*Threads*/), true, false, false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected Element? mEntryOpenAction;
		/// <summary>
		/// The stored value may be either an action or a destination, so the property is typed as
		/// Element and the getter picks the concrete type.
		/// </summary>
		public Element? EntryOpenAction
		{
			get
			{
				// An absent or unresolvable entry leaves the field null, so detection runs again
				// on the next read.
				if (mEntryOpenAction==null) {
					var raw = DictAtom[ad.bjx(1460743244/*OpenAction*/)];
					// The raw value may be a reference, so it is resolved through Host before its
					// shape is inspected.
					var resolved = Host.Resolve(raw);
					if (resolved != null) {
						// A resolved dictionary that contains the key tested here is loaded as an
						// ActionElement. Anything else, such as an array or a dictionary without
						// that key, is loaded as a DestinationElement. Both go through
						// AutodetectFactory.
						if (resolved is DictAtom && ((DictAtom)resolved)[ad.bjx(1460736730/*S*/)] != null)
							mEntryOpenAction = GetElement<ActionElement>(ad.bjx(1460743244/*OpenAction*/), false, ElementFactories.AutodetectFactory);
						else 
							mEntryOpenAction = GetElement<DestinationElement>(ad.bjx(1460743244/*OpenAction*/), false, ElementFactories.AutodetectFactory);
					}
				}
				return mEntryOpenAction;
			}
			set {
				// Branches on the runtime type so SetElement is called with the most specific
				// type. Null clears the entry and passes no factory; any other Element is stored
				// as a plain Element.
				if (value is ActionElement)
					mEntryOpenAction = SetElement(ad.bjx(1460743244/*OpenAction*/), false, ElementFactories.AutodetectFactory, value as ActionElement);
				else if (value is DestinationElement)
					mEntryOpenAction = SetElement(ad.bjx(1460743244/*OpenAction*/), false, ElementFactories.AutodetectFactory, value as DestinationElement);
				else if (value!=null)
					mEntryOpenAction = SetElement(ad.bjx(1460743244/*OpenAction*/), false, ElementFactories.AutodetectFactory, value);
				else mEntryOpenAction = SetElement(ad.bjx(1460743244/*OpenAction*/), false, null, null as Element);
			}
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected DocumentCatalogAdditionalActionsElement? mEntryAA;
		public DocumentCatalogAdditionalActionsElement? EntryAA
		{
			get
			{
				if (mEntryAA == null)
					mEntryAA = GetElement<DocumentCatalogAdditionalActionsElement>(ad.bjx(1460743314/*AA*/), false);
				return mEntryAA;
			}
			set { mEntryAA = SetElement(ad.bjx(1460743314/*AA*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected CatalogUriElement? mEntryURI;
		public CatalogUriElement? EntryURI
		{
			get
			{
				if (mEntryURI == null)
					mEntryURI = GetElement<CatalogUriElement>(ad.bjx(1460743051/*URI*/), false);
				return mEntryURI;
			}
			set { mEntryURI = SetElement(ad.bjx(1460743051/*URI*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected InteractiveFormElement? mEntryAcroForm;
		public InteractiveFormElement? EntryAcroForm
		{
			get
			{
				if (mEntryAcroForm == null)
					mEntryAcroForm = GetElement<InteractiveFormElement>(ad.bjx(1460743359/*AcroForm*/), false);
				return mEntryAcroForm;
			}
			set { mEntryAcroForm = SetElement(ad.bjx(1460743359/*AcroForm*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected StructureTreeRootElement? mEntryStructTreeRoot;
		public StructureTreeRootElement? EntryStructTreeRoot
		{
			get
			{
				if (mEntryStructTreeRoot == null)
					mEntryStructTreeRoot = GetElement<StructureTreeRootElement>(ad.bjx(1460740981/*StructTreeRoot*/), false);
				return mEntryStructTreeRoot;
			}
			set { mEntryStructTreeRoot = SetElement(ad.bjx(1460740981/*StructTreeRoot*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected MarkInformationElement? mEntryMarkInfo;
		public MarkInformationElement? EntryMarkInfo
		{
			get
			{
				if (mEntryMarkInfo == null)
					mEntryMarkInfo = GetElement<MarkInformationElement>(ad.bjx(1460743329/*MarkInfo*/), false);
				return mEntryMarkInfo;
			}
			set { mEntryMarkInfo = SetElement(ad.bjx(1460743329/*MarkInfo*/), false, null, value); }
		}
		/// <summary>
		/// Uses GetString rather than GetName, so this entry is read as a string value, not a name.
		/// </summary>
		public string? EntryLang
		{
			get { return GetString(ad.bjx(1460742462/*Lang*/)); }
			set { SetString(ad.bjx(1460742462/*Lang*/), value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected WebCaptureInformationElement? mEntrySpiderInfo;
		public WebCaptureInformationElement? EntrySpiderInfo
		{
			get
			{
				if (mEntrySpiderInfo == null)
					mEntrySpiderInfo = GetElement<WebCaptureInformationElement>(ad.bjx(1460743227/*SpiderInfo*/), false);
				return mEntrySpiderInfo;
			}
			set { mEntrySpiderInfo = SetElement(ad.bjx(1460743227/*SpiderInfo*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected ArrayElement<OutputIntentElement>? mEntryOutputIntents;
		public ArrayElement<OutputIntentElement>? EntryOutputIntents
		{
			get
			{
				if (mEntryOutputIntents == null)
					mEntryOutputIntents = GetArrayElement<OutputIntentElement>(ad.bjx(1460740939/*OutputIntents*/), false, false, false, null);
				return mEntryOutputIntents;
			}
			set { mEntryOutputIntents = SetArrayElement(ad.bjx(1460740939/*OutputIntents*/), false, false, false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected Element? mEntryPieceInfo;
		/// <summary>
		/// Typed only as Element, with no specific element class. Legal follows the same approach
		/// below.
		/// </summary>
		public Element? EntryPieceInfo
		{
			get
			{
				if (mEntryPieceInfo == null)
					mEntryPieceInfo = GetElement<Element>(ad.bjx(1460740919/*PieceInfo*/), false);
				return mEntryPieceInfo;
			}
			set { mEntryPieceInfo = SetElement(ad.bjx(1460740919/*PieceInfo*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected OptionalContentPropertiesElement? mEntryOCProperties;
		public OptionalContentPropertiesElement? EntryOCProperties
		{
			get
			{
				if (mEntryOCProperties == null)
					mEntryOCProperties = GetElement<OptionalContentPropertiesElement>(ad.bjx(1460740887/*OCProperties*/), false);
				return mEntryOCProperties;
			}
			set { mEntryOCProperties = SetElement(ad.bjx(1460740887/*OCProperties*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected PermissionsElement? mEntryPerms;
		public PermissionsElement? EntryPerms
		{
			get
			{
				if (mEntryPerms == null)
					mEntryPerms = GetElement<PermissionsElement>(ad.bjx(1460743193/*Perms*/), false);
				return mEntryPerms;
			}
			set { mEntryPerms = SetElement(ad.bjx(1460743193/*Perms*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected Element? mEntryLegal;
		public Element? EntryLegal
		{
			get
			{
				if (mEntryLegal == null)
					mEntryLegal = GetElement<Element>(ad.bjx(1460743169/*Legal*/), false);
				return mEntryLegal;
			}
			set { mEntryLegal = SetElement(ad.bjx(1460743169/*Legal*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected ArrayElement<RequirementElement>? mEntryRequirements;
		public ArrayElement<RequirementElement>? EntryRequirements
		{
			get
			{
				if (mEntryRequirements == null)
					mEntryRequirements = GetArrayElement<RequirementElement>(ad.bjx(1460740868/*Requirements*/), false, false, false, null);
				return mEntryRequirements;
			}
			set { mEntryRequirements = SetArrayElement(ad.bjx(1460740868/*Requirements*/), false, false, false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected CollectionElement? mEntryCollection;
		public CollectionElement? EntryCollection
		{
			get
			{
				if (mEntryCollection == null)
					mEntryCollection = GetElement<CollectionElement>(ad.bjx(1460743210/*Collection*/), false);
				return mEntryCollection;
			}
			set { mEntryCollection = SetElement(ad.bjx(1460743210/*Collection*/), false, null, value); }
		}
		/// <summary>
		/// Nullable bool: null means the entry is absent, distinct from an explicit false.
		/// </summary>
		public bool? EntryNeedsRendering
		{
			get { return GetBool(ad.bjx(1460740960/*NeedsRendering*/)); }
			set { SetBool(ad.bjx(1460740960/*NeedsRendering*/), value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected DocumentSecurityStoreElement? mEntryDSS;
		public DocumentSecurityStoreElement? EntryDSS
		{
			get
			{
				if (mEntryDSS == null)
					mEntryDSS = GetElement<DocumentSecurityStoreElement>(ad.bjx(1460743305/*DSS*/), false);
				return mEntryDSS;
			}
			set { mEntryDSS = SetElement(ad.bjx(1460743305/*DSS*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected ArrayElement<FileSpecificationElement>? mEntryAF;
		/// <summary>
		/// The only array entry given a factory, FileSpecificationFactory. The same factory is used
		/// on get and set.
		/// </summary>
		public ArrayElement<FileSpecificationElement>? EntryAF
		{
			get
			{
				if (mEntryAF == null)
					mEntryAF = GetArrayElement<FileSpecificationElement>(ad.bjx(1460742418/*AF*/), false, false, false, ElementFactories.FileSpecificationFactory);
				return mEntryAF;
			}
			set { mEntryAF = SetArrayElement(ad.bjx(1460742418/*AF*/), false, false, false, ElementFactories.FileSpecificationFactory, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected DocumentPartRootElement? mEntryDPartRoot;
		public DocumentPartRootElement? EntryDPartRoot
		{
			get
			{
				if (mEntryDPartRoot == null)
					mEntryDPartRoot = GetElement<DocumentPartRootElement>(ad.bjx(1460740903/*DPartRoot*/), false);
				return mEntryDPartRoot;
			}
			set { mEntryDPartRoot = SetElement(ad.bjx(1460740903/*DPartRoot*/), false, null, value); }
		}
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected FDFElement? mEntryFDF;
		public FDFElement? EntryFDF
		{
			get
			{
				if (mEntryFDF == null)
					mEntryFDF = GetElement<FDFElement>(ad.bjx(1460740991/*FDF*/), false);
				return mEntryFDF;
			}
			set { mEntryFDF = SetElement(ad.bjx(1460740991/*FDF*/), false, null, value); }
		}
		/// <summary>
		/// Clears every cached child field after the base cache, so the next property read rebuilds
		/// from the current atoms. Any new cached entry property needs its field reset here too, or
		/// it would keep returning a stale element.
		/// </summary>
		public override void ClearCache()
		{
			base.ClearCache();
			mEntryExtensions = null;
			mEntryPages = null;
			mEntryPageLabels = null;
			mEntryNames = null;
			mEntryDests = null;
			mEntryViewerPreferences = null;
			mEntryOutlines = null;
			mEntryThreads = null;
			mEntryOpenAction = null;
			mEntryAA = null;
			mEntryURI = null;
			mEntryAcroForm = null;
			mEntryStructTreeRoot = null;
			mEntryMarkInfo = null;
			mEntrySpiderInfo = null;
			mEntryOutputIntents = null;
			mEntryPieceInfo = null;
			mEntryOCProperties = null;
			mEntryPerms = null;
			mEntryLegal = null;
			mEntryRequirements = null;
			mEntryCollection = null;
			mEntryDSS = null;
			mEntryAF = null;
			mEntryDPartRoot = null;
			mEntryFDF = null;
		}
	}
}
