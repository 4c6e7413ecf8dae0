/*
 * PDF/A conformance checks for fonts and CMaps, plus the generic routine that checks one
 * dictionary or array entry against its definition. ValidateItem resolves the entry and picks the
 * most specific definition. It runs signal constraints, then finishes through ValidateComplete or
 * ValidateCompleteNull, either at once or later through the scope's Completed event when a forward
 * reference is involved. Indirect entries are queued for later validation, and direct ones are
 * validated recursively through a child context. The font checks record errors on the passed
 * definition and share validator state such as _type3FontInfoList and _uniqueIndirectObjList.
 */
#region Using

using System;
using System.Collections.Generic;

using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Internal.PdfValidation;
using WebAlvetor.ABCpdf10.Internal.Render;

#endregion

namespace WebAlvetor.ABCpdf10.Internal.PdfA
{
	internal partial class PdfAValidator : PdfValidator
	{
		#region Custom validation

		// Custom Font /////////////////////////////////////////////////////////////////////
		private bool CustomValidateType3Font(ref FormatObjectDef<PdfValidation.DictDef> def, DictAtom dict, ValidationObject vobj)
		{
			// Every Type3 check here is a PDF/A-1 rule, so other conformance levels pass without
			// inspection.
			if (!IsPdfAPart1)
			{
				return true;
			}

			// This flag is the return value: true means the Widths/FirstChar/LastChar/CharProcs
			// keys agree, and false means a consistency failure. Setting it to false records no
			// error by itself.
			bool inconsistentKey = true;

			ArrayAtom widths = Resolve(dict["Widths"]) as ArrayAtom;
			int widthsCount = widths == null ? 0 : widths.Count;
			// A missing or empty Widths array skips every consistency test and leaves the result
			// true, unless the ToUnicode check below applies.
			if (widthsCount > 0)
			{
				int firstChar = 0, lastChar = 0;

				NumAtom item = Resolve(dict["FirstChar"]) as NumAtom;
				if (item != null)
				{
					firstChar = item.Num;
					// Codes must fit one byte (0..255). A code outside that range fails the font,
					// and clearing item makes the LastChar step below skip the glyph scan.
					if (firstChar < 0 || firstChar >= 256)
					{
						inconsistentKey = false;
						item = null;
					}
					else
					{
						item = Resolve(dict["LastChar"]) as NumAtom;
					}
				}
				// A missing FirstChar, or a missing or non-numeric LastChar, zeroes widthsCount so
				// the glyph scan is skipped without failing.
				if (item == null)
				{
					widthsCount = 0;
				}
				else
				{
					lastChar = item.Num;
					if (lastChar < 0 || lastChar >= 256)
					{
						inconsistentKey = false;
						widthsCount = 0;
					}
					else if (firstChar > lastChar)
					{
						// A reversed range such as FirstChar 100, LastChar 50 only skips the scan;
						// it is not reported as inconsistent.
						widthsCount = 0;
					}
					else if (widthsCount < lastChar - firstChar + 1)
					{
						inconsistentKey = false;
						widthsCount = 0;
					}
				}

				if (widthsCount > 0)
				{
					bool found = false;

					Atom charProcsAtom;
					ValidationObject charProcsObject = ResolveObj(dict["CharProcs"], vobj, out charProcsAtom, ref found);
					// CharProcs may arrive as a direct atom or through an indirect object;
					// whichever form resolved is used as the dictionary.
					DictAtom charProcs = (charProcsAtom ?? (charProcsObject == null ? null : charProcsObject.Atom)) as DictAtom;

					// When there is no validation object, the font dictionary itself plus its
					// owning object ID and path identify the font to the glyph-name lookup.
					AtomOrObject parentContainer = vobj == null ? new AtomOrObject(dict, def.Object.ID, GetPath(ref def)) : new AtomOrObject(vobj.Object);

					// These sizes give the offsets into the native record handed to the callback:
					// an Int32 width index, then a pointer to the glyph name, then the name's
					// Int32 length.
					int int32Size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.Int32));
					int intPtrSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr));
					int glyphEnd = lastChar - firstChar + 1;

					Type3FontInfo info = new Type3FontInfo(ref def);
					// Registering the info before the scan lets the callback fill in Glyphs and
					// WidthsInconsistent while the font is enumerated.
					_type3FontInfoList.Add(info);

