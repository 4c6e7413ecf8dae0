/*
 * Validates PDF dictionaries against their dictionary definitions for PDF/A, with extra font
 * checks for PDF/A part 1. ValidateDictObject first checks the stream requirement and queues
 * stream objects for content-stream validation, using the resources that apply to them. It then
 * walks the defined items, taking tree-inherited values from the context's tree scope and
 * recording page or Type 3 resources on the context, and checks any remaining keys against the key
 * and mapped definitions. Definitions flagged CustomValidate are passed on to the font or CMap
 * checks. The Type 1 and TrueType checks share CustomValidateWidths, which compares Widths with
 * widths read from the embedded font, and CustomValidateEncoding, which they use for the part 1a
 * ToUnicode rule.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
	internal partial class PdfAValidator : PdfValidator
	{
		/// <summary>
		/// Validates one dictionary against def and returns false if any error was found; errors
		/// are reported through def. vobj is the indirect object that holds dict, or null for a
		/// direct dictionary. When vobj is null, vobjContainer receives the signals and is passed
		/// to the item checks instead.
		/// </summary>
		private bool ValidateDictObject(
			FormatObjectDef<DictDef> def,
			PdfAClause clause,
			DictAtom dict,
			ValidationObject vobj,
			ValidationObject vobjContainer
			)
		{
			// A missing dictionary is a type error and ends validation at once, so no later step
			// has to test dict for null.
			if (dict == null)
			{
				def.AddTypeError(this, clause);
				return false;
			}
			bool valid = true;
			DictDef d = def.Def;

			// The plain stream definition only asks that the holder be a stream object, so a
			// direct dictionary (vobj null) always fails it.
			if (d == PdfAObjectDefinitions.StreamDef)
			{
				if (vobj == null || !(vobj.Object is StreamObject))
				{
					def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, d.TypeName));
					return false;
				}
			}
			else if ((d.DictFlags & DictFlags.StreamMask) != 0)
			{
				// A direct dictionary under a stream-flagged definition is reported as not a
				// stream, but its entries are still validated below.
				if (vobj == null)
				{
					def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, PdfAObjectDefinitions.StreamDef.TypeName));
					valid = false;
				}
				else
				{
					// The stream context makes the queued validation also check the generic stream
					// entries. The switch then registers the stream for content-stream checking,
					// using the resources that apply to its kind of stream.
					vobj.AddContext(new ValidationContext(PdfAObjectDefinitions.StreamDef, dict));
					EnqueueValidation(vobj);
					switch (d.Type)
					{
						case PdfObjectType.ContentStream: // content stream
							AddContentStream(d, vobj, def.Context.PageResourcesObject, def.Context.PageResourcesPath,
								def.Context.PageResources as DictAtom, PdfColorProcessing.Color);
							break;
						case PdfObjectType.FormXObject: // form XObject
							// A form's own Resources, when present, are pushed onto its resources
							// list, and the page resources from the context are still passed to
							// AddContentStream.
							Atom formResources = Resolve(dict["Resources"], vobj);
							if (!IsNull(formResources))
							{
								vobj.MakeResourcesLists(true);
								vobj.ResourcesList.Add(formResources);
							}
							AddContentStream(d, vobj, def.Context.PageResourcesObject, def.Context.PageResourcesPath,
								def.Context.PageResources as DictAtom, PdfColorProcessing.Color);
							break;
						case PdfObjectType.AlphaTransparencyGroupXObject:
						case PdfObjectType.LuminosityTransparencyGroupXObject:
							Atom groupResources = Resolve(dict["Resources"], vobj);
							if (!IsNull(groupResources))
							{
								vobj.MakeResourcesLists(true);
								vobj.ResourcesList.Add(groupResources);
							}
							// Alpha groups are checked with PdfColorProcessing.None and luminosity
							// groups with Color; the rest matches the form case.
							AddContentStream(d, vobj, def.Context.PageResourcesObject, def.Context.PageResourcesPath,
								def.Context.PageResources as DictAtom,
								d.Type == PdfObjectType.AlphaTransparencyGroupXObject ?
								PdfColorProcessing.None : PdfColorProcessing.Color);
							break;
						case PdfObjectType.Type3GlyphDescription: // type 3 glyph desc
							// Glyph descriptions use the Type 3 font's Resources when the context
							// holds them, as recorded by SetType3FontResources while the font's
							// Resources item was validated. Otherwise they fall back to the page
							// resources.
							if (!IsNull(def.Context.Type3FontResources))
							{
								vobj.MakeResourcesLists(false);
								vobj.ResourcesList.Add(def.Context.Type3FontResources);
								AddContentStream(d, vobj, def.Context.Type3FontResourcesObject, 
									def.Context.Type3FontResourcesPath,
									def.Context.Type3FontResources as DictAtom, 
									PdfColorProcessing.None);
							}
							else
							{
								AddContentStream(d, vobj, def.Context.PageResourcesObject, def.Context.PageResourcesPath,
									def.Context.PageResources as DictAtom, PdfColorProcessing.None);
							}
							break;
						case PdfObjectType.TilingPattern:
							// Tiling patterns get no page resources (all nulls). A pattern without
							// Resources still gets an entry, the cached empty resources.
							vobj.MakeResourcesLists(true);
							Atom patternResources = Resolve(dict["Resources"], vobj);
							vobj.ResourcesList.Add(!IsNull(patternResources) ?
								patternResources : _cache.EmptyResources);
							AddContentStream(d, vobj, null, null, null,
								PdfColorProcessing.Color);
							break;
					}
				}
			}

			// Page-tree nodes and page-like objects are marked resources-independent before item
			// validation below adds their page resources.
			switch (d.Type)
			{
				case PdfObjectType.Pages: // Pages
				case PdfObjectType.Page: // page
				case PdfObjectType.Template: // template
				case PdfObjectType.NamedPage: // named page
					if (vobj != null)
					{
						vobj.SetResourcesIndependent();
					}
					break;
			}

			// Items are walked when fixed item definitions exist, or when key or mapped
			// definitions exist and dict has entries; && binds tighter than ||.
			if (d.ItemDefs != null || (d.KeyDef != null || d.MappedDef != null) && dict.Count > 0)
			{
				FormatObjectDef<ObjectDef> baseItemDef = def.ToDef();
				ValidationObject vobjSignal;
				ValidationObject treeAtomObj;
				// Each signal whose condition matches is raised. A signal that names an item
				// definition also validates dict under that definition: it is queued with the
				// object when there is one, or validated in place under a new context otherwise.
				if (d.DefSignals != null)
				{
					for (int i = 0; i < d.DefSignals.Length; i++)
					{
						DefSignal defSignal = d.DefSignals[i];
						if (SignalsDef(defSignal, def.Object, dict, vobj, vobjContainer))
						{
							Signal(def.Context, vobj != null ? vobj : vobjContainer, defSignal);
							ItemRef defSignalRef = defSignal.Def as ItemRef;
							if (defSignalRef != null)
							{
								ValidationContext context = new ValidationContext(PdfAObjectDefinitions.GetDef(defSignalRef.Type), dict);
								if (vobj != null)
								{
									vobj.AddContext(context);
									EnqueueValidation(vobj);
								}
								else
								{
									// In-place validation links the new context to the current one
									// and completes it afterwards.
									context.SetDirectParent(def.Context);
									if (!ValidateObject(new FormatObjectDef(ref baseItemDef, context), PdfAClause.None, dict, vobj,
										vobj != null ? vobj : vobjContainer))
									{
										valid = false;
									}
									context.Complete();
								}
							}
						}
					}
				}

				TreeScope treeScope = def.Context.TreeScope;
				// cached counts the defined keys that are present in dict, so the later pass over
				// other keys runs only when dict holds more keys than that.
				int cached = 0;

				if (d.ItemDefs != null)
				{
					FormatObjectDef<ObjectDef> currentItemDef = baseItemDef;
					vobjSignal = vobj != null ? vobj : vobjContainer;

					for (int i = 0; i < d.ItemDefs.Length; i++)
					{
						string name = d.ItemDefs[i].Key;
						ItemDef itemDef = d.ItemDefs[i].Value;

						ItemFlags itemType = itemDef.Flags & ItemFlags.TreeInherited;

						// The first tree-related item swaps in a context with a cloned tree scope,
						// so the SetInherited calls below write to the copy and not to the scope
						// shared with the parent. The test on Context limits this to one clone per
						// dictionary.
						if (treeScope != null && currentItemDef.Context == baseItemDef.Context &&
							(itemType == ItemFlags.TreeChildInherited ||
							itemType == ItemFlags.TreeChildInheritedOnly ||
							(itemDef.Flags & ItemFlags.IsTreeChild) != 0))
						{
							currentItemDef = new FormatObjectDef<ObjectDef>(baseItemDef.Def, baseItemDef.Object,
								baseItemDef.Context.CloneTreeScope(), baseItemDef.Format, baseItemDef.FormatArg);
						}

						Atom itemAtom = dict[name];
						if (itemAtom != null)
						{
							cached++;
						}

						bool treeOnly = false;
						bool treeResolve = false;
						bool treeAtom = false;
						Atom treeAtomAtom = null;
						treeAtomObj = null;
						IndirectObject treeAtomContainer = null;
						string treeAtomPath = null;

						bool validateItem = true;

						#region find inherited values and build list of custom validations
						// Each inheritance kind resolves the local value and treats a null object
						// as absent. treeOnly marks that the item was already resolved here, and
						// treeResolve marks that a container or path is known.
						switch (itemType)
						{
							// TreeChildInherited is skipped when there is no tree scope. Otherwise
							// an absent local value is taken from the scope, and a present one is
							// stored in the scope for this node's children.
							case ItemFlags.TreeChildInherited:
								if (treeScope == null)
								{
									validateItem = false;
								}
								else
								{
									treeOnly = true;

									treeAtomObj = ResolveObj(itemAtom, vobjSignal, out treeAtomAtom, ref treeAtom);
									if (treeAtomObj != null)
									{
										treeAtomAtom = treeAtomObj.Atom;
									}
									if (treeAtomAtom is NullAtom)
									{
										treeAtomAtom = null;
									}
									if (treeAtomAtom == null)
									{
										// itemAtom becomes the inherited value, so ValidateItem
										// checks what applies to this node. For example, a Page
										// with no entry of its own is checked against its parent's
										// value.
										itemAtom = treeAtomAtom = treeScope.GetInherited(name,
											out treeAtomContainer, out treeAtomPath, out treeAtomObj);
									}
									else
									{
										if (treeAtomObj != null)
										{
											treeAtomContainer = treeAtomObj.Object;
										}
										else
										{
											treeAtomContainer = currentItemDef.Object;
											treeAtomPath = GetPath(ref currentItemDef, name);
										}
										currentItemDef.Context.TreeScope.SetInherited(name,
											treeAtomAtom, treeAtomContainer, treeAtomPath, treeAtomObj);
									}
									treeResolve = true;
								}
								break;
							// TreeChildInheritedOnly is never validated at this level; a local
							// value is only stored in the scope for descendants.
							case ItemFlags.TreeChildInheritedOnly:
								validateItem = false;
								if (treeScope != null)
								{
									treeOnly = true;
									treeAtomObj = ResolveObj(itemAtom, vobjSignal, out treeAtomAtom, ref treeAtom);
									if (treeAtomObj != null)
									{
										treeAtomAtom = treeAtomObj.Atom;
									}
									if (treeAtomAtom is NullAtom)
									{
										treeAtomAtom = null;
									}
									if (treeAtomObj != null)
									{
										treeAtomContainer = treeAtomObj.Object;
										treeResolve = true;
									}
									else
									{
										treeAtomContainer = currentItemDef.Object;
										if (treeAtomAtom != null)
										{
											treeAtomPath = GetPath(ref currentItemDef, name);
											treeResolve = true;
										}
									}
									if (treeAtomAtom != null)
									{
										currentItemDef.Context.TreeScope.SetInherited(name,
											treeAtomAtom, treeAtomContainer, treeAtomPath, treeAtomObj);
									}
								}
								break;
							// TreeInherited reads inherited values like TreeChildInherited, but
							// never stores a local value back into the scope.
							case ItemFlags.TreeInherited:
								if (treeScope == null)
								{
									validateItem = false;
								}
								else
								{
									treeOnly = true;

									treeAtomObj = ResolveObj(itemAtom, vobjSignal, out treeAtomAtom, ref treeAtom);
									if (treeAtomObj != null)
									{
										treeAtomAtom = treeAtomObj.Atom;
									}
									if (treeAtomAtom is NullAtom)
									{
										treeAtomAtom = null;
									}
									if (treeAtomAtom == null)
									{
										itemAtom = treeAtomAtom = treeScope.GetInherited(name,
											out treeAtomContainer, out treeAtomPath, out treeAtomObj);
										treeResolve = true;
									}
									else if (treeAtomObj != null)
									{
										treeAtomContainer = treeAtomObj.Object;
										treeResolve = true;
									}
									else
									{
										treeAtomContainer = currentItemDef.Object;
									}
								}
								break;
						}
						#endregion

						if (!validateItem)
						{
							// A skipped item raises only the first SkipValidationSignal in its
							// signal list.
							if (itemDef.Signals != null)
							{
								for (int j = 0; j < itemDef.Signals.Length; j++)
								{
									SkipValidationSignal ssv = itemDef.Signals[j] as SkipValidationSignal;
									if (ssv != null)
									{
										Signal(def.Context, vobj != null ? vobj : vobjContainer, ssv);
										break;
									}
								}
							}
						}
						else
						{
							switch (d.Type)
							{
								case PdfObjectType.Pages: // Pages
								case PdfObjectType.Page: // page
								case PdfObjectType.Template: // template
								case PdfObjectType.NamedPage: // named page
									// For page-like types, the Resources entry, whether local or
									// inherited, becomes the context's page resources. It is
									// resolved here only when the inheritance switch above did not
									// already resolve it.
									if (name == "Resources")
									{
										if (!treeOnly)
										{
											treeAtomObj = ResolveObj(itemAtom, vobjSignal, out treeAtomAtom, ref treeAtom);
											if (treeAtomObj != null)
											{
												treeAtomAtom = treeAtomObj.Atom;
											}
											if (treeAtomAtom is NullAtom)
											{
												treeAtomAtom = null;
											}
											if (treeAtomObj != null)
											{
												treeAtomContainer = treeAtomObj.Object;
												treeResolve = true;
											}
											else
											{
												treeAtomContainer = currentItemDef.Object;
											}
										}
										// A path is built from this dictionary only when no
										// resolved object or inherited path has supplied one.
										if (!treeResolve)
										{
											treeResolve = true;
											treeAtomPath = GetPath(ref currentItemDef, name);
										}
										currentItemDef.Context.SetPageResources(
											treeAtomContainer, treeAtomPath, treeAtomAtom);
										if (vobj != null || treeAtomObj != null)
										{
											// When no page resources apply, the cached empty
											// resources are added instead, so the object and a
											// resolved Resources object still get a list entry.
											Atom pageResources = !IsNull(currentItemDef.Context.PageResources) ?
												currentItemDef.Context.PageResources : _cache.EmptyResources;
											if (vobj != null)
											{
												vobj.MakeResourcesLists(true);
												vobj.PageResourcesList.Add(pageResources);
												vobj.ResourcesList.Add(pageResources);
											}
											if (treeAtomObj != null)
											{
												treeAtomObj.MakeResourcesLists(true);
												treeAtomObj.ResourcesList.Add(pageResources);
											}
										}
									}
									break;
								case PdfObjectType.Type3Font: // Type3
									// A Type 3 font's Resources are stored on the context so its
									// glyph descriptions, queued later, can use them.
									if (name == "Resources")
									{
										if (!treeOnly)
										{
											treeAtomObj = ResolveObj(itemAtom, vobjSignal, out treeAtomAtom, ref treeAtom);
											if (treeAtomObj != null)
											{
												treeAtomAtom = treeAtomObj.Atom;
											}
											if (treeAtomAtom is NullAtom)
											{
												treeAtomAtom = null;
											}
											if (treeAtomObj != null)
											{
												treeAtomContainer = treeAtomObj.Object;
												treeResolve = true;
											}
											else
											{
												treeAtomContainer = currentItemDef.Object;
											}
										}
										if (!treeResolve)
										{
											treeResolve = true;
											treeAtomPath = GetPath(ref currentItemDef, name);
										}
										currentItemDef.Context.SetType3FontResources(
											treeAtomContainer, treeAtomPath, treeAtomAtom);
									}
									break;
							}

							// When ValidateItem fails with AbortIfInvalid, validation of the whole
							// dictionary stops. A cloned context is completed first so it is not
							// left open.
							if (!ValidateItem(true, new FormatItemDef(ref currentItemDef, name),
								itemDef, itemAtom, vobj, vobjContainer, ref treeAtomObj, def.Context,
								new DirectParent(dict, name, false), out ItemFlags retFlags))
							{
								if ((retFlags & ItemFlags.AbortIfInvalid) != 0)
								{
									if (currentItemDef.Context != baseItemDef.Context)
									{
										currentItemDef.Context.Complete();
									}
									return false;
								}
								valid = false;
							}
						}
					}
				}

				// This second pass covers only keys that are not in ItemDefs. Key names are
				// checked against KeyDef and values against MappedDef, and each key is looked up
				// in ItemDefs one by one.
				if ((d.KeyDef != null || d.MappedDef != null) && dict.Count > cached)
				{
					NameDef keyDef = d.KeyDef == null ? null : (NameDef)d.KeyDef.ObjectDef;
					foreach (KeyValuePair<string, Atom> kvp in dict)
					{
						if (d.ItemDefs != null)
						{
							bool found = false;
							for (int i = 0; i < d.ItemDefs.Length; i++)
							{
								if (d.ItemDefs[i].Key == kvp.Key)
								{
									found = true;
									break;
								}
							}
							if (found)
							{
								continue;
							}
						}
						if (keyDef != null)
						{
							// Each key gets its own child context, completed after the name check.
							// The format argument puts the key text into error messages.
							ValidationContext context = def.Context.GetChild(keyDef, d.KeyDef.Flags, kvp.Value, false);
							if (!ValidateNameObject(new FormatObjectDef<NameDef>(keyDef, def.Object, context, def.EntryFormat, "key " + kvp.Key),
								clause, null, kvp.Key, null, vobj != null ? vobj : vobjContainer))
							{
								valid = false;
							}
							context.Complete();
						}
						if (d.MappedDef != null)
						{
							// treeAtomObj is reset so that no value left by an earlier item or key
							// reaches ValidateItem.
							treeAtomObj = null;
							if (!ValidateItem(true, new FormatItemDef(ref baseItemDef, kvp.Key), d.MappedDef, kvp.Value,
								vobj, vobjContainer, ref treeAtomObj, def.Context, new DirectParent(dict, kvp.Key), out ItemFlags retFlags))
							{
								if ((retFlags & ItemFlags.AbortIfInvalid) != 0)
								{
									return false;
								}
								valid = false;
							}
						}
					}
				}
			}

			// Type-specific checks run after the generic ones and only for definitions flagged
			// CustomValidate. A failure here clears valid but does not undo earlier results.
			if ((d.DictFlags & DictFlags.CustomValidate) != 0)
			{
				switch (d.Type)
				{
					case PdfObjectType.Type1Font:
					case PdfObjectType.MMType1Font:
						if (!CustomValidateType1Font(ref def, dict, vobj))
						{
							valid = false;
						}
						break;
					case PdfObjectType.TrueTypeFont:
						if (!CustomValidateTrueTypeFont(ref def, dict, vobj))
						{
							valid = false;
						}
						break;
					case PdfObjectType.Type3Font:
						if (!CustomValidateType3Font(ref def, dict, vobj))
						{
							valid = false;
						}
						break;
					case PdfObjectType.CMap:
						if (!CustomValidateCMap(ref def, dict, vobj))
						{
							valid = false;
						}
						break;
					case PdfObjectType.Type0Font:
						if (!CustomValidateType0Font(ref def, dict))
						{
							valid = false;
						}
						break;
				}
			}

			return valid;
		}

		/// <summary>
		/// Returns true when Encoding is a predefined name, or a dictionary with a predefined
		/// BaseEncoding and an empty or absent Differences. Anything else, including an encoding
		/// dictionary without BaseEncoding, passes only if the font is Type 1 and its BaseFont,
		/// with any subset prefix removed, is a standard Latin or symbol font.
		/// </summary>
		private bool CustomValidateEncoding(ref FormatObjectDef<DictDef> def, DictAtom dict)
		{
			Atom encoding = Resolve(dict["Encoding"]);
			if (encoding is NameAtom encodingNameAtom)
			{
				return Internal.Render.ContentProcessor.EncodingIsPredefined(encodingNameAtom.Text);
			}
			else if (encoding is DictAtom encodingDictAtom)
			{
				NameAtom baseEncodingAtom = Resolve(encodingDictAtom["BaseEncoding"]) as NameAtom;
				if (baseEncodingAtom != null)
				{
					if (!Internal.Render.ContentProcessor.EncodingIsPredefined(baseEncodingAtom.Text))
					{
						return false;
					}
					ArrayAtom differences = Resolve(encodingDictAtom["Differences"]) as ArrayAtom;
					if (differences != null && differences.Count > 0)
					{
						// not every glyph is defined by the predefined encoding
						return false;
					}
					return true;
				}
			}
			if (def.Def.Type == PdfObjectType.Type1Font)
			{
				// last chance: a standard Latin or symbol font, ignoring any subset prefix
				NameAtom baseFontAtom = Resolve(dict["BaseFont"]) as NameAtom;
				if (baseFontAtom != null && 
					Internal.Render.ContentProcessor.FontNameIsStandardLatinSymbol(
						Internal.Render.ContentProcessor.GetNonSubsetFontName(baseFontAtom.Text)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false only when FirstChar or LastChar lies outside 0..255, when Widths is too
		/// short for the range, or when fewer embedded widths are returned than the range holds. It
		/// returns true whenever the check cannot run: other font types, no embedded stream, empty
		/// Widths, missing FirstChar or LastChar, or FirstChar greater than LastChar.
		/// </summary>
		private bool CustomValidateWidths(ref FormatObjectDef<DictDef> def, DictAtom dict, 
			ValidationObject vobj, DictAtom descriptor)
		{
			int arrLen, fc, lc;
			Atom fontFileAtom;
			ValidationObject fontFileObject;
			bool temp = false;
			switch (def.Def.Type)
			{
				case PdfObjectType.Type1Font:
				case PdfObjectType.MMType1Font:
					fontFileObject = ResolveObj(descriptor["FontFile"], null, out fontFileAtom, ref temp);
					break;
				case PdfObjectType.TrueTypeFont:
					fontFileObject = ResolveObj(descriptor["FontFile2"], null, out fontFileAtom, ref temp);
					break;
				default:
					return true;
			}
			// If the type-specific FontFile entry is not an indirect object but holds a non-null
			// direct value, the check is skipped; only an absent entry leads on to FontFile3.
			if (fontFileObject == null)
			{
				if (!IsNull(fontFileAtom))
				{
					return true;
				}
				temp = false;
				fontFileObject = ResolveObj(descriptor["FontFile3"], null, out fontFileAtom, ref temp);
				if (fontFileObject == null)
				{
					return true;
				}
			}
			if (!(fontFileObject.Object is StreamObject))
			{
				return true;
			}

			ArrayAtom widths = Resolve(dict["Widths"]) as ArrayAtom;
			arrLen = widths == null ? 0 : widths.Count;
			if (arrLen <= 0)
			{
				return true;
			}
			NumAtom firstChar = Resolve(dict["FirstChar"]) as NumAtom;
			if (firstChar == null)
			{
				return true;
			}
			fc = firstChar.Num;
			if (fc < 0 || fc >= 256)
			{
				return false;
			}
			NumAtom lastChar = Resolve(dict["LastChar"]) as NumAtom;
			if (lastChar == null)
			{
				return true;
			}
			lc = lastChar.Num;
			if (lc < 0 || lc >= 256)
			{
				return false;
			}

			if (fc > lc)
			{
				return true;
			}
			// Example: FirstChar 32 and LastChar 126 span 95 codes, so a Widths array of 94 or
			// fewer entries fails here.
			if (arrLen <= lc - fc)
			{
				return false;
			}

			// The font is identified by its object, or for a direct dictionary by dict, its
			// holder's ID and its path.
			Internal.Render.AtomOrObject obj = vobj == null ?
					new Internal.Render.AtomOrObject(dict, def.Object.ID, GetPath(ref def)) :
					new Internal.Render.AtomOrObject(vobj.Object);
			int int32Size = Marshal.SizeOf(typeof(int));
			int n = lc - fc + 1;
			// Embedded widths are requested for the code range fc..lc. The return value replaces
			// arrLen and must reach n; in the example above, n is 95.
			arrLen = _contentStreamValidator.Page.GetEmbeddedGlyphWidths(
				_contentStreamValidator.FontDecoder, obj.FullNameBytes, obj.Object, obj.Atom, 0,
				new uint[] { (uint)fc, (uint)lc }, 1,
				(IntPtr data, IntPtr parameters) =>
				{
					// The first int in parameters is a flag: once it is set, later callbacks
					// return at once.
					if (SafeUtils.Marshal_ReadInt32(parameters) != 0)
					{
						return;
					}
					// The int at offset IntPtr.Size is taken as the embedded width, with -1
					// meaning none is given. The int two ints further on is used as the index into
					// widths.
					int a = SafeUtils.Marshal_ReadInt32(data, IntPtr.Size);
					if (a == -1)
					{
						return;
					}
					int i = SafeUtils.Marshal_ReadInt32(data, IntPtr.Size + 2 * int32Size);
					// A numeric entry that differs from the embedded width sets the flag to 1;
					// entries that are not numbers are not compared.
					if (Resolve(widths[i]) is NumAtom width && width.Real != a)
					{
						SafeUtils.Marshal_WriteInt32(parameters, 1);
					}
				}
				);
			return arrLen >= n;
		}

		private bool CustomValidateType1Font(ref FormatObjectDef<DictDef> def, DictAtom dict, ValidationObject vobj)
		{
			// Every check in this method applies only to PDF/A part 1; for other parts the font
			// passes.
			if (!IsPdfAPart1)
			{
				return true;
			}

			bool valid = true;

			DictAtom descriptor = Resolve(dict["FontDescriptor"]) as DictAtom;
			Atom charSetAtom = null;
			if (descriptor != null)
			{
				charSetAtom = Resolve(descriptor["CharSet"]);
				// A font whose FontName FontNameIsSubset accepts, but which has no CharSet, is
				// reported under clause 3.5.
				if (IsNull(charSetAtom))
				{
					NameAtom fontNameAtom = Resolve(descriptor["FontName"]) as NameAtom;
					if (fontNameAtom != null &&
						Internal.Render.ContentProcessor.FontNameIsSubset(fontNameAtom.Text))
					{
						def.AddErrorFormat(this, PdfAClause.Part1_3_5, " is a font subset without CharSet.");
						valid = false;
					}
				}
				if (!CustomValidateWidths(ref def, dict, vobj, descriptor))
				{
					def.AddErrorFormat(this, PdfAClause.Part1_3_6, _msgWidthsInconsistent);
					valid = false;
				}
				// The embedded program is FontFile, or FontFile3 only when FontFile is absent or
				// null. If it is a stream, its dictionary is passed to AddMetadata.
				bool temp = false;
				ValidationObject fontFileObject = ResolveObj(descriptor["FontFile"], null, out Atom fontFileAtom, ref temp);
				if (fontFileObject == null && IsNull(fontFileAtom))
				{
					temp = false;
					fontFileObject = ResolveObj(descriptor["FontFile3"], null, out Atom fontFile3Atom, ref temp);
				}
				if (fontFileObject != null && fontFileObject.Object is StreamObject)
				{
					AddMetadata(fontFileObject.Atom as DictAtom, false);
				}
			}

			// For part 1a, a font passes if it has ToUnicode, passes CustomValidateEncoding, or
			// has a predefined Encoding name. Otherwise each glyph name in a CharSet string must
			// be a Latin or symbol glyph, and a font with no CharSet string passes.
			if (IsPdfAPart1a)
			{
				Atom toUnicode = Resolve(dict["ToUnicode"]);
				if (!IsNull(toUnicode) || CustomValidateEncoding(ref def, dict))
				{
					return valid;
				}
				NameAtom encodingName = Resolve(dict["Encoding"]) as NameAtom;
				if (encodingName != null)
				{
					string encodingNameStr = encodingName.Text;
					if (Internal.Render.ContentProcessor.EncodingIsPredefined(encodingNameStr))
					{
						return valid;
					}
				}
				if (charSetAtom is StringAtom charSetStringAtom)
				{
					char[] decodeBuf = null;
					string charSetString = charSetStringAtom.Text;
					// Each '/' starts a glyph name. DecodeRegularNameUtf8 reads the name and sets
					// i to where decoding stopped. The first name that is not Latin or symbol
					// reports a missing ToUnicode and ends the method.
					for (int i = 0; i < charSetString.Length; i++)
					{
						if (charSetString[i] == '/')
						{
							i++;
							string glyphName = Internal.Render.ContentStream.DecodeRegularNameUtf8(
								charSetString, i, charSetString.Length - i, ref decodeBuf, out i);
							if (!Internal.Render.ContentProcessor.GlyphNameIsLatinSymbol(glyphName))
							{
								def.AddErrorFormat(this, PdfAClause.Part1a_3_8, StringFormat(_formatRequiredMissing, "ToUnicode"));
								return false;
							}
						}
					}
				}
			}
			return valid;
		}

		private bool CustomValidateTrueTypeFont(ref FormatObjectDef<DictDef> def, DictAtom dict, ValidationObject vobj)
		{
			// As for Type 1 fonts, every check here applies only to PDF/A part 1.
			if (!IsPdfAPart1)
			{
				return true;
			}

			bool valid = true;
			
			DictAtom descriptor = Resolve(dict["FontDescriptor"]) as DictAtom;
			if (descriptor != null)
			{
				if (!CustomValidateWidths(ref def, dict, vobj, descriptor))
				{
					def.AddErrorFormat(this, PdfAClause.Part1_3_6, _msgWidthsInconsistent);
					valid = false;
				}
				bool temp = false;
				ValidationObject fontFileObject = ResolveObj(descriptor["FontFile2"], null, out Atom fontFileAtom, ref temp);
				// FontFile3 is tried only when FontFile2 is absent or null.
				if (fontFileObject == null && IsNull(fontFileAtom))
				{
					temp = false;
					fontFileObject = ResolveObj(descriptor["FontFile3"], null, out Atom fontFile3Atom, ref temp);
				}
				if (fontFileObject != null)
				{
					if (fontFileObject.Object is StreamObject)
					{
						AddMetadata(fontFileObject.Atom as DictAtom, false);
					}
					else
					{
						// A font file that is not a stream is dropped, so the cmap count below is
						// not read from it.
						fontFileObject = null;
					}
				}
				NumAtom flagsAtom = Resolve(descriptor["Flags"]) as NumAtom;
				if (flagsAtom != null)
				{
					// When Flags has the 32 bit set, Encoding must be MacRomanEncoding or
					// WinAnsiEncoding. A missing Encoding gives null and is reported.
					if ((flagsAtom.Num & 32) != 0)
					{
						NameAtom encodingNameAtom = Resolve(dict["Encoding"]) as NameAtom;
						string encodingName = encodingNameAtom == null ? null : encodingNameAtom.Text;
						if (encodingName != "MacRomanEncoding" && encodingName != "WinAnsiEncoding")
						{
							def.AddErrorFormat(this, PdfAClause.Part1_3_7, " is non-symbolic with Encoding other than MacRomanEncoding and WinAnsiEncoding.");
							valid = false;
						}
					}
					else
					{
						// Without that bit, any Encoding is an error, and an embedded font program
						// must report exactly one cmap encoding. If the count cannot be read, no
						// cmap error is raised.
						if (!IsNull(Resolve(dict["Encoding"])))
						{
							def.AddErrorFormat(this, PdfAClause.Part1_3_7, " is symbolic and contains Encoding.");
							valid = false;
						}
						if (fontFileObject != null)
						{
							Internal.Render.AtomOrObject obj = vobj == null ?
								new Internal.Render.AtomOrObject(dict, def.Object.ID, GetPath(ref def)) :
								new Internal.Render.AtomOrObject(vobj.Object);
							if (_contentStreamValidator.Page.GetFontPropInt32(_contentStreamValidator.FontDecoder,
								obj.FullNameBytes, obj.Object, obj.Atom, XMethod.EmbeddedCMapCount, 0, 0, out int cmapCount))
							{
								if (cmapCount != 1)
								{
									def.AddErrorFormat(this, PdfAClause.Part1_3_7, " is symbolic, and its font program's \"cmap\" table does not contain exactly one encoding.");
									valid = false;
								}
							}
						}
					}
				}
			}

			if (IsPdfAPart1a)
			{
				// For part 1a, a font without ToUnicode must pass CustomValidateEncoding. This
				// check runs even when no FontDescriptor was found.
				if (IsNull(Resolve(dict["ToUnicode"])) && !CustomValidateEncoding(ref def, dict))
				{
					def.AddErrorFormat(this, PdfAClause.Part1a_3_8, StringFormat(_formatRequiredMissing, "ToUnicode"));
					return false;
				}
			}

			return valid;
		}
	}
}
