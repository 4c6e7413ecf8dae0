/*
 * Wraps a PDF page dictionary as a typed element. Each entry is exposed through a property that
 * reads from or writes to the underlying dictionary atom, and element-valued entries are cached in
 * protected fields after their first read. The constructors either bind to an existing atom or
 * indirect object, throwing ArgumentException when that fails, or create a new dictionary in the
 * host of a related element. GetEntryVersion lets the base answer first, then maps the remaining
 * entry keys to a PDF version. Validate checks the entries in a fixed sequence, opening a
 * validation section for each before reporting on it. ClearCache drops every cached field so that
 * the next read goes back to the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.ABCpdf12.Atoms;
using WebAlvetor.ABCpdf12.Objects;

namespace WebAlvetor.ABCpdf12.Elements
{
	public class PageObjectElement : Element
	{
		/// <summary>
		/// Every other constructor chains here, so a page starts out indirect unless
		/// CreationOptions.Direct later turns this off.
		/// </summary>
		public PageObjectElement()
		{
			Indirect = true;
		} 

		/// <exclude />
		#region Obfuscated
		public PageObjectElement(Atom atom, IndirectObject host) : this()
		{
			// Assign resolves to the override below, so this throws both when the base rejects the
			// atom and when the atom is not a DictAtom.
			if (!Assign(atom, host))
			{
				throw new ArgumentException(ad.bjx(1460745371));
			}
		}
		
		/// <exclude />
		public PageObjectElement(IndirectObject obj) : this()
		{
			// Throws as soon as the indirect object cannot be assigned, so a constructed instance
			// is always bound to something Assign accepted.
			if (!Assign(obj))
			{
				throw new ArgumentException(ad.bjx(1460743007));
			}
		}

		/// <exclude />
		public PageObjectElement(Element relation, CreationOptions options = CreationOptions.Default) : this()
		{
			// CreationOptions.Default matches neither test, so Indirect keeps the true set by
			// this(). Indirect only changes to false when Direct is passed explicitly.
			if (options == CreationOptions.Indirect)
			{
				Indirect = true;
			}
			if (options == CreationOptions.Direct)
			{
				Indirect = false;
			}

			// The new dictionary is created in the same host as relation. A null relation fails
			// here with NullReferenceException, after Indirect has already been set.
			Create(relation.Host);
		}

		/// <exclude />
		public override bool Assign(Atom atom, IndirectObject host)
		{
			// The base assignment runs first because of short-circuit evaluation. The dictionary
			// check is made only on the Atom the base has just set, and only when the base
			// succeeded.
			return base.Assign(atom, host) && Atom is DictAtom;
		}

		/// <exclude />
		public override object Clone()
		{
			// The current Indirect flag is passed along with the instance, so the clone call
			// depends on whatever direct or indirect choice was made at construction or since.
			return Clone(this, Indirect);
		}

		/// <exclude />
		internal override void GetRequiredEntries(List<String> entries)
		{
			// The base entries come first and these eight strings are appended after them. The
			// same list is shared across the chain, and nothing here removes duplicates.
			base.GetRequiredEntries(entries);
			entries.AddRange(new String[] {ad.bjx(1460759067), ad.bjx(1460761843), ad.bjx(1460792607), ad.bjx(1460761603), ad.bjx(1460772493), ad.bjx(1460792588), ad.bjx(1460772222), ad.bjx(1460793888)});
		}

		/// <exclude />
		public override PDFVersion GetEntryVersion(string entry)
		{
		    // An answer from the base, meaning anything other than PDFVersion.None, wins over
		    // every mapping below.
		    PDFVersion version = base.GetEntryVersion(entry);
		    if (version != PDFVersion.None)
	        {
	            return version;
	        }
		   // The groups are tested in order and the first match decides. A key found in none of
		   // them falls through and returns the base's None unchanged.
		   if (entry == ad.bjx(1460759067)
			   || entry == ad.bjx(1460761843)
			   || entry == ad.bjx(1460761603)
			   || entry == ad.bjx(1460772493)
			   || entry == ad.bjx(1460743916)
			   || entry == ad.bjx(1460742451)
			   || entry == ad.bjx(1460790677)
			   || entry == ad.bjx(1460793309)
			   || entry == ad.bjx(1460749816))
		   {
			   version = PDFVersion.PDF10;
		   }
		   else if (entry == ad.bjx(1460735072)
			   || entry == ad.bjx(1460771107)
			   || entry == ad.bjx(1460743102))
		   {
			   version = PDFVersion.PDF11;
		   }
		   else if (entry == ad.bjx(1460743314))
		   {
			   version = PDFVersion.PDF12;
		   }
		   else if (entry == ad.bjx(1460792607)
			   || entry == ad.bjx(1460743902)
			   || entry == ad.bjx(1460743887)
			   || entry == ad.bjx(1460743873)
			   || entry == ad.bjx(1460740919)
			   || entry == ad.bjx(1460792588)
			   || entry == ad.bjx(1460796346)
			   || entry == ad.bjx(1460772145)
			   || entry == ad.bjx(1460772127))
		   {
			   version = PDFVersion.PDF13;
		   }
		   else if (entry == ad.bjx(1460772195)
			   || entry == ad.bjx(1460793488)
			   || entry == ad.bjx(1460743344))
		   {
			   version = PDFVersion.PDF14;
		   }
		   else if (entry == ad.bjx(1460736749)
			   || entry == ad.bjx(1460772222)
			   || entry == ad.bjx(1460772176))
		   {
			   version = PDFVersion.PDF15;
		   }
		   else if (entry == ad.bjx(1460772160)
			   || entry == ad.bjx(1460772136))
		   {
			   version = PDFVersion.PDF16;
		   }
		   else if (entry == ad.bjx(1460742418)
			   || entry == ad.bjx(1460740939)
			   || entry == ad.bjx(1460793888))
		   {
			   version = PDFVersion.PDF20;
		   }
		   return version;
		}

		/// <exclude />
		public override void Validate(Validation validation)
		{
			try
			{
				// When Start declines this element, the return still passes through the finally
				// block, so Finish(this) is called and ValidationContext is cleared even on this
				// early exit.
				if (!validation.Start(this))
				{
					return;
				}

				base.Validate(validation);
				// Nested checks such as ReportNotIndirectObject are sent through this property. It
				// stays set until the finally block, and the array loops below copy it onto their
				// arrays.
				ValidationContext = validation;

				// The report calls below take no entry key, so each entry's Start must come before
				// the checks made on that entry.
				validation.Start(ad.bjx(1460759067));
				{
					var type = EntryType;
					// An absent Type is reported as missing. A present Type is accepted only if it
					// equals one of the two strings below; otherwise the actual value is reported.
					if (type == null)
					{
						validation.ReportMissingRequiredEntry();
					}
					else if (type != ad.bjx(1460742473) && type != ad.bjx(1460776903))
					{
						validation.ReportIncorrectEntryValue(type);
					}
				}

				validation.Start(ad.bjx(1460761843));
				{
					// Parent is required. A parent without a Ref, meaning it is held directly
					// rather than as an indirect object, is reported, but it is still validated
					// afterwards.
					var parent = EntryParent;
					if (parent == null)
					{
						validation.ReportMissingRequiredEntry();
					}
					else
					{
						if (parent.Ref == null)
						{
							if (ValidationContext != null)
							{
								ValidationContext.ReportNotIndirectObject();
							}
						}
						parent.Validate(validation);
					}
				}
				
				validation.Start(ad.bjx(1460792607));
				{
	                var value = EntryLastModified;
				}

				validation.Start(ad.bjx(1460761603));
				validation.Start(ad.bjx(1460761603));
				{
					// When the page has no Resources of its own, the search walks up the Parent
					// chain and takes the first ancestor that has one. Missing is reported only if
					// no ancestor has it either.
					var value = EntryResources;
					if (value == null)
					{
				       PageTreeNodeElement parent = EntryParent;
				       // Object IDs that have already been visited stop the walk if the parent
				       // links form a loop. For example, page, node 5, node 7, node 5 ends on the
				       // second 5 without finding anything.
				       var trace = new HashSet<Int32>();
				       while (parent != null && parent.Object != null)
				       {
				          var id = parent.Object.ID;
				          if (trace.Contains(id))
				          {
				             break;
				          }
				          trace.Add(id);
				          value = parent.EntryResources;
				          if (value != null)
				          {
				             break;
				          }
				          parent = parent.EntryParent;
				       }
				       if (value == null)
				       {
				          validation.ReportMissingRequiredEntry();
				       }
					   value = null;
					}
					if (value != null)
					{
						value.Validate(validation);
					}
				}
				
				validation.Start(ad.bjx(1460772493));
				validation.Start(ad.bjx(1460772493));
				{
					// MediaBox uses the same upward search as Resources, including cycle detection
					// by object ID, before reporting the entry as missing.
					var value = EntryMediaBox;
					if (value == null)
					{
					   PageTreeNodeElement parent = EntryParent;
					   var trace = new HashSet<Int32>();
					   while (parent != null && parent.Object != null)
					   {
						   var id = parent.Object.ID;
						   if (trace.Contains(id))
						   {
						      break;
						   }
						   trace.Add(id);
						   value = parent.EntryMediaBox;
						   if (value != null)
						   {
						      break;
						   }
						   parent = parent.EntryParent;
					   }
					   if (value == null)
					   {
						   validation.ReportMissingRequiredEntry();
					   }
					   value = null;
					}
					if (value != null)
					{
						value.Validate(validation);
					}
				}
				
				validation.Start(ad.bjx(1460743916));
				{
					// CropBox and the entries that follow are optional: each one is validated only
					// when present, and its absence is never reported.
					var value = EntryCropBox;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460743902));
				{
					var value = EntryBleedBox;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460743887));
				{
					var value = EntryTrimBox;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460743873));
				{
					var value = EntryArtBox;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460772195));
				{
					var value = EntryBoxColorInfo;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460742451));
				{
					var value = EntryContents;
					if (value != null)
					{
						// The getter has just stored this array in mEntryContents, so the field is
						// non-null here. Its ValidationContext is reset in finally even if an
						// element throws. Null elements are skipped.
						var length = value.Count;
						try
						{
							mEntryContents.ValidationContext = ValidationContext;
							for (var i = 0; i < length; i++)
							{
								var val = value[i];
								if (val != null)
								{
									val.Validate(validation);
								}
							}
						}
						finally
						{
							mEntryContents.ValidationContext = null;
						}
					}
				}

				validation.Start(ad.bjx(1460790677));
				{
					var value = EntryRotate;
				}

				validation.Start(ad.bjx(1460793488));
				{
					var value = EntryGroup;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460793309));
				{
					var value = EntryThumb;
					if (value != null)
					{
						// Like Parent, a Thumb that is not indirect is reported but still
						// validated.
						if (value.Ref == null)
						{
							if (ValidationContext != null)
							{
								ValidationContext.ReportNotIndirectObject();
							}
						}
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460735072));
				{
					var value = EntryB;
					if (value != null)
					{
						// The bead array follows the same pattern as Contents: the context is lent
						// to the array for the loop only, and null items are skipped.
						var length = value.Count;
						try
						{
							mEntryB.ValidationContext = ValidationContext;
							for (var i = 0; i < length; i++)
							{
								var val = value[i];
								if (val != null)
								{
									val.Validate(validation);
								}
							}
						}
						finally
						{
							mEntryB.ValidationContext = null;
						}
					}
				}

				validation.Start(ad.bjx(1460771107));
				{
					var value = EntryDur;
				}

				validation.Start(ad.bjx(1460743102));
				{
					var value = EntryTrans;
					if (value != null)
					{
						value.Validate(validation);
					}
				}
				
				validation.Start(ad.bjx(1460749816));
				{
				   // Annotations are validated one by one with the array's context set for the
				   // duration. A null slot is skipped rather than reported.
				   var annots = EntryAnnots;
					if (annots != null)
					{
						var length = annots.Count;
						try
						{
							mEntryAnnots.ValidationContext = ValidationContext;
							for (var i = 0; i < length; i++)
							{
								var value = annots[i];
								if (value != null)
								{
									value.Validate(validation);
								}
							}
						}
						finally
						{
							mEntryAnnots.ValidationContext = null;
						}
					}
				}

				validation.Start(ad.bjx(1460743314));
				{
					var value = EntryAA;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460743344));
				{
					var value = EntryMetadata;
					if (value != null)
					{
						// A Metadata entry without a Ref is reported as not indirect and is then
						// validated anyway.
						if (value.Ref == null)
						{
							if (ValidationContext != null)
							{
								ValidationContext.ReportNotIndirectObject();
							}
						}
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460740919));
				{
					var value = EntryPieceInfo;
					if (value != null)
					{
						// Each key/value pair in the PieceInfo dictionary is visited, and only the
						// non-null values are validated. The keys themselves are not checked.
						foreach (var val in value)
						{
							if (val.Value != null)
							{
								val.Value.Validate(validation);
							}
						}
					}
				}

				validation.Start(ad.bjx(1460792588));
				{
					var value = EntryStructParents;
				}

				validation.Start(ad.bjx(1460796346));
				{
					var value = EntryID;
				}

				validation.Start(ad.bjx(1460772145));
				{
					var value = EntryPZ;
				}

				validation.Start(ad.bjx(1460772127));
				{
					var value = EntrySeparationInfo;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460736749));
				{
					var value = EntryTabs;
					// An absent Tabs entry passes. A present one must equal one of the five listed
					// strings, otherwise its value is reported.
					if (value != null
						&& value != ad.bjx(1460739766)
						&& value != ad.bjx(1460742627)
						&& value != ad.bjx(1460736738)
						&& value != ad.bjx(1460739668)
						&& value != ad.bjx(1460735384))
					{
						validation.ReportIncorrectEntryValue(value);
					}
				}

				validation.Start(ad.bjx(1460772222));
				{
					var value = EntryTemplateInstantiated;
				}

				validation.Start(ad.bjx(1460772176));
				{
					var value = EntryPresSteps;
					if (value != null)
					{
						value.Validate(validation);
					}
				}

				validation.Start(ad.bjx(1460772160));
				{
					var value = EntryUserUnit;
					// A lifted comparison with null is false in C#, so an absent UserUnit is not
					// reported. Zero or a negative value is reported as text; for example, -1 is
					// reported as "-1".
					if (value <= 0)
					{
						validation.ReportIncorrectEntryValue(value.ToString());
					}
				}

				validation.Start(ad.bjx(1460772136));
				{
					var value = EntryVP;
					if (value != null)
					{
						var length = value.Count;
						try
						{
							mEntryVP.ValidationContext = ValidationContext;
							for (var i = 0; i < length; i++)
							{
								var val = value[i];
								if (val != null)
								{
									val.Validate(validation);
								}
							}
						}
						finally
						{
							mEntryVP.ValidationContext = null;
						}
					}
				}
				
				validation.Start(ad.bjx(1460742418));
				{
					var value = EntryAF;
					if (value != null)
					{
						var length = value.Count;
						try
						{
							mEntryAF.ValidationContext = ValidationContext;
							for (var i = 0; i < length; i++)
							{
								var val = value[i];
								if (val != null)
								{
									val.Validate(validation);
								}
							}
						}
						finally
						{
							mEntryAF.ValidationContext = null;
						}
					}
				}

				validation.Start(ad.bjx(1460740939));
				{
					var value = EntryOutputIntents;
					if (value != null)
					{
						var length = value.Count;
						try
						{
							mEntryOutputIntents.ValidationContext = ValidationContext;
							for (var i = 0; i < length; i++)
							{
								var val = value[i];
								if (val != null)
								{
									val.Validate(validation);
								}
							}
						}
						finally
						{
							mEntryOutputIntents.ValidationContext = null;
						}
					}
				}

				validation.Start(ad.bjx(1460793888));
				{
					var value = EntryDPart;
					if (value != null)
					{
						// DPart gets the same indirect-object check as Parent, Thumb and Metadata.
						if (value.Ref == null)
						{
							if (ValidationContext != null)
							{
								ValidationContext.ReportNotIndirectObject();
							}
						}
						value.Validate(validation);
					}
				}
			}
			catch (Exception e)
			{
				// An exception from any entry is reported against this page instead of
				// propagating. The entries after the one that threw are not checked in that run.
				validation.ReportException(this, e);
			}
			finally
			{
				// Clearing the context before Finish leaves nothing pointing at this validation
				// once the page is done, whatever path led here.
				ValidationContext = null;
				validation.Finish(this);
			}
		}
		#endregion


		/// <summary>
		/// Each of these fields is filled lazily by its property getter and emptied by ClearCache.
		/// A null field means either the entry was never read or it was absent when last read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected PageTreeNodeElement mEntryParent;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected ResourceElement mEntryResources;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryMediaBox;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryCropBox;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryBleedBox;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryTrimBox;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected RectangleElement mEntryArtBox;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] protected BoxColorInformationElement mEntryBoxColorInfo;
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

		/// <summary>
		/// The Type entry.
		/// </summary>
		public String EntryType
		{
			// Name-valued entries such as Type, Tabs and TemplateInstantiated have no cache field
			// and are read from the dictionary on every access.
			get { return GetName(ad.bjx(1460759067)); }
			set { SetName(ad.bjx(1460759067), value); }
		}

		/// <summary>
		/// The Parent entry.
		/// </summary>
		public PageTreeNodeElement EntryParent
		{
			// When the lookup returns null, nothing is stored, so the next read looks again.
			// Parent, Thumb and DPart are the only entries that pass true here, and they are also
			// the entries Validate checks for a Ref.
			get { return mEntryParent ?? (mEntryParent = GetElement<PageTreeNodeElement>(ad.bjx(1460761843), true, null)); }
			// The field takes the result of SetElement rather than value, so the cache holds
			// whatever element the dictionary now refers to.
			set { mEntryParent = SetElement(ad.bjx(1460761843), true, null, value); }
		}

		/// <summary>
		/// The LastModified entry.
		/// </summary>
		public String EntryLastModified
		{
			// String and numeric entries are not cached, so a change made directly to the
			// dictionary shows up here at once.
			get { return GetString(ad.bjx(1460792607)); }
			set { SetString(ad.bjx(1460792607), value); }
		}

		/// <summary>
		/// The Resources entry.
		/// </summary>
		public ResourceElement EntryResources
		{
			// Resources is read only from this page's own dictionary. The inheritance from
			// ancestors happens only inside Validate, not here.
			get { return mEntryResources ?? (mEntryResources = GetElement<ResourceElement>(ad.bjx(1460761603), false, null)); }
			set { mEntryResources = SetElement(ad.bjx(1460761603), false, null, value); }
		}

		/// <summary>
		/// The MediaBox entry.
		/// </summary>
		public RectangleElement EntryMediaBox
		{
			get { return mEntryMediaBox ?? (mEntryMediaBox = GetElement<RectangleElement>(ad.bjx(1460772493), false, null)); }
			set { mEntryMediaBox = SetElement(ad.bjx(1460772493), false, null, value); }
		}

		/// <summary>
		/// The CropBox entry.
		/// </summary>
		public RectangleElement EntryCropBox
		{
			get { return mEntryCropBox ?? (mEntryCropBox = GetElement<RectangleElement>(ad.bjx(1460743916), false, null)); }
			set { mEntryCropBox = SetElement(ad.bjx(1460743916), false, null, value); }
		}

		/// <summary>
		/// The BleedBox entry.
		/// </summary>
		public RectangleElement EntryBleedBox
		{
			get { return mEntryBleedBox ?? (mEntryBleedBox = GetElement<RectangleElement>(ad.bjx(1460743902), false, null)); }
			set { mEntryBleedBox = SetElement(ad.bjx(1460743902), false, null, value); }
		}

		/// <summary>
		/// The TrimBox entry.
		/// </summary>
		public RectangleElement EntryTrimBox
		{
			get { return mEntryTrimBox ?? (mEntryTrimBox = GetElement<RectangleElement>(ad.bjx(1460743887), false, null)); }
			set { mEntryTrimBox = SetElement(ad.bjx(1460743887), false, null, value); }
		}

		/// <summary>
		/// The ArtBox entry.
		/// </summary>
		public RectangleElement EntryArtBox
		{
			get { return mEntryArtBox ?? (mEntryArtBox = GetElement<RectangleElement>(ad.bjx(1460743873), false, null)); }
			set { mEntryArtBox = SetElement(ad.bjx(1460743873), false, null, value); }
		}

		/// <summary>
		/// The BoxColorInfo entry.
		/// </summary>
		public BoxColorInformationElement EntryBoxColorInfo
		{
			get { return mEntryBoxColorInfo ?? (mEntryBoxColorInfo = GetElement<BoxColorInformationElement>(ad.bjx(1460772195), false, null)); }
			set { mEntryBoxColorInfo = SetElement(ad.bjx(1460772195), false, null, value); }
		}

		/// <summary>
		/// The Contents entry.
		/// </summary>
		public ArrayElement<StreamElement> EntryContents
		{
			// Contents is the only array property whose second flag is true. Every other array
			// passes false in that position.
			get { return mEntryContents ?? (mEntryContents = GetArrayElement<StreamElement>(ad.bjx(1460742451), true, true, false, null)); }
			set { mEntryContents = SetArrayElement(ad.bjx(1460742451), true, true, false, null, value); }
		}

		/// <summary>
		/// The Rotate entry.
		/// </summary>
		public Int32? EntryRotate
		{
			// Rotate, StructParents, Dur, PZ and UserUnit are nullable, so an absent entry reads
			// as null rather than zero.
			get { return GetNum(ad.bjx(1460790677)); }
			set { SetNum(ad.bjx(1460790677), value); }
		}

		/// <summary>
		/// The Group entry.
		/// </summary>
		public GroupAttributesElement EntryGroup
		{
			get { return mEntryGroup ?? (mEntryGroup = GetElement<GroupAttributesElement>(ad.bjx(1460793488), false, null)); }
			set { mEntryGroup = SetElement(ad.bjx(1460793488), false, null, value); }
		}

		/// <summary>
		/// The Thumb entry.
		/// </summary>
		public ImageXObjectElement EntryThumb
		{
			get { return mEntryThumb ?? (mEntryThumb = GetElement<ImageXObjectElement>(ad.bjx(1460793309), true, null)); }
			set { mEntryThumb = SetElement(ad.bjx(1460793309), true, null, value); }
		}

		/// <summary>
		/// The B entry.
		/// </summary>
		public ArrayElement<BeadElement> EntryB
		{
			get { return mEntryB ?? (mEntryB = GetArrayElement<BeadElement>(ad.bjx(1460735072), true, false, false, null)); }
			set { mEntryB = SetArrayElement(ad.bjx(1460735072), true, false, false, null, value); }
		}

		/// <summary>
		/// The Dur entry.
		/// </summary>
		public Double? EntryDur
		{
			get { return GetReal(ad.bjx(1460771107)); }
			set { SetReal(ad.bjx(1460771107), value); }
		}

		/// <summary>
		/// The Trans entry.
		/// </summary>
		public TransitionElement EntryTrans
		{
			get { return mEntryTrans ?? (mEntryTrans = GetElement<TransitionElement>(ad.bjx(1460743102), false, null)); }
			set { mEntryTrans = SetElement(ad.bjx(1460743102), false, null, value); }
		}

		/// <summary>
		/// The Annots entry.
		/// </summary>
		public ArrayElement<AnnotationElement> EntryAnnots
		{
			// Annots passes ElementFactories.AutodetectFactory and AF passes
			// FileSpecificationFactory. All the other array and element properties pass null.
			get { return mEntryAnnots ?? (mEntryAnnots = GetArrayElement<AnnotationElement>(ad.bjx(1460749816), true, false, false, ElementFactories.AutodetectFactory)); }
			set { mEntryAnnots = SetArrayElement(ad.bjx(1460749816), true, false, false, ElementFactories.AutodetectFactory, value); }
		}

		/// <summary>
		/// The AA entry.
		/// </summary>
		public PageObjectAdditionalActionsElement EntryAA
		{
			get { return mEntryAA ?? (mEntryAA = GetElement<PageObjectAdditionalActionsElement>(ad.bjx(1460743314), false, null)); }
			set { mEntryAA = SetElement(ad.bjx(1460743314), false, null, value); }
		}

		/// <summary>
		/// The PieceInfo entry.
		/// </summary>
		public DictElement<PagePieceDataElement> EntryPieceInfo
		{
			// PieceInfo is the only dictionary-of-elements property. Validate iterates its pairs
			// instead of indexing into it.
			get { return mEntryPieceInfo ?? (mEntryPieceInfo = GetDictElement<PagePieceDataElement>(ad.bjx(1460740919), false, null)); }
			set { mEntryPieceInfo = SetDictElement(ad.bjx(1460740919), false, null, value); }
		}

		/// <summary>
		/// The StructParents entry.
		/// </summary>
		public Int32? EntryStructParents
		{
			get { return GetNum(ad.bjx(1460792588)); }
			set { SetNum(ad.bjx(1460792588), value); }
		}
		
		/// <summary>
		/// The ID entry.
		/// </summary>
		public String EntryID
		{
			get { return GetString(ad.bjx(1460796346)); }
			set { SetString(ad.bjx(1460796346), value); }
		}

		/// <summary>
		/// The PZ entry.
		/// </summary>
		public Double? EntryPZ
		{
			get { return GetReal(ad.bjx(1460772145)); }
			set { SetReal(ad.bjx(1460772145), value); }
		}

		/// <summary>
		/// The SeparationInfo entry.
		/// </summary>
		public SeparationElement EntrySeparationInfo
		{
			get { return mEntrySeparationInfo ?? (mEntrySeparationInfo = GetElement<SeparationElement>(ad.bjx(1460772127), false, null)); }
			set { mEntrySeparationInfo = SetElement(ad.bjx(1460772127), false, null, value); }
		}

		/// <summary>
		/// The Tabs entry.
		/// </summary>
		public String EntryTabs
		{
			get { return GetName(ad.bjx(1460736749)); }
			set { SetName(ad.bjx(1460736749), value); }
		}

		/// <summary>
		/// The TemplateInstantiated entry.
		/// </summary>
		public String EntryTemplateInstantiated
		{
			get { return GetName(ad.bjx(1460772222)); }
			set { SetName(ad.bjx(1460772222), value); }
		}

		/// <summary>
		/// The PresSteps entry.
		/// </summary>
		public NavigationNodeElement EntryPresSteps
		{
			get { return mEntryPresSteps ?? (mEntryPresSteps = GetElement<NavigationNodeElement>(ad.bjx(1460772176), false, null)); }
			set { mEntryPresSteps = SetElement(ad.bjx(1460772176), false, null, value); }
		}

		/// <summary>
		/// The UserUnit entry.
		/// </summary>
		public Double? EntryUserUnit
		{
			// Validate reports a stored UserUnit of zero or less, but this setter accepts any
			// value.
			get { return GetReal(ad.bjx(1460772160)); }
			set { SetReal(ad.bjx(1460772160), value); }
		}

		/// <summary>
		/// The VP entry.
		/// </summary>
		public ArrayElement<ViewportElement> EntryVP
		{
			get { return mEntryVP ?? (mEntryVP = GetArrayElement<ViewportElement>(ad.bjx(1460772136), false, false, false, null)); }
			set { mEntryVP = SetArrayElement(ad.bjx(1460772136), false, false, false, null, value); }
		}

		/// <summary>
		/// The AF entry.
		/// </summary>
		public ArrayElement<FileSpecificationElement> EntryAF
		{
			get { return mEntryAF ?? (mEntryAF = GetArrayElement<FileSpecificationElement>(ad.bjx(1460742418), false, false, false, ElementFactories.FileSpecificationFactory)); }
			set { mEntryAF = SetArrayElement(ad.bjx(1460742418), false, false, false, ElementFactories.FileSpecificationFactory, value); }
		}

		/// <summary>
		/// The OutputIntents entry.
		/// </summary>
		public ArrayElement<OutputIntentElement> EntryOutputIntents
		{
			get { return mEntryOutputIntents ?? (mEntryOutputIntents = GetArrayElement<OutputIntentElement>(ad.bjx(1460740939), false, false, false, null)); }
			set { mEntryOutputIntents = SetArrayElement(ad.bjx(1460740939), false, false, false, null, value); }
		}

		/// <summary>
		/// The DPart entry.
		/// </summary>
		public DocumentPartElement EntryDPart
		{
			get { return mEntryDPart ?? (mEntryDPart = GetElement<DocumentPartElement>(ad.bjx(1460793888), true, null)); }
			set { mEntryDPart = SetElement(ad.bjx(1460793888), true, null, value); }
		}

		/// <exclude />
		public override void ClearCache()
		{
			// The base cache is cleared first, then all twenty-two cached fields. A new cached
			// property needs its field reset here too, or it will keep returning a stale element.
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