					// widthsCount is overwritten with the count returned by GetGlyphNames, which
					// is compared with the full code range below.
					widthsCount = _contentStreamValidator.Page.GetGlyphNames(
						_contentStreamValidator.FontDecoder,
						parentContainer.FullNameBytes, parentContainer.Object, parentContainer.Atom,
						(uint)firstChar, (uint)lastChar,
						delegate(IntPtr data, IntPtr parameters)
						{
							// A nonzero flag in parameters means the previous call found a missing
							// glyph procedure. It is reset and this call is skipped, so each miss
							// suppresses exactly the next callback.
							if (SafeUtils.Marshal_ReadInt32(parameters) != 0)
							{
								SafeUtils.Marshal_WriteInt32(parameters, 0);
								return;
							}

							int i = SafeUtils.Marshal_ReadInt32(data);

							// Glyphs whose width is not a number are not recorded and do not count
							// as inconsistent.
							NumAtom item1 = Resolve(widths[i]) as NumAtom;
							if (item1 == null)
							{
								return;
							}

							string gname = SafeUtils.Marshal_PtrToStringAnsi(SafeUtils.Marshal_ReadIntPtr(data, int32Size), SafeUtils.Marshal_ReadInt32(data, int32Size + intPtrSize));
							if (gname == null)
							{
								return;
							}

							bool notAnObject = false;

							Atom atom;
							// The glyph's procedure is looked up by name in CharProcs, resolved
							// relative to the CharProcs object when there is one, otherwise
							// relative to the font object.
							ValidationObject vo = charProcs == null ? null : ResolveObj(charProcs[gname], charProcsObject ?? vobj, out atom, ref notAnObject);
							if (vo == null)
							{
								// A glyph name with no stream in CharProcs marks the font's widths
								// as inconsistent and raises the skip flag for the next callback.
								info.WidthsInconsistent = true;
								SafeUtils.Marshal_WriteInt32(parameters, 1);
								return;
							}

							// record all non-null streams
							info.Glyphs[gname] = new Type3FontInfo.Glyph(item1.Real, vo.Object.ID);
						});

