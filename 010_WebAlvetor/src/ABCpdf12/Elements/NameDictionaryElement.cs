/*
 * Wraps a PDF dictionary atom and exposes its eleven optional name-tree entries as typed
 * properties. Each getter looks up its key through GetElement only while its protected field is
 * null, then caches the result there; each setter writes through SetElement and caches what it
 * returns. ClearCache nulls the base cache and all eleven fields, so later reads go back to the
 * underlying dictionary. Validate visits the entries in a fixed key order inside a Start/Finish
 * bracket. GetEntryVersion reports the PDF version that introduced each key.
 */
using System;
using System.Diagnostics;
using WebAlvetor.ABCpdf12.Atoms;
using WebAlvetor.ABCpdf12.Objects;

namespace WebAlvetor.ABCpdf12.Elements {
    /// <summary>
    /// Element subclass whose Atom must be a DictAtom, which Assign enforces. Each cached field
    /// stays null until its getter finds the matching entry or a setter assigns one.
    /// </summary>
    public class NameDictionaryElement : Element {

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<Element> mEntryDests;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<FormXObjectElement> mEntryAP;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<JavaScriptActionElement> mEntryJavaScript;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<PageObjectElement> mEntryPages;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<PageObjectElement> mEntryTemplates;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<WebCaptureContentSetElement> mEntryIDS;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<WebCaptureContentSetElement> mEntryURLS;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<FileSpecificationElement> mEntryEmbeddedFiles;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<SlideshowElement> mEntryAlternatePresentations;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<RenditionElement> mEntryRenditions;

        ///<summary>Backing store for cached value.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NameTreeNodeElement<StreamElement> mEntryXFAResources;

        /// <summary>
        /// Leaves the element unbound. The other constructors chain through it before binding to
        /// existing data or creating new data.
        /// </summary>
        public NameDictionaryElement() {
        }

        /// <summary>
        /// Binds to an existing atom within its host object. When Assign returns false, for example
        /// because the atom is not a dictionary, the constructor throws instead of returning an
        /// unbound element.
        /// </summary>
        public NameDictionaryElement(Atom atom, IndirectObject host)
            : this() {
            if (!Assign(atom, host)) {
                // The message is fixed and does not include the atom's actual type.
                throw new ArgumentException("Unable to assign atom to NameDictionary");
            }
        }

        /// <summary>
        /// Binds to an indirect object through the single-argument Assign overload, which this
        /// class does not override. A failure surfaces as ArgumentException.
        /// </summary>
        public NameDictionaryElement(IndirectObject obj)
            : this() {
            if (!Assign(obj)) {
                throw new ArgumentException("Unable to assign IndirectObject to NameDictionary");
            }
        }

        /// <summary>
        /// Creates a new dictionary in the same host as relation, so a null relation fails with
        /// NullReferenceException. Default, and any option other than Indirect or Direct, leaves
        /// Indirect at its current value.
        /// </summary>
        public NameDictionaryElement(Element relation, CreationOptions options = CreationOptions.Default)
            : this() {
            if (options == CreationOptions.Indirect)
                Indirect = true;
            if (options == CreationOptions.Direct)
                Indirect = false;
            // Indirect is set before Create runs, so the chosen mode is already in place when the
            // dictionary is created.
            Create(relation.Host);
        }

        public override bool Assign(Atom atom, IndirectObject host) {
            // The && short-circuits, so the DictAtom test runs only after the base assignment
            // succeeds. A stream or array atom yields false here, and the atom constructor turns
            // that into an exception.
            return base.Assign(atom, host) && Atom is DictAtom;
        }

        public override object Clone() {
            // Passes the current Indirect flag to the generic helper, so the copy keeps this
            // element's direct or indirect mode.
            return Element.Clone<NameDictionaryElement>(this, Indirect);
        }

