/*
 * Validates a PDF dictionary against its PDF/A object definition and adds extra font checks for
 * PDF/A-1. ValidateDictObject first confirms the dictionary is a stream where the definition needs
 * one, and registers content streams with the resource dictionaries their operators will be
 * checked against. It then walks the definition's known items, passing tree-inherited values such
 * as page Resources through the context's tree scope. Next it checks leftover keys against the key
 * and mapped definitions, and finally dispatches custom font and CMap checks. The Type1 and
 * TrueType checks share CustomValidateWidths and CustomValidateEncoding; these record no errors
 * themselves and leave the clause errors to their callers.
 */
using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Internal.PdfValidation;
using WebAlvetor.ABCpdf10.Internal.Render;
using WebAlvetor.ABCpdf10.Interop;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Internal.PdfA
{
	internal partial class PdfAValidator : PdfValidator
	{
		/// <summary>
		/// Returns false if any check fails, but keeps checking after most failures so that each
		/// one is reported. It stops early only for a null dictionary, a non-stream where StreamDef
		/// is required, or an item whose flags include AbortIfInvalid.
		/// </summary>
		private bool ValidateDictObject(FormatObjectDef<WebAlvetor.ABCpdf10.Internal.PdfValidation.DictDef> def, PdfAClause clause, DictAtom dict, ValidationObject vobj, ValidationObject vobjContainer)
		{
			// A null dict means the value was not a dictionary; every later step indexes into
			// dict, so this records a type error and stops.
			if (dict == null)
			{
				def.AddTypeError(this, clause);
				return false;
			}

			var valid = true;
			var defDef = def.Def;
			// StreamDef itself needs the backing indirect object to be a StreamObject; a direct
			// dictionary arrives with a null vobj and fails here.
			if (defDef == PdfAObjectDefinitions.StreamDef)
			{
				if (vobj == null || !(vobj.Object is StreamObject))
				{
					def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, defDef.TypeName));
					return false;
				}
			}
			else if ((defDef.DictFlags & DictFlags.StreamMask) != 0)
			{
				// For other stream-flagged definitions, a missing vobj is an error, but the
				// dictionary entries are still validated below.
				if (vobj == null)
				{
					def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, PdfAObjectDefinitions.StreamDef.TypeName));
					valid = false;
				}
				else
				{
					// Queues the generic stream checks on the same object, so they run later in
					// addition to this definition's own checks.
					vobj.AddContext(new ValidationContext(PdfAObjectDefinitions.StreamDef, dict));
					EnqueueValidation(vobj);

					switch (defDef.Type)
					{
						case PdfObjectType.ContentStream:
							AddContentStream(defDef, vobj, def.Context.PageResourcesObject, def.Context.PageResourcesPath, def.Context.PageResources as DictAtom, PdfColorProcessing.Color);
							break;
						// A tiling pattern always gets one resources entry, falling back to the
						// cache's empty resources when Resources is absent or null, and no page
						// resources are passed to AddContentStream.
						case PdfObjectType.TilingPattern:
							vobj.MakeResourcesLists(true);
							var resources = Resolve(dict["Resources"], vobj);
							vobj.ResourcesList.Add(!IsNull(resources) ? resources : _cache.EmptyResources);
							AddContentStream(defDef, vobj, null, null, null, PdfColorProcessing.Color);
							break;
						// A form XObject adds its own Resources only when present, and the
						// context's page resources are still passed along.
						case PdfObjectType.FormXObject:
							resources = Resolve(dict["Resources"], vobj);
							if (!IsNull(resources))
							{
								vobj.MakeResourcesLists(true);
								vobj.ResourcesList.Add(resources);
							}
							AddContentStream(defDef, vobj, def.Context.PageResourcesObject, def.Context.PageResourcesPath, def.Context.PageResources as DictAtom, PdfColorProcessing.Color);
							break;
						// Both transparency group kinds register the same way; only the colour
						// processing differs: None for alpha groups and ContentDependent for
						// luminosity groups.
						case PdfObjectType.AlphaTransparencyGroupXObject:
						case PdfObjectType.LuminosityTransparencyGroupXObject:
							resources = Resolve(dict["Resources"], vobj);
							if (!IsNull(resources))
							{
								vobj.MakeResourcesLists(true);
								vobj.ResourcesList.Add(resources);
							}
							AddContentStream(defDef, vobj, def.Context.PageResourcesObject, def.Context.PageResourcesPath, def.Context.PageResources as DictAtom, defDef.Type == PdfObjectType.AlphaTransparencyGroupXObject ? PdfColorProcessing.None : PdfColorProcessing.ContentDependent);
							break;
						// Glyph descriptions use the Type3 font's Resources that the Type3Font
						// branch further down stored in the context, and fall back to page
						// resources when none were stored.
						case PdfObjectType.Type3GlyphDescription:
							if (IsNull(def.Context.Type3FontResources))
							{
								AddContentStream(defDef, vobj, def.Context.PageResourcesObject, def.Context.PageResourcesPath, def.Context.PageResources as DictAtom, PdfColorProcessing.None);
							}
							else
							{
								vobj.MakeResourcesLists(false);
								vobj.ResourcesList.Add(def.Context.Type3FontResources);
								AddContentStream(defDef, vobj, def.Context.Type3FontResourcesObject, def.Context.Type3FontResourcesPath, def.Context.Type3FontResources as DictAtom, PdfColorProcessing.None);
							}
							break;
					}
				}
			}

			// Page tree nodes and pages are marked resource-independent, which is the case where
			// Resources is later handled per item below.
			switch (defDef.Type)
			{
				case PdfObjectType.Pages:
				case PdfObjectType.Page:
				case PdfObjectType.Template:
				case PdfObjectType.NamedPage:
					if (vobj != null) vobj.SetResourcesIndependent();
					break;
			}

			var itemDefs = defDef.ItemDefs;
			// && binds tighter than ||, so items are processed when there are item defs, or when
			// there are key or mapped defs and the dict is non-empty.
			if (itemDefs != null || (defDef.KeyDef != null || defDef.MappedDef != null) && dict.Count > 0)
			{
				var defCopy = def.ToDef();

				// Handle DefSignals.

				if (defDef.DefSignals != null)
				{
					for (var i = 0; i < defDef.DefSignals.Length; i++)
					{
						var signal = defDef.DefSignals[i];
						// For each signal that applies, Signal is raised; if the signal names an
						// ItemRef type, the dict is also validated as that type, either queued on
						// vobj or validated at once for a direct dictionary.
						if (SignalsDef(signal, def.Object, dict, vobj, vobjContainer))
						{
							Signal(def.Context, vobj ?? vobjContainer, signal);

							var itemRef = signal.Def as ItemRef;
							if (itemRef != null)
							{
								var context = new ValidationContext(PdfAObjectDefinitions.GetDef(itemRef.Type), dict);

								if (vobj != null)
								{
									vobj.AddContext(context);
									EnqueueValidation(vobj);
								}
								else
								{
									context.SetDirectParent(def.Context);
									// vobj is null on this branch, so the nested validation gets
									// vobjContainer as its container, and its context is completed
									// straight after.
									if (!ValidateObject(new FormatObjectDef(ref defCopy, context), PdfAClause.None, dict, vobj, vobj ?? vobjContainer))
										valid = false;
									context.Complete();
								}
							}
						}
					}
				}

				// Validate items.

				var scope = def.Context.TreeScope;
				// Counts defined keys that are present, so the unknown-key scan below can be
				// skipped when every entry matched a known item.
				var itemsFoundCount = 0;

				if (itemDefs != null)
				{
					// defCopyItemDef starts as defCopy and is replaced at most once; after the
					// clone, the Context comparison fails and later items reuse the same cloned
					// scope.
					var defCopyItemDef = defCopy;
					var vobjItemDef = vobj ?? vobjContainer;

					for (var i = 0; i < itemDefs.Length; i++)
					{
						var key = itemDefs[i].Key;
						var itemDef = itemDefs[i].Value;

						// Masks the tree-inheritance bits so the switch below can tell the three
						// inheritance modes apart.
						var itemInheritance = itemDef.Flags & ItemFlags.TreeInherited;

						// If there is an active tree scope and we haven't copied the item def yet,
						// then create a safe copy using the new tree scope.

						if (scope != null && defCopyItemDef.Context == defCopy.Context)
						{
							// The clone is made only before the first item that inherits from, or
							// passes values to, tree children; items before it keep the original
							// context.
							if (itemInheritance == ItemFlags.TreeChildInherited
								|| itemInheritance == ItemFlags.TreeChildInheritedOnly
								|| (itemDef.Flags & ItemFlags.IsTreeChild) != 0)
							{
								defCopyItemDef = new FormatObjectDef<WebAlvetor.ABCpdf10.Internal.PdfValidation.ObjectDef>(defCopy.Def,
									defCopy.Object, defCopy.Context.CloneTreeScope(), defCopy.Format, defCopy.FormatArg);
							}
						}

						// Get the value, and store the inherited value in the tree scope if necessary.

						var value = dict[key];
						if (value != null)
						{
							itemsFoundCount++;
						}

						var foundInScope = false;
						var inheritedFound = false;
						var inheritedIsNull = false;

						ValidationObject inheritedContainer = null;
						Atom inheritedAtom = null;
						IndirectObject inheritedObject = null;
						string inheritedPath = null;

						var skip = false;

						switch (itemInheritance)
						{
							// TreeChildInherited: without a scope the item is skipped. With one, a
							// local non-null value is stored in the cloned scope for descendants;
							// otherwise the ancestor's value from the scope replaces value and is
							// validated here.
							case WebAlvetor.ABCpdf10.Internal.PdfValidation.ItemFlags.TreeChildInherited:

								if (scope == null)
								{
									skip = true;
								}
								else
								{
									foundInScope = true;

									// ResolveObj returns a container for indirect values, whose
									// Atom is then used; a direct value comes back through
									// inheritedAtom, and a NullAtom counts as absent.
									inheritedContainer = ResolveObj(value, vobjItemDef, out inheritedAtom, ref inheritedIsNull);
									if (inheritedContainer != null)
										inheritedAtom = inheritedContainer.Atom;

									if (inheritedAtom is NullAtom)
										inheritedAtom = null;
									if (inheritedAtom == null)
									{
										value = inheritedAtom = scope.GetInherited(key, out inheritedObject, out inheritedPath, out inheritedContainer);
									}
									else
									{
										if (inheritedContainer != null)
										{
											inheritedObject = inheritedContainer.Object;
										}
										else
										{
											inheritedObject = defCopyItemDef.Object;
											inheritedPath = GetPath(ref defCopyItemDef, key);
										}

										defCopyItemDef.Context.TreeScope.SetInherited(key, inheritedAtom, inheritedObject, inheritedPath, inheritedContainer);
									}

									inheritedFound = true;
								}

								break;

							// TreeChildInheritedOnly: the item is never validated here; a present
							// value is only recorded in the scope for children. inheritedFound is
							// set for an indirect value or a non-null direct one.
							case WebAlvetor.ABCpdf10.Internal.PdfValidation.ItemFlags.TreeChildInheritedOnly:

								skip = true;

								if (scope != null)
								{
									foundInScope = true;

									inheritedContainer = ResolveObj(value, vobjItemDef, out inheritedAtom, ref inheritedIsNull);
									if (inheritedContainer != null)
										inheritedAtom = inheritedContainer.Atom;

									if (inheritedAtom is NullAtom)
										inheritedAtom = null;
									if (inheritedContainer != null)
									{
										inheritedObject = inheritedContainer.Object;
										inheritedFound = true;
									}
									else
									{
										inheritedObject = defCopyItemDef.Object;
										if (inheritedAtom != null)
										{
											inheritedPath = GetPath(ref defCopyItemDef, key);
											inheritedFound = true;
										}
									}

									if (inheritedAtom != null)
										defCopyItemDef.Context.TreeScope.SetInherited(key, inheritedAtom, inheritedObject, inheritedPath, inheritedContainer);
								}

								break;

							// TreeInherited: a local value is used as is; if absent, the
							// ancestor's value from the scope is substituted and validated here.
							// Nothing is written back into the scope.
							case WebAlvetor.ABCpdf10.Internal.PdfValidation.ItemFlags.TreeInherited:

								if (scope == null)
								{
									skip = true;
								}
								else
								{
									foundInScope = true;

									inheritedContainer = ResolveObj(value, vobjItemDef, out inheritedAtom, ref inheritedIsNull);
									if (inheritedContainer != null)
										inheritedAtom = inheritedContainer.Atom;
									if (inheritedAtom is NullAtom)
										inheritedAtom = null;
									if (inheritedAtom == null)
									{
										value = inheritedAtom = scope.GetInherited(key, out inheritedObject, out inheritedPath, out inheritedContainer);
										inheritedFound = true;
									}
									else if (inheritedContainer != null)
									{
										inheritedObject = inheritedContainer.Object;
										inheritedFound = true;
									}
									else
									{
										inheritedObject = defCopyItemDef.Object;
									}
								}

								break;
						}

						// Abort/error handling.

						if (skip)
						{
							// Raises only the first SkipValidationSignal among the item's signals;
							// the item itself is not validated.
							if (itemDef.Signals != null)
							{
								for (var s = 0; s < itemDef.Signals.Length; s++)
								{
									var skipVal = itemDef.Signals[s] as SkipValidationSignal;
									if (skipVal != null)
									{
										Signal(def.Context, vobj ?? vobjContainer, skipVal);
										break;
									}
								}
							}
						}
						else
						{
							// Handling for specific types of definitions.

							switch (defDef.Type)
							{
								case PdfObjectType.Pages:
								case PdfObjectType.Page:
								case PdfObjectType.Template:
								case PdfObjectType.NamedPage:
									// Resources on page tree nodes: if no inheritance case
									// resolved the value, it is resolved here. A path is built
									// only when no indirect container supplied the location, and
									// the result is stored as the context's page resources.
									if (key == "Resources")
									{
										if (!foundInScope)
										{
											inheritedContainer = ResolveObj(value, vobjItemDef, out inheritedAtom, ref inheritedIsNull);
											if (inheritedContainer != null)
												inheritedAtom = inheritedContainer.Atom;
											if (inheritedAtom is NullAtom)
												inheritedAtom = null;
											if (inheritedContainer != null)
											{
												inheritedObject = inheritedContainer.Object;
												inheritedFound = true;
											}
											else
											{
												inheritedObject = defCopyItemDef.Object;
											}
										}

										if (!inheritedFound)
										{
											inheritedFound = true;
											inheritedPath = GetPath(ref defCopyItemDef, key);
										}

										defCopyItemDef.Context.SetPageResources(inheritedObject, inheritedPath, inheritedAtom);

										// The resolved resources, or the empty fallback, are added
										// to vobj's page and resource lists and to the resources
										// object's own container, so both see the same dictionary.
										if (vobj != null || inheritedContainer != null)
										{
											var resourcesFinal = !IsNull(defCopyItemDef.Context.PageResources) ? defCopyItemDef.Context.PageResources : _cache.EmptyResources;

											if (vobj != null)
											{
												vobj.MakeResourcesLists(true);
												vobj.PageResourcesList.Add(resourcesFinal);
												vobj.ResourcesList.Add(resourcesFinal);
											}

											if (inheritedContainer != null)
											{
												inheritedContainer.MakeResourcesLists(true);
												inheritedContainer.ResourcesList.Add(resourcesFinal);
											}
										}
									}
									break;
								// A Type3 font stores its Resources in the context so that its
								// glyph description streams, handled in the switch above, resolve
								// names against them.
								case PdfObjectType.Type3Font:
									if (key == "Resources")
									{
										if (!foundInScope)
										{
											inheritedContainer = ResolveObj(value, vobjItemDef, out inheritedAtom, ref inheritedIsNull);
											if (inheritedContainer != null)
												inheritedAtom = inheritedContainer.Atom;
											if (inheritedAtom is NullAtom)
												inheritedAtom = null;
											if (inheritedContainer != null)
											{
												inheritedObject = inheritedContainer.Object;
												inheritedFound = true;
											}
											else
											{
												inheritedObject = defCopyItemDef.Object;
											}
										}

										if (!inheritedFound)
										{
											inheritedFound = true;
											inheritedPath = GetPath(ref defCopyItemDef, key);
										}

										defCopyItemDef.Context.SetType3FontResources(inheritedObject, inheritedPath, inheritedAtom);
									}
									break;
							}

							// Validate.

							if (!ValidateItem(true, new FormatItemDef(ref defCopyItemDef, key),
								itemDef, value, vobj, vobjContainer, ref inheritedContainer, def.Context, new DirectParent(dict, key, false), out var itemFlags))
							{
								// On abort, a cloned context created for this dict is completed
								// before returning; the shared context is left to its owner.
								if ((itemFlags & ItemFlags.AbortIfInvalid) != 0)
								{
									// Complete the context for the current item.

									if (defCopyItemDef.Context != defCopy.Context)
										defCopyItemDef.Context.Complete();

									// -ve: Abort overall validation.

									return false;
								}
								else
								{
									// +ve: Indicate validation failure, but continue with next item.

									valid = false;
								}
							}
						}
					}
				}

				// Validation for unknown keys.

				if (defDef.KeyDef != null || defDef.MappedDef != null)
				{
					// Example: if 6 entries are present and 6 matched item defs, no unknown keys
					// remain and the scan is skipped.
					if (dict.Count > itemsFoundCount)
					{
						NameDef key = defDef.KeyDef == null ? null : (NameDef)defDef.KeyDef.ObjectDef;
						foreach (var kv in dict)
						{
							// Entries matching a defined item were already validated above, so
							// each key is looked up linearly in itemDefs and skipped if found.
							if (itemDefs != null)
							{
								var found = false;
								for (var j = 0; j < itemDefs.Length; j++)
								{
									if (itemDefs[j].Key == kv.Key)
									{
										found = true;
										break;
									}
								}
								if (found)
									continue;
							}

							// Validate name key.

							if (key != null)
							{
								// Not strictly true, because keys are interpreted in context.

								var context = def.Context.GetChild(key, defDef.KeyDef.Flags, kv.Value, false);

								// The key itself is checked as a name, with "key " plus the key
								// text as the format argument for messages.
								if (!ValidateNameObject(new FormatObjectDef<WebAlvetor.ABCpdf10.Internal.PdfValidation.NameDef>(key, def.Object, context, def.EntryFormat, "key " + kv.Key),
									clause, null, kv.Key, null, vobj ?? vobjContainer))
									valid = false;

								context.Complete();
							}

							// Validate mapped object.

							if (defDef.MappedDef != null)
							{
								// Mapped entries take no part in tree inheritance, so each starts
								// with a fresh null container.
								ValidationObject inheritedContainer = null;

								if (!ValidateItem(true, new FormatItemDef(ref defCopy, kv.Key),
									defDef.MappedDef, kv.Value, vobj, vobjContainer, ref inheritedContainer, def.Context, new DirectParent(dict, kv.Key), out var itemFlags))
								{
									if ((itemFlags & ItemFlags.AbortIfInvalid) != 0)
									{
										return false;
									}
									else
									{
										valid = false;
									}
								}
							}
						}
					}
				}
			}

			// Handle custom validation for specific types.

			if ((defDef.DictFlags & DictFlags.CustomValidate) != 0)
			{
				// Custom checks run whether or not any items were processed; the Type0 check is
				// the only one that does not get vobj.
				switch (defDef.Type)
				{
					case PdfObjectType.Type1Font:
					case PdfObjectType.MMType1Font:
						if (!CustomValidateType1Font(ref def, dict, vobj))
							valid = false;
						break;
					case PdfObjectType.TrueTypeFont:
						if (!CustomValidateTrueTypeFont(ref def, dict, vobj))
							valid = false;
						break;
					case PdfObjectType.Type3Font:
						if (!CustomValidateType3Font(ref def, dict, vobj))
							valid = false;
						break;
					case PdfObjectType.CMap:
						if (!CustomValidateCMap(ref def, dict, vobj))
							valid = false;
						break;
					case PdfObjectType.Type0Font:
						if (!CustomValidateType0Font(ref def, dict))
							valid = false;
						break;
				}
			}

			return valid;
		}

		/// <summary>
		/// Returns true when Encoding is a predefined name, or a dictionary with a predefined
		/// BaseEncoding and no non-empty Differences. Failing those, it accepts only a Type1 font
		/// whose BaseFont, with any subset prefix removed, is a standard Latin or symbol font. It
		/// records no errors.
		/// </summary>
		private bool CustomValidateEncoding(ref FormatObjectDef<DictDef> def, DictAtom dict)
		{
			var encoding = Resolve(dict["Encoding"]);

			var nameAtom = encoding as NameAtom;
			if (nameAtom != null)
			{
				return ContentProcessor.EncodingIsPredefined(nameAtom.Text);
			}

			var encodingDict = encoding as DictAtom;
			if (encodingDict != null)
			{
				// An encoding dictionary without a BaseEncoding name falls through to the BaseFont
				// check.
				nameAtom = Resolve(encodingDict["BaseEncoding"]) as NameAtom;
				if (nameAtom != null)
				{
					// "BaseEncoding not permitted when the Encoding entry is an embedded font's
					// built-in encoding, and Differences not permitted if BaseEncoding is absent."

					if (!ContentProcessor.EncodingIsPredefined(nameAtom.Text))
						return false;

					var array = Resolve(encodingDict["Differences"]) as ArrayAtom;
					// Differences absent or empty gives true; a single entry gives false.
					return array == null || !(array.Count > 0);
				}
			}



			// Reached when Encoding is absent, neither a name nor a dictionary, or a dictionary
			// without a BaseEncoding name.
			if (def.Def.Type != PdfObjectType.Type1Font)
				return false;

			nameAtom = Resolve(dict["BaseFont"]) as NameAtom;
			return nameAtom != null && ContentProcessor.FontNameIsStandardLatinSymbol(ContentProcessor.GetNonSubsetFontName(nameAtom.Text));
		}

		/// <summary>
		/// Returns false only when FirstChar or LastChar lies outside 0 to 255, Widths is shorter
		/// than the code range, or the embedded glyph-width pass reports fewer codes than the
		/// range. Any missing input makes the check not apply, and it returns true.
		/// </summary>
		private bool CustomValidateWidths(ref FormatObjectDef<DictDef> def, DictAtom dict, ValidationObject vobj, DictAtom descriptor)
		{
			// Get a stream dict object.

			Atom streamAtom;
			bool invalid = false;
			ValidationObject streamObj;
			switch (def.Def.Type)
			{
				case PdfObjectType.Type1Font:
				case PdfObjectType.MMType1Font:
					// FontFile is looked up for Type1 fonts and FontFile2 for TrueType; other
					// types have nothing to compare and pass.
					streamObj = ResolveObj(descriptor["FontFile"], null, out streamAtom, ref invalid);
					break;
				case PdfObjectType.TrueTypeFont:
					streamObj = ResolveObj(descriptor["FontFile2"], null, out streamAtom, ref invalid);
					break;
				default:
					return true;
			}

			if (streamObj == null)
			{
				// FontFile3 is tried only when the first entry is absent or null; a direct
				// non-null value ends the check.
				if (!IsNull(streamAtom))
					return true;

				// invalid is passed by ref and may have been set by the first lookup, so it is
				// reset before reuse.
				invalid = false;
				streamObj = ResolveObj(descriptor["FontFile3"], null, out streamAtom, ref invalid);
					
				if (streamObj == null)
					return true;
			}

			if (!(streamObj.Object is StreamObject))
				return true;

			// Get a width array.

			var widthsArray = Resolve(dict["Widths"]) as ArrayAtom;
			var widthsCount = widthsArray == null ? 0 : widthsArray.Count;
			if (widthsCount <= 0)
				return true;

			NumAtom numAtom = Resolve(dict["FirstChar"]) as NumAtom;
			if (numAtom == null) return true;
			var firstChar = numAtom.Num;
			// FirstChar and LastChar must be in 0 to 255; a reversed range is not checked further
			// and passes.
			if (firstChar < 0 || firstChar >= 256) return false;

			numAtom = Resolve(dict["LastChar"]) as NumAtom;
			if (numAtom == null) return true;
			var lastChar = numAtom.Num;
			if (lastChar < 0 || lastChar >= 256) return false;

			if (firstChar > lastChar) return true;
			// Example: FirstChar 32 and LastChar 126 need at least 95 widths; with 94 widths, 94
			// <= 94 gives false.
			if (widthsCount <= (lastChar - firstChar)) return false;

			// Iterate validated widths.

			var context = vobj == null ? new AtomOrObject(dict, def.Object.ID, GetPath(ref def)) : new AtomOrObject(vobj.Object);
			// The font is identified either by its containing object ID and path, for a direct
			// dictionary, or by vobj's object.
			var int32Size = Marshal.SizeOf(typeof(Int32)); 
			var codesFoundCount = lastChar - firstChar + 1;
			widthsCount = _contentStreamValidator.Page.GetEmbeddedGlyphWidths(_contentStreamValidator.FontDecoder,
				context.FullNameBytes, context.Object, context.Atom, 0, new uint[] { (uint) firstChar, (uint) lastChar }, 1, (context_, parameters) => {

					// Once the flag in parameters is non-zero, later callbacks return at once.
					if (SafeUtils.Marshal_ReadInt32(parameters) != 0)
						return;

					// A glyph ID of -1 is skipped without comparing a width.
					var glyphID = SafeUtils.Marshal_ReadInt32(context_, IntPtr.Size);
					if (glyphID == -1)
						return;

					// The callback compares the Widths entry at the code read here against the
					// glyph value and sets the flag in parameters when they differ.
					var code = SafeUtils.Marshal_ReadInt32(context_, IntPtr.Size + 2 * int32Size);

					var num = Resolve(widthsArray[code]) as NumAtom;
					if (num != null && num.Real != glyphID)
						SafeUtils.Marshal_WriteInt32(parameters, 1);
			});

			// widthsCount now holds the count returned by GetEmbeddedGlyphWidths. For 32 to 126,
			// at least 95 are needed.
			return widthsCount >= codesFoundCount;
		}

		/// <summary>
		/// Runs only for PDF/A-1. It checks that a subset font has a CharSet, checks widths and
		/// registers the embedded font stream's metadata. At level 1a it also requires ToUnicode
		/// unless the encoding or every CharSet glyph name makes it unnecessary.
		/// </summary>
		private bool CustomValidateType1Font(ref FormatObjectDef<DictDef> def, DictAtom dict, ValidationObject vobj)
		{
			if (!IsPdfAPart1) return true;

			var valid = true;

			var descriptor = Resolve(dict["FontDescriptor"]) as DictAtom;
			Atom charSet = null;
			if (descriptor != null)
			{
				charSet = Resolve(descriptor["CharSet"]);
				if (IsNull(charSet))
				{
					var nameAtom = Resolve(descriptor["FontName"]) as NameAtom;
					// With no CharSet, a FontName that FontNameIsSubset accepts is reported under
					// Part1_3_5.
					if (nameAtom != null && ContentProcessor.FontNameIsSubset(nameAtom.Text))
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

				var invalid = false;
				Atom streamAtom;
				var streamObj = ResolveObj(descriptor["FontFile"], null, out streamAtom, ref invalid);
				// As in CustomValidateWidths, FontFile3 is used only when FontFile is absent or
				// null.
				if (streamObj == null && IsNull(streamAtom))
				{
					invalid = false;
					streamObj = ResolveObj(descriptor["FontFile3"], null, out streamAtom, ref invalid);
				}
				if (streamObj != null && streamObj.Object is StreamObject)
					AddMetadata(streamObj.Atom as DictAtom, false);
			}

			if (!IsPdfAPart1a)
				return valid;

			// A ToUnicode entry, or an encoding that CustomValidateEncoding accepts, satisfies
			// level 1a.
			if (!IsNull(Resolve(dict["ToUnicode"])) || CustomValidateEncoding(ref def, dict))
				return valid;

			var nameAtom2 = Resolve(dict["Encoding"]) as NameAtom;
			if (nameAtom2 != null)
			{
				var encodingName = nameAtom2.Text;
				if (ContentProcessor.EncodingIsPredefined(encodingName))
					return valid;
			}

			// CharSet is a string of glyph names, each after a '/'. Example: "/A/B" gives the
			// names A and B. The first name that is not a Latin symbol glyph records the
			// missing-ToUnicode error and returns false; a CharSet that is absent or not a string
			// passes.
			var charactersAtom = charSet as StringAtom;
			if (charactersAtom != null)
			{
				char[] decodeBuffer = null;

				var characters = charactersAtom.Text;
				for (var i = 0; i < characters.Length; i++)
				{
					if (characters[i] == '/')
					{
						i++;
						var charName = ContentStream.DecodeRegularNameUtf8(characters, i, characters.Length - i, ref decodeBuffer, out i);

						if (!ContentProcessor.GlyphNameIsLatinSymbol(charName))
						{
							def.AddErrorFormat(this, PdfAClause.Part1a_3_8, StringFormat(_formatRequiredMissing, "ToUnicode"));
							return false;
						}
					}
				}
			}
			
			return valid;
		}

		// @Copied and amended from CustomValidateType1Font.

		private bool CustomValidateTrueTypeFont(ref FormatObjectDef<DictDef> def, DictAtom dict, ValidationObject vobj)
		{
			// Same flow as the Type1 check but with FontFile2, no CharSet check, and Encoding
			// rules chosen by the descriptor's Flags.
			if (!IsPdfAPart1) return true;

			var valid = true;

			var descriptor = Resolve(dict["FontDescriptor"]) as DictAtom;
			if (descriptor != null)
			{
				if (!CustomValidateWidths(ref def, dict, vobj, descriptor))
				{
					def.AddErrorFormat(this, PdfAClause.Part1_3_6, _msgWidthsInconsistent);
					valid = false;
				}

				var invalid = false;
				Atom streamAtom;
				var streamObj = ResolveObj(descriptor["FontFile2"], null, out streamAtom, ref invalid);
				if (streamObj == null && IsNull(streamAtom))
				{
					invalid = false;
					streamObj = ResolveObj(descriptor["FontFile3"], null, out streamAtom, ref invalid);
				}
				// A non-stream font file is cleared so that the cmap count check below is skipped.
				if (streamObj != null)
				{
					if (streamObj.Object is StreamObject)
						AddMetadata(streamObj.Atom as DictAtom, false);
					else
						streamObj = null;
				}

				var flags = Resolve(descriptor["Flags"]) as NumAtom;
				if (flags != null)
				{
					// The mask value is 32 (1 << 5); the code treats this bit as non-symbolic.
					// Encoding must then be MacRomanEncoding or WinAnsiEncoding, and an absent
					// Encoding also fails because encodingName is null.
					if ((flags.Num & (1 << 5)) != 0)
					{
						var encoding = Resolve(dict["Encoding"]) as NameAtom;
						var encodingName = encoding == null ? null : encoding.Text;

						if (encodingName != "MacRomanEncoding" & encodingName != "WinAnsiEncoding")
						{
							def.AddErrorFormat(this, PdfAClause.Part1_3_7, " is non-symbolic with Encoding other than MacRomanEncoding and WinAnsiEncoding.");
							valid = false;
						}
					}
					else
					{
						// With the bit clear, any non-null Encoding is an error.
						if (!IsNull(Resolve(dict["Encoding"])))
						{
							def.AddErrorFormat(this, PdfAClause.Part1_3_7, " is symbolic and contains Encoding.");
							valid = false;
						}

						// For an embedded stream, the font decoder's count of cmap encodings must
						// be exactly 1; if it returns no count, this check is skipped.
						if (streamObj != null)
						{
							var context = vobj == null ? new AtomOrObject(dict, def.Object.ID, GetPath(ref def)) : new AtomOrObject(vobj.Object);
							int encodingCount;
							var haveEncodingCount = _contentStreamValidator.Page.GetFontPropInt32(_contentStreamValidator.FontDecoder,
								context.FullNameBytes, context.Object, context.Atom, XMethod.EmbeddedCMapCount, 0, 0, out encodingCount);
							if (haveEncodingCount && encodingCount != 1)
							{
								def.AddErrorFormat(this, PdfAClause.Part1_3_7, " is symbolic, and its font program's \"cmap\" table does not contain exactly one encoding.");
								valid = false;
							}
						}
					}
				}
			}

			if (!IsPdfAPart1a)
				return valid;

			// At level 1a ToUnicode is required unless CustomValidateEncoding accepts the
			// encoding; its BaseFont fallback never applies here, because it accepts only Type1
			// fonts.
			if (IsNull(Resolve(dict["ToUnicode"])) && !CustomValidateEncoding(ref def, dict))
			{
				def.AddErrorFormat(this, PdfAClause.Part1a_3_8, StringFormat(_formatRequiredMissing, "ToUnicode"));
				return false;
			}

			return valid;
		}
	}
}
