/*
 * Runs the final whole-document PDF/A pass. It checks that a first page exists, seeds a validation
 * queue from the catalog or the cross-reference stream, and drains that queue by resolving each
 * object's definition. It then re-scans the collected page contents and content streams with one
 * shared content-stream validator. For PDF/A-1 it also checks XMP metadata against the Info
 * dictionary, Type 3 glyph widths, font embedding and glyph coverage, and device color use against
 * the output intent. ValidateReported settles the effective version before the queue is seeded,
 * and the Add* helpers fill the lists that these later passes read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Internal.PdfValidation;
using WebAlvetor.ABCpdf10.Internal.Render;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Internal.PdfA
{
	internal partial class PdfAValidator : PdfValidator
	{
		/// <summary>
		/// The steps run in a fixed order. The Type 3 width table is built after the Contents pass
		/// and before the content-stream pass, because that pass removes matched glyphs from the
		/// fonts. The font and color checks read what both passes collected.
		/// </summary>
		private void CompleteValidation()
		{
			// With no pages there is no first page to build the content-stream validator from, so
			// validation stops after one error.
			if (_doc.PageCount <= 0)
			{
				AddError(PdfAClause.None, "No page exists.");
				return;
			}
			Page page = _doc.ObjectSoup[_doc.Page] as Page;
			if (page == null)
			{
				AddError(PdfAClause.None, "The first page is invalid.");
				return;
			}
			_contentStreamValidator = new PdfAContentStreamValidator(page);
			ClearValidation();
			foreach (ValidationObject value in _objList.Values)
			{
				// Contexts are cleared before any are added below, so each object starts this run
				// with no contexts.
				value.ClearContext();
			}
			bool flag = false;
			ValidationObject validationObject3 = null;
			ValidationObject validationObject = ResolveObj(_doc.Root, null, ref flag);
			if (validationObject != null)
				ValidateReported(validationObject.Object);
			if (IsPdfAPart1)
			{
				// A profile id is produced only when the first output intent has subtype
				// GTS_PDFA1; otherwise the id is 0 and the profile lookup is skipped.
				int outputProfileId = (_doc.GetInfo(_doc.Root, "/OutputIntents*[0]*/S*:Name") != "GTS_PDFA1") ? 0 : _doc.GetInfoInt(_doc.Root, "/OutputIntents*[0]*/DestOutputProfile:Ref");
				ValidationObject outputProfileObj = ((outputProfileId == 0) ? null : ResolveObj(outputProfileId, null));
				IccProfile outputProfile = ((outputProfileObj == null) ? null : (outputProfileObj.Object as IccProfile));
				if (outputProfile != null)
				{
					// A profile with any other signature signals nothing here.
					switch (outputProfile.ColorSpaceSignature)
					{
						case "RGB":
							SignalGlobal(outputProfileObj, ExistenceSignal.NewGlobal(3));
							break;
						case "CMYK":
							SignalGlobal(outputProfileObj, ExistenceSignal.NewGlobal(4));
							break;
					}
				}
			}
			// Below 1.5, or when there is no cross-reference stream, the catalog alone seeds the
			// queue. Otherwise the trailer stream is queued first, and the catalog is queued
			// directly only when the trailer's Root is missing or differs from _doc.Root.
			if (_minorVer < 5 || !_hasXRefStream)
			{
				if (validationObject == null)
				{
					AddError(PdfAClause.None, "Catalog is missing.");
				}
				else
				{
					validationObject.AddContext(new ValidationContext(PdfAObjectDefinitions.GetDef(PdfObjectType.Catalog), validationObject.Atom));
					EnqueueValidation(validationObject, flag);
				}
			}
			else
			{
				StreamObject trailer = _doc.ObjectSoup.GetTrailer(_cache.Invoke);
				if (trailer == null)
				{
					AddError(PdfAClause.None, "Cross-reference stream is missing.");
					validationObject3 = null;
				}
				else
				{
					validationObject3 = new ValidationObject(trailer);
					validationObject3.AddContext(new ValidationContext(PdfAObjectDefinitions.GetDef(PdfObjectType.XRef), validationObject3.Atom));
					EnqueueValidation(validationObject3, true);
				}
				DictAtom dictAtom = ((validationObject3 == null) ? null : (validationObject3.Atom as DictAtom));
				RefAtom refAtom = ((dictAtom == null) ? null : (dictAtom["Root"] as RefAtom));
				int rootId = ((refAtom == null) ? 0 : refAtom.ID);
				if (rootId == 0 || rootId != _doc.Root)
				{
					if (validationObject == null)
					{
						AddError(PdfAClause.None, "Catalog is missing.");
					}
					else
					{
						AddError(PdfAClause.None, "Cross-reference stream specifies another catalog.");
						validationObject.AddContext(new ValidationContext(PdfAObjectDefinitions.GetDef(PdfObjectType.Catalog), validationObject.Atom));
						EnqueueValidation(validationObject, flag);
					}
				}
			}
			// ValidationCount is rechecked on every round, so objects queued while an object is
			// being validated are also processed. An object can carry several contexts, and the
			// inner loop consumes each of them.
			while (ValidationCount > 0)
			{
				ValidationObject validationObject2 = PeekValidation();
				ValidationContext context;
				while (validationObject2.NextContext(out context))
				{
					ObjectDef resolverDef = GetDef(context.Def, NewResolver(context), validationObject2.Object, validationObject2.Atom, (context.DefScope == null) ? null : context.DefScope.Parent);
					// When the resolved definition differs from the context's own, it is queued as
					// a new context on the same object rather than validated now. The inner loop
					// then picks it up, until only settled definitions get validated.
					if (resolverDef != context.Def)
					{
						ValidationContext newContext = new ValidationContext(context, resolverDef);
						validationObject2.AddContext(newContext);
					}
					else
					{
						ValidateObject(new FormatObjectDef(resolverDef, validationObject2.Object, context), PdfAClause.None, validationObject2.Atom, validationObject2, null);
					}
					validationObject2.SetNextValidated();
				}
				DequeueValidation();
			}
			// Document-level metadata comes from the catalog's Metadata entry. AddMetadata does
			// nothing when the catalog is null.
			AddMetadata((validationObject == null) ? null : (validationObject.Atom as DictAtom), isDocLevel: true);
			if (IsPdfAPart1 && _metadataList.Count > 0)
			{
				DictAtom dictAtom = null;
				DictAtom dictAtom2 = null;
				// A true Value marks document-level metadata, and only those entries are compared
				// with the Info dictionary.
				foreach (KeyValuePair<int, bool> metadata in _metadataList)
				{
					ValidationObject metadataObject = ResolveObj(metadata.Key, null);
					if (metadataObject == null)
					{
						continue;
					}
					// The trailer dictionary is looked up on the first document-level entry and
					// reused once found. It is the cross-reference stream from above, or the
					// classic trailer when the file has no cross-reference stream.
					if (metadata.Value && dictAtom == null)
					{
						if (validationObject3 != null)
						{
							dictAtom = validationObject3.Atom as DictAtom;
						}
						else if (!_hasXRefStream)
						{
							StreamObject trailer2 = _doc.ObjectSoup.GetTrailer(_cache.Invoke);
							if (trailer2 != null)
							{
								dictAtom = trailer2.Atom as DictAtom;
							}
						}
						dictAtom2 = ((dictAtom == null) ? null : (Resolve(dictAtom["Info"]) as DictAtom));
					}
					string text;
					if (metadata.Value && dictAtom2 != null)
					{
						string entryString = GetEntryString(dictAtom2, "Title");
						string entryString2 = GetEntryString(dictAtom2, "Author");
						string entryString3 = GetEntryString(dictAtom2, "Subject");
						string entryString4 = GetEntryString(dictAtom2, "Keywords");
						string entryString5 = GetEntryString(dictAtom2, "Creator");
						string entryString6 = GetEntryString(dictAtom2, "Producer");
						string entryString7 = GetEntryString(dictAtom2, "CreationDate");
						string entryString8 = GetEntryString(dictAtom2, "ModDate");
						// Each Info string is passed through GetPinnedAddress with its own handle,
						// and the eight results are joined with spaces as the ValidateXMP
						// argument. The finally block frees every handle that was allocated, even
						// if the call throws.
						GCHandle gCHandle = default(GCHandle);
						GCHandle gCHandle2 = default(GCHandle);
						GCHandle gCHandle3 = default(GCHandle);
						GCHandle gCHandle4 = default(GCHandle);
						GCHandle gCHandle5 = default(GCHandle);
						GCHandle gCHandle6 = default(GCHandle);
						GCHandle gCHandle7 = default(GCHandle);
						GCHandle gCHandle8 = default(GCHandle);
						try
						{
							text = metadataObject.Object.mIndirectObject.InvokeMethod(ObjectMethod.ValidateXMP, 0u, 1u, GetPinnedAddress(entryString, ref gCHandle) + " " + GetPinnedAddress(entryString2, ref gCHandle2) + " " + GetPinnedAddress(entryString3, ref gCHandle3) + " " + GetPinnedAddress(entryString4, ref gCHandle4) + " " + GetPinnedAddress(entryString5, ref gCHandle5) + " " + GetPinnedAddress(entryString6, ref gCHandle6) + " " + GetPinnedAddress(entryString7, ref gCHandle7) + " " + GetPinnedAddress(entryString8, ref gCHandle8));
						}
						finally
						{
							if (gCHandle.IsAllocated)
							{
								SafeUtils.GCHandle_Free(ref gCHandle);
							}
							if (gCHandle2.IsAllocated)
							{
								SafeUtils.GCHandle_Free(ref gCHandle2);
							}
							if (gCHandle3.IsAllocated)
							{
								SafeUtils.GCHandle_Free(ref gCHandle3);
							}
							if (gCHandle4.IsAllocated)
							{
								SafeUtils.GCHandle_Free(ref gCHandle4);
							}
							if (gCHandle5.IsAllocated)
							{
								SafeUtils.GCHandle_Free(ref gCHandle5);
							}
							if (gCHandle6.IsAllocated)
							{
								SafeUtils.GCHandle_Free(ref gCHandle6);
							}
							if (gCHandle7.IsAllocated)
							{
								SafeUtils.GCHandle_Free(ref gCHandle7);
							}
							if (gCHandle8.IsAllocated)
							{
								SafeUtils.GCHandle_Free(ref gCHandle8);
							}
						}
					}
					else
					{
						// Without an Info dictionary, eight zeros take the place of the addresses.
						// The middle argument is 1 only for document-level metadata.
						text = metadataObject.Object.mIndirectObject.InvokeMethod(ObjectMethod.ValidateXMP, 0u, metadata.Value ? 1u : 0u, "0 0 0 0 0 0 0 0");
					}
					AddMetadataErrors(text, metadata.Value, metadataObject);
				}
			}
			Dictionary<string, PdfAContentStreamValidator.FontData> dictionary = null;
			// Only under PDF/A-1 are fonts collected into this map and the device color signals
			// registered. The font checks further down depend on this map.
			if (IsPdfAPart1)
			{
				dictionary = new Dictionary<string, PdfAContentStreamValidator.FontData>();
				_contentStreamValidator.FontMap = dictionary;
				_contentStreamValidator.DeviceGraySignal = ExistenceSignal.NewGlobal(0);
				_contentStreamValidator.DeviceRGBSignal = ExistenceSignal.NewGlobal(1);
				_contentStreamValidator.DeviceCMYKSignal = ExistenceSignal.NewGlobal(2);
				_contentStreamValidator.UseColor = PdfColorProcessing.Color;
			}
			// _containerList and _containerIndex are updated before each stream is validated, and
			// reset to None once both passes end.
			_containerList = ContainerList.ContentsData;
			ObjectDef contents = null;
			for (int i = 0; i < _contentsDataList.Count; i++)
			{
				_containerIndex = i;
				ContentsData contentsData = _contentsDataList[i];
				ContentStream contentStream = contentsData.NewContentStream(this);
				if (contentStream != null)
				{
					_contentStreamValidator.Resources = contentsData.NewResourceResolver(_cache.ResolveObj);
					// The Contents definition is fetched once, on the first stream that exists.
					if (contents == null)
					{
						contents = PdfAObjectDefinitions.GetDef(PdfObjectType.Contents);
					}
					_contentStreamValidator.Validate(contents, contentStream);
				}
			}
			_containerList = ContainerList.AddContentsData;
			// Counts the glyphs of Type 3 fonts whose widths are consistent, to size the two
			// parallel arrays below.
			int num = 0;
			if (IsPdfAPart1)
			{
				for (int j = 0; j < _type3FontInfoList.Count; j++)
				{
					Type3FontInfo type3FontInfo = _type3FontInfoList[j];
					if (!type3FontInfo.WidthsInconsistent)
					{
						num += type3FontInfo.Glyphs.Count;
					}
				}
			}
			int[] array = null;
			Type3GlyphItem[] array2 = null;
			if (num > 0)
			{
				array = new int[num];
				array2 = new Type3GlyphItem[num];
				int num2 = 0;
				for (int k = 0; k < _type3FontInfoList.Count; k++)
				{
					Type3FontInfo type3FontInfo2 = _type3FontInfoList[k];
					if (type3FontInfo2.WidthsInconsistent)
					{
						continue;
					}
					foreach (KeyValuePair<string, Type3FontInfo.Glyph> glyph in type3FontInfo2.Glyphs)
					{
						array[num2] = glyph.Value.DescriptionId;
						array2[num2].Assign(glyph.Value.Width, type3FontInfo2, glyph.Key);
						num2++;
					}
				}
				// Sorts the description ids and moves array2 along with them, so BinarySearch can
				// find glyphs by stream object id. For example, ids 12, 7, 12 become keys 7, 12,
				// 12.
				Array.Sort(array, array2);
			}
			for (int l = 0; l < _contentStreamDataList.Count; l++)
			{
				_containerIndex = l;
				ContentStreamData contentStreamData = _contentStreamDataList[l];
				ContentStream contentStream = contentStreamData.NewContentStream(this);
				if (contentStream != null)
				{
					_contentStreamValidator.Resources = contentStreamData.NewResourceResolver(_cache.ResolveObj);
					_contentStreamValidator.UseColor = contentStreamData.UseColor;
					_contentStreamValidator.Validate(contentStreamData.Def, contentStream);
					// Glyph matching runs only when Type 3 glyphs exist and the validator reported
					// glyph metrics for this stream.
					if (array == null || !_contentStreamValidator.HasGlyphMetrics)
					{
						continue;
					}
					int id = contentStreamData.VObj.Object.ID;
					// BinarySearch may land anywhere inside a run of equal ids. The forward loop
					// covers the hit and the entries after it, and the backward loop covers those
					// before it. For keys [7,12,12,12] with a hit at 2, entries 2 and 3 are
					// removed, then entry 1 is checked. Each glyph whose width matches is removed
					// from its font's Glyphs.
					int num3 = Array.BinarySearch(array, id);
					if (num3 >= 0)
					{
						int num4 = num3;
						double glyphWidth = _contentStreamValidator.GlyphWidth;
						bool widthsMatch = true;
						do
						{
							if (array2[num4].Width != glyphWidth)
							{
								widthsMatch = false;
								break;
							}
							array2[num4].FontInfo.Glyphs.Remove(array2[num4].Name);
							num4++;
						}
						while (num4 < array.Length && array[num4] == id);
						// A width mismatch in the forward loop skips the backward loop, so earlier
						// entries of the run stay in their fonts.
						if (!widthsMatch)
						{
							continue;
						}
						while (num3 > 0 && array[--num3] == id)
						{
							if (array2[num3].Width != glyphWidth)
							{
								break;
							}
							array2[num3].FontInfo.Glyphs.Remove(array2[num3].Name);
						}
					}
				}
			}
			_containerList = ContainerList.None;
			if (IsPdfAPart1)
			{
				for (int m = 0; m < _type3FontInfoList.Count; m++)
				{
					Type3FontInfo fontInfo = _type3FontInfoList[m];
					// A font is reported when its widths are inconsistent or any of its glyphs was
					// never matched by a stream with the same width.
					if (fontInfo.WidthsInconsistent || fontInfo.Glyphs.Count > 0)
					{
						fontInfo.Def.AddErrorFormat(this, PdfAClause.Part1_3_6, _msgWidthsInconsistent);
					}
				}
			}
			if (dictionary != null)
			{
				uint[] array3 = null;
				foreach (PdfAContentStreamValidator.FontData value2 in dictionary.Values)
				{
					// A null character set is reported as a font program that is not embedded. The
					// error names either the object's id or the atom's path.
					if (value2.FontCharSet == null)
					{
						AtomOrObject font = value2.Font;
						if (font.Object != null)
						{
							AddErrorFormat(PdfAClause.Part1_3_4, StringFormat(_formatGeneric, "Font"), font.Object.ID, null, "'s font program is not embedded.");
						}
						else
						{
							AddErrorFormat(PdfAClause.Part1_3_4, StringFormat(_formatEntry, "Object"), font.AtomObjectId, font.AtomObjectPath, "'s font program is not embedded.");
						}
						continue;
					}
					int intervalCount = value2.FontCharSet.IntervalCount;
					if (intervalCount <= 0)
					{
						continue;
					}
					// array3 holds the intervals as pairs: the first value is returned by
					// GetInterval and the second comes through its out argument. The buffer starts
					// with at least 8 slots and grows to twice the larger size. For example, 8
					// slots and 5 intervals give 2*max(8,5) = 16.
					if (array3 == null)
					{
						array3 = new uint[Math.Max(8, 2 * intervalCount)];
					}
					else if (array3.Length < 2 * intervalCount)
					{
						array3 = new uint[2 * Math.Max(array3.Length, intervalCount)];
					}
					for (int n = 0; n < intervalCount; n++)
					{
						array3[2 * n] = value2.FontCharSet.GetInterval(n, out array3[2 * n + 1]);
					}
					AtomOrObject font2 = value2.Font;
					intervalCount = _contentStreamValidator.Page.GetEmbeddedGlyphWidths(_contentStreamValidator.FontDecoder, font2.FullNameBytes, font2.Object, font2.Atom, 1u, array3, intervalCount, delegate
					{
					});
					// The returned count is compared with the character set's Count. A smaller
					// count means some glyphs are missing from the embedded program.
					if (intervalCount >= value2.FontCharSet.Count)
					{
						continue;
					}
					if (font2.Object != null)
					{
						AddErrorFormat(PdfAClause.Part1_3_5, StringFormat(_formatGeneric, "Font"), font2.Object.ID, null, "'s embedded font program does not define all appropriate glyphs.");
					}
					else
					{
						AddErrorFormat(PdfAClause.Part1_3_5, StringFormat(_formatEntry, "Object"), font2.AtomObjectId, font2.AtomObjectPath, "'s embedded font program does not define all appropriate glyphs.");
					}
				}
			}
			// The remaining color checks apply to PDF/A-1 only, and are skipped when no device
			// space was signaled at all.
			if (!IsPdfAPart1)
			{
				return;
			}
			bool flag2 = SignaledGlobal(PdfAColorProcessing.DeviceRGB);
			bool flag3 = SignaledGlobal(PdfAColorProcessing.DeviceCMYK);
			bool flag4 = SignaledGlobal(PdfAColorProcessing.DeviceGray);
			if (!flag2 && !flag3 && !flag4)
			{
				return;
			}
			// The flags are reused and now mean that a device space is used without an overriding
			// default color space.
			flag2 = false;
			flag3 = false;
			flag4 = false;
			foreach (ValidationObject value3 in _objList.Values)
			{
				if (value3.ResourcesList == null)
				{
					continue;
				}
				// A space already found is not checked again for later objects.
				bool flag5 = !flag2 && value3.SignaledResources(PdfAColorProcessing.DeviceRGB);
				bool flag6 = !flag3 && value3.SignaledResources(PdfAColorProcessing.DeviceCMYK);
				bool flag7 = !flag4 && value3.SignaledResources(PdfAColorProcessing.DeviceGray);
				if (!flag5 && !flag6 && !flag7)
				{
					continue;
				}
				// An object with no resource dictionaries counts every space it signaled as used
				// without a default.
				if (value3.ResourcesList == null || value3.ResourcesList.Count <= 0)
				{
					if (flag5)
					{
						flag2 = true;
					}
					if (flag6)
					{
						flag3 = true;
					}
					if (flag7)
					{
						flag4 = true;
					}
					continue;
				}
				foreach (Atom resources in value3.ResourcesList)
				{
					DictAtom dictAtom4 = resources as DictAtom;
					if (dictAtom4 != null)
					{
						dictAtom4 = Resolve(dictAtom4["ColorSpace"]) as DictAtom;
					}
					// A missing or empty ColorSpace dictionary also counts every signaled space,
					// and the remaining resources of this object are skipped.
					if (dictAtom4 == null || dictAtom4.Count <= 0)
					{
						if (flag5)
						{
							flag2 = true;
						}
						if (flag6)
						{
							flag3 = true;
						}
						if (!flag7)
						{
							break;
						}
						flag4 = true;
						break;
					}
					if (flag5)
					{
						// An array here (such as an ICC-based space) counts as an override.
						// Anything else counts as uncalibrated use, except a name of a different
						// space; an absent entry or the device name itself both count.
						Atom atom = Resolve(dictAtom4["DefaultRGB"]);
						if (!(atom is ArrayAtom))
						{
							NameAtom nameAtom = atom as NameAtom;
							if (nameAtom == null || nameAtom.Text == "DeviceRGB")
							{
								flag2 = true;
							}
						}
					}
					if (flag6)
					{
						Atom atom = Resolve(dictAtom4["DefaultCMYK"]);
						if (!(atom is ArrayAtom))
						{
							NameAtom nameAtom = atom as NameAtom;
							if (nameAtom == null || nameAtom.Text == "DeviceCMYK")
							{
								flag3 = true;
							}
						}
					}
					if (flag7)
					{
						Atom atom = Resolve(dictAtom4["DefaultGray"]);
						if (!(atom is ArrayAtom))
						{
							NameAtom nameAtom = atom as NameAtom;
							if (nameAtom == null || nameAtom.Text == "DeviceGray")
							{
								flag4 = true;
							}
						}
					}
					// Scanning stops once both RGB and CMYK are found, since that pair alone
					// decides the mixed-use error.
					if (flag2 && flag3)
					{
						break;
					}
				}
				if (flag2 && flag3)
				{
					break;
				}
			}
			if (flag2 && flag3)
			{
				AddError(PdfAClause.Part1_2_3_3, "Both DeviceRGB and DeviceCMYK color spaces are used.");
			}
			if (!flag2 && !flag3 && !flag4)
			{
				return;
			}
			// The id held at index 0 of _uniqueIndirectObjList is used as the output intent's
			// profile; 0 means there is none.
			int num5 = ((_uniqueIndirectObjList == null) ? 0 : _uniqueIndirectObjList[0]);
			ValidationObject outputIntentObj = ((num5 == 0) ? null : ResolveObj(num5, null));
			if (outputIntentObj == null)
			{
				AddError(PdfAClause.Part1_2_3_3, "Uncalibrated color space is used while PDF/A-1 OutputIntent is missing.");
				return;
			}
			// When RGB and CMYK are both set or both clear, there is no single device space to
			// compare with the profile.
			if (flag2 == flag3)
			{
				return;
			}
			IccProfile iccProfile = outputIntentObj.Object as IccProfile;
			if (iccProfile == null)
			{
				return;
			}
			string text2;
			string text3;
			if (flag2)
			{
				text2 = "RGB";
				text3 = "an RGB";
			}
			else
			{
				text2 = "CMYK";
				text3 = "a CMYK";
			}
			// For example, DeviceRGB use with a profile signature of "CMYK" reports DeviceRGB and
			// "an RGB".
			if (iccProfile.ColorSpaceSignature != text2)
			{
				AddErrorFormat(PdfAClause.Part1_2_3_3, "{0} color space is used while the PDF/A-1 OutputIntent does not use {1} color space.", flag2 ? "DeviceRGB" : "DeviceCMYK", text3);
			}
		}

		/// <summary>
		/// Records a content stream for the later pass, with no duplicate entries under the EqualTo
		/// comparer. Outside PDF/A-1 the color mode is forced to None. For a duplicate, the
		/// existing entry keeps the larger UseColor, and the changed entry is stored back into the
		/// list.
		/// </summary>
		private void AddContentStream(DictDef def, ValidationObject vobj, IndirectObject fallbackResourcesObj, string fallbackResourcesPath, DictAtom fallbackResources, PdfColorProcessing useColor)
		{
			if (!IsPdfAPart1)
			{
				useColor = PdfColorProcessing.None;
			}
			ContentStreamData contentStreamData = new ContentStreamData(def, vobj, (fallbackResourcesObj == null) ? 0 : fallbackResourcesObj.ID, fallbackResourcesPath, fallbackResources, useColor);
			int num = _contentStreamDataList.FindIndex(new ContentStreamData.ValidationComparer(ref contentStreamData).EqualTo);
			if (num < 0)
			{
				_contentStreamDataList.Add(contentStreamData);
			}
			else if (useColor != 0)
			{
				contentStreamData = _contentStreamDataList[num];
				if (contentStreamData.UseColor < useColor)
				{
					contentStreamData.UseColor = useColor;
					_contentStreamDataList[num] = contentStreamData;
				}
			}
		}

		/// <summary>
		/// Works like AddContentStream but always uses the FormXObject definition. It matches
		/// existing entries with StreamEqualTo, so a form shared by several users is scanned once,
		/// with the highest color mode requested.
		/// </summary>
		internal void AddDoFormXObject(ValidationObject vobj, int fallbackResourcesId, string fallbackResourcesPath, DictAtom fallbackResources, PdfColorProcessing useColor)
		{
			if (!IsPdfAPart1)
			{
				useColor = PdfColorProcessing.None;
			}
			ContentStreamData contentStreamData = new ContentStreamData((DictDef)PdfAObjectDefinitions.GetDef(PdfObjectType.FormXObject), vobj, fallbackResourcesId, fallbackResourcesPath, fallbackResources, useColor);
			int num = _contentStreamDataList.FindIndex(new ContentStreamData.ValidationComparer(ref contentStreamData).StreamEqualTo);
			if (num < 0)
			{
				_contentStreamDataList.Add(contentStreamData);
			}
			else if (useColor != 0)
			{
				contentStreamData = _contentStreamDataList[num];
				if (contentStreamData.UseColor < useColor)
				{
					contentStreamData.UseColor = useColor;
					_contentStreamDataList[num] = contentStreamData;
				}
			}
		}

		/// <summary>
		/// Keys the metadata stream's id, ignoring entries that resolve to non-streams. A later
		/// call for the same stream overwrites its document-level flag.
		/// </summary>
		private void AddMetadata(DictAtom parentDict, bool isDocLevel)
		{
			if (parentDict != null)
			{
				bool flag = false;
				Atom refEntityAtom;
				ValidationObject validationObject = ResolveObj(parentDict["Metadata"], null, out refEntityAtom, ref flag);
				if (validationObject != null && validationObject.Object is StreamObject)
				{
					_metadataList[validationObject.Object.ID] = isDocLevel;
				}
			}
		}

		/// <summary>
		/// The catalog's version replaces the minor version when it is higher, or when no major
		/// version is known. An extension level whose minor version is at least the current one
		/// sets both the minor version and the level. More than two trailers or cross-reference
		/// streams clear _linearized.
		/// </summary>
		private void ValidateReported(IndirectObject catalog)
		{
			int version = catalog.Version;
			if (_majorVer < 1 || (_majorVer == 1 && version > _minorVer))
			{
				_minorVer = version;
			}
			int[] adbeExtLevel = catalog.AdbeExtLevel;
			if (adbeExtLevel != null && (_majorVer < 1 || (_majorVer == 1 && adbeExtLevel[0] >= _minorVer)))
			{
				_minorVer = adbeExtLevel[0];
				_adbeExtLevel = adbeExtLevel[1];
			}
			if (_trailerDictCount > 2 || _xrefStreamCount > 2)
			{
				_linearized = false;
			}
			Atom id;
			Atom id2;
			bool hasEncrypt;
			// Versions 1.0 to 1.4 read the ID and Encrypt only from classic trailers. Later
			// versions prefer the cross-reference stream and fall back to the trailer. A
			// linearized file takes them from the first section; any other file takes them from
			// the last.
			if (_majorVer == 1 && _minorVer >= 0 && _minorVer <= 4)
			{
				id2 = _lastTrailerId;
				if (_linearized)
				{
					id = _firstTrailerId;
					hasEncrypt = _firstTrailerHasEncrypt;
				}
				else
				{
					id = id2;
					hasEncrypt = _lastTrailerHasEncrypt;
				}
				if (_hasXRefStream)
				{
					AddWarning("PDF of version below 1.5 contains cross-reference streams.");
				}
				if (_hasObjectStream)
				{
					AddWarning("PDF of version below 1.5 contains object streams.");
				}
			}
			else
			{
				id2 = _lastXRefStreamId ?? _lastTrailerId;
				if (_linearized)
				{
					id = _firstXRefStreamId ?? _firstTrailerId;
					hasEncrypt = _firstXRefStreamHasEncrypt || _firstTrailerHasEncrypt;
				}
				else
				{
					id = id2;
					hasEncrypt = _lastXRefStreamHasEncrypt || _lastTrailerHasEncrypt;
				}
			}
			if (!IsPdfAPart1)
			{
				return;
			}
			id = SanitizeNull(Resolve(id));
			if (id == null)
			{
				AddError(PdfAClause.Part1_1_3, "The file trailer dictionary does not contain ID.");
			}
			if (hasEncrypt)
			{
				AddError(PdfAClause.Part1_1_3, "The file trailer dictionary contains Encrypt.");
			}
			// The first and last IDs are compared only for linearized files that have a first ID.
			// Identical native atoms or equal values both count as a match.
			if (id == null || !_linearized)
			{
				return;
			}
			id2 = SanitizeNull(Resolve(id2));
			if (id2 == null)
			{
				AddError(PdfAClause.Part1_1_3, "The last trailer dictionary in the linearized PDF document does not contain ID.");
			}
			else if (!Atom.NativeSame(id, id2) && !id.Equals(id2))
			{
				AddError(PdfAClause.Part1_1_3, "The values of the ID's in the first page trailer and the last trailer dictionaries in the linearized PDF document are different.");
			}
		}

		/// <summary>
		/// notSupport is set when a 1.x version is known and pdfVer has a higher minor version, or
		/// the same minor version with a higher positive extension level. For example, declared 1.4
		/// against 1.6 sets it. Under PDF/A-1 the result is always true; otherwise it is notSupport
		/// or pdfVer above PdfVerMax.
		/// </summary>
		internal bool WarnForNotSupporting(PdfVer pdfVer, out bool notSupport)
		{
			notSupport = ((_majorVer > 1 || _minorVer < 0) ? false : ((pdfVer.MinorVersion <= _minorVer) ? (pdfVer.MinorVersion == _minorVer && pdfVer.AdbeExtLevel > 0 && pdfVer.AdbeExtLevel > _adbeExtLevel) : true));
			if (!notSupport && !IsPdfAPart1)
			{
				return pdfVer > PdfAObjectDefinitions.PdfVerMax;
			}
			return true;
		}

		/// <summary>
		/// The format is chosen by whether pdfVer has an extension level and whether it is beyond
		/// the declared version, and "is" or "uses" follows the being flag.
		/// </summary>
		internal void AddWarningForUsing(PdfVer pdfVer, string format, int arg0, string arg1, string arg10, bool being)
		{
			if (WarnForNotSupporting(pdfVer, out var notSupport))
			{
				AddWarningFormat(format, arg0, arg1, (pdfVer.AdbeExtLevel <= 0) ? StringFormat(notSupport ? _formatUsesVersionBelow : _formatUsesVersionValue, (being ? "is" : "uses"), arg10, pdfVer.MinorVersion) : StringFormat(notSupport ? _formatUsesVersionExtLevelBelow : _formatUsesVersionExtLevelValue, (being ? "is" : "uses"), arg10, pdfVer.MinorVersion, pdfVer.AdbeExtLevel));
			}
		}

		/// <summary>
		/// Uses _formatObj when no format is given, and names the expected type from the
		/// definition.
		/// </summary>
		internal void AddTypeError(ObjectDef def, string format, string formatArg, PdfAClause clause, IndirectObject obj)
		{
			AddErrorFormat(clause, format ?? _formatObj, obj.ID, formatArg, StringFormat(_formatIsNot, def.TypeName));
		}
	}
}