					// A result shorter than lastChar - firstChar + 1 marks the keys inconsistent,
					// but the ToUnicode check below still runs.
					if (widthsCount < glyphEnd)
					{
						// still keep the other checks
						inconsistentKey = false;
					}
				}
			}

			// Outside PDF/A-1a no ToUnicode requirement applies, so the consistency result is
			// final.
			if (!IsPdfAPart1a)
			{
				return inconsistentKey;
			}

			// "Type3 fonts [ToUnicode] is required, unless no glyph in the font is used to render text, in which case that requirement shall not apply."
			// no way to tell unused glyphs, so just error out even if inconsistent

			if (PdfValidator.IsNull(Resolve(dict["ToUnicode"])) && !CustomValidateEncoding(ref def, dict))
			{
				def.AddErrorFormat(this, PdfAClause.Part1a_3_8, StringFormat(_formatRequiredMissing, "ToUnicode"));
				
				return false;
			}

			return inconsistentKey;
		}

		// Custom CMap ////////////////////////////////////////////////////////////////////
		private bool CustomValidateCMap(ref FormatObjectDef<PdfValidation.DictDef> def, DictAtom dict, ValidationObject vobj)
		{
			// Only an embedded CMap stream under PDF/A-1 is checked; direct dictionaries and other
			// levels pass.
			if (!IsPdfAPart1 || vobj == null || !(vobj.Object is Objects.StreamObject))
			{
				return true;
			}

			// The WMode value defined inside the stream comes back as a string from the native
			// object; null means the stream defines none.
			string wmode = vobj.Object.mIndirectObject.InvokeMethod(ObjectMethod.CMapInt32, 0, 0, null);
			// Keeps the managed object alive until the native call on its indirect object has
			// returned.
			GC.KeepAlive(vobj.Object);

			if (wmode == null)
			{
				def.AddErrorFormat(this, PdfAClause.Part1_3_3_3, " does not define WMode in the embedded CMap stream.");

				return false;
			}

			int embeddedWModeInt;
			// A WMode that does not parse as an integer is not compared and passes.
			if (!Utilities.TryParseInt32(wmode, out embeddedWModeInt))
			{
				return true;
			}

			NumAtom item = Resolve(dict["WMode"]) as NumAtom;
			// A missing WMode entry in the dictionary counts as 0, so a stream defining WMode 1
			// with no dictionary entry fails below.
			int cmapWModeInt = item == null ? 0 : item.Num;

			if (embeddedWModeInt != cmapWModeInt)
			{
				def.AddErrorFormat(this, PdfAClause.Part1_3_3_3, "'s WMode in the CMap dictionary and WMode in the embedded CMap stream are different.");

				return false;
			}

			return true;
		}

		// Custom Type0 Font //////////////////////////////////////////////////////////////
		private bool CustomValidateType0Font(ref FormatObjectDef<PdfValidation.DictDef> def, DictAtom dict)
		{
			if (!IsPdfAPart1)
			{
				return true;
			}

			// This flag is the return value. Both a subset without CIDSet and incompatible
			// CIDSystemInfo set it to false.
			bool allCIDFontsSubsetted = true;

			ArrayAtom desc = Resolve(dict["DescendantFonts"]) as ArrayAtom;
			// Only the first descendant font is examined; a missing or empty DescendantFonts array
			// passes.
			DictAtom descFont = desc == null || desc.Count <= 0 ? null : Resolve(desc[0]) as DictAtom;

			if (descFont == null)
			{
				return true;
			}

			NameAtom subType;

			DictAtom fontDesc = Resolve(descFont["FontDescriptor"]) as DictAtom;
			if (fontDesc != null)
			{
				// A subset font, judged by its FontName, must carry a CIDSet. A non-subset font
				// without one is accepted.
				if (PdfValidator.IsNull(Resolve(fontDesc["CIDSet"])))
				{
					subType = Resolve(fontDesc["FontName"]) as NameAtom;
					if (subType != null && ContentProcessor.FontNameIsSubset(subType.Text))
					{
						def.AddErrorFormat(this, PdfAClause.Part1_3_5, " is a font subset without CIDSet.");

						allCIDFontsSubsetted = false;
					}
				}

				ValidationObject fontDescObj = null;
				bool notAnObject = false;
				Atom atom = null;

				subType = Resolve(descFont["Subtype"]) as NameAtom;

				// For a CIDFontType2 the embedded program is looked for in FontFile2. Any other
				// subtype, or a FontFile2 that resolved to nothing, falls back to FontFile3.
				if (subType != null && subType.Text == "CIDFontType2")
				{
					fontDescObj = ResolveObj(fontDesc["FontFile2"], null, out atom, ref notAnObject);
				}
				if (fontDescObj == null && PdfValidator.IsNull(atom))
				{
					notAnObject = false;

					fontDescObj = ResolveObj(fontDesc["FontFile3"], null, out atom, ref notAnObject);
				}
				// The embedded font stream's dictionary is passed to AddMetadata with false, so
				// any metadata it carries is taken into account.
				if (fontDescObj != null && fontDescObj.Object is Objects.StreamObject)
				{
					AddMetadata(fontDescObj.Atom as DictAtom, false);
				}
			}

			DictAtom cidSysInfo = Resolve(descFont["CIDSystemInfo"]) as DictAtom;
			if (cidSysInfo == null)
			{
				return allCIDFontsSubsetted;
			}

			// checkCMap ends true when the CMap is compatible with the CIDFont's CIDSystemInfo.
			// isIdentityCMap marks an Identity-H/V CMap, which is exempt from the ToUnicode rule
			// below.
			bool checkCMap = true, isIdentityCMap = false;
			subType = null;

			StringAtom item = Resolve(cidSysInfo["Registry"]) as StringAtom;
			string registryStr = item == null ? null : item.Text;

			item = Resolve(cidSysInfo["Ordering"]) as StringAtom;
			string orderingStr = item == null ? null : item.Text;

			// When the CIDSystemInfo has neither Registry nor Ordering there is nothing to
			// compare, and checkCMap stays true.
			if (registryStr != null || orderingStr != null)
			{
				checkCMap = false;

				Atom encodingObj = Resolve(dict["Encoding"]);

				subType = encodingObj as NameAtom;
				if (subType != null)
				{
					string cmapName = subType.Text;
					// Identity CMaps always match. A predefined CJK CMap matches only its own
					// ordering: UniJIS-UCS2-H with Ordering Japan1 passes, but with Ordering GB1
					// it fails. Names not listed leave checkCMap false and fail.
					switch (cmapName)
					{
						case "Identity-H":
						case "Identity-V":
							isIdentityCMap = true;
							checkCMap = true;
							break;
						case "B5pc-H":
						case "B5pc-V":
						case "HKscs-B5-H":
						case "HKscs-B5-V":
						case "ETen-B5-H":
						case "ETen-B5-V":
						case "ETenms-B5-H":
						case "ETenms-B5-V":
						case "CNS-EUC-H":
						case "CNS-EUC-V":
						case "UniCNS-UCS2-H":
						case "UniCNS-UCS2-V":
						case "UniCNS-UTF16-H":
						case "UniCNS-UTF16-V":
							checkCMap = orderingStr == "CNS1";
							break;
						case "83pv-RKSJ-H":
						case "90ms-RKSJ-H":
						case "90ms-RKSJ-V":
						case "90msp-RKSJ-H":
						case "90msp-RKSJ-V":
						case "90pv-RKSJ-H":
						case "Add-RKSJ-H":
						case "Add-RKSJ-V":
						case "EUC-H":
						case "EUC-V":
						case "Ext-RKSJ-H":
						case "Ext-RKSJ-V":
						case "H":
						case "V":
						case "UniJIS-UCS2-H":
						case "UniJIS-UCS2-V":
						case "UniJIS-UCS2-HW-H":
						case "UniJIS-UCS2-HW-V":
						case "UniJIS-UTF16-H":
						case "UniJIS-UTF16-V":
							checkCMap = orderingStr == "Japan1";
							break;
						case "KSC-EUC-H":
						case "KSC-EUC-V":
						case "KSCms-UHC-H":
						case "KSCms-UHC-V":
						case "KSCms-UHC-HW-H":
						case "KSCms-UHC-HW-V":
						case "KSCpc-EUC-H":
						case "UniKS-UCS2-H":
						case "UniKS-UCS2-V":
						case "UniKS-UTF16-H":
						case "UniKS-UTF16-V":
							checkCMap = orderingStr == "Korea1";
							break;
						case "GB-EUC-H":
						case "GB-EUC-V":
						case "GBpc-EUC-H":
						case "GBpc-EUC-V":
						case "GBK-EUC-H":
						case "GBK-EUC-V":
						case "GBKp-EUC-H":
						case "GBKp-EUC-V":
						case "GBK2K-H":
						case "GBK2K-V":
						case "UniGB-UCS2-H":
						case "UniGB-UCS2-V":
						case "UniGB-UTF16-H":
						case "UniGB-UTF16-V":
							checkCMap = orderingStr == "GB1";
							break;
					}
					// A predefined non-identity CMap also requires the Adobe registry.
					if (checkCMap && !isIdentityCMap && registryStr != "Adobe")
					{
						checkCMap = false;
					}
				}
				else
				{
					DictAtom encoding = encodingObj as DictAtom;
					if (encoding != null)
					{
						// An embedded CMap that uses an Identity CMap is accepted outright.
						// Otherwise its own CIDSystemInfo dictionary is compared instead.
						subType = Resolve(encoding["UseCMap"]) as NameAtom;
						if (subType != null)
						{
							switch (subType.Text)
							{
								case "Identity-H":
								case "Identity-V":
									checkCMap = true;
									break;
							}
						}
						if (!checkCMap)
						{
							encoding = Resolve(encoding["CIDSystemInfo"]) as DictAtom;
						}
					}

					// without CID system info
					if (encoding == null)
					{
						checkCMap = true;
					}
					if (!checkCMap)
					{
						// The CMap's Registry and Ordering must both equal the CIDFont's; two
						// missing values count as equal.
						item = Resolve(encoding["Registry"]) as StringAtom;
						if (registryStr == (item == null ? null : item.Text))
						{
							item = Resolve(encoding["Ordering"]) as StringAtom;
							if (orderingStr == (item == null ? null : item.Text))
							{
								checkCMap = true;
							}
						}
					}
				}
				if (!checkCMap)
				{
					def.AddErrorFormat(this, PdfAClause.Part1_3_3_1, "'s CIDFont and CMap contain incompatible CIDSystemInfo.");

					allCIDFontsSubsetted = false;
				}
			}

			// Identity CMaps and all levels other than PDF/A-1a skip the ToUnicode requirement.
			if (isIdentityCMap || !IsPdfAPart1a)
			{
				return allCIDFontsSubsetted;
			}

			// Adobe-CNS1/GB1/Japan1/Korea1 - "Except for predefined CMaps associated with the Adobe-CNS1, Adobe-GB1, Adobe-Japan1, or Adobe-Korea1 character collection (the "Adobe-CTJK1 character collections"). For predefined CMaps associated with the Adobe-CTJK1 character collections see ISO 32000-1:2008, 9.7.5.3 and 9.10.2."

			if (registryStr == "Adobe")
			{
				// Fonts in the Adobe CNS1, GB1, Japan1 or Korea1 collections are exempt from
				// ToUnicode.
				switch (orderingStr)
				{
					case "CNS1":
					case "GB1":
					case "Japan1":
					case "Korea1":
						return allCIDFontsSubsetted;
				}
			}

			if (!PdfValidator.IsNull(Resolve(dict["ToUnicode"])))
			{
				return allCIDFontsSubsetted;
			}

			// Identity - exempt

			if (!isIdentityCMap && checkCMap && (registryStr == null || orderingStr == null))
			{
				if (registryStr == null && orderingStr == null)
				{
					subType = Resolve(dict["Encoding"]) as NameAtom;
				}
				if (subType != null)
				{
					switch (subType.Text)
					{
						case "Identity-H":
						case "Identity-V":
							isIdentityCMap = true;
							break;
					}
				}
			}
			if (isIdentityCMap)
			{
				return allCIDFontsSubsetted;
			}

			// Reached only for a PDF/A-1a font with no ToUnicode, no exempt collection and no
			// Identity CMap.
			def.AddErrorFormat(this, PdfAClause.Part1a_3_8, StringFormat(_formatRequiredMissing, "ToUnicode"));

			return false;
		}

		#endregion

		#region Constraint helper methods

		/// <summary>
		/// Resolves the concrete object definition in order: the cached concrete definition, the
		/// cached reference definition, the type of an ItemRef, then the item's own ObjectDef. It
		/// returns null when none exists, and otherwise lets GetDef pick the variant for this atom.
		/// </summary>
		private static ObjectDef GetConcreteDef(ItemDef.CachedDef cached, ItemDef itemDef, 
			PdfValidation.IResolver resolver, IndirectObject obj, Atom atom, Atom parent)
		{
			if (cached.ConcreteDef != null)
			{
				return cached.ConcreteDef;
			}

			ObjectDef objectDef = cached.RefDef;
			if (objectDef == null)
			{
				ItemRef itemRef = itemDef as ItemRef;
				if (itemRef != null)
				{
					objectDef = PdfAObjectDefinitions.GetDef(itemRef.Type);
				}
				else
				{
					objectDef = itemDef.ObjectDef;
					if (objectDef == null)
					{
						return null;
					}
				}
			}

			return GetDef(objectDef, resolver, obj, atom, parent);
		}

		/// <summary>
		/// Validates one entry against itemDef, sets vobj0 to the indirect object the entry
		/// resolved to, and returns outFlags merged from every definition applied. A false return
		/// means an error was recorded for this entry or its validated content.
		/// </summary>
		private bool ValidateItem(bool inDict, FormatItemDef def,
			ItemDef itemDef, Atom atom, ValidationObject vobj, ValidationObject vobjContainer, ref ValidationObject vobj0, 
			ValidationContext parentContext, DirectParent directParent,
			out ItemFlags outFlags)
		{
			bool refFound = false;

			Atom resolvedAtom = null;
			// Resolution goes through the entry's own object when given, otherwise through its
			// container. resolvedAtom becomes the object's atom when the entry was indirect.
			if (!PdfValidator.IsNull(atom, inDict))
			{
				vobj0 = ResolveObj(atom, vobj ?? vobjContainer, out resolvedAtom, ref refFound);
				if (vobj0 != null)
				{
					resolvedAtom = vobj0.Atom;
				}
			}

			DefScope scope = def.Context.DefScope;
			bool retValue = true;

			outFlags = itemDef.Flags;

			List<SignalConstraint> constraintList = null;

			// For a missing value only the item's own constraints run. Ignore accepts at once, and
			// forward-reference results wait until the scope completes, because their signals may
			// be set later.
			if (PdfValidator.IsNull(resolvedAtom, inDict))
			{
				ConstraintResult constraintResult = Constraint(ref def, itemDef, null, ref outFlags, ref constraintList);

				ConstraintResult constraintError = constraintResult & ConstraintResult.MainMask;

				switch (constraintError)
				{
					case ConstraintResult.Ignore:
						return true;
					case ConstraintResult.Error:
					case ConstraintResult.ForwardReferenceError:
						retValue = false;
						break;
				}

				if (constraintError == ConstraintResult.ForwardReferenceOK || constraintError == ConstraintResult.ForwardReferenceError)
				{
					scope.Completed += new DefScope.CompleteMethod(
						new ForwardSignalReferenceNullComplete(this, ref def, itemDef, outFlags, constraintList).Complete);
				}
				else if (!ValidateCompleteNull(ref def, itemDef, outFlags, constraintList))
				{
					retValue = false;
				}

				return retValue;
			}


			PdfValidation.PdfVer pdfVer = itemDef.PdfVersion;

			Atom parent = scope == null ? null : scope.Atom;

			PdfValidation.IResolver resolver = NewResolver(parentContext);

			ConstraintResult constraintResult2 = ConstraintResult.OK;

			// get appropriate [hard] def, replacing generic defs with alt hard defs if found
			List<ItemDef> defList = _cache.DefList;
			defList.Clear();
			ItemDef.CachedDef cached = default(ItemDef.CachedDef);
			ItemDef hardDef = itemDef.GetActualDef(resolver, vobj0 == null ? null : vobj0.Object, resolvedAtom, parent, defList, ref cached);
			if (hardDef != null)
			{
				ConstraintResult constraintResult;

				// With refining definitions, itemDef is signalled first. Then entries from the
				// second-to-last down to the first are signalled, each raising the required PDF
				// version and adding its flags. The hard definition is merged last.
				if (defList.Count > 0)
				{
					Signal(ref def, itemDef, resolvedAtom, vobj0, vobj ?? vobjContainer);

					int i = defList.Count - 1;
					while (i > 0)
					{
						i--;

						if (defList[i].PdfVersion > pdfVer)
						{
							pdfVer = defList[i].PdfVersion;
						}

						outFlags |= defList[i].Flags;

						Signal(ref def, defList[i], resolvedAtom, vobj0, vobj ?? vobjContainer);
					}

					if (hardDef.PdfVersion > pdfVer)
					{
						pdfVer = hardDef.PdfVersion;
					}

					outFlags |= hardDef.Flags;
				}

				Signal(ref def, hardDef, resolvedAtom, vobj0, vobj ?? vobjContainer);

				// Constraints run from the last refining definition to the first. The loop's
				// update step ORs each result into constraintResult2 after the body, so Ignore
				// returns before its result is merged.
				for (int i = defList.Count; i > 0; constraintResult2 |= constraintResult)
				{
					i--;

					// constrain refining defs
					constraintResult = Constraint(ref def, defList[i], resolvedAtom, ref outFlags, ref constraintList);

					ConstraintResult constraintError = constraintResult & ConstraintResult.MainMask;

					switch (constraintError)
					{
						case ConstraintResult.Ignore:
							return true;
						case ConstraintResult.Error:
						case ConstraintResult.ForwardReferenceError:
							retValue = false;
							break;
					}
				}

				// constrain hard def
				constraintResult = Constraint(ref def, hardDef, resolvedAtom, ref outFlags, ref constraintList);

				switch (constraintResult & ConstraintResult.MainMask)
				{
					case ConstraintResult.Ignore:
						return true;
					case ConstraintResult.Error:
					case ConstraintResult.ForwardReferenceError:
						retValue = false;
						break;
				}

				constraintResult2 |= constraintResult;
			}

			// Needing a newer PDF version than the enclosing definition gives a warning, not an
			// error.
			if (pdfVer > def.Def.PdfVersion)
			{
				def.AddWarningForUsing(this, pdfVer);
			}

			ObjectDef concreteDef = null;
			// A direct value whose concrete definition is a dictionary that must be indirect gets
			// IsRef, so ValidateComplete reports that it is not a reference.
			if (hardDef != null && vobj0 == null)
			{
				concreteDef = GetConcreteDef(cached, hardDef, resolver, null, resolvedAtom, parent);
				if (concreteDef is PdfValidation.DictDef && (((PdfValidation.DictDef)concreteDef).DictFlags & PdfValidation.DictFlags.Indirect) != 0)
				{
					outFlags |= ItemFlags.IsRef;
				}
			}
			ConstraintResult overallConstraintError = constraintResult2 & ConstraintResult.MainMask;
			if (overallConstraintError == ConstraintResult.ForwardReferenceOK || overallConstraintError == ConstraintResult.ForwardReferenceError)
			{
				scope.Completed += new DefScope.CompleteMethod(
					new ForwardSignalReferenceComplete(this, ref def, itemDef, atom, resolvedAtom, vobj0, outFlags, constraintResult2, constraintList).Complete);
			}
			else if (!ValidateComplete(ref def, outFlags, constraintResult2, constraintList, atom, resolvedAtom, vobj0))
			{
				retValue = false;
			}

			// No matching hard definition means the value has the wrong type. The message names
			// the expected type unless that type is the default abstract one.
			if (hardDef == null)
			{
				ItemRef itemRef = itemDef as ItemRef;
				ObjectDef objectDef = itemRef == null ? itemDef.ObjectDef : PdfAObjectDefinitions.GetDef(itemRef.Type);
				def.AddErrorEntryFormat(this, PdfAClause.None, objectDef == null || objectDef.TypeNameIsDefaultAbstract ? _msgIsInvalid : StringFormat(_formatIsNot, objectDef.TypeName));

				return false;
			}

			// A tree-parent entry must point back to the parent node recorded by the enclosing
			// tree scope.
			if ((outFlags & ItemFlags.IsTreeParent) != 0)
			{
				TreeScope targetTree = parentContext.TreeScope;
				if (targetTree != null && !Atom.NativeSame(targetTree.Parent, resolvedAtom))
				{
					def.AddErrorEntryFormat(this, PdfAClause.None, " does not identify its tree parent.");
					retValue = false;
				}
			}
			else
			{
				ItemRef itemRef = hardDef as ItemRef;
				// A referenced object gets the child context and is queued for its own validation
				// instead of being validated recursively here.
				if (itemRef != null && vobj0 != null)
				{
					vobj0.AddContext(def.Context.GetChild(cached.RefDef ?? PdfAObjectDefinitions.GetDef(itemRef.Type), itemRef.Flags, resolvedAtom, true));

					EnqueueValidation(vobj0, refFound);
				}
				else
				{
					if (concreteDef == null)
					{
						concreteDef = GetConcreteDef(cached, hardDef, resolver, vobj0 == null ? null : vobj0.Object, resolvedAtom, parent);
						if (concreteDef == null)
						{
							return retValue;
						}
					}

					SignalConstraint uniqueObjCst = null;

					// When constraints asked for inclusion, the clause of the first
					// IgnoredIfNotSignaled constraint is passed down as the clause for errors in
					// the nested object.
					if ((constraintResult2 & ConstraintResult.Include) != 0)
					{
						if (constraintList != null)
						{
							for (int i = 0; i < constraintList.Count; i++)
							{
								if ((constraintList[i].Flags & ConstraintFlags.IgnoredIfNotSignaled) != 0)
								{
									uniqueObjCst = constraintList[i];
									break;
								}
							}
						}
					}

					ValidationContext context = def.Context.GetChild(concreteDef, hardDef.Flags, resolvedAtom, itemRef != null);
					// Only direct values record their direct parent; indirect objects are
					// validated in their own right.
					if (vobj0 == null)
					{
						context.SetDirectParent(ref directParent);
					}

					FormatObjectDef objDef = vobj0 != null ? new FormatObjectDef(concreteDef, vobj0.Object, context) : new FormatObjectDef(concreteDef, def.Object, context, def.EntryFormat, def.Entry);

					PdfAConstraint uniqueObjPdfACst = uniqueObjCst as PdfAConstraint;

					if (!ValidateObject(objDef, uniqueObjPdfACst == null ? PdfAClause.None : uniqueObjPdfACst.Clause, resolvedAtom, vobj0, vobj ?? vobjContainer))
					{
						retValue = false;
					}
					// The child context is completed after the nested object is validated, so its
					// scope's Completed handlers run then.
					context.Complete();
				}
			}

			return retValue;
		}

		#endregion

		#region Validate items and complete validation

		/// <summary>
		/// Reports a missing entry that is required and not also disallowed, returning false. Any
		/// other missing entry passes.
		/// </summary>
		private bool ValidateCompleteNull(
			ref FormatItemDef def,
			ItemDef itemDef,
			ItemFlags flags,
			List<SignalConstraint> constraintList)
		{
			if ((flags & (ItemFlags.Required | ItemFlags.Disallowed)) == ItemFlags.Required)
			{
				// find signalled constraint, preferring required over optional
				SignalConstraint constraint = null;
				Signal signal = null;
				if (constraintList != null)
				{
					SignalConstraint optionalConstraint = null;
					Signal optionalSignal = null;
					// The first RequiredIfSignaled constraint supplies the clause and signal
					// message. Without one, the first IgnoredIfNotSignaled constraint is used.
					for (int i = 0; i < constraintList.Count; i++)
					{
						ConstraintFlags cstFlags = constraintList[i].Flags;
						if ((cstFlags & ConstraintFlags.RequiredIfSignaled) != 0)
						{
							constraint = constraintList[i];
							signal = GetSignal(def.Context, constraint.Index);
							break;
						}
						if (optionalConstraint == null && (cstFlags & ConstraintFlags.IgnoredIfNotSignaled) != 0)
						{
							optionalConstraint = constraintList[i];
							optionalSignal = GetSignal(def.Context, optionalConstraint.Index);
						}
					}
					if (constraint == null)
					{
						constraint = optionalConstraint;
						signal = optionalSignal;
					}
				}

				// If the expected definition has a constant value, the message names that value as
				// well as the missing key.
				PdfValidation.ObjectDef objectDef = itemDef.ObjectDef ?? (itemDef.Type == PdfType.Unknown ? null : PdfAObjectDefinitions.GetDef(itemDef.Type));
				string constValue = objectDef == null ? null : objectDef.ConstantValue;

				string message = constValue == null
					? StringFormat(_formatRequiredMissing, def.Entry)
					: StringFormat(_formatRequiredMissingValue, def.Entry, constValue);

				if (signal != null && signal.SignalMessage != null)
				{
					message += " (" + signal.SignalMessage + ")";
				}

				PdfAConstraint cst = constraint as PdfAConstraint;

				def.AddErrorFormat(this, cst == null ? PdfAClause.None : cst.Clause, message);

				return false;
			}

			return true;
		}

		/// <summary>
		/// Reports disallowed entries and repeated unique objects, then checks whether the entry is
		/// direct or indirect. Only the reference checks change the return value; the other errors
		/// are recorded on def while true is returned.
		/// </summary>
		private bool ValidateComplete(ref FormatItemDef def, ItemFlags flags, ConstraintResult result,
			List<SignalConstraint> constraintList, Atom atom, Atom resolvedAtom, ValidationObject vobj)
		{
			if ((flags & ItemFlags.Disallowed) != 0 || (result & ConstraintResult.UniqueObject) != 0)
			{
				bool outputDisallowedError = false;
				bool outputUniqueObjectError = false;

				if (constraintList != null)
                {
					// The loop stops early once both a disallowed error and a uniqueness error
					// have been reported, so each kind is reported at most once per entry.
					for (int i = 0; i < constraintList.Count && (!outputDisallowedError || !outputUniqueObjectError); i++)
					{
						var constraint = constraintList[i];

						ConstraintFlags cstFlags = constraint.Flags;
						if (!outputDisallowedError && (cstFlags & ConstraintFlags.DisallowedIfSignaled) != 0)
						{
							string str = null;

							// The offending value is quoted only for required entries holding a
							// direct value: names appear plain, strings in double quotes, and
							// anything else through ToString.
							if ((flags & ItemFlags.Required) == ItemFlags.Required && !PdfValidator.IsNull(resolvedAtom) && !(resolvedAtom is RefAtom))
							{
								NameAtom nameAtom = resolvedAtom as NameAtom;
								if (nameAtom != null)
								{
									str = nameAtom.Text;
								}
								else
								{
									StringAtom stringAtom = resolvedAtom as StringAtom;
									if (stringAtom != null)
									{
										str = "\"" + stringAtom.Text + "\"";
									}
									else
									{
										str = resolvedAtom.ToString();
									}
								}
							}

							string message = str == null
								? StringFormat(_formatContains, def.Entry)
								: StringFormat(_formatContainsDisallowedValue, def.Entry, str);

							Signal signal = GetSignal(def.Context, constraint.Index);
							if (signal != null && signal.SignalMessage != null)
							{
								message += " (" + signal.SignalMessage + ")";
							}

							PdfAConstraint cst = constraint as PdfAConstraint;

							def.AddErrorFormat(this, cst == null ? PdfAClause.None : cst.Clause, message);

							outputDisallowedError = true;
						}

						if (!outputUniqueObjectError && (cstFlags & ConstraintFlags.UniqueIndirectObjIfSignaled) != 0 && vobj != null)
						{
							PdfAUniqueObjConstraint pdfAUniqueObjConstraint = (PdfAUniqueObjConstraint)constraint;
							int uniqueIndex = pdfAUniqueObjConstraint.UniqueIndex;
							// _uniqueIndirectObjList holds, per unique index, the first object ID
							// seen, with 0 meaning none yet. A later entry pointing at a different
							// object ID is reported.
							if (_uniqueIndirectObjList == null)
							{
								_uniqueIndirectObjList = new int[1];
								_uniqueIndirectObjList[uniqueIndex] = vobj.Object.ID;
							}
							else if (_uniqueIndirectObjList[uniqueIndex] == 0)
							{
								_uniqueIndirectObjList[uniqueIndex] = vobj.Object.ID;
							}
							else if (_uniqueIndirectObjList[uniqueIndex] != vobj.Object.ID)
							{
								string message = "'s value is not unique.";

								Signal signal = GetSignal(def.Context, constraint.Index);
								if (signal != null && signal.SignalMessage != null)
								{
									message += " (" + signal.SignalMessage + ")";
								}
								def.AddErrorEntryFormat(this, pdfAUniqueObjConstraint.Clause, message);

								outputUniqueObjectError = true;
							}
						}
					}
				}
				// A disallowed entry with no signalled DisallowedIfSignaled constraint still gets
				// a generic error without a clause.
				if ((flags & ItemFlags.Disallowed) != 0 && !outputDisallowedError)
				{
					def.AddErrorFormat(this, PdfAClause.None, StringFormat(_formatContains, def.Entry));
				}
			}
			// These checks use the entry as written, not the resolved value: IsRef demands a
			// RefAtom, and IsNotRef forbids one.
			if ((flags & ItemFlags.IsRef) != 0 && !(atom is RefAtom))
			{
				def.AddErrorEntryFormat(this, PdfAClause.None, _msgIsNotRef);

				return false;
			}
			if ((flags & ItemFlags.IsNotRef) != 0 && atom is RefAtom)
			{
				def.AddErrorEntryFormat(this, PdfAClause.None, _msgIsRef);

				return false;
			}
			return true;
		}

		#endregion
	}
}