        public override PDFVersion GetEntryVersion(string entry) {
            // The base class answer takes priority. The local table is consulted only when the
            // base returns PDFVersion.Unknown.
            var result = base.GetEntryVersion(entry);
            if (result != PDFVersion.Unknown) {
                return result;
            }
            // A name that is not listed falls through with result still Unknown. "Dests" maps to
            // PDF12, and "EmbeddedFiles" maps to PDF14.
            switch (entry) {
                case "Dests": result = PDFVersion.PDF12; break;
                case "AP": result = PDFVersion.PDF13; break;
                case "JavaScript": result = PDFVersion.PDF13; break;
                case "Pages": result = PDFVersion.PDF13; break;
                case "Templates": result = PDFVersion.PDF13; break;
                case "IDS": result = PDFVersion.PDF13; break;
                case "URLS": result = PDFVersion.PDF13; break;
                case "EmbeddedFiles": result = PDFVersion.PDF14; break;
                // The two values are combined with bitwise OR, so PDFVersion is treated as flags.
                // This entry carries both an introduction version and a deprecation marker.
                case "AlternatePresentations": result = PDFVersion.PDF14 | PDFVersion.PDF20Deprecated; break;
                case "Renditions": result = PDFVersion.PDF15; break;
                // This key maps to an extension level rather than a plain base version.
                case "XFAResources": result = PDFVersion.PDF17Extension3; break;
            }
            return result;
        }

