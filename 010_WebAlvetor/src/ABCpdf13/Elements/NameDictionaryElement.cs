/*
 * Wraps a dictionary atom as an element whose entries are each exposed as a typed name tree node.
 * Each property getter fetches its entry on first access through GetElement, keyed by a coded key
 * text, and caches the node in its protected field. Each setter writes through SetElement and
 * caches what that call returns. Validate visits the same eleven entries in the order the
 * properties are declared. GetEntryVersion returns a PDF version for each of those keys, and
 * ClearCache drops every cached node so the next read goes back to the dictionary.
 */
using System;
using WebAlvetor.ABCpdf13.Atoms;
using WebAlvetor.ABCpdf13.Objects;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf13.Elements {
	/// <summary>
	/// Values inside each node are typed by its generic argument; only EntryDests supplies an
	/// element factory, and every other node has its factory cleared to null.
	/// </summary>
	public class NameDictionaryElement : Element {
		#region Constructor/Destructor/Clone

		/// <summary>
		/// Each field caches one property's node. Null means either not yet read or absent, so a
		/// missing entry is looked up again on every get instead of being remembered as missing.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<Element> mEntryDests;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<FormXObjectElement> mEntryAP;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<JavaScriptActionElement> mEntryJavaScript;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<PageObjectElement> mEntryPages;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<PageObjectElement> mEntryTemplates;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<WebCaptureContentSetElement> mEntryIDS;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<WebCaptureContentSetElement> mEntryURLS;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<FileSpecificationElement> mEntryEmbeddedFiles;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<SlideshowElement> mEntryAlternatePresentations;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<RenditionElement> mEntryRenditions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected NameTreeNodeElement<StreamElement> mEntryXFAResources;
		public NameDictionaryElement() {}

		/// <summary>
		/// Wraps an existing atom. Throws ArgumentException when Assign returns false, which the
		/// override below does whenever the assigned atom is not a DictAtom.
		/// </summary>
		public NameDictionaryElement(Atom atom, IndirectObject host) : this() { if(!Assign(atom, host)) throw new ArgumentException(AbcException.GetAbcText(1460745371)); }

		/// <summary>
		/// Wraps an indirect object and throws ArgumentException when Assign returns false.
		/// </summary>
		public NameDictionaryElement(IndirectObject obj) : this() { if(!Assign(obj)) throw new ArgumentException(AbcException.GetAbcText(1460743007)); }

		/// <summary>
		/// Creates a new dictionary in the same host as relation. Indirect is changed only for the
		/// Indirect and Direct options; Default leaves it as this() set it before Create runs. A
		/// null relation fails at relation.Host.
		/// </summary>
		public NameDictionaryElement(Element relation, CreationOptions options = CreationOptions.Default) : this()
		{
			if(options == CreationOptions.Indirect)
				Indirect = true;
			if(options == CreationOptions.Direct)
				Indirect = false;
			Create(relation.Host);
		}

		/// <summary>
		/// base.Assign runs first; the DictAtom test then reads Atom, so it checks what the base
		/// stored and rejects any non-dictionary atom.
		/// </summary>
		public override bool Assign(Atom atom, IndirectObject host) { return base.Assign(atom, host) && Atom is DictAtom; }

		/// <summary>
		/// Clones through the generic helper, passing the current Indirect flag along with this
		/// instance.
		/// </summary>
		public override object Clone() { return Clone<NameDictionaryElement>(this, Indirect); }
		#endregion

		#region Public Methods
		/// <summary>
		/// A non-default result from the base class wins outright. Otherwise the key is filtered by
		/// length and, where two keys share a length, by first character, so at most one string
		/// compare runs. For example, a 10-character key starting with 'R' is compared only with
		/// the key EntryRenditions uses and yields PDF15. A null key or one that matches nothing
		/// returns the default value.
		/// </summary>
		public override PDFVersion GetEntryVersion(string entry) {
			PDFVersion ret = base.GetEntryVersion(entry);
			if(ret != default(PDFVersion)) return ret;
			if(entry != null)
				switch(entry.Length) {
					case 2:
						if(entry == AbcException.GetAbcText(1460761830)) return PDFVersion.PDF13;
						break;
					case 3:
						if(entry == AbcException.GetAbcText(1460790378)) return PDFVersion.PDF13;
						break;
					case 4:
						if(entry == AbcException.GetAbcText(1460790368)) return PDFVersion.PDF13;
						break;
					case 5:
						switch(entry[0]) {
							// Five-character keys split on the first letter: the EntryDests key
							// gives PDF12, and the EntryPages key gives PDF13.
							case 'D': if(entry == AbcException.GetAbcText(1460743181)) return PDFVersion.PDF12; break;
							case 'P': if(entry == AbcException.GetAbcText(1460743591)) return PDFVersion.PDF13; break;
						}
						break;
					case 9:
						if(entry == AbcException.GetAbcText(1460791467)) return PDFVersion.PDF13;
						break;
					case 10:
						switch(entry[0]) {
							case 'J': if(entry == AbcException.GetAbcText(1460742751)) return PDFVersion.PDF13; break;
							case 'R': if(entry == AbcException.GetAbcText(1460790395)) return PDFVersion.PDF15; break;
						}
						break;
					case 12:
						// The EntryXFAResources key is the only one reported as PDF17Extension3.
						if(entry == AbcException.GetAbcText(1460790328)) return PDFVersion.PDF17Extension3;
						break;
					case 13:
						if(entry == AbcException.GetAbcText(1460763227)) return PDFVersion.PDF14;
						break;
					case 22:
						// The EntryAlternatePresentations key reports two flags combined: PDF14
						// together with PDF20Deprecated.
						if(entry == AbcException.GetAbcText(1460790357)) return PDFVersion.PDF14 | PDFVersion.PDF20Deprecated;
						break;
					default: break;
				}
			return ret;
		}

		/// <summary>
		/// Returns early when validation.Start(this) declines; the finally block still clears
		/// ValidationContext and calls Finish. ValidationContext is set only while the children are
		/// checked.
		/// </summary>
		public override void Validate(Validation validation) {
			try {
				if(!validation.Start(this)) return;
				base.Validate(validation);
				ValidationContext = validation;
				// Each key is announced with Start before its property is read, even when the
				// entry is absent and its Validate call is skipped.
				validation.Start(AbcException.GetAbcText(1460743181));
				NameTreeNodeElement<Element> dests = EntryDests;
				if(dests != null) dests.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460761830));
				NameTreeNodeElement<FormXObjectElement> ap = EntryAP;
				if(ap != null) ap.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460742751));
				NameTreeNodeElement<JavaScriptActionElement> javascript = EntryJavaScript;
				if(javascript != null) javascript.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460743591));
				NameTreeNodeElement<PageObjectElement> pages = EntryPages;
				if(pages != null) pages.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460791467));
				NameTreeNodeElement<PageObjectElement> templates = EntryTemplates;
				if(templates != null) templates.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460790378));
				NameTreeNodeElement<WebCaptureContentSetElement> ids = EntryIDS;
				if(ids != null) ids.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460790368));
				NameTreeNodeElement<WebCaptureContentSetElement> urls = EntryURLS;
				if(urls != null) urls.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460763227));
				NameTreeNodeElement<FileSpecificationElement> embeddedfiles = EntryEmbeddedFiles;
				if(embeddedfiles != null) embeddedfiles.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460790357));
				NameTreeNodeElement<SlideshowElement> alternatepresentations = EntryAlternatePresentations;
				if(alternatepresentations != null) alternatepresentations.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460790395));
				NameTreeNodeElement<RenditionElement> renditions = EntryRenditions;
				if(renditions != null) renditions.Validate(validation);
				validation.Start(AbcException.GetAbcText(1460790328));
				NameTreeNodeElement<StreamElement> xfaresources = EntryXFAResources;
				if(xfaresources != null) xfaresources.Validate(validation);
			} catch(Exception exception) {
				validation.ReportException(this, exception);
			} finally {
				ValidationContext = null;
				validation.Finish(this);
			}
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Reads the entry lazily. When it is present, the node gets NamedDestinationFactory to
		/// build its values.
		/// </summary>
		public NameTreeNodeElement<Element> EntryDests {
			get {
				if(mEntryDests == null)
					if((mEntryDests = GetElement<NameTreeNodeElement<Element>>(AbcException.GetAbcText(1460743181), false, null)) != null)
						mEntryDests.ElementFactory = ElementFactories.NamedDestinationFactory;
				return mEntryDests;
			}
			// Caches whatever SetElement returns rather than the value passed in.
			set { mEntryDests = SetElement(AbcException.GetAbcText(1460743181), false, null, value); }
		}

		/// <summary>
		/// Same lazy read as EntryDests, except the fetched node's ElementFactory is set to null;
		/// the remaining properties below follow this same pattern.
		/// </summary>
		public NameTreeNodeElement<FormXObjectElement> EntryAP {
			get {
				if(mEntryAP == null)
					if((mEntryAP = GetElement<NameTreeNodeElement<FormXObjectElement>>(AbcException.GetAbcText(1460761830), false, null)) != null)
						mEntryAP.ElementFactory = null;
				return mEntryAP;
			}
			set { mEntryAP = SetElement(AbcException.GetAbcText(1460761830), false, null, value); }
		}

		public NameTreeNodeElement<JavaScriptActionElement> EntryJavaScript {
			get {
				if(mEntryJavaScript == null)
					if((mEntryJavaScript = GetElement<NameTreeNodeElement<JavaScriptActionElement>>(AbcException.GetAbcText(1460742751), false, null)) != null)
						mEntryJavaScript.ElementFactory = null;
				return mEntryJavaScript;
			}
			set { mEntryJavaScript = SetElement(AbcException.GetAbcText(1460742751), false, null, value); }
		}

		public NameTreeNodeElement<PageObjectElement> EntryPages {
			get {
				if(mEntryPages == null)
					if((mEntryPages = GetElement<NameTreeNodeElement<PageObjectElement>>(AbcException.GetAbcText(1460743591), false, null)) != null)
						mEntryPages.ElementFactory = null;
				return mEntryPages;
			}
			set { mEntryPages = SetElement(AbcException.GetAbcText(1460743591), false, null, value); }
		}

		public NameTreeNodeElement<PageObjectElement> EntryTemplates {
			get {
				if(mEntryTemplates == null)
					if((mEntryTemplates = GetElement<NameTreeNodeElement<PageObjectElement>>(AbcException.GetAbcText(1460791467), false, null)) != null)
						mEntryTemplates.ElementFactory = null;
				return mEntryTemplates;
			}
			set { mEntryTemplates = SetElement(AbcException.GetAbcText(1460791467), false, null, value); }
		}

		public NameTreeNodeElement<WebCaptureContentSetElement> EntryIDS {
			get {
				if(mEntryIDS == null)
					if((mEntryIDS = GetElement<NameTreeNodeElement<WebCaptureContentSetElement>>(AbcException.GetAbcText(1460790378), false, null)) != null)
						mEntryIDS.ElementFactory = null;
				return mEntryIDS;
			}
			set { mEntryIDS = SetElement(AbcException.GetAbcText(1460790378), false, null, value); }
		}

		public NameTreeNodeElement<WebCaptureContentSetElement> EntryURLS {
			get {
				if(mEntryURLS == null)
					if((mEntryURLS = GetElement<NameTreeNodeElement<WebCaptureContentSetElement>>(AbcException.GetAbcText(1460790368), false, null)) != null)
						mEntryURLS.ElementFactory = null;
				return mEntryURLS;
			}
			set { mEntryURLS = SetElement(AbcException.GetAbcText(1460790368), false, null, value); }
		}

		public NameTreeNodeElement<FileSpecificationElement> EntryEmbeddedFiles {
			get {
				if(mEntryEmbeddedFiles == null)
					if((mEntryEmbeddedFiles = GetElement<NameTreeNodeElement<FileSpecificationElement>>(AbcException.GetAbcText(1460763227), false, null)) != null)
						mEntryEmbeddedFiles.ElementFactory = null;
				return mEntryEmbeddedFiles;
			}
			set { mEntryEmbeddedFiles = SetElement(AbcException.GetAbcText(1460763227), false, null, value); }
		}

		public NameTreeNodeElement<SlideshowElement> EntryAlternatePresentations {
			get {
				if(mEntryAlternatePresentations == null)
					if((mEntryAlternatePresentations = GetElement<NameTreeNodeElement<SlideshowElement>>(AbcException.GetAbcText(1460790357), false, null)) != null)
						mEntryAlternatePresentations.ElementFactory = null;
				return mEntryAlternatePresentations;
			}
			set { mEntryAlternatePresentations = SetElement(AbcException.GetAbcText(1460790357), false, null, value); }
		}

		public NameTreeNodeElement<RenditionElement> EntryRenditions {
			get {
				if(mEntryRenditions == null)
					if((mEntryRenditions = GetElement<NameTreeNodeElement<RenditionElement>>(AbcException.GetAbcText(1460790395), false, null)) != null)
						mEntryRenditions.ElementFactory = null;
				return mEntryRenditions;
			}
			set { mEntryRenditions = SetElement(AbcException.GetAbcText(1460790395), false, null, value); }
		}

		public NameTreeNodeElement<StreamElement> EntryXFAResources {
			get {
				if(mEntryXFAResources == null)
					if((mEntryXFAResources = GetElement<NameTreeNodeElement<StreamElement>>(AbcException.GetAbcText(1460790328), false, null)) != null)
						mEntryXFAResources.ElementFactory = null;
				return mEntryXFAResources;
			}
			set { mEntryXFAResources = SetElement(AbcException.GetAbcText(1460790328), false, null, value); }
		}

		#endregion

		/// <summary>
		/// Calls the base first and then forgets every cached node. After this, each getter rereads
		/// its entry from the dictionary and, for EntryDests, reattaches its factory.
		/// </summary>
		public override void ClearCache() {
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
