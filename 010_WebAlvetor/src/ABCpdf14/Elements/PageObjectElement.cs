/*
 * Represents one page dictionary of a PDF document and gives typed access to its entries. Child
 * dictionaries, arrays and rectangles are wrapped in element objects on first read and kept in
 * protected fields until ClearCache drops them, while names, strings and numbers are read from the
 * dictionary on every access. Validate walks the entries in a fixed order, reporting wrong or
 * missing values to the Validation object and recursing into child elements. Resources and
 * MediaBox may be supplied by an ancestor page tree node, so their presence check climbs the
 * Parent chain. GetRequiredEntries and GetEntryVersion supply key-level metadata to the shared
 * Element machinery.
 */
using WebAlvetor.ABCpdf14.Atoms;
using WebAlvetor.ABCpdf14.Objects;
using WebAlvetor.ABCpdf14.Tables;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf14.Elements {
  /// <summary>
  /// A PDF page object.
  /// </summary>
  public partial class PageObjectElement : Element {
    // --- construction ---

    /// <summary>
    /// Class constructor.
    /// </summary>
    public PageObjectElement() {
      // Every constructor chains here first, so a page starts out as an indirect object; only the
      // relation constructor can switch this to direct through its options.
      Indirect = true;
    }
    
    /// <summary>
    /// Class constructor for a base atom and its host document.
    /// </summary>
    /// <param name="atom">Base atom.</param>
    /// <param name="host">Host document.</param>
    public PageObjectElement(Atom atom, IndirectObject host) : this() {
      // Assign returns false when the base class rejects the atom or when the atom is not a
      // dictionary, and the constructor turns that failure into an ArgumentException instead of
      // returning a half-defined element.
      if (!Assign(atom, host)) throw new ArgumentException();
    }

    /// <summary>
    /// Class constructor for an indirect object.
    /// </summary>
    /// <param name="obj">Indirect object.</param>
    public PageObjectElement(IndirectObject obj) : this() {
      // Same guard as the atom constructor: a false result from Assign aborts construction with an
      // ArgumentException.
      if (!Assign(obj)) throw new ArgumentException();
    }

    /// <summary>
    /// Class constructor for a related element.
    /// </summary>
    /// <param name="relation">A related PDF element.</param>
    /// <param name="options">Creation options.</param>
    public PageObjectElement(Element relation, CreationOptions options = CreationOptions.Default) : this() {
      // Default matches neither test, so Indirect keeps the true set by the chained constructor;
      // only the explicit Indirect or Direct options change it before Create builds the
      // dictionary.
      if (options == CreationOptions.Indirect) Indirect = true;
      if (options == CreationOptions.Direct) Indirect = false;
      // The new page is created in the same host document as the related element, not attached to
      // the relation itself.
      Create(relation.Host);
    }

    /// <summary>
    /// Defines an element by assigning a base atom the element must represent.
    /// </summary>
    /// <param name="atom">Base atom.</param>
    /// <param name="host">Host document.</param>
    /// <returns>True if successful, false otherwise.</returns>
    public override bool Assign(Atom atom, IndirectObject host) {
      // Both conditions must hold: the base assignment runs first, and the atom it stored must be
      // a DictAtom, because every entry accessor below reads keys from a dictionary.
      return base.Assign(atom, host) && Atom is DictAtom;
    }

    /// <summary>
    /// Returns a copy of the element.
    /// </summary>
    /// <returns>Copied element.</returns>
    public override object Clone() {
      // Passing the current Indirect flag makes the copy keep the same direct or indirect form as
      // this page.
      return Clone<PageObjectElement>(this, Indirect);
    }
    
    /// <summary>
    /// The base list is filled first and the page keys are appended after it; entries already in
    /// the list are not removed, so a key named by both ends up twice.
    /// </summary>
    internal override void GetRequiredEntries(List<string> entries)
    {
      base.GetRequiredEntries(entries);
      entries.AddRange(new[] {"Type","Parent","LastModified","Resources","MediaBox","StructParents","TemplateInstantiated","DPart"});
    }

    /// <summary>
    /// A version known to the base class takes priority over this table. For example, if the base
    /// returns None for "UserUnit", the switch yields PDF16; a key not listed here, such as "Foo",
    /// falls through and returns the base result, which is None at that point.
    /// </summary>
    public override PDFVersion GetEntryVersion(string entry) {
      PDFVersion result = base.GetEntryVersion(entry);
      if (result != PDFVersion.None) return result;
      switch (entry) {
        case "Tabs": return PDFVersion.PDF15;
        case "LastModified": return PDFVersion.PDF13;
        case "BleedBox": return PDFVersion.PDF13;
        case "TemplateInstantiated": return PDFVersion.PDF15;
        case "Group": return PDFVersion.PDF14;
        case "ID": return PDFVersion.PDF13;
        case "AA": return PDFVersion.PDF12;
        case "Trans": return PDFVersion.PDF11;
        case "ArtBox": return PDFVersion.PDF13;
        case "BoxColorInfo": return PDFVersion.PDF14;
        case "StructParents": return PDFVersion.PDF13;
        case "Thumb": return PDFVersion.PDF10;
        case "PieceInfo": return PDFVersion.PDF13;
        case "OutputIntents": return PDFVersion.PDF20;
        case "PZ": return PDFVersion.PDF13;
        case "DPart": return PDFVersion.PDF20;
        case "UserUnit": return PDFVersion.PDF16;
        case "AF": return PDFVersion.PDF20;
        case "TrimBox": return PDFVersion.PDF13;
        case "PresSteps": return PDFVersion.PDF15;
        case "B": return PDFVersion.PDF11;
        case "Annots": return PDFVersion.PDF10;
        case "Rotate": return PDFVersion.PDF10;
        case "Resources": return PDFVersion.PDF10;
        case "Type": return PDFVersion.PDF10;
        case "Contents": return PDFVersion.PDF10;
        case "SeparationInfo": return PDFVersion.PDF13;
        case "MediaBox": return PDFVersion.PDF10;
        case "Parent": return PDFVersion.PDF10;
        case "VP": return PDFVersion.PDF16;
        case "Dur": return PDFVersion.PDF11;
        case "CropBox": return PDFVersion.PDF10;
        case "Metadata": return PDFVersion.PDF14;
      }
      return result;
    }

    /// <summary>
    /// Validates the element.
    /// </summary>
    /// <param name="validation">Validation data.</param>
    public override void Validate(Validation validation) {
      try {
        // When Start declines this element the method returns at once, but the finally block below
        // still clears ValidationContext and calls Finish, so every Start(this) is matched by a
        // Finish(this).
        if (!validation.Start(this)) return;
        base.Validate(validation);
        // ValidationContext is set only after the base validation, so the base checks run without
        // it; it stays set for the rest of the entries and is cleared in the finally block.
        ValidationContext = validation;
        validation.Start("Type");
        {
          string entry = EntryType;
          // An absent Type is reported only as missing; the value test below excludes null so the
          // same gap is not also reported as an incorrect value.
          if (entry == null) validation.ReportMissingRequiredEntry();
          // Only the names Page and UserPage are accepted; any other name, for example Pages, is
          // reported with its value.
          if (entry != "Page" && entry != "UserPage" && entry != null) validation.ReportIncorrectEntryValue(entry);
        }
        validation.Start("Parent");
        PageTreeNodeElement entryParent = EntryParent;
        // Parent is required for a page, so a null result is reported as missing rather than
        // skipped like the optional entries further down.
        if (entryParent == null) validation.ReportMissingRequiredEntry();
        if (entryParent != null) {
          // Parent must be an indirect reference; a parent element with no Ref is reported as not
          // indirect and is still validated after that.
          if (entryParent.Ref == null && ValidationContext != null) ValidationContext.ReportNotIndirectObject();
          entryParent.Validate(validation);
        }
        validation.Start("LastModified");
        {
          string entry = EntryLastModified;
        }
        validation.Start("Resources");
        validation.Start("Resources");
        {
          // Resources may be written on the page or inherited from an ancestor page tree node, so
          // a missing local value triggers a search up the Parent chain.
          ResourceElement entry = EntryResources;
          // explicit or inherited assignment
          if (entry == null) {
            PageTreeNodeElement parent = entryParent;
            // The set records each visited node's object ID; meeting an ID a second time means the
            // Parent links form a loop, and the search stops instead of running forever.
            HashSet<Int32> parents = new HashSet<Int32>();
            // The walk also ends at a node with no indirect object, because without an object
            // there is no ID to check for loops.
            while (parent != null && parent.Object != null) {
              Int32 id = parent.Object.ID;
              if (parents.Contains(id)) break;
              parents.Add(id);
              // The first ancestor that has Resources ends the search. For example, page without
              // Resources, parent without, grandparent with: IDs of parent and grandparent are
              // recorded and the loop stops at the grandparent.
              entry = parent.EntryResources;
              if (entry != null) break;
              parent = parent.EntryParent;
            }
            // Missing is reported only when neither the page nor any reachable ancestor has
            // Resources; a loop in the chain also ends here with nothing found.
            if (entry == null) validation.ReportMissingRequiredEntry();
            // An inherited value only satisfies the presence rule; clearing the local means the
            // ancestor's Resources is not validated from this page, and only a value written on
            // the page itself reaches the Validate call below.
            entry = null;
          }
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("MediaBox");
        validation.Start("MediaBox");
        {
          // MediaBox follows the same inheritance rule as Resources: a value on the page is
          // validated here, otherwise the Parent chain is searched for presence only.
          RectangleElement entry = EntryMediaBox;
          // explicit or inherited assignment
          if (entry == null) {
            PageTreeNodeElement parent = entryParent;
            // Object IDs seen on the way up; a repeated ID breaks out of the loop so a cyclic
            // Parent chain cannot hang validation.
            HashSet<Int32> parents = new HashSet<Int32>();
            while (parent != null && parent.Object != null) {
              Int32 id = parent.Object.ID;
              if (parents.Contains(id)) break;
              parents.Add(id);
              entry = parent.EntryMediaBox;
              if (entry != null) break;
              parent = parent.EntryParent;
            }
            // Reported as missing when no rectangle is found on the page or on any ancestor
            // reached before a loop or a node without an object.
            if (entry == null) validation.ReportMissingRequiredEntry();
            // As with Resources, a rectangle found on an ancestor is not validated here; only a
            // MediaBox stored on the page itself is.
            entry = null;
          }
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("CropBox");
        {
          // The remaining boxes are optional and are not looked up on ancestors; each is validated
          // only when the page itself holds it.
          RectangleElement entry = EntryCropBox;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("BleedBox");
        {
          RectangleElement entry = EntryBleedBox;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("TrimBox");
        {
          RectangleElement entry = EntryTrimBox;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("ArtBox");
        {
          RectangleElement entry = EntryArtBox;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("BoxColorInfo");
        {
          BoxColorInformationElement entry = EntryBoxColorInfo;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("Contents");
        {
          // Reading the property first matters: the getter fills mEntryContents, which the try
          // block below relies on being non-null.
          ArrayElement<StreamElement> entry = EntryContents;
          if (entry != null) {
            // The count is taken once before the loop, so the loop runs over the items present
            // when validation of this entry began.
            Int32 mi31 = entry.Count;
            try {
              // The array is given this page's validation context only while its items are
              // checked; the finally block clears it even when an item throws.
              mEntryContents.ValidationContext = ValidationContext;
              for (Int32 i31 = 0; i31 < mi31; i31++) {
                StreamElement mentry31 = entry[i31];
                // Null slots in the array are skipped rather than reported.
                if (mentry31 != null) mentry31.Validate(validation);
              }
            }
            finally {
              mEntryContents.ValidationContext = null;
            }
          }
        }
        validation.Start("Rotate");
        {
          Int32? entry = EntryRotate;
        }
        validation.Start("Group");
        {
          GroupAttributesElement entry = EntryGroup;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("Thumb");
        {
          ImageXObjectElement entry = EntryThumb;
          if (entry != null) {
            // A thumbnail must be referenced indirectly; a direct one is reported, then validated
            // anyway.
            if (entry.Ref == null && ValidationContext != null) ValidationContext.ReportNotIndirectObject();
            entry.Validate(validation);
          }
        }
        validation.Start("B");
        {
          // Article beads are checked item by item with the same pattern as Contents: the array's
          // context is set for the loop and always cleared afterwards.
          ArrayElement<BeadElement> entry = EntryB;
          if (entry != null) {
            Int32 mi48 = entry.Count;
            try {
              mEntryB.ValidationContext = ValidationContext;
              for (Int32 i48 = 0; i48 < mi48; i48++) {
                BeadElement mentry48 = entry[i48];
                if (mentry48 != null) mentry48.Validate(validation);
              }
            }
            finally {
              mEntryB.ValidationContext = null;
            }
          }
        }
        validation.Start("Dur");
        {
          double? entry = EntryDur;
        }
        validation.Start("Trans");
        {
          TransitionElement entry = EntryTrans;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("Annots");
        {
          // Annotation items are validated one at a time with the array's context set only for the
          // duration of the loop; null items are skipped.
          ArrayElement<AnnotationElement> entry = EntryAnnots;
          if (entry != null) {
            Int32 mi56 = entry.Count;
            try {
              mEntryAnnots.ValidationContext = ValidationContext;
              for (Int32 i56 = 0; i56 < mi56; i56++) {
                AnnotationElement mentry56 = entry[i56];
                if (mentry56 != null) mentry56.Validate(validation);
              }
            }
            finally {
              mEntryAnnots.ValidationContext = null;
            }
          }
        }
        validation.Start("AA");
        {
          PageObjectAdditionalActionsElement entry = EntryAA;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("Metadata");
        {
          MetadataStreamElement entry = EntryMetadata;
          if (entry != null) {
            // A metadata stream without a Ref is reported as not indirect and still validated.
            if (entry.Ref == null && ValidationContext != null) ValidationContext.ReportNotIndirectObject();
            entry.Validate(validation);
          }
        }
        validation.Start("PieceInfo");
        {
          DictElement<PagePieceDataElement> entry = EntryPieceInfo;
          if (entry != null) {
            // Each named piece of private data is validated on its own; the keys themselves are
            // not checked, and null values are skipped.
            foreach (KeyValuePair<string, PagePieceDataElement> kv in entry) {
              if (kv.Value != null) kv.Value.Validate(validation);
            }
          }
        }
        validation.Start("StructParents");
        {
          Int32? entry = EntryStructParents;
        }
        validation.Start("ID");
        {
          string entry = EntryID;
        }
        validation.Start("PZ");
        {
          double? entry = EntryPZ;
        }
        validation.Start("SeparationInfo");
        {
          SeparationElement entry = EntrySeparationInfo;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("Tabs");
        {
          string entry = EntryTabs;
          // Only the single-letter names R, C, A, W and S are accepted; an absent Tabs entry
          // passes, and any other name is reported with its value.
          if (entry != "R" && entry != "C" && entry != "A" && entry != "W" && entry != "S" && entry != null) validation.ReportIncorrectEntryValue(entry);
        }
        validation.Start("TemplateInstantiated");
        {
          string entry = EntryTemplateInstantiated;
        }
        validation.Start("PresSteps");
        {
          NavigationNodeElement entry = EntryPresSteps;
          if (entry != null) entry.Validate(validation);
        }
        validation.Start("UserUnit");
        {
          double? entry = EntryUserUnit;
          // A lifted comparison on a null value is false, so an absent entry passes. A value of 0
          // or -1 is reported as incorrect with its text form, while 1.5 passes.
          if (entry <= 0 && entry != null) validation.ReportIncorrectEntryValue(entry.ToString());
        }
        validation.Start("VP");
        {
          ArrayElement<ViewportElement> entry = EntryVP;
          if (entry != null) {
            // Viewports are validated item by item with the array's context set only while the
            // loop runs.
            Int32 mi86 = entry.Count;
            try {
              mEntryVP.ValidationContext = ValidationContext;
              for (Int32 i86 = 0; i86 < mi86; i86++) {
                ViewportElement mentry86 = entry[i86];
                if (mentry86 != null) mentry86.Validate(validation);
              }
            }
            finally {
              mEntryVP.ValidationContext = null;
            }
          }
        }
        validation.Start("AF");
        {
          ArrayElement<FileSpecificationElement> entry = EntryAF;
          if (entry != null) {
            // Associated file specifications use the same loop pattern: context set, each non-null
            // item validated, context cleared in finally.
            Int32 mi88 = entry.Count;
            try {
              mEntryAF.ValidationContext = ValidationContext;
              for (Int32 i88 = 0; i88 < mi88; i88++) {
                FileSpecificationElement mentry88 = entry[i88];
                if (mentry88 != null) mentry88.Validate(validation);
              }
            }
            finally {
              mEntryAF.ValidationContext = null;
            }
          }
        }
        validation.Start("OutputIntents");
        {
          ArrayElement<OutputIntentElement> entry = EntryOutputIntents;
          if (entry != null) {
            // Output intents are validated one by one; the array's context is always reset after
            // the loop, whether it ends normally or by an exception.
            Int32 mi91 = entry.Count;
            try {
              mEntryOutputIntents.ValidationContext = ValidationContext;
              for (Int32 i91 = 0; i91 < mi91; i91++) {
                OutputIntentElement mentry91 = entry[i91];
                if (mentry91 != null) mentry91.Validate(validation);
              }
            }
            finally {
              mEntryOutputIntents.ValidationContext = null;
            }
          }
        }
        validation.Start("DPart");
        {
          DocumentPartElement entry = EntryDPart;
          if (entry != null) {
            // A document part must be referenced indirectly; a direct one is reported and still
            // validated.
            if (entry.Ref == null && ValidationContext != null) ValidationContext.ReportNotIndirectObject();
            entry.Validate(validation);
          }
        }
      }
      catch (Exception e) {
        // Any exception from an entry check is reported against this page instead of escaping, so
        // one bad entry ends this page's validation but not the caller's.
        validation.ReportException(this, e);
      }
      finally {
        // Clearing the context here runs on every path, including the early return and the
        // exception path, so no stale context stays on the element.
        ValidationContext = null;
        validation.Finish(this);
      }
    }

    // --- entries ---

    /// <summary>
    /// A name object identifying this as a page object.
    /// </summary>
    public string EntryType {
      // Not cached: the name is read from the dictionary on every access, and null means the key
      // is absent.
      get { return GetName("Type"); }
      set { SetName("Type", value); }
    }

    /// <summary>
    /// Element referencing parent page tree node.
    /// </summary>
    public PageTreeNodeElement EntryParent {
      get {
        // Lazy cache: the element is looked up once and kept in mEntryParent. A null result is not
        // cached, so the lookup is repeated until a value exists. The second argument is true
        // here, as for Thumb and DPart, the entries whose Ref Validate checks.
        if (mEntryParent == null) mEntryParent = GetElement<PageTreeNodeElement>("Parent", true, null); return mEntryParent;
      }
      set {
        // The setter stores what SetElement returns, so the cache holds the element actually
        // written into the dictionary rather than the argument.
        mEntryParent = SetElement<PageTreeNodeElement>("Parent", true, null, value);
      }
    }
    
    /// <summary>
    /// A string containing string date and time of last modification of page object.
    /// </summary>
    public string EntryLastModified {
      get { return GetString("LastModified"); }
      set { SetString("LastModified", value); }
    }
    
    /// <summary>
    /// Resources required to render this page.
    /// </summary>
    public ResourceElement EntryResources {
      get {
        // Only the page's own Resources key is read here; the Parent-chain search for an inherited
        // value happens in Validate, not in this getter.
        if (mEntryResources == null) mEntryResources = GetElement<ResourceElement>("Resources", false, null); return mEntryResources;
      }
      set {
        mEntryResources = SetElement<ResourceElement>("Resources", false, null, value);
      }
    }
    
    /// <summary>
    /// Rectangle defining the page medium.
    /// </summary>
    public RectangleElement EntryMediaBox {
      get {
        // Like Resources, this returns only a MediaBox stored on the page itself, so a null result
        // does not mean the page has no media box through its ancestors.
        if (mEntryMediaBox == null) mEntryMediaBox = GetElement<RectangleElement>("MediaBox", false, null); return mEntryMediaBox;
      }
      set {
        mEntryMediaBox = SetElement<RectangleElement>("MediaBox", false, null, value);
      }
    }
    
    /// <summary>
    /// Rectangle defining the page view.
    /// </summary>
    public RectangleElement EntryCropBox {
      get {
        if (mEntryCropBox == null) mEntryCropBox = GetElement<RectangleElement>("CropBox", false, null); return mEntryCropBox;
      }
      set {
        mEntryCropBox = SetElement<RectangleElement>("CropBox", false, null, value);
      }
    }
    
    /// <summary>
    /// Rectangle defining the page bleed.
    /// </summary>
    public RectangleElement EntryBleedBox {
      get {
        if (mEntryBleedBox == null) mEntryBleedBox = GetElement<RectangleElement>("BleedBox", false, null); return mEntryBleedBox;
      }
      set {
        mEntryBleedBox = SetElement<RectangleElement>("BleedBox", false, null, value);
      }
    }
    
    /// <summary>
    /// Rectangle defining the page trim.
    /// </summary>
    public RectangleElement EntryTrimBox {
      get {
        if (mEntryTrimBox == null) mEntryTrimBox = GetElement<RectangleElement>("TrimBox", false, null); return mEntryTrimBox;
      }
      set {
        mEntryTrimBox = SetElement<RectangleElement>("TrimBox", false, null, value);
      }
    }
    
    /// <summary>
    /// Rectangle defining the page art.
    /// </summary>
    public RectangleElement EntryArtBox {
      get {
        if (mEntryArtBox == null) mEntryArtBox = GetElement<RectangleElement>("ArtBox", false, null); return mEntryArtBox;
      }
      set {
        mEntryArtBox = SetElement<RectangleElement>("ArtBox", false, null, value);
      }
    }
    
    /// <summary>
    /// Element referencing usage data describing preferred page boxes.
    /// </summary>
    public BoxColorInformationElement EntryBoxColorInfo {
      get {
        if (mEntryBoxColorInfo == null) mEntryBoxColorInfo = GetElement<BoxColorInformationElement>("BoxColorInfo", false, null); return mEntryBoxColorInfo;
      }
      set {
        mEntryBoxColorInfo = SetElement<BoxColorInformationElement>("BoxColorInfo", false, null, value);
      }
    }
    
    /// <summary>
    /// An array of element referencing the content streams defining the page.
    /// </summary>
    public ArrayElement<StreamElement> EntryContents {
      get {
        // The array wrapper is cached in mEntryContents, which Validate uses directly after
        // reading this property; the flags passed here differ from those of the other arrays in
        // the second position.
        if (mEntryContents == null) mEntryContents = GetArrayElement<StreamElement>("Contents", true, true, false, null); return mEntryContents;
      }
      set {
        mEntryContents = SetArrayElement<StreamElement>("Contents", true, true, false, null, value);
      }
    }
    
    /// <summary>
    /// A number defining page rotation in multiples of 90 degrees.
    /// </summary>
    public Int32? EntryRotate {
      // Read fresh on each access; null means the page has no Rotate key.
      get { return GetNum("Rotate"); }
      set { SetNum("Rotate", value); }
    }
    
    /// <summary>
    /// Element referencing page group attributes.
    /// </summary>
    public GroupAttributesElement EntryGroup {
      get {
        if (mEntryGroup == null) mEntryGroup = GetElement<GroupAttributesElement>("Group", false, null); return mEntryGroup;
      }
      set {
        mEntryGroup = SetElement<GroupAttributesElement>("Group", false, null, value);
      }
    }
    
    /// <summary>
    /// Element referencing an image XObject representing a page thumbnail.
    /// </summary>
    public ImageXObjectElement EntryThumb {
      get {
        if (mEntryThumb == null) mEntryThumb = GetElement<ImageXObjectElement>("Thumb", true, null); return mEntryThumb;
      }
      set {
        mEntryThumb = SetElement<ImageXObjectElement>("Thumb", true, null, value);
      }
    }
    
    /// <summary>
    /// An array defining the structure of any article beads on this page.
    /// </summary>
    public ArrayElement<BeadElement> EntryB {
      get {
        if (mEntryB == null) mEntryB = GetArrayElement<BeadElement>("B", true, false, false, null); return mEntryB;
      }
      set {
        mEntryB = SetArrayElement<BeadElement>("B", true, false, false, null, value);
      }
    }
    
    /// <summary>
    /// A number specifying the page's display duration.
    /// </summary>
    public double? EntryDur {
      // Display duration as a nullable real, read from the dictionary each time without caching.
      get { return GetReal("Dur"); }
      set { SetReal("Dur", value); }
    }
    
    /// <summary>
    /// Element referencing a transition dictionary describing the effect when advancing to this page.
    /// </summary>
    public TransitionElement EntryTrans {
      get {
        if (mEntryTrans == null) mEntryTrans = GetElement<TransitionElement>("Trans", false, null); return mEntryTrans;
      }
      set {
        mEntryTrans = SetElement<TransitionElement>("Trans", false, null, value);
      }
    }
    
    /// <summary>
    /// An array of element referencing the page's annotation dictionaries.
    /// </summary>
    public ArrayElement<AnnotationElement> EntryAnnots {
      get {
        // Unlike most arrays on the page, Annots passes a factory to the array, so its items are
        // created through ElementFactories.AutodetectFactory instead of with a null factory.
        if (mEntryAnnots == null) mEntryAnnots = GetArrayElement<AnnotationElement>("Annots", true, false, false, ElementFactories.AutodetectFactory); return mEntryAnnots;
      }
      set {
        mEntryAnnots = SetArrayElement<AnnotationElement>("Annots", true, false, false, ElementFactories.AutodetectFactory, value);
      }
    }
    
    /// <summary>
    /// Element referencing an additional-actions dictionary defining actions performed when opening or closing the page.
    /// </summary>
    public PageObjectAdditionalActionsElement EntryAA {
      get {
        if (mEntryAA == null) mEntryAA = GetElement<PageObjectAdditionalActionsElement>("AA", false, null); return mEntryAA;
      }
      set {
        mEntryAA = SetElement<PageObjectAdditionalActionsElement>("AA", false, null, value);
      }
    }
    
    /// <summary>
    /// A dictionary of dictionaries containing private data.
    /// </summary>
    public DictElement<PagePieceDataElement> EntryPieceInfo {
      get {
        // The dictionary wrapper is cached like the other child elements; Validate enumerates it
        // as key and value pairs.
        if (mEntryPieceInfo == null) mEntryPieceInfo = GetDictElement<PagePieceDataElement>("PieceInfo", false, null); return mEntryPieceInfo;
      }
      set {
        mEntryPieceInfo = SetDictElement<PagePieceDataElement>("PieceInfo", false, null, value);
      }
    }
    
    /// <summary>
    /// An integer defining the page's key into the structure parent tree.
    /// </summary>
    public Int32? EntryStructParents {
      // Stored as an integer and read directly each time; Validate reads it but applies no range
      // rule.
      get { return GetNum("StructParents"); }
      set { SetNum("StructParents", value); }
    }
    
    /// <summary>
    /// A string containing page id.
    /// </summary>
    public string EntryID {
      get { return GetString("ID"); }
      set { SetString("ID", value); }
    }
    
    /// <summary>
    /// A number specifying the page's preferred zoom factor.
    /// </summary>
    public double? EntryPZ {
      get { return GetReal("PZ"); }
      set { SetReal("PZ", value); }
    }
    
    /// <summary>
    /// Element referencing the page's separation dictionary.
    /// </summary>
    public SeparationElement EntrySeparationInfo {
      get {
        if (mEntrySeparationInfo == null) mEntrySeparationInfo = GetElement<SeparationElement>("SeparationInfo", false, null); return mEntrySeparationInfo;
      }
      set {
        mEntrySeparationInfo = SetElement<SeparationElement>("SeparationInfo", false, null, value);
      }
    }
    
    /// <summary>
    /// A name defining the tab order to use when navigating the page's annotations.
    /// </summary>
    public string EntryTabs {
      get { return GetName("Tabs"); }
      set { SetName("Tabs", value); }
    }
    
    /// <summary>
    /// A name defining the page template that instantiates the page.
    /// </summary>
    public string EntryTemplateInstantiated {
      get { return GetName("TemplateInstantiated"); }
      set { SetName("TemplateInstantiated", value); }
    }
    
    /// <summary>
    /// Element referencing the page's presentation step tree.
    /// </summary>
    public NavigationNodeElement EntryPresSteps {
      get {
        if (mEntryPresSteps == null) mEntryPresSteps = GetElement<NavigationNodeElement>("PresSteps", false, null); return mEntryPresSteps;
      }
      set {
        mEntryPresSteps = SetElement<NavigationNodeElement>("PresSteps", false, null, value);
      }
    }
    
    /// <summary>
    /// A number defining the size of default user space units.
    /// </summary>
    public double? EntryUserUnit {
      // Validate rejects zero and negative values here; the getter itself returns whatever real is
      // stored, or null.
      get { return GetReal("UserUnit"); }
      set { SetReal("UserUnit", value); }
    }
    
    /// <summary>
    /// An array elements defining rectangular regions on the page.
    /// </summary>
    public ArrayElement<ViewportElement> EntryVP {
      get {
        // Viewport array wrapper, cached in mEntryVP and reset by ClearCache.
        if (mEntryVP == null) mEntryVP = GetArrayElement<ViewportElement>("VP", false, false, false, null); return mEntryVP;
      }
      set {
        mEntryVP = SetArrayElement<ViewportElement>("VP", false, false, false, null, value);
      }
    }
    
    /// <summary>
    /// An array of file specifications associated with the page.
    /// </summary>
    public ArrayElement<FileSpecificationElement> EntryAF {
      get {
        // The associated-files array passes ElementFactories.FileSpecificationFactory, so its
        // items are built by that factory rather than with a null factory.
        if (mEntryAF == null) mEntryAF = GetArrayElement<FileSpecificationElement>("AF", false, false, false, ElementFactories.FileSpecificationFactory); return mEntryAF;
      }
      set {
        mEntryAF = SetArrayElement<FileSpecificationElement>("AF", false, false, false, ElementFactories.FileSpecificationFactory, value);
      }
    }
    
    /// <summary>
    /// An array associating an output intent profile with this page's content.
    /// </summary>
    public ArrayElement<OutputIntentElement> EntryOutputIntents {
      get {
        if (mEntryOutputIntents == null) mEntryOutputIntents = GetArrayElement<OutputIntentElement>("OutputIntents", false, false, false, null); return mEntryOutputIntents;
      }
      set {
        mEntryOutputIntents = SetArrayElement<OutputIntentElement>("OutputIntents", false, false, false, null, value);
      }
    }
    
    /// <summary>
    /// Element referencing the page's document part.
    /// </summary>
    public DocumentPartElement EntryDPart {
      get {
        // Cached like Parent and Thumb, with the same true second argument; Validate reports a
        // document part that has no Ref.
        if (mEntryDPart == null) mEntryDPart = GetElement<DocumentPartElement>("DPart", true, null); return mEntryDPart;
      }
      set {
        mEntryDPart = SetElement<DocumentPartElement>("DPart", true, null, value);
      }
    }

    /// <summary>
    /// Drops every cached child wrapper so the next getter call reads the dictionary again; a new
    /// cached entry field must be reset here too, or it would keep returning a stale wrapper after
    /// the dictionary changes.
    /// </summary>
    public override void ClearCache() {
      // The base cache is cleared first, then each field of this class is reset to null.
      base.ClearCache();
      mEntryParent = null;
      mEntryResources = null;
      mEntryMediaBox = null;
      mEntryCropBox = null;
      mEntryBleedBox = null;
      mEntryTrimBox = null;
      mEntryArtBox = null;
      mEntryBoxColorInfo = null;
      mEntryContents = null;
      mEntryGroup = null;
      mEntryThumb = null;
      mEntryB = null;
      mEntryTrans = null;
      mEntryAnnots = null;
      mEntryAA = null;
      mEntryPieceInfo = null;
      mEntrySeparationInfo = null;
      mEntryPresSteps = null;
      mEntryVP = null;
      mEntryAF = null;
      mEntryOutputIntents = null;
      mEntryDPart = null;
    }

    // --- private ---
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected PageTreeNodeElement mEntryParent;
    /// <summary>
    /// The fields below each back one entry getter: null means not yet read or absent, and the
    /// attribute hides them from the debugger's variable view.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ResourceElement mEntryResources;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryMediaBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryCropBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryBleedBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryTrimBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryArtBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected BoxColorInformationElement mEntryBoxColorInfo;
    /// <summary>
    /// Must be filled by EntryContents before Validate sets its ValidationContext, which Validate
    /// does by reading the property just before.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ArrayElement<StreamElement> mEntryContents;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected GroupAttributesElement mEntryGroup;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ImageXObjectElement mEntryThumb;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ArrayElement<BeadElement> mEntryB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected TransitionElement mEntryTrans;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ArrayElement<AnnotationElement> mEntryAnnots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected PageObjectAdditionalActionsElement mEntryAA;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected DictElement<PagePieceDataElement> mEntryPieceInfo;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected SeparationElement mEntrySeparationInfo;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected NavigationNodeElement mEntryPresSteps;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ArrayElement<ViewportElement> mEntryVP;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ArrayElement<FileSpecificationElement> mEntryAF;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ArrayElement<OutputIntentElement> mEntryOutputIntents;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] protected DocumentPartElement mEntryDPart;
  }
}
