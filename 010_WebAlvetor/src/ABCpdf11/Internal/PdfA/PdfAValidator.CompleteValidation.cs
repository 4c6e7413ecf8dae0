/*
 * Finishes checking a document against PDF/A rules and turns low-level findings into messages.
 * Stream-parsing callbacks report bad numbers, operators and operands with the stream's object ID
 * and read position. ResolveObj follows reference chains into the shared _objList cache and passes
 * a caller's page and inherited resources on to the resolved object. Complete runs
 * CompleteValidation, which seeds a queue from the catalog or cross-reference stream and drains
 * it, checks XMP metadata through a native call, validates the collected content streams, and for
 * Part 1 checks Type 3 glyph widths, font embedding and device colour use. Complete then drops
 * duplicate errors and warnings, and AddContentStream fills the content stream list that the later
 * pass reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	internal partial class PdfAValidator : PdfValidator {
		/// <summary>
		/// Returns true when v is within range for the active flags, and false after recording an
		/// overflow or underflow. RealRange1_5 limits values to ±32767 and takes precedence over
		/// Number, which limits them to the largest single-precision float. For example, v = 40000
		/// under RealRange1_5 gives RealOverflow and v = -40000 gives RealUnderflow, so here
		/// "underflow" means too far negative, not too close to zero.
		/// </summary>
		public override bool ValidateStreamRealNumber(ContentStream stream, string opStr, double v) {
			// StringTooLong acts as the "no error" marker. It survives only when no range check
			// fired, which includes the case where neither flag is set.
			AtomError err = AtomError.StringTooLong;
			var flags = Flags;
			if ((flags & PdfValidationFlags.RealRange1_5) != 0) {
				if (v > 32767 || v < -32767)
					err = v >= 0 ? AtomError.RealOverflow : AtomError.RealUnderflow;
			} else if ((flags & PdfValidationFlags.Number) != 0) {
				if (v > 3.4028234663852886E+38 || v < -3.4028234663852886E+38)
					err = v >= 0 ? AtomError.RealOverflow : AtomError.RealUnderflow;
			}
			if (err == AtomError.StringTooLong)
				return true;

			long pos, endPos;
			// The position written into messages is the stream's current read position within its
			// current object.
			IndirectObject contentsObj = stream.GetCurrentObject(out pos, out endPos);
			// Only the two range errors can reach here. In the messages, {0} is the object ID, {1}
			// the position and {2} the operator, and the operator is left out of the text when it
			// is null.
			switch (err) {
			case AtomError.RealOverflow:
				AddErrorOrWarning(
					PdfAClause.Part1_1_12,
					opStr == null ? "Real number at {1} in stream {0} overflows." : "Real number for operator {2} at {1} in stream {0} overflows.",
					contentsObj.ID, pos, opStr);
				break;
			case AtomError.RealUnderflow:
				AddErrorOrWarning(
					PdfAClause.Part1_1_12,
					opStr == null ? "Real number at {1} in stream {0} underflows." : "Real number for operator {2} at {1} in stream {0} underflows.",
					contentsObj.ID, pos, opStr);
				break;
			}
			return false;
		}

		public override void ReportOperatorError(ContentStream stream, string opStr, string error) {
			long pos, endPos;
			IndirectObject contentsObj = stream.GetCurrentObject(out pos, out endPos);
			// This message orders its arguments differently from the others: {0} is the position
			// and {1} the object ID.
			AddErrorFormat(
				PdfAClause.None,
				opStr == null ? "Operator error at {0} in stream {1}: {2}" : "Operator {3} error at {0} in stream {1}: {2}",
				pos, contentsObj.ID, error, opStr);
		}

		public override void ReportStreamError(ContentStream stream, StreamError error, string v) {
			long pos, endPos;
			IndirectObject contentsObj = stream.GetCurrentObject(out pos, out endPos);
			switch (error) {
			case StreamError.OperatorError:
				AddErrorFormat(
					PdfAClause.None,
					"Error reading object at {0} in stream {1}.",
					pos, contentsObj.ID);
				break;
			case StreamError.NotAnOperator:
				AddErrorFormat(
					PdfAClause.None,
					v == null ? "Object at {0} in stream {1} is not an operator." : "Object \"{2}\" at {0} in stream {1} is not an operator.",
					pos, contentsObj.ID, v);
				break;
			case StreamError.UnknownOperator:
				// An unknown operator is a clause error under PDF/A-1 but only a warning for the
				// other parts.
				string format = v == null ? "Object at {0} in stream {1} is not a defined operator." : "Object \"{2}\" at {0} in stream {1} is not a defined operator.";
				if (IsPdfAPart1)
					AddErrorFormat(PdfAClause.Part1_2_10, format, pos, contentsObj.ID, v);
				else
					AddWarningFormat(format, pos, contentsObj.ID, v);
				break;
			}
		}

		public override void ReportOperandError(ContentStream stream, string opStr) {
			long pos, endPos;
			IndirectObject contentsObj = stream.GetCurrentObject(out pos, out endPos);
			AddErrorFormat(
				PdfAClause.None, 
				opStr == null ? "Error reading operand at {0} in stream {1}." : "Error reading operand {2} at {0} in stream {1}.",
				pos, contentsObj.ID, opStr);
		}

		/// <summary>
		/// Dereferences atom once through ResolveObj. A non-reference atom is returned as is, a
		/// reference yields the resolved object's atom, and a failed lookup gives null. When vobj
		/// is given, the resolved object also inherits vobj's resources.
		/// </summary>
		protected Atom Resolve(Atom atom, ValidationObject vobj) {
			bool isNew = false;
			ValidationObject resultVObj = ResolveObj(atom, vobj, out atom, ref isNew);
			return atom ?? (resultVObj == null ? null : resultVObj.Atom);
		}

		private ValidationObject ResolveObjInternal(Atom atom, out Atom outAtom, ref bool isNew) {
			return ResolveObj(atom, null, out outAtom, ref isNew);
		}

		/// <summary>
		/// For a non-reference, outAtom carries the atom back and the result is null. For a
		/// reference, outAtom is null and the result is the resolved ValidationObject, so callers
		/// must check both.
		/// </summary>
		protected ValidationObject ResolveObj(Atom atom, ValidationObject vobj, out Atom outAtom, ref bool isNew) {
			RefAtom refAtom = atom as RefAtom;
			if (refAtom == null) {
				outAtom = atom;
				return null;
			}
			outAtom = null;
			return ResolveObj(refAtom.ID, vobj, ref isNew);
		}

		public ValidationObject ResolveObj(int id, ValidationObject vobj) {
			bool isNew = false;
			return ResolveObj(id, vobj, ref isNew);
		}

		/// <summary>
		/// Follows a chain of indirect objects whose own atom is again a reference, loading each
		/// missing one from the document into _objList. It returns null when an object is missing
		/// or after 11 hops, which also stops reference cycles. isNew is set only when the final
		/// object was created by this call and was the first one it created, as when resolving an
		/// uncached object that holds a plain dictionary.
		/// </summary>
		protected ValidationObject ResolveObj(int id, ValidationObject vobj, ref bool isNew) {
			int firstId = 0;
			ValidationObject resultVObj;
			int remaining = 0;
			do {
				// Counts hops, so the twelfth iteration returns null.
				if (++remaining > 11)
					return null;
				if (!_objList.TryGetValue(id, out resultVObj)) {
					IndirectObject newObj = _doc.ObjectSoup.GetObject(id, false, _cache.Invoke);
					if (newObj == null)
						return null;
					resultVObj = new ValidationObject(newObj);
					_objList.Add(id, resultVObj);
					// firstId records the first object this call had to create, and stays 0 if
					// every object came from the cache.
					if (firstId == 0)
						firstId = id;
				}
				RefAtom refAtom = resultVObj.Atom as RefAtom;
				id = refAtom == null ? 0 : refAtom.ID;
			} while (id != 0);

			if (firstId != 0 && firstId == resultVObj.Object.ID)
				isNew = true;

			// The caller's page resources are merged into the target's page resources and, unless
			// the target keeps unique resources, into its general resources as well. Objects
			// flagged ResourcesIndependent are never merged into.
			if (vobj != null && !resultVObj.ResourcesIndependent) {
				resultVObj.MakeResourcesLists(false);
				if (vobj.PageResourcesList != null) {
					resultVObj.PageResourcesList.AddResources(vobj.PageResourcesList);
					if (!resultVObj.ResourcesUnique)
						resultVObj.ResourcesList.AddResources(resultVObj.PageResourcesList);
				}
				if (!resultVObj.ResourcesUnique && vobj.ResourcesList != null)
					resultVObj.ResourcesList.AddResources(vobj.ResourcesList);
			}
			return resultVObj;
		}

		public void Complete() {
			// CompleteValidation must run before RemoveDuplicates so that duplicates from every
			// pass are removed.
			CheckLicense();
			CompleteValidation();

			PdfAObjectDefinitions.RemoveDuplicates(_errorList);
			PdfAObjectDefinitions.RemoveDuplicates(_warningList);
		}

		/// <summary>
		/// Maps a metadata result code character to a clause and reports whether the entry is only
		/// a warning. Bit 0x20 ('a' - 'A') is the warning flag and is masked off before the switch,
		/// so codes 2 to 8 select clauses and anything else gives PdfAClause.None. For example,
		/// code 0x23 gives Part1_7_3 and returns true.
		/// </summary>
		private bool GetPdfAClauseForMetadata(char ch, out PdfAClause outClause) {
			switch (ch & ~(char)('a' - 'A')) {
			case 2: outClause = PdfAClause.Part1_7_2; break;
			case 3: outClause = PdfAClause.Part1_7_3; break;
			case 4: outClause = PdfAClause.Part1_7_5; break;
			case 5: outClause = PdfAClause.Part1_7_7; break;
			case 6: outClause = PdfAClause.Part1_7_8; break;
			case 7: outClause = PdfAClause.Part1_7_9; break;
			case 8: outClause = PdfAClause.Part1_7_11; break;
			default: outClause = PdfAClause.None; break;
			}
			return (ch & 'a' - 'A') != 0;
		}

		/// <summary>
		/// Parses the native XMP validation result. "OK" means no problems, while null, empty, or
		/// text not starting with "list[" each produce a generic error. Otherwise the result is
		/// "list[N]" followed by entries, each made of a code character and then message text. With
		/// N = 0 a single entry follows with no terminator, and with N &gt; 0 each entry ends in
		/// '\0'. Any other shape falls through to the "Unexpected error" message at the end.
		/// </summary>
		private void AddMetadataErrors(string result, bool isDocLevel, ValidationObject vobj) {
			if (result == "OK") {
				return;
			} else if (string.IsNullOrEmpty(result)) {
				AddErrorFormat(PdfAClause.None, "Failed to validate XMP Metadata {0}.", vobj.Object.ID);
				return;
			} else if (!result.StartsWith("list[", StringComparison.Ordinal)) {
				AddErrorFormat(PdfAClause.None, "Error validating XMP Metadata {0}: {1}", vobj.Object.ID, result);
				return;
			}

			int count = -1;
			// If ']' is missing or directly follows "list[", count stays -1 and the method ends
			// with the unexpected-error message.
			int next = result.IndexOf(']', "list[".Length);
			if (next > "list[".Length && !Utilities.TryParseInt32(result.Substring("list[".Length, next - "list[".Length), out count))
				count = -1;
			// next now points at the first entry's code character.
			next++;
			PdfAClause clauseName;
			if (count == 0 && next < result.Length) {
				// single error
				if (GetPdfAClauseForMetadata(result[next], out clauseName))
					AddWarningFormat("Metadata {0}--{1}", vobj.Object.ID, result.Substring(next + 1));
				else
					AddErrorFormat(clauseName, "Metadata {0}--{1}", vobj.Object.ID, result.Substring(next + 1));
			} else if (count > 0) {
				// multiple errors
				string id = null;
				// Trace for "list[2]" + "\x02abc\0\x03def\0": count is 2, the first pass reads
				// "abc" ending at the '\0' at index 11, and the second reads "def" ending at index
				// 16. Since 17 equals the length, the method returns without the trailing error.
				for (int i = 0; ; i++) {
					int nextPrev;
					// Each entry's text runs from after its code character up to the next '\0'. A
					// missing terminator ends the loop and leads to the unexpected-error report.
					nextPrev = next >= result.Length ? -1 : result.IndexOf('\0', next + 1);
					if (nextPrev < 0)
						break;

					// The object ID is formatted once, with NumberFormat, and reused for all
					// entries.
					if (id == null)
						id = vobj.Object.ID.ToString(NumberFormat);
					if (GetPdfAClauseForMetadata(result[next], out clauseName))
						AddWarningFormat("Metadata {0}--{1}", id, result.Substring(next + 1, nextPrev - (next + 1)));
					else
						AddErrorFormat(clauseName, "Metadata {0}--{1}", id, result.Substring(next + 1, nextPrev - (next + 1)));

					// After N entries the result must end exactly at the last terminator. Any
					// extra text falls through to the unexpected-error report.
					if (i + 1 >= count) {
						if (nextPrev + 1 != result.Length)
							break;
						return;
					}
					next = nextPrev + 1;
				}
			}
			AddErrorFormat(PdfAClause.None, "Unexpected error occurred while validating XMP Metadata {0}.", vobj.Object.ID);
		}

		/// <summary>
		/// Returns the Text of a string entry, following a reference if needed. Missing or
		/// non-string entries give null.
		/// </summary>
		private string GetEntryString(DictAtom dict, string key) {
			var sa = Resolve(dict[key], null) as StringAtom;
			return sa == null ? null : sa.Text;
		}

		/// <summary>
		/// Pins s and returns its address as text for the native call, or "0" for null, in which
		/// case outHandle is left untouched. The caller owns the handle and must free it after the
		/// call, as the finally block in CompleteValidation does.
		/// </summary>
		private static string GetPinnedAddress(string s, ref GCHandle outHandle) {
			if (s == null)
				return "0";
			outHandle = SafeUtils.GCHandle_Alloc(s, GCHandleType.Pinned);
			return Utilities.GetAddressString(SafeUtils.GCHandle_AddrOfPinnedObject(ref outHandle));
		}

		private void CompleteValidation() {
			// Validation needs a valid first page, because that page backs the content stream
			// validator.
			if (_doc.PageCount <= 0) {
				AddError(PdfAClause.None, "No page exists.");
				return;
			}

			Page page = _doc.ObjectSoup[_doc.Page] as Page;
			if (page == null) {
				AddError(PdfAClause.None, "The first page is invalid.");
				return;
			}

			_contentStreamValidator = new PdfAContentStreamValidator(page);
			// Validation state and each cached object's contexts are reset before the catalog is
			// resolved and queued.
			ClearValidation();
			foreach (ValidationObject clearObj in _objList.Values)
				clearObj.ClearContext();

			// validate document catalog
			bool isNew = false;
			// The isNew value from resolving the catalog is passed on to EnqueueValidation below.
			ValidationObject catalogObj = ResolveObj(_doc.Root, null, ref isNew);
			if (catalogObj != null)
				ValidateReported(catalogObj.Object);

			// For PDF/A-1, if the first output intent is GTS_PDFA1, its ICC profile with an RGB or
			// CMYK signature raises a global signal on the profile object. Other signatures raise
			// none.
			if (IsPdfAPart1) {
				int outputIntentObjId = _doc.GetInfo(_doc.Root, "/OutputIntents*[0]*/S*:Name") == "GTS_PDFA1"
					? _doc.GetInfoInt(_doc.Root, "/OutputIntents*[0]*/DestOutputProfile:Ref")
					: 0;
				ValidationObject outputIntentProfile = outputIntentObjId == 0 ? null : ResolveObj(outputIntentObjId, null);
				IccProfile profile = outputIntentProfile == null ? null : outputIntentProfile.Object as IccProfile;
				if (profile != null) {
					switch (profile.ColorSpaceSignature) {
					case "RGB": SignalGlobal(outputIntentProfile, ExistenceSignal.NewGlobal(3)); break;
					case "CMYK": SignalGlobal(outputIntentProfile, ExistenceSignal.NewGlobal(4)); break;
					}
				}
			}

			ValidationObject trailerObj = null;
			// Before version 1.5, or without a cross-reference stream, the catalog is the
			// validation root. Otherwise the cross-reference stream is validated as an XRef
			// object, and the catalog is queued from here only when the stream's Root is missing
			// or points at another object.
			if (_minorVer < 5 || !_hasXRefStream) {
				if (catalogObj == null) {
					AddError(PdfAClause.None, "Catalog is missing.");
				} else {
					catalogObj.AddContext(new ValidationContext(PdfAObjectDefinitions.GetDef(PdfObjectType.Catalog), catalogObj.Atom));
					EnqueueValidation(catalogObj, isNew);
				}
			} else {
				// trailer
				StreamObject trailerRaw = _doc.ObjectSoup.GetTrailer(_cache.Invoke);
				if (trailerRaw == null) {
					AddError(PdfAClause.None, "Cross-reference stream is missing.");
				} else {
					trailerObj = new ValidationObject(trailerRaw);
					trailerObj.AddContext(new ValidationContext(PdfAObjectDefinitions.GetDef(PdfObjectType.XRef), trailerObj.Atom));
					EnqueueValidation(trailerObj, true);
				}

				DictAtom trailerDict = trailerObj == null ? null : trailerObj.Atom as DictAtom;
				RefAtom rootRef = trailerDict == null ? null : trailerDict["Root"] as RefAtom;
				int rootId = rootRef == null ? 0 : rootRef.ID;
				if (rootId == 0 || rootId != _doc.Root) {
					if (catalogObj == null) {
						AddError(PdfAClause.None, "Catalog is missing.");
					} else {
						AddError(PdfAClause.None, "Cross-reference stream specifies another catalog.");
						catalogObj.AddContext(new ValidationContext(PdfAObjectDefinitions.GetDef(PdfObjectType.Catalog), catalogObj.Atom));
						EnqueueValidation(catalogObj, isNew);
					}
				}
			}

			// recursive validation
			while (ValidationCount > 0) {
				// validate next item
				ValidationObject vobj = PeekValidation();
				ValidationContext vctx;
				// Contexts added during this loop, including the re-resolved one below, are
				// consumed before the object is dequeued.
				while (vobj.NextContext(out vctx)) {
					// resolve definition
					ObjectDef def = GetDef(vctx.Def, NewResolver(vctx), vobj.Object, vobj.Atom, vctx.DefScope == null ? null : vctx.DefScope.Parent);
					// When GetDef resolves to a different definition, a new context using it is
					// added to the same object. That context is validated on a later turn of this
					// loop instead of the original one.
					if ((object)def != (object)vctx.Def) {
						vobj.AddContext(new ValidationContext(vctx, def));
					} else {
						// validate
						var format = new FormatObjectDef(def, vobj.Object, vctx);
						ValidateObject(format, PdfAClause.None, vobj.Atom, vobj, null);
					}

					// next
					vobj.SetNextValidated();
				}

				// deque the item once it's been entirely validated
				DequeueValidation();
			}

			// Adds the catalog's metadata, marked as document level, before the metadata pass
			// reads _metadataList.
			AddMetadata(catalogObj == null ? null : catalogObj.Atom as DictAtom, true);
			if (IsPdfAPart1 && _metadataList.Count > 0) {
				// validate metadata
				DictAtom trailerDict = null, docInfoDict = null;
				foreach (var kvp in _metadataList) {
					ValidationObject vobj = ResolveObj(kvp.Key, null);
					if (vobj == null)
						continue;

					string result;
					// kvp.Value marks document-level metadata. While no trailer dictionary has
					// been found, it is taken from the cross-reference stream object or, for
					// classic files, from the trailer, and its Info dictionary is resolved.
					if (kvp.Value && trailerDict == null) {
						if (trailerObj != null) {
							trailerDict = trailerObj.Atom as DictAtom;
						} else if (!_hasXRefStream) {
							StreamObject trailerRaw = _doc.ObjectSoup.GetTrailer(_cache.Invoke);
							trailerDict = trailerRaw == null ? null : trailerRaw.Atom as DictAtom;
						}
						docInfoDict = trailerDict == null ? null : Resolve(trailerDict["Info"], null) as DictAtom;
					}
					// Document-level metadata is checked against the Info entries. Each string is
					// pinned and its address passed as one of eight space-separated numbers, with
					// "0" for missing entries. All other cases pass eight zeros.
					if (kvp.Value && docInfoDict != null) {
						string title = GetEntryString(docInfoDict, "Title");
						string author = GetEntryString(docInfoDict, "Author");
						string subject = GetEntryString(docInfoDict, "Subject");
						string keywords = GetEntryString(docInfoDict, "Keywords");
						string creator = GetEntryString(docInfoDict, "Creator");
						string producer = GetEntryString(docInfoDict, "Producer");
						string creationDate = GetEntryString(docInfoDict, "CreationDate");
						string modificationDate = GetEntryString(docInfoDict, "ModDate");
						GCHandle hTitle, hAuthor, hSubject, hKeywords, hCreator, hProducer, hCreationDate, hModificationDate;
						hTitle = hAuthor = hSubject = hKeywords = hCreator = hProducer = hCreationDate = hModificationDate = default(GCHandle);
						try {
							result = vobj.Object.mIndirectObject.InvokeMethod(ObjectMethod.ValidateXMP, 0, 1,
								GetPinnedAddress(title, ref hTitle) + " " +
								GetPinnedAddress(author, ref hAuthor) + " " +
								GetPinnedAddress(subject, ref hSubject) + " " +
								GetPinnedAddress(keywords, ref hKeywords) + " " +
								GetPinnedAddress(creator, ref hCreator) + " " +
								GetPinnedAddress(producer, ref hProducer) + " " +
								GetPinnedAddress(creationDate, ref hCreationDate) + " " +
								GetPinnedAddress(modificationDate, ref hModificationDate));
						} finally {
							// Every pinned handle is released even if the native call throws, and
							// handles that were never allocated are skipped.
							if (hTitle.IsAllocated)
								SafeUtils.GCHandle_Free(ref hTitle);
							if (hAuthor.IsAllocated)
								SafeUtils.GCHandle_Free(ref hAuthor);
							if (hSubject.IsAllocated)
								SafeUtils.GCHandle_Free(ref hSubject);
							if (hKeywords.IsAllocated)
								SafeUtils.GCHandle_Free(ref hKeywords);
							if (hCreator.IsAllocated)
								SafeUtils.GCHandle_Free(ref hCreator);
							if (hProducer.IsAllocated)
								SafeUtils.GCHandle_Free(ref hProducer);
							if (hCreationDate.IsAllocated)
								SafeUtils.GCHandle_Free(ref hCreationDate);
							if (hModificationDate.IsAllocated)
								SafeUtils.GCHandle_Free(ref hModificationDate);
						}
					} else {
						result = vobj.Object.mIndirectObject.InvokeMethod(
							ObjectMethod.ValidateXMP, 0, kvp.Value ? 1 : 0, "0 0 0 0 0 0 0 0");
					}
					AddMetadataErrors(result, kvp.Value, vobj);
				}
			}

			// validate content streams
			Dictionary<string, PdfAContentStreamValidator.FontData> fontMap = null;
			// For PDF/A-1, fonts used in content streams are gathered in fontMap. Device colour
			// use raises global signals 0, 1 and 2, which the gray, RGB and CMYK checks at the end
			// read back.
			if (IsPdfAPart1) {
				fontMap = new Dictionary<string, PdfAContentStreamValidator.FontData>();
				_contentStreamValidator.FontMap = fontMap;
				_contentStreamValidator.DeviceGraySignal = ExistenceSignal.NewGlobal(0);
				_contentStreamValidator.DeviceRGBSignal = ExistenceSignal.NewGlobal(1);
				_contentStreamValidator.DeviceCMYKSignal = ExistenceSignal.NewGlobal(2);
				_contentStreamValidator.UseColor = PdfColorProcessing.Color;
			}

			// _containerList and _containerIndex record which list and entry is being validated: 1
			// for page contents, 2 for other content streams, and 0 afterwards.
			_containerList = 1;
			ObjectDef contentsObjDef = null;
			for (int i = 0; i < _contentsDataList.Count; i++) {
				_containerIndex = i;
				ContentsData cd = _contentsDataList[i];
				ContentStream cs = cd.NewContentStream(this);
				if (cs == null)
					continue;
				// Each stream gets a resolver over its own resources. The Contents definition is
				// fetched once and reused.
				_contentStreamValidator.Resources = cd.NewResourceResolver(_cache.ResolveObj);
				contentsObjDef = contentsObjDef ?? PdfAObjectDefinitions.GetDef(PdfObjectType.Contents);
				_contentStreamValidator.Validate(contentsObjDef, cs);
			}

			_containerList = 2;
			// Type 3 glyphs from fonts whose widths are not already inconsistent are collected.
			// This lets each glyph description's measured width be compared with the width stored
			// for it.
			int glyphsNotReported = 0;
			if (IsPdfAPart1) {
				for (int i = 0; i < _type3FontInfoList.Count; i++) {
					Type3FontInfo fontInfo = _type3FontInfoList[i];
					if (!fontInfo.WidthsInconsistent)
						glyphsNotReported += fontInfo.Glyphs.Count;
				}
			}
			int[] type3GlyphItemNames = null;
			Type3GlyphItem[] type3GlyphItemValues = null;
			if (glyphsNotReported > 0) {
				// These are parallel arrays, one holding each glyph description's object ID and
				// the other its width, font and name. Array.Sort orders both by ID so that a
				// content stream's ID can be found with a binary search.
				type3GlyphItemNames = new int[glyphsNotReported];
				type3GlyphItemValues = new Type3GlyphItem[glyphsNotReported];
				int index = 0;
				for (int i = 0; i < _type3FontInfoList.Count; i++) {
					Type3FontInfo fontInfo = _type3FontInfoList[i];
					if (!fontInfo.WidthsInconsistent) {
						foreach (var kvp in fontInfo.Glyphs) {
							type3GlyphItemNames[index] = kvp.Value.DescriptionId;
							type3GlyphItemValues[index].Assign(kvp.Value.Width, fontInfo, kvp.Key);
							index++;
						}
					}
				}
				Array.Sort(type3GlyphItemNames, type3GlyphItemValues);
			}

			for (int i = 0; i < _contentStreamDataList.Count; i++) {
				_containerIndex = i;
				ContentStreamData csd = _contentStreamDataList[i];
				ContentStream cs = csd.NewContentStream(this);
				if (cs == null)
					continue;
				_contentStreamValidator.Resources = csd.NewResourceResolver(_cache.ResolveObj);
				_contentStreamValidator.UseColor = csd.UseColor;
				_contentStreamValidator.Validate(csd.Def, cs);

				// Only streams that reported glyph metrics are matched. BinarySearch can land
				// anywhere in a run of equal IDs, so the run is scanned forward from the hit and
				// then backward. Each glyph whose width equals the measured one is removed from
				// its font's list, and the first mismatch stops the scan. Example: for IDs [5, 9,
				// 9, 9] with the hit at index 2, the forward scan covers indexes 2 and 3 and the
				// backward scan covers index 1.
				if (type3GlyphItemNames != null && _contentStreamValidator.HasGlyphMetrics) {
					int objId = csd.VObj.Object.ID;
					int foundIndex = Array.BinarySearch(type3GlyphItemNames, objId);
					if (foundIndex >= 0) {
						int startIndex = foundIndex;
						double glyphWidth = _contentStreamValidator.GlyphWidth;
						bool widthsMatch = true;
						for (; ; ) {
							if (type3GlyphItemValues[startIndex].Width != glyphWidth) {
								widthsMatch = false;
								break;
							}
							type3GlyphItemValues[startIndex].FontInfo.Glyphs.Remove(type3GlyphItemValues[startIndex].Name);
							if (++startIndex >= type3GlyphItemNames.Length || type3GlyphItemNames[startIndex] != objId)
								break;
						}
						while (widthsMatch && foundIndex > 0 && type3GlyphItemNames[--foundIndex] == objId) {
							if (type3GlyphItemValues[foundIndex].Width != glyphWidth)
								break;
							type3GlyphItemValues[foundIndex].FontInfo.Glyphs.Remove(type3GlyphItemValues[foundIndex].Name);
						}
					}
				}
			}

			// A font with inconsistent widths, or with any glyph left unmatched above, gets the
			// widths error.
			_containerList = 0;
			if (IsPdfAPart1) {
				for (int i = 0; i < _type3FontInfoList.Count; i++) {
					Type3FontInfo fontInfo = _type3FontInfoList[i];
					if (fontInfo.WidthsInconsistent || fontInfo.Glyphs.Count > 0)
						fontInfo.Def.AddErrorFormat(this, PdfAClause.Part1_3_6, PdfAValidator._msgWidthsInconsistent);
				}
			}

			// check each non-type3 font's embedded font is large enough for the glyphs used (e.g. if used charcodes and embedded charset don't match)
			if (fontMap != null) {
				// For each font seen in PDF/A-1 content, a missing character set means no font
				// program is embedded. Otherwise the used character intervals are passed to
				// GetEmbeddedGlyphWidths, and a result below the character count means some glyphs
				// are undefined.
				uint[] charSetArray = null;
				foreach (PdfAContentStreamValidator.FontData fontData in fontMap.Values) {
					if (fontData.FontCharSet == null) {
						AtomOrObject fontInfo = fontData.Font;
						if (fontInfo.Object != null)
							AddErrorFormat(PdfAClause.Part1_3_4, StringFormat(_formatGeneric, new object[] { "Font" }), fontInfo.Object.ID, null, "'s font program is not embedded.");
						else
							AddErrorFormat(PdfAClause.Part1_3_4, StringFormat(_formatEntry, new object[] { "Object" }), fontInfo.AtomObjectId, fontInfo.AtomObjectPath, "'s font program is not embedded.");
						continue;
					}
					// charSetArray holds interval start and end pairs and is reused across fonts.
					// It starts at max(8, 2 × count) and grows to 2 × max(length, count), so for
					// example 3 intervals fill six slots of an eight-slot array.
					int intervalCount = fontData.FontCharSet.IntervalCount;
					if (intervalCount > 0) {
						if (charSetArray == null) {
							charSetArray = new uint[Math.Max(8, 2 * intervalCount)];
						} else if (charSetArray.Length < 2 * intervalCount) {
							charSetArray = new uint[2 * Math.Max(charSetArray.Length, intervalCount)];
						}
						for (int i = 0; i < intervalCount; i++)
							charSetArray[2 * i] = fontData.FontCharSet.GetInterval(i, out charSetArray[2 * i + 1]);
						AtomOrObject fontInfo = fontData.Font;
						// The operation callback does nothing; only the returned count is used.
						intervalCount = _contentStreamValidator.Page.GetEmbeddedGlyphWidths(_contentStreamValidator.FontDecoder, fontInfo.FullNameBytes, fontInfo.Object, fontInfo.Atom, 1, charSetArray, intervalCount, new OperationCallbackDelegate((IntPtr data, IntPtr parameters) => { }));
						if (intervalCount < fontData.FontCharSet.Count) {
							if (fontInfo.Object != null)
								AddErrorFormat(PdfAClause.Part1_3_5, StringFormat(_formatGeneric, new object[] { "Font" }), fontInfo.Object.ID, null, "'s embedded font program does not define all appropriate glyphs.");
							else
								AddErrorFormat(PdfAClause.Part1_3_5, StringFormat(_formatEntry, new object[] { "Object" }), fontInfo.AtomObjectId, fontInfo.AtomObjectPath, "'s embedded font program does not define all appropriate glyphs.");
						}
					}
				}
			}

			if (IsPdfAPart1) {
				// The global signals show that some content used a device colour space. The scan
				// below decides, per resource set, whether that use is left uncalibrated.
				bool usesDeviceRGB = SignaledGlobal(1);
				bool usesDeviceCMYK = SignaledGlobal(2);
				bool usesDeviceGray = SignaledGlobal(0);
				if (usesDeviceRGB || usesDeviceCMYK || usesDeviceGray) {
					// ensure resources dict with ColorSpace dict doesn't define Default{Device}
					usesDeviceRGB = false;
					usesDeviceCMYK = false;
					usesDeviceGray = false;
					// An object counts as using a device space if it signaled that space and has
					// an empty resources list, a resources dictionary without a non-empty
					// ColorSpace dictionary, or a ColorSpace dictionary whose matching Default
					// entry is missing or names the device space itself. An array Default entry,
					// or any other name, counts as an override. The scans stop once both RGB and
					// CMYK are found.
					foreach (ValidationObject resObj in _objList.Values) {
						if (resObj.ResourcesList == null)
							continue;
						bool chkDeviceRGB = !usesDeviceRGB && resObj.SignaledResources(1);
						bool chkDeviceCMYK = !usesDeviceCMYK && resObj.SignaledResources(2);
						bool chkDeviceGray = !usesDeviceGray && resObj.SignaledResources(0);
						if (!(chkDeviceRGB || chkDeviceCMYK || chkDeviceGray))
							continue;
						if (resObj.ResourcesList == null || resObj.ResourcesList.Count <= 0) {
							if (chkDeviceRGB)
								usesDeviceRGB = true;
							if (chkDeviceCMYK)
								usesDeviceCMYK = true;
							if (chkDeviceGray)
								usesDeviceGray = true;
							continue;
						}
						foreach (Atom resAtom in resObj.ResourcesList) {
							DictAtom colorSpaceDict = resAtom as DictAtom;
							colorSpaceDict = colorSpaceDict == null ? null : Resolve(colorSpaceDict["ColorSpace"], null) as DictAtom;
							if (colorSpaceDict == null || colorSpaceDict.Count <= 0) {
								if (chkDeviceRGB)
									usesDeviceRGB = true;
								if (chkDeviceCMYK)
									usesDeviceCMYK = true;
								if (!chkDeviceGray)
									break;

								usesDeviceGray = true;
								break;
							}
							Atom value;
							NameAtom valueName;
							if (chkDeviceRGB) {
								value = Resolve(colorSpaceDict["DefaultRGB"], null);
								if (!(value is ArrayAtom) && ((valueName = value as NameAtom) == null || valueName.Text == "DeviceRGB"))
									usesDeviceRGB = true;
							}
							if (chkDeviceCMYK) {
								value = Resolve(colorSpaceDict["DefaultCMYK"], null);
								if (!(value is ArrayAtom) && ((valueName = value as NameAtom) == null || valueName.Text == "DeviceCMYK"))
									usesDeviceCMYK = true;
							}
							if (chkDeviceGray) {
								value = Resolve(colorSpaceDict["DefaultGray"], null);
								if (!(value is ArrayAtom) && ((valueName = value as NameAtom) == null || valueName.Text == "DeviceGray"))
									usesDeviceGray = true;
							}
							if (usesDeviceRGB && usesDeviceCMYK)
								break;
						}
						if (usesDeviceRGB && usesDeviceCMYK)
							break;
					}
					if (usesDeviceRGB && usesDeviceCMYK)
						AddError(PdfAClause.Part1_2_3_3, "Both DeviceRGB and DeviceCMYK color spaces are used.");

					if (usesDeviceRGB || usesDeviceCMYK || usesDeviceGray) {
						// The first entry of _uniqueIndirectObjList is taken as the output intent
						// profile. Without it, uncalibrated colour is an error and validation
						// ends. When exactly one of RGB or CMYK is in use, an ICC profile's
						// signature must match it.
						int firstOutputIntentObjId = _uniqueIndirectObjList == null ? 0 : _uniqueIndirectObjList[0];
						ValidationObject outputIntentProfile = firstOutputIntentObjId == 0 ? null : ResolveObj(firstOutputIntentObjId, null);
						if (outputIntentProfile == null) {
							AddError(PdfAClause.Part1_2_3_3, "Uncalibrated color space is used while PDF/A-1 OutputIntent is missing.");
							return;
						} else if (usesDeviceRGB != usesDeviceCMYK) {
							IccProfile profile = outputIntentProfile.Object as IccProfile;
							if (profile != null && profile.ColorSpaceSignature != (usesDeviceRGB ? "RGB" : "CMYK"))
								AddErrorFormat(PdfAClause.Part1_2_3_3, "{0} color space is used while the PDF/A-1 OutputIntent does not use {1} color space.", usesDeviceRGB ? "DeviceRGB" : "DeviceCMYK", usesDeviceRGB ? "an RGB" : "a CMYK");
						}
					}
				}
			}
		}

		// populating _contentStreamDataList
		private void AddContentStream(DictDef def, ValidationObject vobj, IndirectObject fallbackResourcesObj, string fallbackResourcesPath, DictAtom fallbackResources, PdfColorProcessing useColor) {
			// Colour processing is kept only for PDF/A-1.
			if (!IsPdfAPart1)
				useColor = PdfColorProcessing.None;
			var csd = new ContentStreamData(def, vobj, fallbackResourcesObj == null ? 0 : fallbackResourcesObj.ID, fallbackResourcesPath, fallbackResources, useColor);
			// Streams that are equal under ValidationComparer are stored once. A repeat only
			// raises the stored UseColor when its own value is greater, so the strongest colour
			// processing requested is the one kept.
			int index = _contentStreamDataList.FindIndex(new ContentStreamData.ValidationComparer(ref csd).EqualTo);
			if (index < 0) {
				_contentStreamDataList.Add(csd);
			} else if (useColor != PdfColorProcessing.None) {
				// check for and update with superior PdfColorProcessing type, if used
				csd = _contentStreamDataList[index];
				if (csd.UseColor < useColor) {
					csd.UseColor = useColor;
					_contentStreamDataList[index] = csd;
				}
			}
		}
	}
}
