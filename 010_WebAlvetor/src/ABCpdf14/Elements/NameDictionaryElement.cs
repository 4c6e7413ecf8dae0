using System;
using System.Text;
using WebAlvetor.ABCpdf14.Atoms;
using WebAlvetor.ABCpdf14.Internal;
using WebAlvetor.ABCpdf14.Objects;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf14.Elements
{
	/// <summary>
	/// Element for a document's name dictionary: each entry is a name tree read lazily from the
	/// underlying dictionary atom and cached in an mEntry field until ClearCache or the matching
	/// setter replaces it.
	/// </summary>
	public class NameDictionaryElement : WebAlvetor.ABCpdf14.Elements.Element
	{
		/// <summary>
		/// The names referring to named remote go-to targets. The values associated with these names are
		/// named destinations. The names are sorted as in name-tree objects.
		/// (optional; must be an indirect reference; PDF 1.2)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<Element> mEntryDests;

		/// <summary>
		/// The channel into which the entire name tree's values are folded. The values consist of form
		/// XObjects that are subordinate in the hierarchy to the page pertinent for a given name. The names
		/// are sorted in accordance with the collating conventions described previously.
		/// (optional; must be an indirect reference; PDF 1.3)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<FormXObjectElement> mEntryAP;

		/// <summary>
		/// The channel into which the entire name tree's values are folded, where the values consist of
		/// JavaScript actions. The names are sorted lexically.
		/// (optional; must be an indirect reference; PDF 1.3)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<JavaScriptActionElement> mEntryJavaScript;

		/// <summary>
		/// The names of the pages to be incorporated into a distributed document.
		/// (optional; must be an indirect reference; PDF 1.3)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<PageObjectElement> mEntryPages;

		/// <summary>
		/// The channel into which the entire name tree's values are folded, where the values consist of
		/// template-creating page objects. The names are sorted lexically.
		/// (optional; must be an indirect reference; PDF 1.3)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<PageObjectElement> mEntryTemplates;

		/// <summary>
		/// The channel into which the entire name tree's web capture content set(s) are folded. The names
		/// are sorted as in name-tree objects. (PDF 1.3)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<WebCaptureContentSetElement> mEntryIDS;

		/// <summary>
		/// The channel into which the entire name tree's web capture content set(s) are folded. The names
		/// are sorted alphabetically.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<WebCaptureContentSetElement> mEntryURLS;

		/// <summary>
		/// The channel into which the entire name tree's file specifications are folded, where the values
		/// consist of a collection of embedded file streams. The names are sorted as in name-tree objects.
		/// (PDF 1.3)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<FileSpecificationElement> mEntryEmbeddedFiles;

		/// <summary>
		/// The channel into which the entire name tree's slideshows are folded, where the values consist of
		/// slideshow dictionaries. (PDF 1.4)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<SlideshowElement> mEntryAlternatePresentations;

		/// <summary>
		/// The channel into which the entire name tree’s renditions are folded, where the values consist
		/// of rendition dictionaries or streams. The names are sorted as in PDF name-tree objects.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<RenditionElement> mEntryRenditions;

		/// <summary>
		/// The XFA XML stream resources. Supported only if PDF 1.7 extension level 3 has been
		/// declared in a PDF file.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<StreamElement> mEntryXFAResources;

		/// <summary>
		/// Construct NameDictionaryElement
		/// </summary>
		public NameDictionaryElement()
		{
		}

		/// <summary>
		/// Construct NameDictionaryElement from existing Atom
		/// </summary>
		/// <param name="atom">The atom representing a NameDictionaryElement</param>
		/// <param name="host">The object atom's associated with</param>
		public NameDictionaryElement(Atom atom, IndirectObject host)
			: this()
		{
			// Assign fails when the atom is not a dictionary, so a wrongly typed atom surfaces
			// here as an ArgumentException rather than as a half-built element.
			if (!Assign(atom, host))
				throw new ArgumentException(Encoding.Unicode.GetString(new Byte[] { 226, 4, 206, 4, 68, 4, 37, 4 }, 1, 4));
		}

		/// <summary>
		/// Construct NameDictionaryElement from existing IndirectObject
		/// </summary>
		/// <param name="obj">The IndirectObject holding the NameDictionaryElement</param>
		public NameDictionaryElement(IndirectObject obj)
			: this()
		{
			// Same rule as the atom constructor: the indirect object must resolve to a dictionary
			// or construction throws.
			if (!Assign(obj))
				throw new ArgumentException(Encoding.Unicode.GetString(new Byte[] { 223, 4, 200, 4, 52, 4, 36, 4 }, 1, 4));
		}

		/// <summary>
		/// Construct a new NameDictionaryElement
		/// </summary>
		/// <param name="relation">
		/// An existing element of the document in which the new element
		/// will be created.
		/// </param>
		/// <param name="options">Creation options</param>
		public NameDictionaryElement(Element relation, CreationOptions options = CreationOptions.Default)
			: this()
		{
			// Default leaves Indirect at whatever the base class chooses; only the two explicit
			// options override it before Create runs, since Create needs to know where the new
			// object will live.
			if (options == CreationOptions.Indirect) this.Indirect = true;
			if (options == CreationOptions.Direct) this.Indirect = false;
			// The new element is created in the same document as relation, so relation must not be
			// null.
			Create(relation.Host);
		}

		/// <inheritdoc/>
		public override bool Assign(Atom atom, IndirectObject host)
		{
			// The base assignment must succeed first, because the Atom property checked next is
			// only set by it.
			if (!base.Assign(atom, host))
				return false;
			// A name dictionary is always a dictionary; any other atom kind is rejected so later
			// GetElement calls have keys to look up.
			if (!(Atom is DictAtom))
				return false;
			return true;
		}

		/// <inheritdoc/>
		public override object Clone()
		{
			return Clone<NameDictionaryElement>(this, Indirect);
		}

		/// <inheritdoc/>
		public override PDFVersion GetEntryVersion(string entry)
		{
			// Entries the base class already knows keep its version; only unversioned or bespoke
			// entries fall through to this class's own table.
			PDFVersion pDFVersion = base.GetEntryVersion(entry);
			if (pDFVersion != PDFVersion.UnversionedOrBespoke)
				return pDFVersion;
			// A null entry skips the table and returns whatever the base class reported.
			if (entry != null)
			{
				// Each branch maps one entry key to the version that introduced it, matching the
				// versions on the corresponding fields.
				if (entry == Encoding.Unicode.GetString(new Byte[] { 68, 4, 37, 4, 226, 4, 217, 4, 190, 4, 4, 4 }, 1, 4))
					pDFVersion = PDFVersion.PDF12;
				else if (entry == Encoding.Unicode.GetString(new Byte[] { 58, 5, 54, 5, 85, 5, 55, 5, 53, 5, 56, 5, 30, 5, 27, 5 }, 1, 4)
					|| entry == Encoding.Unicode.GetString(new Byte[] { 209, 4, 37, 5, 35, 5, 119, 5, 100, 5, 41, 5, 43, 5 }, 1, 4)
					|| entry == Encoding.Unicode.GetString(new Byte[] { 117, 5, 109, 5, 100, 5, 30, 5, 37, 5 }, 1, 4)
					|| entry == Encoding.Unicode.GetString(new Byte[] { 144, 4, 136, 4, 60, 4, 49, 4, 140, 4 }, 1, 4)
					|| entry == Encoding.Unicode.GetString(new Byte[] { 144, 4, 62, 5, 197, 4, 191, 4 }, 1, 4)
					|| entry == Encoding.Unicode.GetString(new Byte[] { 144, 4, 62, 5, 173, 4, 174, 4 }, 1, 4))
					pDFVersion = PDFVersion.PDF13;
				else if (entry == Encoding.Unicode.GetString(new Byte[] { 213, 4, 205, 4, 69, 4, 32, 4, 123, 4, 156, 4, 199, 4, 212, 4, 190, 4, 4, 4 }, 1, 4))
					pDFVersion = PDFVersion.PDF14;
				else if (entry == Encoding.Unicode.GetString(new Byte[] { 47, 5, 35, 5, 37, 5, 59, 5, 35, 5, 49, 5, 52, 5, 101, 5, 36, 5, 31, 5, 37, 5, 35, 5 }, 1, 4))
					pDFVersion = PDFVersion.PDF14 | PDFVersion.PDF20Deprecated;
				else if (entry == Encoding.Unicode.GetString(new Byte[] { 158, 4, 179, 4, 211, 4, 183, 4, 29, 5, 100, 5, 51, 5, 30, 5 }, 1, 4))
					pDFVersion = PDFVersion.PDF15;
				else if (entry == Encoding.Unicode.GetString(new Byte[] { 2, 5, 4, 5, 114, 5, 91, 5, 96, 5, 33, 5, 103, 5 }, 1, 4))
					pDFVersion = PDFVersion.PDF17Extension3;
			}
			// An entry matching no key in the table returns the base result unchanged.
			return pDFVersion;
		}

		/// <inheritdoc/>
		public override void Validate(Validation validation)
		{
			try
			{
				// Start returning false means this element has already been or is not to be
				// validated, so returning early avoids walking the trees twice or looping on
				// shared references.
				if (!validation.Start(this))
					return;
				base.Validate(validation);
				// The context is set only for the duration of this call and always cleared in the
				// finally block, so child validation can reach it without it outliving the walk.
				this.ValidationContext = validation;
				// Each Start call names the entry about to be checked so that reports from the
				// tree below are attributed to that key; the tree itself is validated only when
				// present.
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 68, 4, 37, 4, 226, 4, 217, 4, 190, 4, 4, 4 }, 1, 4));
				// Reading through the property loads the tree on first use, so validating also
				// fills the cache.
				NameTreeNodeElement<Element> entryDests = EntryDests;
				if (entryDests != null)
					entryDests.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 58, 5, 54, 5, 85, 5, 55, 5, 53, 5, 56, 5, 30, 5, 27, 5 }, 1, 4));
				NameTreeNodeElement<FormXObjectElement> entryAP = EntryAP;
				if (entryAP != null)
					entryAP.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 209, 4, 37, 5, 35, 5, 119, 5, 100, 5, 41, 5, 43, 5 }, 1, 4));
				NameTreeNodeElement<JavaScriptActionElement> entryJavaScript = EntryJavaScript;
				if (entryJavaScript != null)
					entryJavaScript.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 117, 5, 109, 5, 100, 5, 30, 5, 37, 5 }, 1, 4));
				NameTreeNodeElement<PageObjectElement> entryPages = EntryPages;
				if (entryPages != null)
					entryPages.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 144, 4, 136, 4, 60, 4, 49, 4, 140, 4 }, 1, 4));
				NameTreeNodeElement<PageObjectElement> entryTemplates = EntryTemplates;
				if (entryTemplates != null)
					entryTemplates.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 144, 4, 62, 5, 197, 4, 191, 4 }, 1, 4));
				NameTreeNodeElement<WebCaptureContentSetElement> entryIDS = EntryIDS;
				if (entryIDS != null)
					entryIDS.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 144, 4, 62, 5, 173, 4, 174, 4 }, 1, 4));
				NameTreeNodeElement<WebCaptureContentSetElement> entryURLS = EntryURLS;
				if (entryURLS != null)
					entryURLS.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 213, 4, 205, 4, 69, 4, 32, 4, 123, 4, 156, 4, 199, 4, 212, 4, 190, 4, 4, 4 }, 1, 4));
				NameTreeNodeElement<FileSpecificationElement> entryEmbeddedFiles = EntryEmbeddedFiles;
				if (entryEmbeddedFiles != null)
					entryEmbeddedFiles.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 47, 5, 35, 5, 37, 5, 59, 5, 35, 5, 49, 5, 52, 5, 101, 5, 36, 5, 31, 5, 37, 5, 35, 5 }, 1, 4));
				NameTreeNodeElement<SlideshowElement> entryAlternatePresentations = EntryAlternatePresentations;
				if (entryAlternatePresentations != null)
					entryAlternatePresentations.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 158, 4, 179, 4, 211, 4, 183, 4, 29, 5, 100, 5, 51, 5, 30, 5 }, 1, 4));
				NameTreeNodeElement<RenditionElement> entryRenditions = EntryRenditions;
				if (entryRenditions != null)
					entryRenditions.Validate(validation);
				validation.Start(Encoding.Unicode.GetString(new Byte[] { 2, 5, 4, 5, 114, 5, 91, 5, 96, 5, 33, 5, 103, 5 }, 1, 4));
				NameTreeNodeElement<StreamElement> entryXFAResources = EntryXFAResources;
				if (entryXFAResources != null)
					entryXFAResources.Validate(validation);
			}
			catch (Exception e)
			{
				// Any exception from a tree becomes a validation report against this element
				// instead of escaping, so one bad entry does not abort validation of the caller.
				validation.ReportException(this, e);
			}
			finally
			{
				// Cleared before Finish so that the context never stays attached to this element
				// once validation of it is reported as finished.
				this.ValidationContext = null;
				validation.Finish(this);
			}
		}

		/// <summary>
		/// Gets or sets the names referring to named remote go-to targets. The values associated with these names are named destinations. 
		/// </summary>
		/// <remarks>
		/// The names are sorted as in name-tree objects (optional; <b>must</b> be an indirect reference; PDF 1.2)
		/// </remarks>
		public NameTreeNodeElement<Element> EntryDests
		{
			get
			{
				// The tree is fetched only while the cache is empty; an absent entry stays null,
				// so a missing key is looked up again on every read.
				if (mEntryDests == null)
				{
					// The final arguments passed as false and null apply to every entry in this
					// class, so all trees are read and written the same way.
					mEntryDests = GetElement<NameTreeNodeElement<Element>>(Encoding.Unicode.GetString(new Byte[] { 68, 4, 37, 4, 226, 4, 217, 4, 190, 4, 4, 4 }, 1, 4), false, null);
					// Only this tree gets a factory; the destinations factory is what turns each
					// value into a named destination element, whereas the other trees use no
					// factory.
					if (mEntryDests != null)
						mEntryDests.ElementFactory = ElementFactories.NamedDestinationFactory;
				}
				return mEntryDests;
			}
			set
			{
				// The setter writes the dictionary entry and caches what SetElement returns,
				// keeping the field in step with the stored atom.
				mEntryDests = SetElement(Encoding.Unicode.GetString(new Byte[] { 68, 4, 37, 4, 226, 4, 217, 4, 190, 4, 4, 4 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// Gets or sets the channel into which the entire name tree's values are folded. The values consist of form
		/// XObjects that are subordinate in the hierarchy to the page pertinent for a given name. 
		/// </summary>
		/// <remarks>
		/// The names
		/// are sorted in accordance with the collating conventions described previously.
		/// (optional; must be an indirect reference; PDF 1.3)
		/// </remarks>
		public NameTreeNodeElement<FormXObjectElement> EntryAP
		{
			get
			{
				if (mEntryAP == null)
				{
					mEntryAP = GetElement<NameTreeNodeElement<FormXObjectElement>>(Encoding.Unicode.GetString(new Byte[] { 58, 5, 54, 5, 85, 5, 55, 5, 53, 5, 56, 5, 30, 5, 27, 5 }, 1, 4), false, null);
					// No factory is set for this tree, unlike the destinations tree.
					if (mEntryAP != null)
						mEntryAP.ElementFactory = null;
				}
				return mEntryAP;
			}
			set
			{
				mEntryAP = SetElement(Encoding.Unicode.GetString(new Byte[] { 58, 5, 54, 5, 85, 5, 55, 5, 53, 5, 56, 5, 30, 5, 27, 5 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// The channel into which the entire name tree's values are folded, where the values consist of
		/// JavaScript actions. The names are sorted lexically.
		/// </summary>
		/// <remarks>
		/// The names are sorted lexically.
		/// (optional; must be an indirect reference; PDF 1.3)
		/// </remarks>
		public NameTreeNodeElement<JavaScriptActionElement> EntryJavaScript
		{
			get
			{
				if (mEntryJavaScript == null)
				{
					mEntryJavaScript = GetElement<NameTreeNodeElement<JavaScriptActionElement>>(Encoding.Unicode.GetString(new Byte[] { 209, 4, 37, 5, 35, 5, 119, 5, 100, 5, 41, 5, 43, 5 }, 1, 4), false, null);
					if (mEntryJavaScript != null)
						mEntryJavaScript.ElementFactory = null;
				}
				return mEntryJavaScript;
			}
			set
			{
				mEntryJavaScript = SetElement(Encoding.Unicode.GetString(new Byte[] { 209, 4, 37, 5, 35, 5, 119, 5, 100, 5, 41, 5, 43, 5 }, 1, 4), false, null, value);
			}
		}
		/// <summary>
		/// The names of the pages to be incorporated into a distributed document.
		/// </summary>
		public NameTreeNodeElement<PageObjectElement> EntryPages
		{
			get
			{
				if (mEntryPages == null)
				{
					mEntryPages = GetElement<NameTreeNodeElement<PageObjectElement>>(Encoding.Unicode.GetString(new Byte[] { 117, 5, 109, 5, 100, 5, 30, 5, 37, 5 }, 1, 4), false, null);
					if (mEntryPages != null)
						mEntryPages.ElementFactory = null;
				}
				return mEntryPages;
			}
			set
			{
				mEntryPages = SetElement(Encoding.Unicode.GetString(new Byte[] { 117, 5, 109, 5, 100, 5, 30, 5, 37, 5 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// The channel into which the entire name tree's values are folded, where the values consist of
		/// template-creating page objects. The names are sorted lexically.
		/// </summary>
		/// <remarks>
		/// The channel into which the entire name tree's values are folded, where the values consist of
		/// template-creating page objects. The names are sorted lexically.
		/// (optional; must be an indirect reference; PDF 1.3)
		/// </remarks>
		public NameTreeNodeElement<PageObjectElement> EntryTemplates
		{
			get
			{
				if (mEntryTemplates == null)
				{
					mEntryTemplates = GetElement<NameTreeNodeElement<PageObjectElement>>(Encoding.Unicode.GetString(new Byte[] { 144, 4, 136, 4, 60, 4, 49, 4, 140, 4 }, 1, 4), false, null);
					if (mEntryTemplates != null)
						mEntryTemplates.ElementFactory = null;
				}
				return mEntryTemplates;
			}
			set
			{
				mEntryTemplates = SetElement(Encoding.Unicode.GetString(new Byte[] { 144, 4, 136, 4, 60, 4, 49, 4, 140, 4 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// The channel into which the entire name tree's web capture content set(s) are folded. The names
		/// are sorted as in name-tree objects.
		/// </summary>
		/// <remarks>The channel into which the entire name tree's web capture content set(s) are folded. The names
		/// are sorted as in name-tree objects. (PDF 1.3)</remarks>
		public NameTreeNodeElement<WebCaptureContentSetElement> EntryIDS
		{
			get
			{
				if (mEntryIDS == null)
				{
					mEntryIDS = GetElement<NameTreeNodeElement<WebCaptureContentSetElement>>(Encoding.Unicode.GetString(new Byte[] { 144, 4, 62, 5, 197, 4, 191, 4 }, 1, 4), false, null);
					if (mEntryIDS != null)
						mEntryIDS.ElementFactory = null;
				}
				return mEntryIDS;
			}
			set
			{
				mEntryIDS = SetElement(Encoding.Unicode.GetString(new Byte[] { 144, 4, 62, 5, 197, 4, 191, 4 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// The channel into which the entire name tree's web capture content set(s) are folded. The names
		/// are sorted alphabetically.
		/// </summary>
		/// <remarks>
		/// The channel into which the entire name tree's web capture content set(s) are folded. The names
		/// are sorted alphabetically.
		/// </remarks>
		public NameTreeNodeElement<WebCaptureContentSetElement> EntryURLS
		{
			get
			{
				if (mEntryURLS == null)
				{
					mEntryURLS = GetElement<NameTreeNodeElement<WebCaptureContentSetElement>>(Encoding.Unicode.GetString(new Byte[] { 144, 4, 62, 5, 173, 4, 174, 4 }, 1, 4), false, null);
					if (mEntryURLS != null)
						mEntryURLS.ElementFactory = null;
				}
				return mEntryURLS;
			}
			set
			{
				mEntryURLS = SetElement(Encoding.Unicode.GetString(new Byte[] { 144, 4, 62, 5, 173, 4, 174, 4 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// The channel into which the entire name tree's file specifications are folded, where the values
		/// consist of a collection of embedded file streams. The names are sorted as in name-tree objects.
		/// </summary>
		/// <remarks>The channel into which the entire name tree's file specifications are folded, where the values
		/// consist of a collection of embedded file streams. The names are sorted as in name-tree objects.
		/// (PDF 1.3)</remarks>
		public NameTreeNodeElement<FileSpecificationElement> EntryEmbeddedFiles
		{
			get
			{
				if (mEntryEmbeddedFiles == null)
				{
					mEntryEmbeddedFiles = GetElement<NameTreeNodeElement<FileSpecificationElement>>(Encoding.Unicode.GetString(new Byte[] { 213, 4, 205, 4, 69, 4, 32, 4, 123, 4, 156, 4, 199, 4, 212, 4, 190, 4, 4, 4 }, 1, 4), false, null);
					if (mEntryEmbeddedFiles != null)
						mEntryEmbeddedFiles.ElementFactory = null;
				}
				return mEntryEmbeddedFiles;
			}
			set
			{
				mEntryEmbeddedFiles = SetElement(Encoding.Unicode.GetString(new Byte[] { 213, 4, 205, 4, 69, 4, 32, 4, 123, 4, 156, 4, 199, 4, 212, 4, 190, 4, 4, 4 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// The channel into which the entire name tree's slideshows are folded, where the values consist of slideshow dictionaries. (PDF 1.4)
		/// </summary>
		public NameTreeNodeElement<SlideshowElement> EntryAlternatePresentations
		{
			get
			{
				if (mEntryAlternatePresentations == null)
				{
					mEntryAlternatePresentations = GetElement<NameTreeNodeElement<SlideshowElement>>(Encoding.Unicode.GetString(new Byte[] { 47, 5, 35, 5, 37, 5, 59, 5, 35, 5, 49, 5, 52, 5, 101, 5, 36, 5, 31, 5, 37, 5, 35, 5 }, 1, 4), false, null);
					if (mEntryAlternatePresentations != null)
						mEntryAlternatePresentations.ElementFactory = null;
				}
				return mEntryAlternatePresentations;
			}
			set
			{
				mEntryAlternatePresentations = SetElement(Encoding.Unicode.GetString(new Byte[] { 47, 5, 35, 5, 37, 5, 59, 5, 35, 5, 49, 5, 52, 5, 101, 5, 36, 5, 31, 5, 37, 5, 35, 5 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// The channel into which the entire name tree’s renditions are folded, where the values consist of rendition dictionaries or streams. The names are sorted as in PDF name-tree objects.
		/// </summary>
		/// <remarks>the channel into which the entire name tree’s renditions are folded, where the values consist of rendition dictionaries or streams. The names are sorted as in PDF name-tree objects.</remarks>
		public NameTreeNodeElement<RenditionElement> EntryRenditions
		{
			get
			{
				if (mEntryRenditions == null)
				{
					mEntryRenditions = GetElement<NameTreeNodeElement<RenditionElement>>(Encoding.Unicode.GetString(new Byte[] { 158, 4, 179, 4, 211, 4, 183, 4, 29, 5, 100, 5, 51, 5, 30, 5 }, 1, 4), false, null);
					if (mEntryRenditions != null)
						mEntryRenditions.ElementFactory = null;
				}
				return mEntryRenditions;
			}
			set
			{
				mEntryRenditions = SetElement(Encoding.Unicode.GetString(new Byte[] { 158, 4, 179, 4, 211, 4, 183, 4, 29, 5, 100, 5, 51, 5, 30, 5 }, 1, 4), false, null, value);
			}
		}

		/// <summary>
		/// The XFA XML stream resources.
		/// </summary>
		/// <remarks>
		/// Supported only if PDF 1.7 extension level 3 has been declared in a PDF file.
		/// </remarks>
		public NameTreeNodeElement<StreamElement> EntryXFAResources
		{
			get
			{
				if (mEntryXFAResources == null)
				{
					mEntryXFAResources = GetElement<NameTreeNodeElement<StreamElement>>(Encoding.Unicode.GetString(new Byte[] { 2, 5, 4, 5, 114, 5, 91, 5, 96, 5, 33, 5, 103, 5 }, 1, 4), false, null);
					if (mEntryXFAResources != null)
						mEntryXFAResources.ElementFactory = null;
				}
				return mEntryXFAResources;
			}
			set
			{
				mEntryXFAResources = SetElement(Encoding.Unicode.GetString(new Byte[] { 2, 5, 4, 5, 114, 5, 91, 5, 96, 5, 33, 5, 103, 5 }, 1, 4), false, null, value);
			}
		}

		/// <inheritdoc/>
		public override void ClearCache()
		{
			// The base cache is cleared first, then every cached tree, so the next property read
			// reloads from the dictionary; any entry added to this class needs its field reset
			// here as well.
			base.ClearCache();
			mEntryDests = null;
			mEntryAP = null;
			mEntryJavaScript = null;
			mEntryPages = null;
			mEntryTemplates = null;
			mEntryIDS = null;
			mEntryURLS = null;
			mEntryEmbeddedFiles = null;
			mEntryAlternatePresentations = null;
			mEntryRenditions = null;
			mEntryXFAResources = null;
		}
	}
}
