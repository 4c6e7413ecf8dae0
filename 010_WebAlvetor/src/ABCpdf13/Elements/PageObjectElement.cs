using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf13.Atoms;
using WebAlvetor.ABCpdf13.Objects;

namespace WebAlvetor.ABCpdf13.Elements
{
	/// <summary>
	/// Base class for page objects.
	/// </summary>
	public class PageObjectElement : Element
	{
		#region private
		/// <summary>
		/// Parent page tree node.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected PageTreeNodeElement mEntryParent;
		/// <summary>
		/// Resource dictionary.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected ResourceElement mEntryResources;
		/// <summary>
		/// Media box.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected RectangleElement mEntryMediaBox;
		/// <summary>
		/// Crop box.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected RectangleElement mEntryCropBox;
		/// <summary>
		/// Bleed box.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected RectangleElement mEntryBleedBox;
		/// <summary>
		/// Trim box.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected RectangleElement mEntryTrimBox;
		/// <summary>
		/// Art box.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected RectangleElement mEntryArtBox;
		/// <summary>
		/// Box color info dictionary.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected BoxColorInformationElement mEntryBoxColorInfo;
		/// <summary>
		/// Content stream.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected ArrayElement<StreamElement> mEntryContents;
		/// <summary>
		/// Group attributes dictionary.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected GroupAttributesElement mEntryGroup;
		/// <summary>
		/// Thumbnail image stream.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected ImageXObjectElement mEntryThumb;
		/// <summary>
		/// Array of articles.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected ArrayElement<BeadElement> mEntryB;
		/// <summary>
		/// Transition dictionary.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected TransitionElement mEntryTrans;
		/// <summary>
		/// Annotations array.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected ArrayElement<AnnotationElement> mEntryAnnots;
		/// <summary>
		/// Page additional actions.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected PageObjectAdditionalActionsElement mEntryAA;
		/// <summary>
		/// Dictionary of page-piece data.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected DictElement<PagePieceDataElement> mEntryPieceInfo;
		/// <summary>
		/// Separation info dictionary.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected SeparationElement mEntrySeparationInfo;
		/// <summary>
		/// Presentation step dictionary that is a child of the current leaf node in the navigation node tree.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected NavigationNodeElement mEntryPresSteps;
		/// <summary>
		/// Viewports.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected ArrayElement<ViewportElement> mEntryVP;
		/// <summary>
		/// Affiliated files.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected ArrayElement<FileSpecificationElement> mEntryAF;
		/// <summary>
		/// Output intents.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected ArrayElement<OutputIntentElement> mEntryOutputIntents;
		/// <summary>
		/// Document part hierarchy.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]		protected DocumentPartElement mEntryDPart;
		#endregion
		#region ctor
		/// <summary>
		/// Creates a <see cref="PageObjectElement"/>.
		/// </summary>
		public PageObjectElement()
			: base()
		{
			// Page objects start out indirect. The parameterless constructor is chained by every
			// other constructor, so each one inherits this default.
			Indirect = true;
		}
		/// <summary>
		/// Creates a <see cref="PageObjectElement"/> that is bound to a given atom and host. The atom must be a <see cref="DictAtom"/>.
		/// </summary>
		/// <param name="atom"><see cref="Atom"/> object.</param>
		/// <param name="host">The <see cref="IndirectObject"/> that hosts the element.</param>
		public PageObjectElement(Atom atom, IndirectObject host)
			: this()
		{
			// The atom must be a dictionary. Assign rejects any other kind, and the constructor
			// turns that rejection into an exception.
			if (!Assign(atom, host)) throw new ArgumentException(WebAlvetor.ABCpdf13.ad.bjx(1460745371));
		}
		/// <summary>
		/// Creates a <see cref="PageObjectElement"/> that is bound to a given <see cref="IndirectObject"/>. The object data must be a <see cref="DictAtom"/>.
		/// </summary>
		/// <param name="obj">An <see cref="IndirectObject"/>.</param>
		public PageObjectElement(IndirectObject obj)
			: this()
		{
			// The object's data must be a dictionary. Otherwise Assign fails and construction
			// throws.
			if (!Assign(obj)) throw new ArgumentException(WebAlvetor.ABCpdf13.ad.bjx(1460743007));
		}
		/// <summary>
		/// Creates a <see cref="PageObjectElement"/> that is bound to the <see cref="IndirectObject"/> of a given <see cref="Element"/>. The created element is created direct or indirect, according to the given relation. The target <see cref="Doc"/> object is assumed to be the same as the relation parameter.
		/// </summary>
		/// <param name="relation">An existing <see cref="Element"/>, used as the target for the created <see cref="PageObjectElement"/>.</param>
		/// <param name="options">Indirect or direct element creation.</param>
		public PageObjectElement(Element relation, CreationOptions options = CreationOptions.Default)
			: this()
		{
			// Default leaves the indirect setting chosen by the parameterless constructor in
			// place, so a page is indirect unless Direct is asked for.
			if (options == CreationOptions.Indirect) Indirect = true;
			if (options == CreationOptions.Direct) Indirect = false;
			// The new element is created in the same document as the relation's host.
			Create(relation.Host);
		}
		#endregion
		/// <summary>
		/// Private. Assigns atom and host data to an element.
		/// </summary>
		/// <param name="atom">Atom.</param>
		/// <param name="host">Host indirect object.</param>
		/// <returns>Returns true if the assignation is successful.</returns>
		public override bool Assign(Atom atom, IndirectObject host)
		{
			// The base assignment runs first, and the element is rejected unless the bound atom is
			// a dictionary.
			return base.Assign(atom, host) && this.Atom is DictAtom;
		}
		/// <summary>
		/// Clones an element to another element. The clone is either created indirect or direct.
		/// </summary>
		/// <returns>Returns the element's clone. The clone needs to be cast to the correct type before it's used.</returns>
		public override object Clone()
		{
			// The clone keeps the indirect or direct state of the element it was made from.
			return Element.Clone(this, Indirect);
		}
		/// <summary>
		/// Private. Gets a list of required entries.
		/// </summary>
		/// <param name="entries">List of entries.</param>
		internal override void GetRequiredEntries(List<string> entries)
		{
			// The base class's required entries are listed first, and this page's own entries are
			// appended after them.
			base.GetRequiredEntries(entries);
			entries.AddRange(new string[] {
				WebAlvetor.ABCpdf13.ad.bjx(1460759067),
				WebAlvetor.ABCpdf13.ad.bjx(1460761843),
				WebAlvetor.ABCpdf13.ad.bjx(1460792607),
				WebAlvetor.ABCpdf13.ad.bjx(1460761603),
				WebAlvetor.ABCpdf13.ad.bjx(1460772493),
				WebAlvetor.ABCpdf13.ad.bjx(1460792588),
				WebAlvetor.ABCpdf13.ad.bjx(1460772222),
				WebAlvetor.ABCpdf13.ad.bjx(1460793888)
			});
		}
		/// <summary>
		/// Private. Gets the minimum PDF version required by a specific element.
		/// </summary>
		/// <param name="entry">Element entry name.</param>
		/// <returns>Returns the required PDF version.</returns>
		public override PDFVersion GetEntryVersion(string entry)
		{
			// A version known to the base class takes precedence. Only entries the base class
			// marks UNKNOWN are resolved here.
			PDFVersion version = base.GetEntryVersion(entry);
			if (version != PDFVersion.UNKNOWN) return version;

			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460759067)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460761843)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460792607)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460761603)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460772493)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460743916)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460743902)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460743887)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460743873)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460772195)) return PDFVersion.PDF14;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460742451)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460790677)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460793488)) return PDFVersion.PDF14;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460793309)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460735072)) return PDFVersion.PDF11;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460771107)) return PDFVersion.PDF11;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460743102)) return PDFVersion.PDF11;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460749816)) return PDFVersion.PDF10;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460743314)) return PDFVersion.PDF12;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460743344)) return PDFVersion.PDF14;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460740919)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460792588)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460796346)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460772145)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460772127)) return PDFVersion.PDF13;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460736749)) return PDFVersion.PDF15;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460772222)) return PDFVersion.PDF15;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460772176)) return PDFVersion.PDF15;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460772160)) return PDFVersion.PDF16;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460772136)) return PDFVersion.PDF16;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460742418)) return PDFVersion.PDF20;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460740939)) return PDFVersion.PDF20;
			if (entry == WebAlvetor.ABCpdf13.ad.bjx(1460793888)) return PDFVersion.PDF20;
			// Any entry not listed above stays UNKNOWN.
			return version;
		}
		/// <summary>
		/// Private. Validates the page object element.
		/// </summary>
		/// <param name="validation">Validation context.</param>
		public override void Validate(Validation validation)
		{
			try
			{
				// Start returns false when this element should not be validated now, so the method
				// returns early. The finally block still calls Finish, which keeps every Start
				// paired with a Finish.
				if (!validation.Start(this)) return;
				base.Validate(validation);

				// ValidationContext is set for the whole pass so that checks on child elements can
				// report against it. The finally block always resets it to null, even when an
				// exception is thrown.
				ValidationContext = validation;
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460759067));
				string typeValue = EntryType;
				if (typeValue == null) validation.ReportMissingRequiredEntry();
				// A null Type has already been reported as missing above, so null is accepted here
				// to avoid a second report for the same problem.
				if (!(typeValue == WebAlvetor.ABCpdf13.ad.bjx(1460742473)
					|| typeValue == WebAlvetor.ABCpdf13.ad.bjx(1460776903)
					|| typeValue == null)) validation.ReportIncorrectEntryValue(typeValue);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460761843));
				var parent = EntryParent;
				if (parent == null) validation.ReportMissingRequiredEntry();
				if (parent != null)
				{
					// The Parent entry has to be an indirect reference. A direct dictionary in its
					// place gets a separate report, but it is still validated.
					if (parent.Ref == null && ValidationContext != null) ValidationContext.ReportNotIndirectObject();
					parent.Validate(validation);
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460792607));//v1.3
				string lastModifiedValue = EntryLastModified;

				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460761603));
				// Start is called twice with the same entry name. The second call is tied to the
				// REQUIRED marker, so keep the two calls together if this section is reordered.
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460761603));//REQUIRED
				ResourceElement resources = EntryResources;
				if (resources == null)
				{
					// Resources may be inherited, so when the page has none the walk goes up
					// through Parent links until some page tree node supplies the entry.
					PageTreeNodeElement node = parent;
					// The set of visited object IDs stops the walk on a cyclic Parent chain.
					// Without it, a malformed tree whose nodes point back at each other would loop
					// forever.
					HashSet<int> scan = new HashSet<int>();
					while (node != null && node.Object != null)
					{
						// Nodes are compared by their indirect object ID, not by element identity,
						// because EntryParent may return a new element for an object that was
						// already visited.
						int id = node.Object.ID;
						if (scan.Contains(id)) break;
						scan.Add(id);

						resources = node.EntryResources;
						if (resources != null) break;
						node = node.EntryParent;
					}
					// The entry is reported missing only when neither the page nor any ancestor
					// reached before the chain ends or repeats has it.
					if (resources == null) validation.ReportMissingRequiredEntry();
					// An inherited dictionary is cleared here, so the check below validates only a
					// page's own Resources entry. An ancestor's resources are left for that node
					// to validate.
					resources = null;
				}
				if (resources != null) resources.Validate(validation);
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772493));
				// Same double Start as for Resources, tied to the REQUIRED marker.
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772493));//REQUIRED
				RectangleElement mediaBox = EntryMediaBox;
				// MediaBox is also inheritable and is looked up the same way as Resources, with
				// the same cycle guard.
				if (mediaBox == null)
				{
					PageTreeNodeElement node = parent;
					HashSet<int> scan = new HashSet<int>();
					while (node != null && node.Object != null)
					{
						int id = node.Object.ID;
						if (scan.Contains(id)) break;
						scan.Add(id);

						mediaBox = node.EntryMediaBox;
						if (mediaBox != null) break;
						node = node.EntryParent;
					}
					// Reported only when no ancestor supplies a media box.
					if (mediaBox == null) validation.ReportMissingRequiredEntry();
					// As with resources, an inherited box is not validated as part of this page.
					mediaBox = null;
				}
				if (mediaBox != null) mediaBox.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460743916));
				RectangleElement cropBox = EntryCropBox;
				if (cropBox != null) cropBox.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460743902));
				RectangleElement bleedBox = EntryBleedBox;
				if (bleedBox != null) bleedBox.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460743887));
				RectangleElement trimBox = EntryTrimBox;
				if (trimBox != null) trimBox.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460743873));
				RectangleElement artBox = EntryArtBox;
				if (artBox != null) artBox.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772195));//v1.4
				BoxColorInformationElement boxColorInfo = EntryBoxColorInfo;
				if (boxColorInfo != null) boxColorInfo.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460742451));
				ArrayElement<StreamElement> contentsArray = EntryContents;
				if (contentsArray != null)
				{
					int count = contentsArray.Count;
					try {
						// The array borrows this page's validation context only while its items
						// are checked. The finally block clears it again even if an item throws,
						// so no context lingers once the pass ends.
						mEntryContents.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++)
						{
							StreamElement contentStream = contentsArray[i];
							// Null slots in the array are skipped silently rather than being
							// reported.
							if (contentStream != null) contentStream.Validate(validation);
						}
					} finally {
						mEntryContents.ValidationContext = null;
					}
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460790677));
				// The value is read but not range-checked. Reading it still runs inside the entry
				// started above, so a problem with the entry's type can be reported there.
				int? rotateValue = EntryRotate;
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460793488));//v1.4,PDF/A-1
				GroupAttributesElement group = EntryGroup;
				if (group != null) group.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460793309));
				ImageXObjectElement thumbStream = EntryThumb;
				if (thumbStream != null)
				{
					// The thumbnail has to be an indirect stream. A direct one is reported, then
					// validated anyway.
					if (thumbStream.Ref == null && ValidationContext != null) ValidationContext.ReportNotIndirectObject();
					thumbStream.Validate(validation);
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460735072));//v1.1
				ArrayElement<BeadElement> articlesArray = EntryB;
				if (articlesArray != null)
				{
					int count = articlesArray.Count;
					try {
						// Same temporary context hand-off as for Contents.
						mEntryB.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++)
						{
							BeadElement article = articlesArray[i];
							if (article != null) article.Validate(validation);
						}
					} finally {
						mEntryB.ValidationContext = null;
					}
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460771107));//v1.1
				double? durValue = EntryDur;
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460743102));//v1.1
				TransitionElement trans = EntryTrans;
				if (trans != null) trans.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460749816));
				ArrayElement<AnnotationElement> annotsArray = EntryAnnots;
				if (annotsArray != null)
				{
					int count = annotsArray.Count;
					try {
						// Same temporary context hand-off as for Contents.
						mEntryAnnots.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++) 
						{
							AnnotationElement annot = annotsArray[i];
							if (annot != null) annot.Validate(validation);
						}
					} finally {
						mEntryAnnots.ValidationContext = null;
					}
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460743314));//v1.2
				PageObjectAdditionalActionsElement AA = EntryAA;
				if (AA != null) AA.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460743344));//v1.4,PDF/A-1
				MetadataStreamElement metadata = EntryMetadata;
				if (metadata != null)
				{
					// The metadata stream has to be indirect. A direct one is reported but still
					// validated.
					if (metadata.Ref == null && ValidationContext != null) ValidationContext.ReportNotIndirectObject();
					metadata.Validate(validation);
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460740919));//v1.3
				DictElement<PagePieceDataElement> pieceInfo = EntryPieceInfo;
				if (pieceInfo != null)
				{
					// Each piece-data value is validated on its own, and null values are skipped.
					foreach (KeyValuePair<string,PagePieceDataElement> o in pieceInfo) if (o.Value != null) o.Value.Validate(validation);
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460792588));//v1.3
				int? structParents = EntryStructParents;
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460796346));//v1.3
				string idValue = EntryID;
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772145));//v1.3
				double? pzValue = EntryPZ;
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772127));//v1.3
				SeparationElement separationInfo = EntrySeparationInfo;
				if (separationInfo != null) separationInfo.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460736749));//v1.5
				string tabsValue = EntryTabs;
				// Only a fixed set of tab-order names is accepted, and a missing entry counts as
				// valid. Any other name is reported with its value.
				if (!(tabsValue == WebAlvetor.ABCpdf13.ad.bjx(1460739766)
					|| tabsValue == WebAlvetor.ABCpdf13.ad.bjx(1460742627)
					|| tabsValue == WebAlvetor.ABCpdf13.ad.bjx(1460736738)
					|| tabsValue == WebAlvetor.ABCpdf13.ad.bjx(1460739668)
					|| tabsValue == WebAlvetor.ABCpdf13.ad.bjx(1460735384)
					|| tabsValue == null)) validation.ReportIncorrectEntryValue(tabsValue);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772222));//v1.5
				string templateInstantiatedValue = EntryTemplateInstantiated;
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772176));//v1.5
				NavigationNodeElement presSteps = EntryPresSteps;
				if (presSteps != null) presSteps.Validate(validation);
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772160));//v1.6
				double? userUnitValue = EntryUserUnit;
				// The lifted comparison is false when UserUnit is absent, so only a value that is
				// present and not positive is reported. For example, 0 or -1 are reported and 2.5
				// passes.
				if (userUnitValue <= 0) validation.ReportIncorrectEntryValue(userUnitValue.ToString());
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460772136));//v1.6
				ArrayElement<ViewportElement> vpArray = EntryVP;
				if (vpArray != null)
				{
					int count = vpArray.Count;
					try {
						// Same temporary context hand-off as for Contents.
						mEntryVP.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++)
						{
							ViewportElement vp = vpArray[i];
							if (vp != null) vp.Validate(validation);
						}
					} finally {
						mEntryVP.ValidationContext = null;
					}
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460742418));//v2.0
				ArrayElement<FileSpecificationElement> afArray = EntryAF;
				if (afArray != null)
				{
					int count = afArray.Count;
					try {
						// Same temporary context hand-off as for Contents.
						mEntryAF.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++)
						{
							FileSpecificationElement fs = afArray[i];
							if (fs != null) fs.Validate(validation);
						}
					} finally {
						mEntryAF.ValidationContext = null;
					}
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460740939));//v2.0
				ArrayElement<OutputIntentElement> outputIntentsArray = EntryOutputIntents;
				if (outputIntentsArray != null)
				{
					int count = outputIntentsArray.Count;
					try {
						// Same temporary context hand-off as for Contents.
						mEntryOutputIntents.ValidationContext = ValidationContext;
						for (int i = 0; i < count; i++)
						{
							OutputIntentElement outputIntent = outputIntentsArray[i];
							if (outputIntent != null) outputIntent.Validate(validation);
						}
					} finally {
						mEntryOutputIntents.ValidationContext = null;
					}
				}
				//-------------
				validation.Start(WebAlvetor.ABCpdf13.ad.bjx(1460793888));//v2.0
				DocumentPartElement dPart = EntryDPart;
				if (dPart != null)
				{
					// DPart has to be an indirect reference. A direct one is reported but still
					// validated.
					if (dPart.Ref == null && ValidationContext != null) ValidationContext.ReportNotIndirectObject();
					dPart.Validate(validation);
				}
			}
			catch (Exception exception)
			{
				// Any exception raised while checking entries is recorded against this element
				// instead of being thrown, so validation of the rest of the document can go on.
				validation.ReportException(this, exception);
			}
			finally
			{
				// Runs on every path, including an early return and an exception. This clears the
				// shared context and balances the Start call on this element.
				ValidationContext = null;
				validation.Finish(this);
			}
		}
		/// <summary>
		/// Object type.
		/// </summary>
		public string EntryType
		{
			get { return GetName(WebAlvetor.ABCpdf13.ad.bjx(1460759067)); }
			set { SetName(WebAlvetor.ABCpdf13.ad.bjx(1460759067), value); }
		}
		/// <summary>
		/// Parent page tree node.
		/// </summary>
		public PageTreeNodeElement EntryParent
		{
			get
			{
				// The element is created lazily and cached in the field. A null result is not
				// cached, so a missing entry is looked up again on every read.
				if (mEntryParent == null) mEntryParent = GetElement<PageTreeNodeElement>(WebAlvetor.ABCpdf13.ad.bjx(1460761843), true, null);
				return mEntryParent;
			}
			// The setter writes the entry and refreshes the cached field with what SetElement
			// returns, so the cache matches the stored value.
			set { mEntryParent = SetElement<PageTreeNodeElement>(WebAlvetor.ABCpdf13.ad.bjx(1460761843), true, null, value); }
		}
		/// <summary>
		/// Timestamp for user-level most recent modification to the object (see Table 8.36).
		/// </summary>
		public string EntryLastModified
		{
			get { return GetString(WebAlvetor.ABCpdf13.ad.bjx(1460792607)); }
			set { SetString(WebAlvetor.ABCpdf13.ad.bjx(1460792607), value); }
		}
		/// <summary>
		/// Resource dictionary required by this page.
		/// </summary>
		public ResourceElement EntryResources
		{
			get
			{
				if (mEntryResources == null) mEntryResources = GetElement<ResourceElement>(WebAlvetor.ABCpdf13.ad.bjx(1460761603), false, null);
				return mEntryResources;
			}
			set { mEntryResources = SetElement<ResourceElement>(WebAlvetor.ABCpdf13.ad.bjx(1460761603), false, null, value); }
		}
		/// <summary>
		/// Page size, in default user space units.
		/// </summary>
		public RectangleElement EntryMediaBox
		{
			get
			{
				if (mEntryMediaBox == null) mEntryMediaBox = GetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772493), false, null);
				return mEntryMediaBox;
			}
			set { mEntryMediaBox = SetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772493), false, null, value); }
		}
		/// <summary>
		/// Area of the page to be displayed, in default user space units. Also the default clipping region for output intents.
		/// </summary>
		public RectangleElement EntryCropBox
		{
			get
			{
				if (mEntryCropBox == null) mEntryCropBox = GetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743916), false, null);
				return mEntryCropBox;
			}
			set { mEntryCropBox = SetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743916), false, null, value); }
		}
		/// <summary>
		/// Region to which the page contents should be clipped when output in a production environment. Default is the value of CropBox.
		/// </summary>
		public RectangleElement EntryBleedBox
		{
			get
			{
				if (mEntryBleedBox == null) mEntryBleedBox = GetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743902), false, null);
				return mEntryBleedBox;
			}
			set { mEntryBleedBox = SetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743902), false, null, value); }
		}
		/// <summary>
		/// Region where the page contents should be cropped after the page has been sized for output in a consistent size. Default is the value of CropBox
		/// </summary>
		public RectangleElement EntryTrimBox
		{
			get
			{
				if (mEntryTrimBox == null) mEntryTrimBox = GetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743887), false, null);
				return mEntryTrimBox;
			}
			set { mEntryTrimBox = SetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743887), false, null, value); }
		}
		/// <summary>
		/// Extent of the page's meaningful content (including potential white space) as intended by the page's creator. Default is the value of CropBox.
		/// </summary>
		public RectangleElement EntryArtBox
		{
			get
			{
				if (mEntryArtBox == null) mEntryArtBox = GetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743873), false, null);
				return mEntryArtBox;
			}
			set { mEntryArtBox = SetElement<RectangleElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743873), false, null, value); }
		}
		/// <summary>
		/// Relate the various PDF boxes to one another and provide information about the box colors intended by the page's creator.
		/// </summary>
		public BoxColorInformationElement EntryBoxColorInfo
		{
			get
			{
				if (mEntryBoxColorInfo == null) mEntryBoxColorInfo = GetElement<BoxColorInformationElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772195), false, null);
				return mEntryBoxColorInfo;
			}
			set { mEntryBoxColorInfo = SetElement<BoxColorInformationElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772195), false, null, value); }
		}
		/// <summary>
		/// A content stream describing the contents of this page.
		/// </summary>
		public ArrayElement<StreamElement> EntryContents
		{
			get
			{
				// Cached the same way as the other element entries. The extra flags passed here
				// differ from those of the other arrays, which matters if this call is copied.
				if (mEntryContents == null) mEntryContents = GetArrayElement<StreamElement>(WebAlvetor.ABCpdf13.ad.bjx(1460742451), true, true, false, null);
				return mEntryContents;
			}
			set { mEntryContents = SetArrayElement<StreamElement>(WebAlvetor.ABCpdf13.ad.bjx(1460742451), true, true, false, null, value); }
		}
		/// <summary>
		/// The number of degrees by which the page should be rotated clockwise when displayed or printed. The value must be a multiple of 90.
		/// </summary>
		public int? EntryRotate
		{
			get { return GetNum(WebAlvetor.ABCpdf13.ad.bjx(1460790677)); }
			set { SetNum(WebAlvetor.ABCpdf13.ad.bjx(1460790677), value); }
		}
		/// <summary>
		/// A group attributes dictionary specifying the attributes of the page's page group for use in transparent imaging model.
		/// </summary>
		public GroupAttributesElement EntryGroup
		{
			get
			{
				if (mEntryGroup == null) mEntryGroup = GetElement<GroupAttributesElement>(WebAlvetor.ABCpdf13.ad.bjx(1460793488), false, null);
				return mEntryGroup;
			}
			set { mEntryGroup = SetElement<GroupAttributesElement>(WebAlvetor.ABCpdf13.ad.bjx(1460793488), false, null, value); }
		}
		/// <summary>
		/// A stream object defining the page's thumbnail image.
		/// </summary>
		public ImageXObjectElement EntryThumb
		{
			get
			{
				if (mEntryThumb == null) mEntryThumb = GetElement<ImageXObjectElement>(WebAlvetor.ABCpdf13.ad.bjx(1460793309), true, null);
				return mEntryThumb;
			}
			set { mEntryThumb = SetElement<ImageXObjectElement>(WebAlvetor.ABCpdf13.ad.bjx(1460793309), true, null, value); }
		}
		/// <summary>
		/// An array of beads defining the article beads that appears on the page.
		/// </summary>
		public ArrayElement<BeadElement> EntryB
		{
			get
			{
				if (mEntryB == null) mEntryB = GetArrayElement<BeadElement>(WebAlvetor.ABCpdf13.ad.bjx(1460735072), true, false, false, null);
				return mEntryB;
			}
			set { mEntryB = SetArrayElement<BeadElement>(WebAlvetor.ABCpdf13.ad.bjx(1460735072), true, false, false, null, value); }
		}
		/// <summary>
		/// The page's display duration (by default not to be confused with the duration of the presentation) measured in seconds.
		/// </summary>
		public double? EntryDur
		{
			get { return GetReal(WebAlvetor.ABCpdf13.ad.bjx(1460771107)); }
			set { SetReal(WebAlvetor.ABCpdf13.ad.bjx(1460771107), value); }
		}
		/// <summary>
		/// A transition dictionary describing the transition effect used by the page during presentations.
		/// </summary>
		public TransitionElement EntryTrans
		{
			get
			{
				if (mEntryTrans == null) mEntryTrans = GetElement<TransitionElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743102), false, null);
				return mEntryTrans;
			}
			set { mEntryTrans = SetElement<TransitionElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743102), false, null, value); }
		}
		/// <summary>
		/// An array of the page's annotation dictionaries.
		/// </summary>
		public ArrayElement<AnnotationElement> EntryAnnots
		{
			get
			{
				// Annotations are built through the auto-detecting factory, so each item can be
				// created as a type that suits its dictionary.
				if (mEntryAnnots == null) mEntryAnnots = GetArrayElement<AnnotationElement>(WebAlvetor.ABCpdf13.ad.bjx(1460749816), true, false, false, ElementFactories.AutodetectFactory);
				return mEntryAnnots;
			}
			set { mEntryAnnots = SetArrayElement<AnnotationElement>(WebAlvetor.ABCpdf13.ad.bjx(1460749816), true, false, false, ElementFactories.AutodetectFactory, value); }
		}
		/// <summary>
		/// Additional actions to be performed when the page is opened or closed.
		/// </summary>
		public PageObjectAdditionalActionsElement EntryAA
		{
			get
			{
				if (mEntryAA == null) mEntryAA = GetElement<PageObjectAdditionalActionsElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743314), false, null);
				return mEntryAA;
			}
			set { mEntryAA = SetElement<PageObjectAdditionalActionsElement>(WebAlvetor.ABCpdf13.ad.bjx(1460743314), false, null, value); }
		}
		/// <summary>
		/// A page-piece dictionary associated with the page.
		/// </summary>
		public DictElement<PagePieceDataElement> EntryPieceInfo
		{
			get
			{
				if (mEntryPieceInfo == null) mEntryPieceInfo = GetDictElement<PagePieceDataElement>(WebAlvetor.ABCpdf13.ad.bjx(1460740919), false, null);
				return mEntryPieceInfo;
			}
			set { mEntryPieceInfo = SetDictElement<PagePieceDataElement>(WebAlvetor.ABCpdf13.ad.bjx(1460740919), false, null, value); }
		}
		/// <summary>
		/// The integer key of the page's entry in the structural parent tree.
		/// </summary>
		public int? EntryStructParents
		{
			get { return GetNum(WebAlvetor.ABCpdf13.ad.bjx(1460792588)); }
			set { SetNum(WebAlvetor.ABCpdf13.ad.bjx(1460792588), value); }
		}
		/// <summary>
		/// A digital identifier marking the page.
		/// </summary>
		public string EntryID
		{
			get { return GetString(WebAlvetor.ABCpdf13.ad.bjx(1460796346)); }
			set { SetString(WebAlvetor.ABCpdf13.ad.bjx(1460796346), value); }
		}
		/// <summary>
		/// The page's prefered zoom factor, that is, the magnification at which it is shown on the screen.
		/// </summary>
		public double? EntryPZ
		{
			get { return GetReal(WebAlvetor.ABCpdf13.ad.bjx(1460772145)); }
			set { SetReal(WebAlvetor.ABCpdf13.ad.bjx(1460772145), value); }
		}
		/// <summary>
		/// A separation dictionary containing information needed to generate color separations for the page.
		/// </summary>
		public SeparationElement EntrySeparationInfo
		{
			get
			{
				if (mEntrySeparationInfo == null) mEntrySeparationInfo = GetElement<SeparationElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772127), false, null);
				return mEntrySeparationInfo;
			}
			set { mEntrySeparationInfo = SetElement<SeparationElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772127), false, null, value); }
		}
		/// <summary>
		/// The page's tab order.
		/// </summary>
		public string EntryTabs
		{
			get { return GetName(WebAlvetor.ABCpdf13.ad.bjx(1460736749)); }
			set { SetName(WebAlvetor.ABCpdf13.ad.bjx(1460736749), value); }
		}
		/// <summary>
		/// The template that created the page.
		/// </summary>
		public string EntryTemplateInstantiated
		{
			get { return GetName(WebAlvetor.ABCpdf13.ad.bjx(1460772222)); }
			set { SetName(WebAlvetor.ABCpdf13.ad.bjx(1460772222), value); }
		}
		/// <summary>
		/// The presentation step dictionary that is a child of the current leaf node in the navigation node tree.
		/// </summary>
		public NavigationNodeElement EntryPresSteps
		{
			get
			{
				if (mEntryPresSteps == null) mEntryPresSteps = GetElement<NavigationNodeElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772176), false, null);
				return mEntryPresSteps;
			}
			set { mEntryPresSteps = SetElement<NavigationNodeElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772176), false, null, value); }
		}
		/// <summary>
		/// Defines the size of default user space units (1/72nd of an inch).
		/// </summary>
		public double? EntryUserUnit
		{
			get { return GetReal(WebAlvetor.ABCpdf13.ad.bjx(1460772160)); }
			set { SetReal(WebAlvetor.ABCpdf13.ad.bjx(1460772160), value); }
		}
		/// <summary>
		/// An array of viewport dictionaries defining rectangular regions of the page.
		/// </summary>
		public ArrayElement<ViewportElement> EntryVP
		{
			get
			{
				if (mEntryVP == null) mEntryVP = GetArrayElement<ViewportElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772136), false, false, false, null);
				return mEntryVP;
			}
			set { mEntryVP = SetArrayElement<ViewportElement>(WebAlvetor.ABCpdf13.ad.bjx(1460772136), false, false, false, null, value); }
		}
		/// <summary>
		/// An array of the page's associated files.
		/// </summary>
		public ArrayElement<FileSpecificationElement> EntryAF
		{
			get
			{
				// Items are built through the file specification factory rather than the default
				// one.
				if (mEntryAF == null) mEntryAF = GetArrayElement<FileSpecificationElement>(WebAlvetor.ABCpdf13.ad.bjx(1460742418), false, false, false, ElementFactories.FileSpecificationFactory);
				return mEntryAF;
			}
			set { mEntryAF = SetArrayElement<FileSpecificationElement>(WebAlvetor.ABCpdf13.ad.bjx(1460742418), false, false, false, ElementFactories.FileSpecificationFactory, value); }
		}
		/// <summary>
		/// An array defining the page's output intents.
		/// </summary>
		public ArrayElement<OutputIntentElement> EntryOutputIntents
		{
			get
			{
				if (mEntryOutputIntents == null) mEntryOutputIntents = GetArrayElement<OutputIntentElement>(WebAlvetor.ABCpdf13.ad.bjx(1460740939), false, false, false, null);
				return mEntryOutputIntents;
			}
			set { mEntryOutputIntents = SetArrayElement<OutputIntentElement>(WebAlvetor.ABCpdf13.ad.bjx(1460740939), false, false, false, null, value); }
		}
		/// <summary>
		/// A dictionary containing document part hierarchy metadata for the page.
		/// </summary>
		public DocumentPartElement EntryDPart
		{
			get
			{
				if (mEntryDPart == null) mEntryDPart = GetElement<DocumentPartElement>(WebAlvetor.ABCpdf13.ad.bjx(1460793888), true, null);
				return mEntryDPart;
			}
			set { mEntryDPart = SetElement<DocumentPartElement>(WebAlvetor.ABCpdf13.ad.bjx(1460793888), true, null, value); }
		}
		/// <summary>
		/// Private. Clears element cache.
		/// </summary>
		public override void ClearCache()
		{
			// The base cache is cleared first, then each cached field of this class is reset. Any
			// cached entry field added to the class also needs a line here, or it will go stale
			// after a change to the underlying dictionary.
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
	}
}
