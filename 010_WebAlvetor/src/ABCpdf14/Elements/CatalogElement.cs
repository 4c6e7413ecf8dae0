namespace WebAlvetor.ABCpdf14.Elements {
	using System;
	using System.IO;
	using System.Diagnostics;
	using System.Collections.Generic;
	using WebAlvetor.ABCpdf14;
	using WebAlvetor.ABCpdf14.Atoms;
	using WebAlvetor.ABCpdf14.Objects;
	using WebAlvetor.ABCpdf14.Filters;

	// PDF32000-2008: 12.2 Table 28 Required Entries In A Document Catalog Dictionary
	// PDF32000-2008: 12.2 Table 29 Entries In The Document Catalog Dictionary
	// PDF32000-2008: 12.2.4 Table 31 Entries In A Name Dictionary
	// PDF32000-2008: Table 439 Permissions
	public class CatalogElement: Element {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ExtensionsElement mEntryExtensions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected PageTreeNodeElement mEntryPages;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NumberTreeNodeElement<PageLabelElement> mEntryPageLabels;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameDictionaryElement mEntryNames;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected DictElement<Element> mEntryDests;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ViewerPreferencesElement mEntryViewerPreferences;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected OutlineElement mEntryOutlines;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ArrayElement<ThreadElement> mEntryThreads;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected Element mEntryOpenAction;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected DocumentCatalogAdditionalActionsElement mEntryAA;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected CatalogUriElement mEntryURI;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected InteractiveFormElement mEntryAcroForm;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected StructureTreeRootElement mEntryStructTreeRoot;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected MarkInformationElement mEntryMarkInfo;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected WebCaptureInformationElement mEntrySpiderInfo;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ArrayElement<OutputIntentElement> mEntryOutputIntents;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected Element mEntryPieceInfo;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected OptionalContentPropertiesElement mEntryOCProperties;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected PermissionsElement mEntryPerms;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected Element mEntryLegal;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ArrayElement<RequirementElement> mEntryRequirements;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected CollectionElement mEntryCollection;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected DocumentSecurityStoreElement mEntryDSS;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected ArrayElement<FileSpecificationElement> mEntryAF;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected DocumentPartRootElement mEntryDPartRoot;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected FDFElement mEntryFDF;

		/// <summary>
		/// A catalog defaults to being an indirect object. Only the Direct creation option
		/// overrides this.
		/// </summary>
		public CatalogElement()
			: base() {
			Indirect = true;
		}
		public CatalogElement(Atom atom, IndirectObject host)
			: this() {
			if(!Assign(atom, host))
				throw new ArgumentException("supplied atom is inappropriate type for element");
		}
		public CatalogElement(IndirectObject obj)
			: this() {
			if(!Assign(obj))
				throw new ArgumentException("supplied object is inappropriate type for element");
		}
		/// <summary>
		/// The Default option keeps the indirect setting from the parameterless constructor. The
		/// new dictionary is created in the same host as the relation, so the relation must not be
		/// null.
		/// </summary>
		public CatalogElement(Element relation, CreationOptions options = CreationOptions.Default)
			: this() {
			if(options == CreationOptions.Indirect)
				Indirect = true;
			if(options == CreationOptions.Direct)
				Indirect = false;
			Create(relation.Host);
		}
		/// <summary>
		/// Only a dictionary atom is accepted, so the constructors that call this throw
		/// ArgumentException for any other atom kind.
		/// </summary>
		public override bool Assign(Atom atom, IndirectObject host) {
			return (
				base.Assign(atom, host) &&
				Atom as DictAtom != null
			);
		}

		/// <summary>
		/// The clone keeps this element's current indirect setting.
		/// </summary>
		public override object Clone() {
			return Element.Clone(this, Indirect);
		}

		#region ElementInterface Overrides

		/// <summary>
		/// The base class's required entries come first, then the two this catalog must always
		/// have.
		/// </summary>
		internal override void GetRequiredEntries(List<string> entries) {
			base.GetRequiredEntries(entries);
			entries.AddRange(new string[] { "Type", "Pages" });
		}
		/// <summary>
		/// The base class is asked first, and any version it knows wins over this table. Names in
		/// neither place return PDFVersion.None.
		/// </summary>
		public override PDFVersion GetEntryVersion(string entry) {
			// PDF32000-2008: Table 199

			PDFVersion ret = base.GetEntryVersion(entry);
			if(ret != PDFVersion.None)
				return ret;

			switch(entry) {
			case "Type": return PDFVersion.PDF10;
			case "Version": return PDFVersion.PDF14;
			case "Extensions": return PDFVersion.PDF10;
			case "Pages": return PDFVersion.PDF10;
			case "PageLabels": return PDFVersion.PDF13;
			case "Names": return PDFVersion.PDF12;
			case "Dests": return PDFVersion.PDF11; // NamedDestinationFactory, NamesDictionaryElement
			case "ViewerPreferences": return PDFVersion.PDF12;
			case "PageLayout": return PDFVersion.PDF10;
			case "PageMode": return PDFVersion.PDF10;
			case "Outlines": return PDFVersion.PDF10;
			case "Threads": return PDFVersion.PDF11;
			case "OpenAction": return PDFVersion.PDF11;
			case "AA": return PDFVersion.PDF14;
			case "URI": return PDFVersion.PDF11;
			case "AcroForm": return PDFVersion.PDF12;
			case "Metadata": return PDFVersion.PDF14;
			case "StructTreeRoot": return PDFVersion.PDF13;
			case "MarkInfo": return PDFVersion.PDF14;
			case "Lang": return PDFVersion.PDF14;
			case "SpiderInfo": return PDFVersion.PDF13;
			case "OutputIntents": return PDFVersion.PDF14;
			case "PieceInfo": return PDFVersion.PDF14;
			case "OCProperties": return PDFVersion.PDF15;
			case "Perms": return PDFVersion.PDF15;
			case "Legal": return PDFVersion.PDF15;
			case "Requirements": return PDFVersion.PDF17;
			case "Collection": return PDFVersion.PDF17;
			// The two flags are combined to say the entry arrived in 1.7 and is deprecated in 2.0.
			case "NeedsRendering": return PDFVersion.PDF17 | PDFVersion.PDF20Deprecated;
			case "DSS": return PDFVersion.PDF20;
			case "AF": return PDFVersion.PDF20;
			case "DPartRoot": return PDFVersion.PDF20;
			case "FDF": return PDFVersion.PDF10;
			}
			return ret;
		}
		#endregion

		/// <summary>
		/// Validation walks the catalog's entries in table order, calling Start for each name
		/// before checking it so that reports are attributed to that entry. Any exception is
		/// reported rather than thrown, and the finally block always resets ValidationContext and
		/// calls Finish.
		/// </summary>
		public override void Validate(Validation validation) {
			try {
				// always validate
				if(!validation.Start(this))
					return;
				base.Validate(validation);
				// This is set after base.Validate, so the base checks run without this context,
				// and the indirect-object checks below report through it.
				ValidationContext = validation;
				validation.Start("Type");
				String me;
				me = EntryType;
				// A missing Type is reported here only. The null case in the switch then does
				// nothing, so a missing value is not also reported as an incorrect one.
				if(me == null)
					validation.ReportMissingRequiredEntry();
				switch(me) {
				case null: break;
				case "Catalog": break;
				default: validation.ReportIncorrectEntryValue(me); break;
				}

				validation.Start("Version");
				// Version, Lang and NeedsRendering are only read, not checked against values.
				// Reading inside the try still lets a failure in the read surface through
				// ReportException.
				me = EntryVersion;

				validation.Start("Extensions");
				ExtensionsElement me2;
				me2 = EntryExtensions;
				if(me2 != null)
					me2.Validate(validation);

				validation.Start("Pages");
				PageTreeNodeElement me3;
				me3 = EntryPages;
				if(me3 == null)
					validation.ReportMissingRequiredEntry();
				if(me3 != null) {
					// This flag must be set before Validate so that the page tree node is checked
					// as the root of the tree rather than as an intermediate node.
					me3.ValidateAsRoot = true; // must be root
					// A null Ref means the node is held directly in the catalog rather than as an
					// indirect object, which the Pages entry forbids.
					if(me3.Ref == null)
						if(ValidationContext != null)
							ValidationContext.ReportNotIndirectObject();
					me3.Validate(validation);
				}

				validation.Start("PageLabels");
				NumberTreeNodeElement<PageLabelElement> me4;
				me4 = EntryPageLabels;
				if(me4 != null)
					me4.Validate(validation);

				validation.Start("Names");
				NameDictionaryElement me5;
				me5 = EntryNames;
				if(me5 != null)
					me5.Validate(validation);

				validation.Start("Dests");
				DictElement<Element> me6;
				me6 = EntryDests;
				if(me6 != null) {
					// Each named destination is validated on its own. Null values are skipped
					// silently rather than reported.
					foreach(KeyValuePair<string, Element> pair in me6) {
						if(pair.Value != null)
							pair.Value.Validate(validation);
					}
				}

				validation.Start("ViewerPreferences");
				ViewerPreferencesElement me7;
				me7 = EntryViewerPreferences;
				if(me7 != null)
					me7.Validate(validation);

				validation.Start("PageLayout");
				String me8;
				me8 = EntryPageLayout;
				// Null means the entry is absent, which is allowed. Only the six listed layout
				// names pass, and any other name is reported with its value.
				switch(me8) {
				case null: break;
				case "SinglePage": break;
				case "OneColumn": break;
				case "TwoColumnLeft": break;
				case "TwoColumnRight": break;
				case "TwoPageLeft": break;
				case "TwoPageRight": break;
				default: validation.ReportIncorrectEntryValue(me8); break;
				}

				validation.Start("PageMode");
				String me9;
				me9 = EntryPageMode;
				// Null is allowed as absent. Any name outside these six modes is reported as
				// incorrect.
				switch(me9) {
				case null: break;
				case "UseNone": break;
				case "UseOutlines": break;
				case "UseThumbs": break;
				case "FullScreen": break;
				case "UseOC": break;
				case "UseAttachments": break;
				default: validation.ReportIncorrectEntryValue(me9); break;
				}

				validation.Start("Outlines");
				OutlineElement me10;
				me10 = EntryOutlines;
				if(me10 != null) {
					// The outline root, like Pages and Metadata, must be an indirect object, so a
					// direct one is reported before its contents are validated.
					if(me10.Ref == null)
						if(ValidationContext != null)
							ValidationContext.ReportNotIndirectObject();
					me10.Validate(validation);
				}

				validation.Start("Threads");
				ArrayElement<ThreadElement> me11;
				me11 = EntryThreads;
				if(me11 != null) {
					// The count is taken once before the loop. The array's context is set on the
					// cached field, which the getter just filled, and is cleared in finally so
					// that a throwing element does not leave it attached.
					int _me11Count = me11.Count;
					try {
						mEntryThreads.ValidationContext = ValidationContext;
						for(int _me11I = 0; _me11I<_me11Count; _me11I++) {
							ThreadElement me12;
							me12 = me11[_me11I];
							if(me12 != null)
								me12.Validate(validation);
						}
					} finally {
						mEntryThreads.ValidationContext = null;
					}
				}

				validation.Start("OpenAction");
				Element me13;
				me13 = EntryOpenAction;
				// The getter has already chosen an action or destination element, so validation
				// goes to whichever type was built.
				if(me13 != null) {
					// expects ActionElement or DestinationElement
					me13.Validate(validation);
				}

				validation.Start("AA");
				DocumentCatalogAdditionalActionsElement me14;
				me14 = EntryAA;
				if(me14 != null)
					me14.Validate(validation);

				validation.Start("URI");
				CatalogUriElement me15;
				me15 = EntryURI;
				if(me15 != null)
					me15.Validate(validation);

				validation.Start("AcroForm");
				InteractiveFormElement me16;
				me16 = EntryAcroForm;
				if(me16 != null)
					me16.Validate(validation);

				validation.Start("Metadata");
				MetadataStreamElement me17;
				me17 = EntryMetadata;
				if(me17 != null) {
					if(me17.Ref == null)
						if(ValidationContext != null)
							ValidationContext.ReportNotIndirectObject();
					me17.Validate(validation);
				}

				validation.Start("StructTreeRoot");
				StructureTreeRootElement me18;
				me18 = EntryStructTreeRoot;
				if(me18 != null)
					me18.Validate(validation);

				validation.Start("MarkInfo");
				MarkInformationElement me19;
				me19 = EntryMarkInfo;
				if(me19 != null)
					me19.Validate(validation);

				validation.Start("Lang");
				String me20;
				me20 = EntryLang;

				validation.Start("SpiderInfo");
				WebCaptureInformationElement me21;
				me21 = EntrySpiderInfo;
				if(me21 != null)
					me21.Validate(validation);

				validation.Start("OutputIntents");
				ArrayElement<OutputIntentElement> me22;
				me22 = EntryOutputIntents;
				if(me22 != null) {
					int _me22Count = me22.Count;
					try {
						mEntryOutputIntents.ValidationContext = ValidationContext;
						for(int _me22I = 0; _me22I<_me22Count; _me22I++) {
							OutputIntentElement me23;
							me23 = me22[_me22I];
							if(me23 != null)
								me23.Validate(validation);
						}
					} finally {
						mEntryOutputIntents.ValidationContext = null;
					}
				}

				validation.Start("PieceInfo");
				Element me24;
				me24 = EntryPieceInfo;
				if(me24 != null)
					me24.Validate(validation);

				validation.Start("OCProperties");
				OptionalContentPropertiesElement me25;
				me25 = EntryOCProperties;
				if(me25 != null)
					me25.Validate(validation);

				validation.Start("Perms");
				PermissionsElement me26;
				me26 = EntryPerms;
				if(me26 != null)
					me26.Validate(validation);

				validation.Start("Legal");
				Element me27;
				me27 = EntryLegal;
				if(me27 != null)
					me27.Validate(validation);

				validation.Start("Requirements");
				ArrayElement<RequirementElement> me28;
				me28 = EntryRequirements;
				if(me28 != null) {
					int _me28Count = me28.Count;
					try {
						mEntryRequirements.ValidationContext = ValidationContext;
						for(int _me28I = 0; _me28I<_me28Count; _me28I++) {
							RequirementElement me29;
							me29 = me28[_me28I];
							if(me29 != null)
								me29.Validate(validation);
						}
					} finally {
						mEntryRequirements.ValidationContext = null;
					}
				}

				validation.Start("Collection");
				CollectionElement me30;
				me30 = EntryCollection;
				if(me30 != null)
					me30.Validate(validation);

				validation.Start("NeedsRendering");
				bool? me31;
				me31 = EntryNeedsRendering;

				validation.Start("DSS");
				DocumentSecurityStoreElement me32;
				me32 = EntryDSS;
				if(me32 != null)
					me32.Validate(validation);

				validation.Start("AF");
				ArrayElement<FileSpecificationElement> me33;
				me33 = EntryAF;
				if(me33 != null) {
					int _me33Count = me33.Count;
					try {
						mEntryAF.ValidationContext = ValidationContext;
						for(int _me33I = 0; _me33I<_me33Count; _me33I++) {
							FileSpecificationElement me34;
							me34 = me33[_me33I];
							if(me34 != null)
								me34.Validate(validation);
						}
					} finally {
						mEntryAF.ValidationContext = null;
					}
				}

				validation.Start("DPartRoot");
				DocumentPartRootElement me35;
				me35 = EntryDPartRoot;
				if(me35 != null)
					me35.Validate(validation);

				validation.Start("FDF");
				FDFElement me36;
				me36 = EntryFDF;
				if(me36 != null)
					me36.Validate(validation);
			} catch(Exception exception) {
				// Catching here turns an unexpected failure in any entry into a report against the
				// catalog, and the remaining entries after the failing one are not checked.
				validation.ReportException(this, exception);
			} finally {
				ValidationContext = null;
				validation.Finish(this);
			}
		}

		#region Managed Entries

		// Type [name(Catalog)] (Required) The type of PDF object that this dictionary describes; must be Catalog for a catalog dictionary.
		public string EntryType { // required
			get { return GetName("Type"); }
			set { SetName("Type", value); }
		}
		// Version [name] (Optional; PDF 1.4) The version of the PDF specification to which the document conforms (for example, 1.4),
		// if later than the version specified in the file’s header (see 7.5.2, “File Header”). If the header specifies a later
		// version, or if this entry is absent, the document shall conform to the version specified in the header. This entry
		// enables a PDF producer application to update the version using an incremental update; see 7.5.6, “Incremental Updates.”
		// The value of this entry shall be a name object, not a number, and therefore shall be preceded by a SOLIDUS (2Fh) character,
		// (/) when written in a PDF file (for example, /1.4).
		public string EntryVersion { // optional
			get { return GetName("Version"); }
			set { SetName("Version", value); }
		}
		// Extensions [dictionary] (Optional; PDF 1.5) An extensions dictionary containing developer prefix identification and version
		// numbers for features that are not part of the standard defined in this document. This entry shall not be used to test for the
		// presence of an extension. Extension developers may define this entry to permit document catalog consumers to validate if
		// required extensions are supported. See 7.11, “Extensions Dictionaries” for details about the contents of this dictionary and
		// the registration process.
		public ExtensionsElement EntryExtensions { // optional
			// Like the other element getters, this caches only a non-null result. An absent entry
			// is looked up again on every read, and a cached element is only dropped by ClearCache
			// or the setter.
			get {
				if(mEntryExtensions == null)
					mEntryExtensions = GetElement<ExtensionsElement>("Extensions", false, null);
				return mEntryExtensions;
			}
			set { mEntryExtensions = SetElement<ExtensionsElement>("Extensions", false, null, value); }
		}
		// Pages [dictionary] (Required; shall be an indirect reference) The page tree node that shall be the root of the document’s page
		// tree (see 7.7.3, “Page Tree”).
		public PageTreeNodeElement EntryPages { // required
			get {
				if(mEntryPages == null)
					mEntryPages = GetElement<PageTreeNodeElement>("Pages", true, null);
				return mEntryPages;
			}
			set { mEntryPages = SetElement<PageTreeNodeElement>("Pages", true, null, value); }
		}
		// PageLabels [number tree] (Optional) A number tree (see 7.9.7, “Number Trees”) defining the page labelling for the
		// document. The keys in the tree shall be page indices; the corresponding values shall be page label dictionaries (see 12.4.2,
		// “Page Labels”). Each page index shall denote the first page in a labelling range to which the specified page label dictionary
		// applies. The tree shall include a value for page index 0.
		public NumberTreeNodeElement<PageLabelElement> EntryPageLabels { // optional
			get {
				if(mEntryPageLabels == null) {
					// The factory is reset to null right after loading, and only when the tree
					// exists. A later set assigns the given value without this reset.
					mEntryPageLabels = GetElement<NumberTreeNodeElement<PageLabelElement>>("PageLabels", false, null);
					if(mEntryPageLabels != null)
						mEntryPageLabels.ElementFactory = null;
				}
				return mEntryPageLabels;
			}
			set { mEntryPageLabels = SetElement<NumberTreeNodeElement<PageLabelElement>>("PageLabels", false, null, value); }
		}
		// Names [dictionary] (Optional; PDF 1.2) The document’s name dictionary (see 7.7.4, “Name Dictionary”).
		public NameDictionaryElement EntryNames { // optional
			get {
				if(mEntryNames == null)
					mEntryNames = GetElement<NameDictionaryElement>("Names", false, null);
				return mEntryNames;
			}
			set { mEntryNames = SetElement<NameDictionaryElement>("Names", false, null, value); }
		}
		// Dests [dictionary] (Optional; PDF 1.1) A dictionary of names and corresponding destinations
		// (see 12.3.2.3). These destinations are referred to as named destinations.
		public DictElement<Element> EntryDests { // optional PDF1.1
			get {
				// The named-destination factory builds each value, so values come back as base
				// Element and callers must test the concrete type.
				if(mEntryDests == null)
					mEntryDests = GetDictElement<Element>("Dests", false, ElementFactories.NamedDestinationFactory);
				return mEntryDests;
			}
			set { mEntryDests = SetDictElement<Element>("Dests", false, ElementFactories.NamedDestinationFactory, value); }
		}
		// ViewerPreferences [dictionary] (Optional; PDF 1.2) A viewer preferences dictionary (see 12.2, “Viewer Preferences”) controlling
		// the way the document shall be presented on the screen or in print. If this entry is absent, conforming readers shall use
		// their own current user preference settings.
		public ViewerPreferencesElement EntryViewerPreferences { // optional
			get {
				if(mEntryViewerPreferences == null)
					mEntryViewerPreferences = GetElement<ViewerPreferencesElement>("ViewerPreferences", false, null);
				return mEntryViewerPreferences;
			}
			set { mEntryViewerPreferences = SetElement<ViewerPreferencesElement>("ViewerPreferences", false, null, value); }
		}
		// PageLayout [name] (Optional) A name object specifying the page layout that shall be used when the document is opened (see Table 151):
		//   * SinglePage - Display one page at a time (default)
		//   * OneColumn - Display the pages in one column
		//   * TwoColumnLeft - Display the pages in two columns, with odd-numbered pages on the left
		//   * TwoColumnRight - Display the pages in two columns, with odd-numbered pages on the right
		//   * TwoPageLeft - (PDF 1.5) Display the pages two at a time, with odd-numbered pages on the left
		//   * TwoPageRight - (PDF 1.5) Display the pages two at a time, with odd-numbered pages on the right
		public string EntryPageLayout { // optional
			get { return GetName("PageLayout"); }
			set { SetName("PageLayout", value); }
		}
		// PageMode [name] (Optional) A name object specifying how the document should be displayed when opened (see Table 152):
		//   * UseNone - Neither document outline nor thumbnail images visible (default)
		//   * UseOutlines - Document outline visible
		//   * UseThumbs - Thumbnail images visible
		//   * FullScreen - Full-screen mode, with no menu bar, window controls, or any other window visible
		//   * UseOC - (PDF 1.5) Optional content group panel visible
		//   * UseAttachments - (PDF 1.6) Attachments panel visible
		public string EntryPageMode { // optional
			get { return GetName("PageMode"); }
			set { SetName("PageMode", value); }
		}
		// Outlines [dictionary] (Optional; shall be an indirect reference) The outline dictionary that shall be the root of the document’s outline hierarchy (see 12.3.3, “Document Outline”).
		public OutlineElement EntryOutlines { // optional
			get {
				if(mEntryOutlines == null)
					mEntryOutlines = GetElement<OutlineElement>("Outlines", true, null);
				return mEntryOutlines;
			}
			set { mEntryOutlines = SetElement<OutlineElement>("Outlines", true, null, value); }
		}
		// Threads [array] (Optional; PDF 1.1; shall be an indirect reference) An array of thread dictionaries (see 12.4.3, “Articles”)
		// representing the document’s article threads (see 12.4.3, “Articles”). Each element of the array shall be a thread dictionary.
		public ArrayElement<ThreadElement> EntryThreads { // optional
			get {
				if(mEntryThreads == null)
					mEntryThreads = GetArrayElement<ThreadElement>("Threads", true, false, false, null);
				return mEntryThreads;
			}
			set { mEntryThreads = SetArrayElement<ThreadElement>("Threads", true, false, false, null, value); }
		}
		// OpenAction [array or dictionary] (Optional) A value specifying a destination (see 12.3.2) to be displayed or an
		// action (see 12.6, “Actions”) to be performed when the document is opened. The value shall be either an array defining a
		// destination or an action dictionary representing an action; a dictionary is recommended.
		// If this entry is absent, the document shall be opened to the top of the first page at the default magnification factor.
		public Element EntryOpenAction { // optional
			get {
				if(mEntryOpenAction == null) {
					Atom a = DictAtom["OpenAction"];
					// The raw entry is resolved first so that an indirect reference is followed
					// before its kind is inspected; if nothing resolves, the cache stays null and
					// the next read looks again.
					Atom _a = Host.Resolve(a);
					if(_a != null) {
						// A resolved dictionary with an "S" key is read as an action; anything
						// else, including an array or a dictionary without "S", is read as a
						// destination. Both reads use the autodetect factory, so the object built
						// may be a more specific subtype.
						if((_a as DictAtom) != null &&
							(_a as DictAtom)["S"] != null) {
							mEntryOpenAction = GetElement<ActionElement>("OpenAction", false, ElementFactories.AutodetectFactory);
						} else {
							mEntryOpenAction = GetElement<DestinationElement>("OpenAction", false, ElementFactories.AutodetectFactory);

						}
					}
				}

				return mEntryOpenAction;
			}
			// The setter picks the narrowest known type so that SetElement is typed as the action
			// or destination it stores. Any other non-null element is still written, and null
			// clears the entry using no factory.
			set {
				if(value as ActionElement != null) {
					mEntryOpenAction = SetElement<ActionElement>("OpenAction", false, ElementFactories.AutodetectFactory, value as ActionElement);
				} else if(value as DestinationElement != null) {
					mEntryOpenAction = SetElement<DestinationElement>("OpenAction", false, ElementFactories.AutodetectFactory, value as DestinationElement);
				} else if(value != null) {
					mEntryOpenAction = SetElement<Element>("OpenAction", false, ElementFactories.AutodetectFactory, value);
				} else {
					mEntryOpenAction = SetElement<Element>("OpenAction", false, null, null);
				}
			}
		}
		// AA [dictionary] (Optional; PDF 1.4) An additional-actions dictionary defining the actions that shall be taken in response to
		// various trigger events affecting the document as a whole (see 12.6.3, “Trigger Events”).
		public DocumentCatalogAdditionalActionsElement EntryAA { // optional
			get {
				if(mEntryAA == null)
					mEntryAA = GetElement<DocumentCatalogAdditionalActionsElement>("AA", false, null);
				return mEntryAA;
			}
			set { mEntryAA = SetElement<DocumentCatalogAdditionalActionsElement>("AA", false, null, value); }
		}
		// URI [dictionary] (Optional; PDF 1.1) A URI dictionary containing document-level information for URI (uniform resource
		// identifier) actions (see 12.6.4.7, “URI Actions”).
		public CatalogUriElement EntryURI { // optional
			get {
				if(mEntryURI == null)
					mEntryURI = GetElement<CatalogUriElement>("URI", false, null);
				return mEntryURI;
			}
			set { mEntryURI = SetElement<CatalogUriElement>("URI", false, null, value); }
		}
		// AcroForm [dictionary] (Optional; PDF 1.2) The document’s interactive form (AcroForm) dictionary (see 12.7.2, “Interactive Form Dictionary”).
		public InteractiveFormElement EntryAcroForm { // optional
			get {
				if(mEntryAcroForm == null)
					mEntryAcroForm = GetElement<InteractiveFormElement>("AcroForm", false, null);
				return mEntryAcroForm;
			}
			set { mEntryAcroForm = SetElement<InteractiveFormElement>("AcroForm", false, null, value); }
		}
		// StructTreeRoot [dictionary] (Optional; PDF 1.3) The document’s structure tree root dictionary (see 14.7.2, “Structure Hierarchy”).
		public StructureTreeRootElement EntryStructTreeRoot { // optional
			get {
				if(mEntryStructTreeRoot == null)
					mEntryStructTreeRoot = GetElement<StructureTreeRootElement>("StructTreeRoot", false, null);
				return mEntryStructTreeRoot;
			}
			set { mEntryStructTreeRoot = SetElement<StructureTreeRootElement>("StructTreeRoot", false, null, value); }
		}
		// MarkInfo [dictionary] (Optional; PDF 1.4) A mark information dictionary (see 14.7.1, “Logical Structure Hierarchy”) containing
		// information about the document’s usage of tagged PDF conventions.
		public MarkInformationElement EntryMarkInfo { // optional
			get {
				if(mEntryMarkInfo == null)
					mEntryMarkInfo = GetElement<MarkInformationElement>("MarkInfo", false, null);
				return mEntryMarkInfo;
			}
			set { mEntryMarkInfo = SetElement<MarkInformationElement>("MarkInfo", false, null, value); }
		}
		// Lang [text string] (Optional; PDF 1.4) A language identifier specifying the natural language for all text in the document
		// except where overridden by language specifications for structure elements or marked content (see 14.9.2, “Natural Language
		// Specification”). If this entry is absent, the language shall be considered unknown.
		public string EntryLang { // optional
			get { return GetString("Lang"); }
			set { SetString("Lang", value); }
		}
		// SpiderInfo [dictionary] (Optional; PDF 1.3) A web capture information dictionary (see 14.10.5, “Web Capture Information Dictionaries”)
		// containing state information used by any Web Capture extension that may be part of a conforming reader. If this entry is absent,
		// the document shall have no Web Capture state information.
		public WebCaptureInformationElement EntrySpiderInfo { // optional
			get {
				if(mEntrySpiderInfo == null)
					mEntrySpiderInfo = GetElement<WebCaptureInformationElement>("SpiderInfo", false, null);
				return mEntrySpiderInfo;
			}
			set { mEntrySpiderInfo = SetElement<WebCaptureInformationElement>("SpiderInfo", false, null, value); }
		}
		// OutputIntents [array] (Required by PDF/X, PDF/A-2, PDF/A-3, and PDF/E; optional otherwise; PDF 1.4) An array of output intent
		// dictionaries (see 14.11.5, “Output Intents”) describing the color characteristics of output devices on which the
		// document might be rendered.
		// If this entry is absent, output intents shall be determined solely by the DefaultRGB, DefaultCMYK and DefaultGray entries
		// (if any) in the Resources object associated with a page, or if these entries are absent, by the DeviceRGB, DeviceCMYK or
		// DeviceGray color spaces by default. If the OutputIntents array is present and non-empty, any of the DefaultRGB,
		// DefaultCMYK, or DefaultGray entries shall override the output intents.
		public ArrayElement<OutputIntentElement> EntryOutputIntents { // optional
			get {
				if(mEntryOutputIntents == null)
					mEntryOutputIntents = GetArrayElement<OutputIntentElement>("OutputIntents", false, false, false, null);
				return mEntryOutputIntents;
			}
			set { mEntryOutputIntents = SetArrayElement<OutputIntentElement>("OutputIntents", false, false, false, null, value); }
		}
		// PieceInfo [dictionary] (Optional; PDF 1.4) A page-piece dictionary (see 14.5, “Page-Piece Dictionaries”) associated with the catalog.
		public Element EntryPieceInfo { // optional
			get {
				if(mEntryPieceInfo == null)
					mEntryPieceInfo = GetElement<Element>("PieceInfo", false, null);
				return mEntryPieceInfo;
			}
			set { mEntryPieceInfo = SetElement<Element>("PieceInfo", false, null, value); }
		}
		// OCProperties [dictionary] (Required if a document has any optional content; PDF 1.5; shall be an indirect reference)
		// The document’s optional content properties dictionary (see 8.11.4, “Configuring Optional Content”).
		// Although this entry can be absent if no optional content is present (e.g., if some external process creates optional
		// content), a PDF document consumer application shall only recognize optional content if this entry exists.
		public OptionalContentPropertiesElement EntryOCProperties { // optional
			get {
				if(mEntryOCProperties == null)
					mEntryOCProperties = GetElement<OptionalContentPropertiesElement>("OCProperties", false, null);
				return mEntryOCProperties;
			}
			set { mEntryOCProperties = SetElement<OptionalContentPropertiesElement>("OCProperties", false, null, value); }
		}
		// Perms [dictionary] (Optional; PDF 1.5) A permissions dictionary that specifies user access permissions for the document.
		// Although this dictionary is optional, it should be used in environments where document access privileges.
		// Table 439 shows the conditions and whether permissions are required or optional.
		public PermissionsElement EntryPerms { // optional
			get {
				if(mEntryPerms == null)
					mEntryPerms = GetElement<PermissionsElement>("Perms", false, null);
				return mEntryPerms;
			}
			set { mEntryPerms = SetElement<PermissionsElement>("Perms", false, null, value); }
		}
		// Legal [dictionary] (Optional; PDF 1.5) A dictionary that may be used to provide information regarding the content of the
		// document as described in 8.4.3.3.10, “Legal Attestations.”
		public Element EntryLegal { // optional
			get {
				if(mEntryLegal == null)
					mEntryLegal = GetElement<Element>("Legal", false, null);
				return mEntryLegal;
			}
			set { mEntryLegal = SetElement<Element>("Legal", false, null, value); }
		}
		// Requirements [array] (Optional; PDF 1.7) An array of requirement dictionaries (see Table 444) representing requirements
		// for the document (see 12.9, “Document Requirements”).
		public ArrayElement<RequirementElement> EntryRequirements { // optional
			get {
				if(mEntryRequirements == null)
					mEntryRequirements = GetArrayElement<RequirementElement>("Requirements", false, false, false, null);
				return mEntryRequirements;
			}
			set { mEntryRequirements = SetArrayElement<RequirementElement>("Requirements", false, false, false, null, value); }
		}
		// Collection [dictionary] (Optional; PDF 1.7) A collection dictionary (see 12.3.5, “Collections”) that a conforming reader
		// should use to enhance the presentation of file attachments stored in the PDF document.
		public CollectionElement EntryCollection { // optional
			get {
				if(mEntryCollection == null)
					mEntryCollection = GetElement<CollectionElement>("Collection", false, null);
				return mEntryCollection;
			}
			set { mEntryCollection = SetElement<CollectionElement>("Collection", false, null, value); }
		}
		// NeedsRendering [boolean] (Optional; PDF 1.7) A flag used to control visual rendering. If true, the rich media content
		// shall be rendered after the document is loaded. Otherwise no rendering shall occur. See 13.2.5, “Annotations and
		// Rendering,” for more details. (Deprecated in PDF 2.0)
		public bool? EntryNeedsRendering { // optional
			get { return GetBool("NeedsRendering"); }
			set { SetBool("NeedsRendering", value); }
		}
		// DSS [dictionary] (Optional; since PDF 2.0) A document-wide Document Security Store dictionary as defined in 12.8.4.3,
		// “Document Security Store (DSS) Dictionary.”
		public DocumentSecurityStoreElement EntryDSS { // optional
			get {
				if(mEntryDSS == null)
					mEntryDSS = GetElement<DocumentSecurityStoreElement>("DSS", false, null);
				return mEntryDSS;
			}
			set { mEntryDSS = SetElement<DocumentSecurityStoreElement>("DSS", false, null, value); }
		}
		// AF [array] (Optional; since PDF 2.0) An array of file specifications of files that are associated with the document. These
		// associations shall be used to communicate intent for how the associated files can be used to improve PDF processing.
		public ArrayElement<FileSpecificationElement> EntryAF { // optional
			get {
				// Each associated file entry is built through the file specification factory,
				// unlike the other arrays here, which pass no factory.
				if(mEntryAF == null)
					mEntryAF = GetArrayElement<FileSpecificationElement>("AF", false, false, false, ElementFactories.FileSpecificationFactory);
				return mEntryAF;
			}
			set { mEntryAF = SetArrayElement<FileSpecificationElement>("AF", false, false, false, ElementFactories.FileSpecificationFactory, value); }
		}
		// DPartRoot [dictionary] (Optional; shall be an indirect reference) The document part hierarchy root dictionary (see 14.12.3,
		// “Document Part Hierarchy Root Dictionary”).
		public DocumentPartRootElement EntryDPartRoot { // optional
			get {
				if(mEntryDPartRoot == null)
					mEntryDPartRoot = GetElement<DocumentPartRootElement>("DPartRoot", false, null);
				return mEntryDPartRoot;
			}
			set { mEntryDPartRoot = SetElement<DocumentPartRootElement>("DPartRoot", false, null, value); }
		}
		// FDF [dictionary] (Optional) An FDF dictionary (see 12.7.7.3, “FDF Dictionary”) used when embedding an FDF file (see 12.7.7,
		// “Forms Data Format (FDF)”) as an embedded file within a PDF file. This entry shall only be used if this catalog is the
		// trailer of an FDF file (see 7.5.5, “File Trailer”).
		public FDFElement EntryFDF { // optional
			get {
				if(mEntryFDF == null)
					mEntryFDF = GetElement<FDFElement>("FDF", false, null);
				return mEntryFDF;
			}
			set { mEntryFDF = SetElement<FDFElement>("FDF", false, null, value); }
		}
		#endregion

		/// <summary>
		/// Every cached entry field must be nulled here, or a getter keeps returning an element
		/// that no longer matches the dictionary after the underlying atoms change. A new cached
		/// entry needs a line here too.
		/// </summary>
		public override void ClearCache() {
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
