/*
 * Wraps a PDF document catalog dictionary as a typed element, with one property per catalog entry
 * and a validation pass over the dictionary's contents. Name, string and bool entries go straight
 * through GetName/SetName, GetString/SetString and GetBool/SetBool. Dictionary, array and tree
 * entries are loaded on first access into protected cache fields, and each setter stores whatever
 * its Set helper returns. ClearCache empties those fields, so the next property read rebuilds the
 * wrapper from the underlying dictionary. Validate walks the entries in a fixed order and calls
 * validation.Start(name) before reading each property, so any report lands on that entry;
 * GetEntryVersion and GetRequiredEntries add per-entry rules on top of the base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.ABCpdf13.Atoms;
using WebAlvetor.ABCpdf13.Objects;

namespace WebAlvetor.ABCpdf13.Elements
{
	/// <summary>
	/// An instance must wrap a dictionary atom, because Assign rejects anything else. Every
	/// constructor chains through the parameterless one, which makes the catalog indirect unless
	/// told otherwise.
	/// </summary>
	public class CatalogElement : Element
	{
		/// <summary>
		/// Each mEntry field caches the wrapper built by its property getter. Null means the
		/// wrapper is not loaded yet or the entry is absent, so the getter queries the dictionary
		/// again on the next read. The attribute hides these fields from the debugger's variable
		/// windows.
		/// </summary>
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
		/// Catalogs start out indirect. The other constructors chain here first, so they all begin
		/// with Indirect set to true before any option is applied.
		/// </summary>
		public CatalogElement()
		{
			Indirect = true;
		}

		public CatalogElement( Atom atom, IndirectObject host ) : this()
		{
			// Assign fails when the base assignment fails or when the atom is not a dictionary.
			// The constructor turns that failure into an ArgumentException instead of leaving a
			// half-bound element behind.
			if ( !Assign( atom, host ) )
			{
				throw new ArgumentException( "invalid operation" );
			}
		}

		public CatalogElement( IndirectObject obj ) : this()
		{
			// Uses the base Assign overload that takes an IndirectObject. A false result is turned
			// into the same ArgumentException as in the atom constructor.
			if ( !Assign( obj ) )
			{
				throw new ArgumentException( "invalid operation" );
			}
		}

		/// <summary>
		/// Options only override the default from the chained constructor: Default leaves Indirect
		/// true, Direct sets it to false, and Indirect keeps it true. The new dictionary is created
		/// in relation's host, so a null relation throws a NullReferenceException here.
		/// </summary>
		public CatalogElement( Element relation, CreationOptions options = CreationOptions.Default ) : this()
		{
			if ( options == CreationOptions.Indirect )
			{
				Indirect = true;
			}
			if ( options == CreationOptions.Direct )
			{
				Indirect = false;
			}
			Create( relation.Host );
		}

		public override bool Assign(Atom atom, IndirectObject host)
		{
			// The && operator short-circuits, so the type test reads Atom only after the base call
			// has succeeded. A non-dictionary atom makes the whole assignment return false even if
			// the base accepted it.
			return base.Assign (atom, host) && Atom is DictAtom;
		}

		public override Object Clone()
		{
			// Passes this element's current Indirect flag, together with the concrete type, to the
			// shared clone helper.
			return Element.Clone<CatalogElement>( this, Indirect );
		}

		internal override void GetRequiredEntries(List<string> entries)
		{
			// The base entries are added first, and the catalog's own required keys are appended
			// after them. Nothing here removes a key that both lists contain.
			base.GetRequiredEntries(entries);
			entries.AddRange(new string[]{"Type", "Pages"});
		}

		public override PDFVersion GetEntryVersion(string entry)
		{
			// A nonzero answer from the base class wins. The catalog table below is consulted only
			// when the base returns 0.
			PDFVersion result = base.GetEntryVersion(entry);
			if (result != 0)
			{
				return result;
			}
			// An entry that is not listed falls through with result still 0, which is the same
			// value the base returned.
			switch (entry)
			{
			case "Type":
				result = PDFVersion.PDF10;
				break;
			case "Version":
				result = PDFVersion.PDF14;
				break;
			case "Extensions":
				result = PDFVersion.PDF10;
				break;
			case "Pages":
				result = PDFVersion.PDF10;
				break;
			case "PageLabels":
				result = PDFVersion.PDF13;
				break;
			case "Names":
				result = PDFVersion.PDF12;
				break;
			case "Dests":
				result = PDFVersion.PDF11;
				break;
			case "ViewerPreferences":
				result = PDFVersion.PDF12;
				break;
			case "PageLayout":
				result = PDFVersion.PDF10;
				break;
			case "PageMode":
				result = PDFVersion.PDF10;
				break;
			case "Outlines":
				result = PDFVersion.PDF10;
				break;
			case "Threads":
				result = PDFVersion.PDF11;
				break;
			case "OpenAction":
				result = PDFVersion.PDF11;
				break;
			case "AA":
				result = PDFVersion.PDF14;
				break;
			case "URI":
				result = PDFVersion.PDF11;
				break;
			case "AcroForm":
				result = PDFVersion.PDF12;
				break;
			case "Metadata":
				result = PDFVersion.PDF14;
				break;
			case "StructTreeRoot":
				result = PDFVersion.PDF13;
				break;
			case "MarkInfo":
				result = PDFVersion.PDF14;
				break;
			case "Lang":
				result = PDFVersion.PDF14;
				break;
			case "SpiderInfo":
				result = PDFVersion.PDF13;
				break;
			case "OutputIntents":
				result = PDFVersion.PDF14;
				break;
			case "PieceInfo":
				result = PDFVersion.PDF14;
				break;
			case "OCProperties":
				result = PDFVersion.PDF15;
				break;
			case "Perms":
				result = PDFVersion.PDF15;
				break;
			case "Legal":
				result = PDFVersion.PDF15;
				break;
			case "Requirements":
				result = PDFVersion.PDF17;
				break;
			case "Collection":
				result = PDFVersion.PDF17;
				break;
			case "NeedsRendering":
				// The two flags are OR-ed, so NeedsRendering reports in a single value both that
				// it appears from PDF17 and that it is deprecated in PDF20.
				result = PDFVersion.PDF17 | PDFVersion.PDF20Deprecated;
				break;
			case "DSS":
				result = PDFVersion.PDF20;
				break;
			case "AF":
				result = PDFVersion.PDF20;
				break;
			case "DPartRoot":
				result = PDFVersion.PDF20;
				break;
			case "FDF":
				result = PDFVersion.PDF10;
				break;
			}
			return result;
		}

		public override void Validate( Validation validation )
		{
			try
			{
				// If Start declines this element, the method returns at once. The finally block
				// still runs on that path, so it clears ValidationContext and calls Finish.
				if ( !validation.Start( this ) )
				{
					return;
				}
				base.Validate( validation );
				// Set after base validation so that the ReportNotIndirectObject calls below, and
				// the arrays that borrow this context, all report into the same validation. The
				// finally block clears it again.
				ValidationContext = validation;

// Type

				validation.Start( "Type" );
				// Type is required and must equal Catalog. A null value gets only a missing-entry
				// report; any other name, such as Page, gets an incorrect-value report.
				string entryType = EntryType;
				if ( entryType == null )
				{
					validation.ReportMissingRequiredEntry();
				}
				if ( entryType != "Catalog" && entryType != null )
				{
					validation.ReportIncorrectEntryValue( entryType );
				}

// Version

				validation.Start( "Version" );
				// Version is read but no value rule is applied to it. An exception thrown while
				// reading it would reach the catch block below.
				string entryVersion = EntryVersion;

// Extensions?

				validation.Start( "Extensions" );
				ExtensionsElement entryExtensions = EntryExtensions;
				if ( entryExtensions != null )
				{
					entryExtensions.Validate( validation );
				}

// Pages

				validation.Start( "Pages" );
				PageTreeNodeElement entryPages = EntryPages;
				if ( entryPages == null )
				{
					validation.ReportMissingRequiredEntry();
				}
				if ( entryPages != null )
				{
					// ValidateAsRoot is set before the page tree validates itself, so the root
					// node is checked in that role. A Pages element whose Ref is null is reported
					// as not being an indirect object, and it is still validated afterwards.
					entryPages.ValidateAsRoot = true;
					if ( entryPages.Ref == null && ValidationContext != null  )
					{
						ValidationContext.ReportNotIndirectObject();
					}
					entryPages.Validate( validation );
				}

// PageLabels?

				validation.Start( "PageLabels" );
				NumberTreeNodeElement<PageLabelElement> entryPageLabels = EntryPageLabels;
				if ( entryPageLabels != null )
				{
					entryPageLabels.Validate( validation );
				}

// Names?

				validation.Start( "Names" );
				NameDictionaryElement entryNames = EntryNames;
				if ( entryNames != null )
				{
					entryNames.Validate( validation );
				}

// Dests?

				validation.Start( "Dests" );
				DictElement<Element> entryDests = EntryDests;
				if ( entryDests != null )
				{
					// Each named destination is validated on its own. Null values in the
					// dictionary are skipped without a report.
					foreach( KeyValuePair<string, Element> destDictPair in entryDests )
					{
						if ( destDictPair.Value != null )
						{
							destDictPair.Value.Validate( validation );
						}
					}
				}

// ViewerPreferences?

				validation.Start( "ViewerPreferences" );
				ViewerPreferencesElement entryViewerPreferences = EntryViewerPreferences;
				if ( entryViewerPreferences != null )
				{
					entryViewerPreferences.Validate( validation );
				}

// PageLayout?

				validation.Start( "PageLayout" );
				string entryPageLayout = EntryPageLayout;
				// PageLayout is optional, so null passes. Any name outside the six listed, for
				// example TwoPage, is reported as incorrect.
				if ( entryPageLayout != "SinglePage" && entryPageLayout != "OneColumn" && entryPageLayout != "TwoColumnLeft" && entryPageLayout != "TwoColumnRight" && entryPageLayout != "TwoPageLeft" && entryPageLayout != "TwoPageRight" && entryPageLayout != null )
				{
					validation.ReportIncorrectEntryValue( entryPageLayout );
				}

// PageMode?

				validation.Start( "PageMode" );
				string entryPageMode = EntryPageMode;
				// Same rule as PageLayout: null passes, and a value outside the six allowed names,
				// such as UseThumbnails, is reported.
				if ( entryPageMode != "UseNone" && entryPageMode != "UseOutlines" && entryPageMode != "UseThumbs" && entryPageMode != "FullScreen" && entryPageMode != "UseOC" && entryPageMode != "UseAttachments" && entryPageMode != null )
				{
					validation.ReportIncorrectEntryValue( entryPageMode );
				}

// Outlines?

				validation.Start( "Outlines" );
				OutlineElement entryOutlines = EntryOutlines;
				if ( entryOutlines != null )
				{
					// Outlines gets the same Ref check as Pages and Metadata, but a missing
					// Outlines entry is not reported.
					if ( entryOutlines.Ref == null && ValidationContext != null  )
					{
						ValidationContext.ReportNotIndirectObject();
					}
					entryOutlines.Validate( validation );
				}

// Threads?

				validation.Start( "Threads" );
				ArrayElement<ThreadElement> entryThreads = EntryThreads;
				if ( entryThreads != null )
				{
					// The count is read once before the loop. The array borrows this catalog's
					// ValidationContext only while its items are validated, and the finally block
					// resets it even if an item's Validate throws. Here mEntryThreads is the same
					// object as entryThreads, because the getter just filled the cache.
					int count = entryThreads.Count;
					try
					{
						mEntryThreads.ValidationContext = ValidationContext;
						for ( int i = 0; i < count; ++i )
						{
							ThreadElement item = entryThreads[i];
							if ( item != null )
							{
								item.Validate( validation );
							}
						}
					}
					finally
					{
						mEntryThreads.ValidationContext = null;
					}
				}

// OpenAction?

				validation.Start( "OpenAction" );
				Element entryOpenAction = EntryOpenAction;
				if ( entryOpenAction != null )
				{
					entryOpenAction.Validate( validation );
				}

// AA?

				validation.Start( "AA" );
				DocumentCatalogAdditionalActionsElement entryAA = EntryAA;
				if ( entryAA != null )
				{
					entryAA.Validate( validation );
				}

// URI?

				validation.Start( "URI" );
				CatalogUriElement entryURI = EntryURI;
				if ( entryURI != null )
				{
					entryURI.Validate( validation );
				}

// AcroForm?

				validation.Start( "AcroForm" );
				InteractiveFormElement entryAcroForm = EntryAcroForm;
				if ( entryAcroForm != null )
				{
					entryAcroForm.Validate( validation );
				}

// Metadata?

				validation.Start( "Metadata" );
				MetadataStreamElement entryMetadata = EntryMetadata;
				if ( entryMetadata != null )
				{
					if ( entryMetadata.Ref == null && ValidationContext != null  )
					{
						ValidationContext.ReportNotIndirectObject();
					}
					entryMetadata.Validate( validation );
				}

// StructTreeRoot?

				validation.Start( "StructTreeRoot" );
				StructureTreeRootElement entryStructTreeRoot = EntryStructTreeRoot;
				if ( entryStructTreeRoot != null )
				{
					entryStructTreeRoot.Validate( validation );
				}

// MarkInfo?

				validation.Start( "MarkInfo" );
				MarkInformationElement entryMarkInfo = EntryMarkInfo;
				if ( entryMarkInfo != null )
				{
					entryMarkInfo.Validate( validation );
				}

// Lang?

				validation.Start( "Lang" );
				// Like Version, Lang is only read, so no value rule applies to it here.
				string entryLang = EntryLang;

// SpiderInfo?

				validation.Start( "SpiderInfo" );
				WebCaptureInformationElement entrySpiderInfo = EntrySpiderInfo;
				if ( entrySpiderInfo != null )
				{
					entrySpiderInfo.Validate( validation );
				}

// OutputIntents?

				validation.Start( "OutputIntents" );
				ArrayElement<OutputIntentElement> entryOutputIntents = EntryOutputIntents;
				if ( entryOutputIntents != null )
				{
					int count = entryOutputIntents.Count;
					try
					{
						// Uses the same borrowed-context pattern as Threads, and null items are
						// skipped.
						mEntryOutputIntents.ValidationContext = ValidationContext;
						for ( int i = 0; i < count; ++i )
						{
							OutputIntentElement item = entryOutputIntents[i];
							if ( item != null )
							{
								item.Validate( validation );
							}
						}
					}
					finally
					{
						mEntryOutputIntents.ValidationContext = null;
					}
				}

// PieceInfo?

				validation.Start( "PieceInfo" );
				Element entryPieceInfo = EntryPieceInfo;
				if ( entryPieceInfo != null )
				{
					entryPieceInfo.Validate( validation );
				}

// OCProperties?

				validation.Start( "OCProperties" );
				OptionalContentPropertiesElement entryOCProperties = EntryOCProperties;
				if ( entryOCProperties != null )
				{
					entryOCProperties.Validate( validation );
				}

// Perms?

				validation.Start( "Perms" );
				PermissionsElement entryPerms = EntryPerms;
				if ( entryPerms != null )
				{
					entryPerms.Validate( validation );
				}

// Legal?

				validation.Start( "Legal" );
				Element entryLegal = EntryLegal;
				if ( entryLegal != null )
				{
					entryLegal.Validate( validation );
				}

// Requirements?

				validation.Start( "Requirements" );
				ArrayElement<RequirementElement> entryRequirements = EntryRequirements;
				if ( entryRequirements != null )
				{
					int count = entryRequirements.Count;
					try
					{
						// Same pattern again: the context is attached for the loop and detached in
						// finally.
						mEntryRequirements.ValidationContext = ValidationContext;
						for ( int i = 0; i < count; ++i )
						{
							RequirementElement item = entryRequirements[i];
							if ( item != null )
							{
								item.Validate( validation );
							}
						}
					}
					finally
					{
						mEntryRequirements.ValidationContext = null;
					}
				}

// Collection?

				validation.Start( "Collection" );
				CollectionElement entryCollection = EntryCollection;
				if ( entryCollection != null )
				{
					entryCollection.Validate( validation );
				}

// NeedsRendering?

				validation.Start( "NeedsRendering" );
				// Only read: true, false and an absent value all pass alike.
				bool? entryNeedsRendering = EntryNeedsRendering;

// DSS?

				validation.Start( "DSS" );
				DocumentSecurityStoreElement entryDSS = EntryDSS;
				if ( entryDSS != null )
				{
					entryDSS.Validate( validation );
				}

// AF?

				validation.Start( "AF" );
				ArrayElement<FileSpecificationElement> entryAF = EntryAF;
				if ( entryAF != null )
				{
					int count = entryAF.Count;
					try
					{
						// The AF items were built by the file-specification factory when the
						// getter loaded them; here they are only validated.
						mEntryAF.ValidationContext = ValidationContext;
						for ( int i = 0; i < count; ++i )
						{
							FileSpecificationElement item = entryAF[i];
							if ( item != null )
							{
								item.Validate( validation );
							}
						}
					}
					finally
					{
						mEntryAF.ValidationContext = null;
					}
				}

// DPartRoot?

				validation.Start( "DPartRoot" );
				DocumentPartRootElement entryDPartRoot = EntryDPartRoot;
				if ( entryDPartRoot != null )
				{
					entryDPartRoot.Validate( validation );
				}

// FDF?

				validation.Start( "FDF" );
				FDFElement entryFDF = EntryFDF;
				if ( entryFDF != null )
				{
					entryFDF.Validate( validation );
				}
			}
			catch ( Exception e )
			{
				// Any exception from a getter or a child validation stops the walk at that entry,
				// and later entries are not checked. The exception is reported against this
				// catalog instead of being thrown to the caller.
				validation.ReportException( this, e );
			}
			finally
			{
				// Runs on every exit path, including the early return and the catch block. Because
				// of this, the context never outlives the call and Finish always pairs with Start.
				ValidationContext = null;
				validation.Finish( this );
			}
		}

// Type

		public string EntryType
		{
			get
			{
				// Name entries keep no cache, so each read goes to the dictionary through GetName.
				return GetName("Type");
			}
			set
			{
				SetName("Type", value);
			}
		}

// Version

		public string EntryVersion
		{
			get
			{
				return GetName("Version");
			}
			set
			{
				SetName("Version", value);
			}
		}

// Extensions

		public ExtensionsElement EntryExtensions
		{
			get
			{
				// Lazy load: the first read that finds an Extensions entry stores its wrapper.
				// While the entry stays absent, every read tries again.
				if (mEntryExtensions == null) 
				{
					mEntryExtensions = GetElement<ExtensionsElement>("Extensions", false, null);
				}
				return mEntryExtensions;
			}
			set
			{
				// The field keeps what SetElement returns rather than the value passed in, so the
				// cache stays paired with what was written to the dictionary.
				mEntryExtensions = SetElement<ExtensionsElement>("Extensions", false, null, value);
			}
		}

// Pages

		public PageTreeNodeElement EntryPages
		{
			get
			{
				if (mEntryPages == null) 
				{
					// Pages passes true as its second argument, as do Outlines and Threads. Every
					// other element entry in this class passes false.
					mEntryPages = GetElement<PageTreeNodeElement>("Pages", true, null);
				}
				return mEntryPages;
			}
			set
			{
				mEntryPages = SetElement<PageTreeNodeElement>("Pages", true, null, value);
			}
		}

// PageLabels

		public NumberTreeNodeElement<PageLabelElement> EntryPageLabels
		{
			get
			{
				if (mEntryPageLabels == null) 
				{
					mEntryPageLabels = GetElement<NumberTreeNodeElement<PageLabelElement>>("PageLabels", false, null);
					if (mEntryPageLabels != null)
					{
						// ElementFactory is cleared only on a tree that this getter has just
						// loaded. A tree assigned through the setter keeps its own factory.
						mEntryPageLabels.ElementFactory = null;
					}
				}
				return mEntryPageLabels;
			}
			set
			{
				mEntryPageLabels = SetElement<NumberTreeNodeElement<PageLabelElement>>("PageLabels", false, null, value);
			}
		}

// Names

		public NameDictionaryElement EntryNames
		{
			get
			{
				if (mEntryNames == null) 
				{
					mEntryNames = GetElement<NameDictionaryElement>("Names", false, null);
				}
				return mEntryNames;
			}
			set
			{
				mEntryNames = SetElement<NameDictionaryElement>("Names", false, null, value);
			}
		}

// Dests

		public DictElement<Element> EntryDests
		{
			get
			{
				if (mEntryDests == null) 
				{
					// Dests values are built through the named-destination factory both on load
					// and on set, so reads and writes share the same mapping.
					mEntryDests = GetDictElement<Element>("Dests", false, ElementFactories.NamedDestinationFactory);
				}
				return mEntryDests;
			}
			set
			{
				mEntryDests = SetDictElement<Element>("Dests", false, ElementFactories.NamedDestinationFactory, value);
			}
		}

// ViewerPreferences

		public ViewerPreferencesElement EntryViewerPreferences
		{
			get
			{
				if (mEntryViewerPreferences == null) 
				{
					mEntryViewerPreferences = GetElement<ViewerPreferencesElement>("ViewerPreferences", false, null);
				}
				return mEntryViewerPreferences;
			}
			set
			{
				mEntryViewerPreferences = SetElement<ViewerPreferencesElement>("ViewerPreferences", false, null, value);
			}
		}

// PageLayout

		public string EntryPageLayout
		{
			get
			{
				return GetName("PageLayout");
			}
			set
			{
				SetName("PageLayout", value);
			}
		}

// PageMode

		public string EntryPageMode
		{
			get
			{
				return GetName("PageMode");
			}
			set
			{
				SetName("PageMode", value);
			}
		}

// Outlines

		public OutlineElement EntryOutlines
		{
			get
			{
				if (mEntryOutlines == null) 
				{
					mEntryOutlines = GetElement<OutlineElement>("Outlines", true, null);
				}
				return mEntryOutlines;
			}
			set
			{
				mEntryOutlines = SetElement<OutlineElement>("Outlines", true, null, value);
			}
		}

// Threads

		public ArrayElement<ThreadElement> EntryThreads
		{
			get
			{
				if (mEntryThreads == null) 
				{
					// Threads passes true for the first of its three flags. OutputIntents,
					// Requirements and AF pass false for it, and all four arrays pass false for
					// the other two flags.
					mEntryThreads = GetArrayElement<ThreadElement>("Threads", true, false, false, null);
				}
				return mEntryThreads;
			}
			set
			{
				mEntryThreads = SetArrayElement<ThreadElement>("Threads", true, false, false, null, value);
			}
		}

// OpenAction

		public Element EntryOpenAction
		{
			get
			{
				if (mEntryOpenAction == null) 
				{
					Atom atom = DictAtom["OpenAction"];
					// The entry is resolved first, so an indirect reference is followed before its
					// shape is examined. The result is cached only if something resolves;
					// otherwise the field stays null and the next read resolves again.
					Atom resolvedAtom = Host.Resolve( atom );
					if ( resolvedAtom != null )
					{
						// A dictionary that has an S key becomes an ActionElement. Anything else,
						// such as a dictionary without S or an array, becomes a
						// DestinationElement.
						if ( resolvedAtom is DictAtom && ( (DictAtom)resolvedAtom ) [ "S" ] != null )
						{
							mEntryOpenAction = GetElement<ActionElement>("OpenAction", false, ElementFactories.AutodetectFactory);
						}
						else
						{
							mEntryOpenAction = GetElement<DestinationElement>("OpenAction", false, ElementFactories.AutodetectFactory);
						}
					}
				}
				return mEntryOpenAction;
			}
			set
			{
				// The setter picks the typed SetElement call from the value's runtime type. An
				// Element that is neither an action nor a destination is stored as a plain
				// Element, and null clears the entry with no factory.
				if ( value is ActionElement )
				{
					mEntryOpenAction = SetElement<ActionElement>("OpenAction", false, ElementFactories.AutodetectFactory, value as ActionElement );
				}
				else if ( value is DestinationElement )
				{
					mEntryOpenAction = SetElement<DestinationElement>("OpenAction", false, ElementFactories.AutodetectFactory, value as DestinationElement);
				}
				else if ( value != null )
				{
					mEntryOpenAction = SetElement<Element>("OpenAction", false, ElementFactories.AutodetectFactory, value);
				}
				else
				{
					mEntryOpenAction = SetElement<Element>("OpenAction", false, null, null);
				}
			}
		}

// AA

		public DocumentCatalogAdditionalActionsElement EntryAA
		{
			get
			{
				if (mEntryAA == null) 
				{
					mEntryAA = GetElement<DocumentCatalogAdditionalActionsElement>("AA", false, null);
				}
				return mEntryAA;
			}
			set
			{
				mEntryAA = SetElement<DocumentCatalogAdditionalActionsElement>("AA", false, null, value);
			}
		}

// URI

		public CatalogUriElement EntryURI
		{
			get
			{
				if (mEntryURI == null) 
				{
					mEntryURI = GetElement<CatalogUriElement>("URI", false, null);
				}
				return mEntryURI;
			}
			set
			{
				mEntryURI = SetElement<CatalogUriElement>("URI", false, null, value);
			}
		}

// AcroForm

		public InteractiveFormElement EntryAcroForm
		{
			get
			{
				if (mEntryAcroForm == null) 
				{
					mEntryAcroForm = GetElement<InteractiveFormElement>("AcroForm", false, null);
				}
				return mEntryAcroForm;
			}
			set
			{
				mEntryAcroForm = SetElement<InteractiveFormElement>("AcroForm", false, null, value);
			}
		}

// StructTreeRoot

		public StructureTreeRootElement EntryStructTreeRoot
		{
			get
			{
				if (mEntryStructTreeRoot == null) 
				{
					mEntryStructTreeRoot = GetElement<StructureTreeRootElement>("StructTreeRoot", false, null);
				}
				return mEntryStructTreeRoot;
			}
			set
			{
				mEntryStructTreeRoot = SetElement<StructureTreeRootElement>("StructTreeRoot", false, null, value);
			}
		}

// MarkInfo

		public MarkInformationElement EntryMarkInfo
		{
			get
			{
				if (mEntryMarkInfo == null) 
				{
					mEntryMarkInfo = GetElement<MarkInformationElement>("MarkInfo", false, null);
				}
				return mEntryMarkInfo;
			}
			set
			{
				mEntryMarkInfo = SetElement<MarkInformationElement>("MarkInfo", false, null, value);
			}
		}

// Lang

		public string EntryLang
		{
			get
			{
				// Lang is read and written as a string through GetString and SetString rather than
				// as a name.
				return GetString("Lang");
			}
			set
			{
				SetString("Lang", value);
			}
		}

// SpiderInfo

		public WebCaptureInformationElement EntrySpiderInfo
		{
			get
			{
				if (mEntrySpiderInfo == null) 
				{
					mEntrySpiderInfo = GetElement<WebCaptureInformationElement>("SpiderInfo", false, null);
				}
				return mEntrySpiderInfo;
			}
			set
			{
				mEntrySpiderInfo = SetElement<WebCaptureInformationElement>("SpiderInfo", false, null, value);
			}
		}

// OutputIntents

		public ArrayElement<OutputIntentElement> EntryOutputIntents
		{
			get
			{
				if (mEntryOutputIntents == null) 
				{
					mEntryOutputIntents = GetArrayElement<OutputIntentElement>("OutputIntents", false, false, false, null);
				}
				return mEntryOutputIntents;
			}
			set
			{
				mEntryOutputIntents = SetArrayElement<OutputIntentElement>("OutputIntents", false, false, false, null, value);
			}
		}

// PieceInfo

		public Element EntryPieceInfo
		{
			get
			{
				if (mEntryPieceInfo == null) 
				{
					mEntryPieceInfo = GetElement<Element>("PieceInfo", false, null);
				}
				return mEntryPieceInfo;
			}
			set
			{
				mEntryPieceInfo = SetElement<Element>("PieceInfo", false, null, value);
			}
		}

// OCProperties

		public OptionalContentPropertiesElement EntryOCProperties
		{
			get
			{
				if (mEntryOCProperties == null) 
				{
					mEntryOCProperties = GetElement<OptionalContentPropertiesElement>("OCProperties", false, null);
				}
				return mEntryOCProperties;
			}
			set
			{
				mEntryOCProperties = SetElement<OptionalContentPropertiesElement>("OCProperties", false, null, value);
			}
		}

// Perms

		public PermissionsElement EntryPerms
		{
			get
			{
				if (mEntryPerms == null) 
				{
					mEntryPerms = GetElement<PermissionsElement>("Perms", false, null);
				}
				return mEntryPerms;
			}
			set
			{
				mEntryPerms = SetElement<PermissionsElement>("Perms", false, null, value);
			}
		}

// Legal

		public Element EntryLegal
		{
			get
			{
				if (mEntryLegal == null) 
				{
					mEntryLegal = GetElement<Element>("Legal", false, null);
				}
				return mEntryLegal;
			}
			set
			{
				mEntryLegal = SetElement<Element>("Legal", false, null, value);
			}
		}

// Requirements

		public ArrayElement<RequirementElement> EntryRequirements
		{
			get
			{
				if (mEntryRequirements == null) 
				{
					mEntryRequirements = GetArrayElement<RequirementElement>("Requirements", false, false, false, null);
				}
				return mEntryRequirements;
			}
			set
			{
				mEntryRequirements = SetArrayElement<RequirementElement>("Requirements", false, false, false, null, value);
			}
		}

// Collection

		public CollectionElement EntryCollection
		{
			get
			{
				if (mEntryCollection == null) 
				{
					mEntryCollection = GetElement<CollectionElement>("Collection", false, null);
				}
				return mEntryCollection;
			}
			set
			{
				mEntryCollection = SetElement<CollectionElement>("Collection", false, null, value);
			}
		}

// NeedsRendering

		public bool? EntryNeedsRendering
		{
			get
			{
				// Returned as the bool? that GetBool produces, and no cache field is kept for it.
				return GetBool("NeedsRendering");
			}
			set
			{
				SetBool("NeedsRendering", value);
			}
		}

// DSS

		public DocumentSecurityStoreElement EntryDSS
		{
			get
			{
				if (mEntryDSS == null) 
				{
					mEntryDSS = GetElement<DocumentSecurityStoreElement>("DSS", false, null);
				}
				return mEntryDSS;
			}
			set
			{
				mEntryDSS = SetElement<DocumentSecurityStoreElement>("DSS", false, null, value);
			}
		}

// AF

		public ArrayElement<FileSpecificationElement> EntryAF
		{
			get
			{
				if (mEntryAF == null) 
				{
					// AF items pass through the file-specification factory on both load and set.
					mEntryAF = GetArrayElement<FileSpecificationElement>("AF", false, false, false, ElementFactories.FileSpecificationFactory);
				}
				return mEntryAF;
			}
			set
			{
				mEntryAF = SetArrayElement<FileSpecificationElement>("AF", false, false, false, ElementFactories.FileSpecificationFactory, value);
			}
		}

// DPartRoot

		public DocumentPartRootElement EntryDPartRoot
		{
			get
			{
				if (mEntryDPartRoot == null) 
				{
					mEntryDPartRoot = GetElement<DocumentPartRootElement>("DPartRoot", false, null);
				}
				return mEntryDPartRoot;
			}
			set
			{
				mEntryDPartRoot = SetElement<DocumentPartRootElement>("DPartRoot", false, null, value);
			}
		}

// FDF

		public FDFElement EntryFDF
		{
			get
			{
				if (mEntryFDF == null) 
				{
					mEntryFDF = GetElement<FDFElement>("FDF", false, null);
				}
				return mEntryFDF;
			}
			set
			{
				mEntryFDF = SetElement<FDFElement>("FDF", false, null, value);
			}
		}

		public override void ClearCache()
		{
			// Base caches are cleared first, then every wrapper field here, so each element
			// property rebuilds its wrapper on the next read. Name, string and bool properties
			// read the dictionary directly and have nothing to clear.
			base.ClearCache();
			mEntryExtensions = null;
			mEntryPages = null;
			mEntryPageLabels = null;
			mEntryNames = null;
			mEntryDests = null;
			mEntryViewerPreferences = null;
			mEntryOutlines = null;
			mEntryThreads = null;
			// OpenAction must be cleared as well. Otherwise a changed entry would keep returning
			// the old action or destination wrapper, because the getter's type choice runs only
			// while the field is null.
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