        public override void Validate(Validation validation) {
            try {
                // When Start returns false, every entry check is skipped, but the finally block
                // still clears the context and calls Finish.
                if (validation.Start(this)) {
                    base.Validate(validation);
                    // The context stays set only for the duration of the entry walk. The finally
                    // block resets it to null even when an entry throws.
                    this.ValidationContext = validation;
                    // Each key's Start call comes before its property is read, so any problems
                    // found in that subtree are attributed to that key. Start is called for every
                    // key, even when the entry is absent and the property returns null.
                    validation.Start("Dests");
                    // Reading the property here also fills its cache, so validation leaves the
                    // fetched trees cached on this element.
                    var EntryDests = this.EntryDests;
                    if (EntryDests != null) {
                        // Only present entries are validated. A missing optional tree produces no
                        // report from this method.
                        EntryDests.Validate(validation);
                    }
                    validation.Start("AP");
                    var EntryAP = this.EntryAP;
                    if (EntryAP != null) {
                        EntryAP.Validate(validation);
                    }
                    validation.Start("JavaScript");
                    var EntryJavaScript = this.EntryJavaScript;
                    if (EntryJavaScript != null) {
                        EntryJavaScript.Validate(validation);
                    }
                    validation.Start("Pages");
                    var EntryPages = this.EntryPages;
                    if (EntryPages != null) {
                        EntryPages.Validate(validation);
                    }
                    validation.Start("Templates");
                    var EntryTemplates = this.EntryTemplates;
                    if (EntryTemplates != null) {
                        EntryTemplates.Validate(validation);
                    }
                    validation.Start("IDS");
                    var EntryIDS = this.EntryIDS;
                    if (EntryIDS != null) {
                        EntryIDS.Validate(validation);
                    }
                    validation.Start("URLS");
                    var EntryURLS = this.EntryURLS;
                    if (EntryURLS != null) {
                        EntryURLS.Validate(validation);
                    }
                    validation.Start("EmbeddedFiles");
                    var EntryEmbeddedFiles = this.EntryEmbeddedFiles;
                    if (EntryEmbeddedFiles != null) {
                        EntryEmbeddedFiles.Validate(validation);
                    }
                    validation.Start("AlternatePresentations");
                    var EntryAlternatePresentations = this.EntryAlternatePresentations;
                    if (EntryAlternatePresentations != null) {
                        EntryAlternatePresentations.Validate(validation);
                    }
                    validation.Start("Renditions");
                    var EntryRenditions = this.EntryRenditions;
                    if (EntryRenditions != null) {
                        EntryRenditions.Validate(validation);
                    }
                    validation.Start("XFAResources");
                    var EntryXFAResources = this.EntryXFAResources;
                    if (EntryXFAResources != null) {
                        EntryXFAResources.Validate(validation);
                    }
                }
            }
            catch (Exception e) {
                // An exception from the base validation or from any entry is reported against this
                // element instead of propagating. Entries later in the order than the failing one
                // are not checked in that pass.
                validation.ReportException(this, e);
            }
            finally {
                this.ValidationContext = null;
                // Finish runs on every path, whether Start returned false, the walk completed, or
                // an exception was reported, so each Start(this) is paired with a Finish.
                validation.Finish(this);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping name strings to destinations.
        /// </summary>
        public NameTreeNodeElement<Element> EntryDests {
            // The lookup runs only while the cache is null. An absent entry therefore triggers a
            // fresh GetElement call on every access until the entry appears.
            get {
                if (mEntryDests == null) {
                    mEntryDests = GetElement<NameTreeNodeElement<Element>>("Dests", false, null);
                    if (mEntryDests != null) {
                        // Dests is the only entry whose tree receives a non-null factory. Its
                        // value type is the general Element, so NamedDestinationFactory is
                        // assigned to build its values; every other getter sets its factory to
                        // null.
                        mEntryDests.ElementFactory = ElementFactories.NamedDestinationFactory;
                    }
                }
                return mEntryDests;
            }
            set {
                // Caches whatever SetElement returns rather than value itself, so the field
                // reflects the dictionary's state after the write.
                mEntryDests = SetElement<NameTreeNodeElement<Element>>("Dests", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping name strings to annotation appearance streams.
        /// </summary>
        public NameTreeNodeElement<FormXObjectElement> EntryAP {
            get {
                if (mEntryAP == null) {
                    // Follows the same cached lookup pattern as Dests, reading the "AP" key with
                    // FormXObjectElement values.
                    mEntryAP = GetElement<NameTreeNodeElement<FormXObjectElement>>("AP", false, null);
                    if (mEntryAP != null) {
                        // The factory is set to null on the fetched tree, unlike Dests, which gets
                        // a specific factory.
                        mEntryAP.ElementFactory = null;
                    }
                }
                return mEntryAP;
            }
            set {
                mEntryAP = SetElement<NameTreeNodeElement<FormXObjectElement>>("AP", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping name strings to document-level JavaScript actions.
        /// </summary>
        public NameTreeNodeElement<JavaScriptActionElement> EntryJavaScript {
            get {
                if (mEntryJavaScript == null) {
                    // The values are JavaScriptActionElement, so callers receive action elements
                    // rather than raw script strings.
                    mEntryJavaScript = GetElement<NameTreeNodeElement<JavaScriptActionElement>>("JavaScript", false, null);
                    if (mEntryJavaScript != null) {
                        mEntryJavaScript.ElementFactory = null;
                    }
                }
                return mEntryJavaScript;
            }
            set {
                mEntryJavaScript = SetElement<NameTreeNodeElement<JavaScriptActionElement>>("JavaScript", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping name strings to visible pages for use in interactive forms.
        /// </summary>
        public NameTreeNodeElement<PageObjectElement> EntryPages {
            get {
                if (mEntryPages == null) {
                    // Pages and Templates share the PageObjectElement value type, but each reads
                    // its own key and has its own cache field.
                    mEntryPages = GetElement<NameTreeNodeElement<PageObjectElement>>("Pages", false, null);
                    if (mEntryPages != null) {
                        mEntryPages.ElementFactory = null;
                    }
                }
                return mEntryPages;
            }
            set {
                mEntryPages = SetElement<NameTreeNodeElement<PageObjectElement>>("Pages", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping name strings to invisible pages for use in interactive forms.
        /// </summary>
        public NameTreeNodeElement<PageObjectElement> EntryTemplates {
            get {
                if (mEntryTemplates == null) {
                    // Uses the "Templates" key; the only difference from EntryPages is the key and
                    // its cache field.
                    mEntryTemplates = GetElement<NameTreeNodeElement<PageObjectElement>>("Templates", false, null);
                    if (mEntryTemplates != null) {
                        mEntryTemplates.ElementFactory = null;
                    }
                }
                return mEntryTemplates;
            }
            set {
                mEntryTemplates = SetElement<NameTreeNodeElement<PageObjectElement>>("Templates", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping digital identifiers to 
        /// {@link //POD/PDFWebContentSet Web Capture content sets}.
        /// </summary>
        public NameTreeNodeElement<WebCaptureContentSetElement> EntryIDS {
            get {
                if (mEntryIDS == null) {
                    // IDS and URLS both hold WebCaptureContentSetElement values and differ only in
                    // the dictionary key they read.
                    mEntryIDS = GetElement<NameTreeNodeElement<WebCaptureContentSetElement>>("IDS", false, null);
                    if (mEntryIDS != null) {
                        mEntryIDS.ElementFactory = null;
                    }
                }
                return mEntryIDS;
            }
            set {
                mEntryIDS = SetElement<NameTreeNodeElement<WebCaptureContentSetElement>>("IDS", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping uniform resource locators (URLs) to {@link //POD/PDFWebContentSet Web Capture 
        /// content sets}.
        /// </summary>
        public NameTreeNodeElement<WebCaptureContentSetElement> EntryURLS {
            get {
                if (mEntryURLS == null) {
                    // Reads the "URLS" key with its own cache field, separate from the IDS tree.
                    mEntryURLS = GetElement<NameTreeNodeElement<WebCaptureContentSetElement>>("URLS", false, null);
                    if (mEntryURLS != null) {
                        mEntryURLS.ElementFactory = null;
                    }
                }
                return mEntryURLS;
            }
            set {
                mEntryURLS = SetElement<NameTreeNodeElement<WebCaptureContentSetElement>>("URLS", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping name strings to document-level embedded files. 
        /// </summary>
        public NameTreeNodeElement<FileSpecificationElement> EntryEmbeddedFiles {
            get {
                if (mEntryEmbeddedFiles == null) {
                    // Reads the "EmbeddedFiles" key, which GetEntryVersion maps to PDF14.
                    mEntryEmbeddedFiles = GetElement<NameTreeNodeElement<FileSpecificationElement>>("EmbeddedFiles", false, null);
                    if (mEntryEmbeddedFiles != null) {
                        mEntryEmbeddedFiles.ElementFactory = null;
                    }
                }
                return mEntryEmbeddedFiles;
            }
            set {
                mEntryEmbeddedFiles = SetElement<NameTreeNodeElement<FileSpecificationElement>>("EmbeddedFiles", false, null, value);
            }
        }

        /// <summary>
        /// Optional (Deprecated in PDF 2.0) A name tree mapping name strings to 
        /// {@link //POD/PDFSlideshow Slideshow}s.
        /// Alternate Presentations are rendered optionally instead of the original presentation.
        /// </summary>
        public NameTreeNodeElement<SlideshowElement> EntryAlternatePresentations {
            get {
                if (mEntryAlternatePresentations == null) {
                    // Still readable and writable even though GetEntryVersion flags this key as
                    // deprecated. Nothing here blocks its use.
                    mEntryAlternatePresentations = GetElement<NameTreeNodeElement<SlideshowElement>>("AlternatePresentations", false, null);
                    if (mEntryAlternatePresentations != null) {
                        mEntryAlternatePresentations.ElementFactory = null;
                    }
                }
                return mEntryAlternatePresentations;
            }
            set {
                mEntryAlternatePresentations = SetElement<NameTreeNodeElement<SlideshowElement>>("AlternatePresentations", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping name strings to {@link //POD/PDFRendition Renditions}.
        /// </summary>
        public NameTreeNodeElement<RenditionElement> EntryRenditions {
            get {
                if (mEntryRenditions == null) {
                    // Reads the "Renditions" key, which GetEntryVersion maps to PDF15.
                    mEntryRenditions = GetElement<NameTreeNodeElement<RenditionElement>>("Renditions", false, null);
                    if (mEntryRenditions != null) {
                        mEntryRenditions.ElementFactory = null;
                    }
                }
                return mEntryRenditions;
            }
            set {
                mEntryRenditions = SetElement<NameTreeNodeElement<RenditionElement>>("Renditions", false, null, value);
            }
        }

        /// <summary>
        /// Optional. A name tree mapping name strings to {@link //POD/PDFStream XFA streams}.
        /// </summary>
        public NameTreeNodeElement<StreamElement> EntryXFAResources {
            get {
                if (mEntryXFAResources == null) {
                    // Reads the "XFAResources" key, whose version entry is the extension level
                    // rather than a base version.
                    mEntryXFAResources = GetElement<NameTreeNodeElement<StreamElement>>("XFAResources", false, null);
                    if (mEntryXFAResources != null) {
                        mEntryXFAResources.ElementFactory = null;
                    }
                }
                return mEntryXFAResources;
            }
            set {
                mEntryXFAResources = SetElement<NameTreeNodeElement<StreamElement>>("XFAResources", false, null, value);
            }
        }

        /// <summary>
        /// Discard any cache, allowing the source entries to take priority.
        /// </summary>
        public override void ClearCache() {
            // The base cache is cleared first, then every one of the eleven fields is reset. After
            // this, each getter performs a fresh GetElement lookup on its next access.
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
