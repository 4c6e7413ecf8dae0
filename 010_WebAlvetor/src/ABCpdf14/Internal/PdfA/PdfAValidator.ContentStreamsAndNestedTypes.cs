/*
 * Part of the PDF/A validator that queues content streams, plain streams and metadata streams for
 * later checks and merges duplicates into the existing entry. It also checks a font's Type and
 * Subtype entries against the tracked PDF version, builds warning and error text, and defines the
 * small nested types the validator uses. Queued entries are read out of their list into a local,
 * changed, then stored back at the same index. Deferred checks capture a validator and an item
 * definition, then later run CheckItem and, unless the result is rejected, ValidateItem. The
 * values wrappers let one matching routine treat name, number, string and null atoms alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf14.Atoms;
using WebAlvetor.ABCpdf14.Objects;
using WebAlvetor.ABCpdf14.Internal.ManagedResource;
using WebAlvetor.ABCpdf14.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf14.Internal.PdfA
{
	internal partial class PdfAValidator : PdfValidator
	{
		/// <summary>
		/// Keeps dict sorted by id and counts each id. A missing id is inserted at the complement
		/// of the negative search result with count 1; an existing id has its count raised by one.
		/// E.g. keys {3,9} and id 5: the search returns ~1, so 5 is inserted at index 1 with count
		/// 1.
		/// </summary>
		private void AddFontFeature(FlashEngine.KeyValueList<int, int> dict, int id, bool isCtrl)
		{
			int pos = dict.BinarySearchForKey(id);
			if (pos < 0)
			{
				dict.Insert(~pos, id, 1);
			}
			else
			{
				dict.SetValue(pos, dict.GetValue(pos) + 1);
			}
		}
		
		/// <summary>
		/// Frees up to numberRemaining decompressed streams and removes their entries. Only entries
		/// whose ObjectId.ID is absent from usedFeatures are freed, and the count is decremented
		/// for each one. The caller sees the reduced count through the ref parameter. E.g. a quota
		/// of 2 with three unused entries frees the last two and keeps the first.
		/// </summary>
		private static void ReleaseDynamicDecompressedStreams(List<DynamicContentStreamData> dynStreams, FlashEngine.KeyValueList<int, int> usedFeatures, ref int numberRemaining)
		{
			// A zero or negative quota leaves the list untouched.
			if (numberRemaining <= 0) return;

			int k = dynStreams.Count;
			// Scanning from the end means RemoveAt shifts only entries that were already visited.
			while (k > 0)
			{
				DynamicContentStreamData dynStream = dynStreams[--k];
				if (dynStream.DecompressedStream != null && usedFeatures.BinarySearchForKey(dynStream.ObjectId.ID) < 0)
				{
					dynStream.DecompressedStream.Release = true;
					dynStream.DecompressedStream.Dispose();

					dynStreams.RemoveAt(k);

					--numberRemaining;
					if (numberRemaining <= 0)
					{
						break;
					}
				}
			}
		}

		#region Content Streams
		/// <summary>
		/// Queues a content stream for validation, or merges it into an entry found equal by
		/// ValidationComparer.EqualTo. On a merge the page id is added, and the color processing
		/// level is raised but never lowered.
		/// </summary>
		private void AddEmbeddedStream(PdfValidation.DictDef fileSpecDef, ValidationObject embedded, int fallbackPageId, IndirectObject fallbackResourcesObject, string formXObjectFallbackResourcesPath, DictAtom formXObjectFallbackResources, PdfColorProcessing useColor)
		{
			// Color processing applies only when PDF/A part 1, 2 or 3 is checked; otherwise it is
			// forced to None, so neither a new entry nor a merge carries it.
			if (!(IsPdfAPart2Or3 || IsPdfAPart1))
			{
				useColor = PdfColorProcessing.None;
			}

			// A null fallback resources object is recorded as id 0.
			ContentStreamData dynStream = new ContentStreamData(fileSpecDef, embedded, fallbackPageId, (fallbackResourcesObject == null ? 0 : fallbackResourcesObject.ID), formXObjectFallbackResourcesPath, formXObjectFallbackResources, useColor);
			int indexExisting;
			// The list is created lazily, so a null list simply means no match.
			if (dynamicContentStreams == null )
			{
				indexExisting = -1;
			}
			else
			{
				indexExisting = dynamicContentStreams.FindIndex(new Predicate<ContentStreamData>(new ContentStreamData.ValidationComparer(ref dynStream).EqualTo));
			}
			if (indexExisting < 0)
			{
				if (dynamicContentStreams == null)
				{
					dynamicContentStreams = new List<ContentStreamData>();
				}
				dynamicContentStreams.Add(dynStream);
			}
			else
			{
				// Nothing is merged when there is no page id and no color request.
				if (fallbackPageId != 0 ||
					(useColor != PdfColorProcessing.None))
				{
					ContentStreamData dynStreamExising = dynamicContentStreams[indexExisting];
					bool dirty = false;
					if (fallbackPageId != 0 &&
						dynStreamExising.AddPageId(fallbackPageId))
					{
						dirty = true;
					}
					if ((useColor != PdfColorProcessing.None) &&
						(dynStreamExising.UseColor < useColor))
					{
						dynStreamExising.UseColor = useColor;
						dirty = true;
					}
					// The entry was copied into a local, so it is stored back only when a page id
					// was added or the color level rose.
					if (dirty)
					{
						dynamicContentStreams[indexExisting] = dynStreamExising;
					}
				}
			}
		}

		/// <summary>
		/// Queues a form XObject with the FormXObject definition and no fallback page id.
		/// Duplicates are found with StreamEqualTo rather than EqualTo, and only the color level is
		/// merged, raised when the new request is higher.
		/// </summary>
		internal void AddDoFormXObject(ValidationObject vobj, int fallbackResourcesId, string fallbackResourcesPath, DictAtom fallbackResources, PdfColorProcessing useColor)
		{
			if (!(IsPdfAPart2Or3 || IsPdfAPart1))
			{
				useColor = PdfColorProcessing.None;
			}

			ContentStreamData dynStream = new ContentStreamData((PdfValidation.DictDef)PdfAObjectDefinitions.GetDef(PdfObjectType.FormXObject), vobj, 0, fallbackResourcesId, fallbackResourcesPath, fallbackResources, useColor);
			int indexExisting = dynamicContentStreams.FindIndex(new Predicate<ContentStreamData>(new ContentStreamData.ValidationComparer(ref dynStream).StreamEqualTo));
			if (indexExisting < 0)
			{
				dynamicContentStreams.Add(dynStream);
			}
			else
			{
				if ((useColor != PdfColorProcessing.None))
				{
					ContentStreamData dynStreamExising = dynamicContentStreams[indexExisting];
					
					if ((dynStreamExising.UseColor < useColor))
					{
						dynStreamExising.UseColor = useColor;
						dynamicContentStreams[indexExisting] = dynStreamExising;
					}
				}
			}
		}

		/// <summary>
		/// Records a stream once; a stream already matched by StreamEqualTo is ignored.
		/// </summary>
		private void AddStream(ValidationObject vobjz)
		{
			StreamData sdat = new StreamData(vobjz);
			int indexmstreams = mstreams.FindIndex(new Predicate<StreamData>(new StreamData.ValidationComparer(ref sdat).StreamEqualTo));
			if (indexmstreams < 0)
			{
				mstreams.Add(sdat);
			}
		}

		/// <summary>
		/// Resolves one entry of dict to a stream object and records it once in metadataStreams. A
		/// null dict, an unresolved entry or a result that is not a stream adds nothing. A repeat
		/// keeps the first entry but upgrades it to document level when isDocLevel is set, and it
		/// never downgrades.
		/// </summary>
		private void AddMetadata(DictAtom dict, bool isDocLevel)
		{
			if (dict == null) return;

			bool nested = false;
			Atom __atomtemp;
			ValidationObject refstream = ResolveObj(dict[Settings._(824178)], null, out __atomtemp, ref nested);
			if (refstream == null || !(refstream.Object is StreamObject)) return;

			MetadataData newMData = new MetadataData(refstream, isDocLevel);
			int indexMetadata = metadataStreams.FindIndex(new Predicate<MetadataData>(new MetadataData.ValidationComparer(ref newMData).StreamEqualTo));
			if (indexMetadata < 0)
			{
				metadataStreams.Add(newMData);
			}
			else
			{
				MetadataData origMData = metadataStreams[indexMetadata];
				if (isDocLevel && !(origMData.IsDocLevel))
				{
					origMData.IsDocLevel = true;
					metadataStreams[indexMetadata] = origMData;
				}
			}
		}

		/// <summary>
		/// Raises the tracked merged version and Adobe extension level from the object, then picks
		/// the Type and Subtype atoms to test. Under PDF/A part 1, 2 or 3 it reports an
		/// unresolvable Type, a missing entry, an unresolvable Subtype, or a Type and Subtype that
		/// differ.
		/// </summary>
		private void AddIndefinitiveFont(IndirectObject obj)
		{
			Atom TypeAtom, SubtypeAtom;
			int[] extLevel;

			bool currentVersionChanged = false;
			bool entryMissing;

			int verNow = obj.Version;
			// The version only rises; an object with a lower version leaves it unchanged.
			if (currentVersion.MergedVersion < verNow)
			{
				currentVersion.MergedVersion = verNow;
				currentVersionChanged = true;
			}
			extLevel = obj.AdbeExtLevel;
			// The pair [version, level] applies only when its version is at least the merged
			// version. A higher version replaces both values, with the level clamped to at least
			// -1; an equal version can only raise the level. E.g. merged 5 with {5,3} and current
			// level 1 gives level 3, and {6,-4} gives version 6 with level -1.
			if (extLevel != null
				&& this.currentVersion.MergedVersion <= extLevel[0])
			{
				if (this.currentVersion.MergedVersion < extLevel[0])
				{
					currentVersion.MergedVersion = extLevel[0];
					currentVersion.AdbeExtLevel = Math.Max(-1, extLevel[1]);
					currentVersionChanged = true;
				}
				else if (currentVersion.AdbeExtLevel < extLevel[1])
				{
					currentVersion.AdbeExtLevel = extLevel[1];
					currentVersionChanged = true;
				}
			}
			// The cached font status is recomputed only after a version change, and only when no
			// compliance-level options are set.
			if (currentVersionChanged && pdfComplianceLevelValidationOptions == 0)
			{
				cachedFontValidationStatus = (int)AddIndefinitiveFont((PdfValidationFlags)fontValidationFlags);
			}
			// Entries found more than two levels deep are not treated as a resolvable subtype.
			if (typeEntryDepth > 2 || subtypeEntryDepth > 2)
			{
				assumeResolvableSubtype = false;
			}

			// Versions 1.0 to 1.4 use only the default entries and may add legacy warnings. Later
			// versions prefer the cached independent entries, fall back to the defaults, and count
			// an entry as missing when either source lacks it.
			if (currentVersion.MajorVersion == 1 && currentVersion.MinorVersion >= 0 && currentVersion.MinorVersion <= 4)
			{
				SubtypeAtom = defSubEntry;
				// When the subtype is not assumed resolvable, Type is taken from the Subtype atom
				// and the comparison below is skipped.
				if (!assumeResolvableSubtype)
				{
					TypeAtom = SubtypeAtom;
					entryMissing = defSubEntryMissing;
				}
				else
				{
					TypeAtom = defTypeEntry;
					entryMissing = defTypeEntryMissing;
				}
				if (warnLegacyTypeEntry)
				{
					AddWarning(Settings._(1461142442));
				}
				if (warnLegacySubEntry)
				{
					AddWarning(Settings._(1461142121));
				}
			}
			else
			{
				SubtypeAtom = cachedFontIndepSubEntry ?? defSubEntry;
				if (!assumeResolvableSubtype)
				{
					TypeAtom = SubtypeAtom;
					entryMissing = indepSubEntryMissing || defSubEntryMissing;
				}
				else
				{
					TypeAtom = cachedFontIndepDict ?? defTypeEntry;
					entryMissing = indepTypeEntryMissing || defTypeEntryMissing;
				}
			}

			if (IsPdfAPart2Or3 || IsPdfAPart1)
			{
				TypeAtom = SanitizeNullResolved(Resolve(TypeAtom, null));
				if (TypeAtom == null)
				{
					// The conditional tests part 2 or 3 first, so its clause is reported whenever
					// that flag is set.
					AddError(IsPdfAPart2Or3 ? PdfAClause.Part2_1_3 : PdfAClause.Part1_1_3, Settings._(824541));
				}
				if (entryMissing)
				{
					AddError(IsPdfAPart2Or3 ? PdfAClause.Part2_1_3 : PdfAClause.Part1_1_3, Settings._(829341));
				}
				if (assumeResolvableSubtype && TypeAtom != null)
				{
					SubtypeAtom = SanitizeNullResolved(Resolve(SubtypeAtom, null));
					if (SubtypeAtom == null)
					{
						AddError(IsPdfAPart2Or3 ? PdfAClause.Part2_1_3 : PdfAClause.Part1_1_3, Settings._(824521));
						// Returns before the comparison when Subtype does not resolve.
						return;
					}
					// Type and Subtype must be the same native atom or equal in value.
					if (!(Atom.NativeSame(TypeAtom, SubtypeAtom) || TypeAtom.Equals(SubtypeAtom)))
					{
						AddError(IsPdfAPart2Or3 ? PdfAClause.Part2_1_3 : PdfAClause.Part1_1_3, Settings._(829441));
					}
				}
			}
		}

		/// <summary>
		/// Decides whether a warning about pdfSpec is issued: when the spec is above the current
		/// version under the compliance options, whenever PDF/A part 1, 2 or 3 is checked, or when
		/// it is above the highest plain PDF version. The out flag records only the first case, and
		/// that case selects the message wording.
		/// </summary>
		private bool PdfSpecAbove(PdfSpec pdfSpec, out bool referenceIsCurrentVersion)
		{
			referenceIsCurrentVersion = pdfSpec.Above(pdfComplianceLevelValidationOptions, currentVersion);
			return referenceIsCurrentVersion
				|| IsPdfAPart2Or3
				|| IsPdfAPart1
				|| pdfSpec.Above(PdfALevel.Pdf, PdfAObjectDefinitions.PdfVerMax);
		}

		/// <summary>
		/// Adds a warning for a feature whose spec passes PdfSpecAbove. The wording depends on
		/// whether the current version is exceeded and on being, and the spec text is formatted
		/// with the negation of that first case.
		/// </summary>
		internal void AddWarningForUsing(PdfSpec pdfSpec, string format, int arg0, string arg1, string arg10, bool being)
		{
			bool objectRefersToCurrentVersion;
			if (!PdfSpecAbove(pdfSpec, out objectRefersToCurrentVersion)) return;

			AddWarningFormat(
				format,
				arg0, arg1,
				String.Format(
					objectRefersToCurrentVersion ? Settings._(829521) : Settings._(829541),
					being ? Settings._(829461) : Settings._(829451),
					arg10,
					pdfSpec.ToString(pdfComplianceLevelValidationOptions, !objectRefersToCurrentVersion)
				)
			);
		}

		/// <summary>
		/// Reports a type mismatch for obj under clause, using a default format when none is given
		/// and the definition's type name as the last argument.
		/// </summary>
		internal void AddTypeError(ObjectDef def, string format, string formatArg, PdfAClause clause, IndirectObject obj)
		{
			AddErrorFormat(clause, format ?? Settings._(829568), obj.ID, formatArg, String.Format(Settings._(824718), def.TypeName));
		}

		/// <summary>
		/// Same gate and wording choice as AddWarningForUsing, without the being variant.
		/// </summary>
		internal void AddWarningForContaining(PdfSpec pdfSpec, string format, int arg0, string arg1, string arg10)
		{
			bool objectRefersToCurrentVersion;
			if (!PdfSpecAbove(pdfSpec, out objectRefersToCurrentVersion)) return;

			AddWarningFormat(
				format,
				arg0, arg1,
				String.Format(
					objectRefersToCurrentVersion ? Settings._(829601) : Settings._(829651),
					arg10,
					pdfSpec.ToString(pdfComplianceLevelValidationOptions, !objectRefersToCurrentVersion)
				)
			);
		}

		internal static string GetFormat(string typeName)
		{
			return String.Format(Settings._(829688), typeName);
		}

		/// <summary>
		/// Fills three placeholders of format. With formatArg, the second placeholder is formatArg
		/// plus a fixed suffix; without it, the second placeholder is empty and a different first
		/// text is used.
		/// </summary>
		internal static string GetEntryFormat(string format, string formatArg)
		{
			if (formatArg != null)
			{
				return String.Format(format, Settings._(262415), formatArg + Settings._(829771), Settings._(829782));
			}
			return String.Format(format, Settings._(1461141509), String.Empty, Settings._(829782));
		}

		/// <summary>
		/// Sets outFormat to the type-based format and returns a separate type-based entry text.
		/// </summary>
		internal static string GetEntryFormat(out string outFormat, string typeName)
		{
			outFormat = GetFormat(typeName);
			return String.Format(Settings._(829809), typeName);
		}

		/// <summary>
		/// With a null format, derives the format from typeName and hands it back through the ref
		/// parameter; otherwise format is left unchanged and filled with formatArg.
		/// </summary>
		internal static string GetEntryFormat(ref string format, string formatArg, string typeName)
		{
			if (format == null)
			{
				return GetEntryFormat(out format, typeName);
			}
			return GetEntryFormat(format, formatArg);
		}
		#endregion

		#region Licensing
		/// <summary>
		/// Throws a PDFException unless NSettings reports a Pro license.
		/// </summary>
		static void DevValidationLicense()
		{
			if (!NSettings.LicenseIsPro())
			{
				throw PDFException.Create(Settings._(829856));
			}
		}
		#endregion

		#region Rule Structs and Interfaces
		private struct Prep
		{
			/// <summary>
			/// Returns incl with either subsResult or d appended. With neither incl nor subsResult
			/// it returns {0, d}, and with no incl index 0 is left at 0. E.g. incl {4,7}, no
			/// subsResult and d 9 give {4,7,9}; incl null with subsResult {2,3} gives {0,2,3}.
			/// </summary>
			private static int[] NewArray(int[] incl, int d, IList<int> subsResult)
			{
				if (incl == null && subsResult == null)
				{
					return new int[2] { 0, d };
				}
				else
				{
					int inclLength = (incl == null) ? 1 : incl.Length;
					int[] result = new int[inclLength + ((subsResult != null) ? subsResult.Count : 1)];
					if (incl != null)
					{
						System.Array.Copy(incl, result, incl.Length);
					}
					if (subsResult != null)
					{
						subsResult.CopyTo(result, inclLength);
					}
					else
					{
						result[inclLength] = d;
					}
					return result;
				}
			}

			/// <summary>
			/// Creates inc on first use and maps each child to a new array that extends its
			/// previous array, so repeated calls grow each child's list. On first creation Add
			/// throws ArgumentException if children holds a duplicate; later calls extend a
			/// duplicated child twice.
			/// </summary>
			public void AppendChildren(ref SortedDictionary<int, int[]> inc, IList<int> children, int d, List<int> subsResult)
			{
				if (inc == null)
				{
					inc = new SortedDictionary<int, int[]>();
					for (int i = 0; i < children.Count; ++i)
					{
						int[] candidate = NewArray(null, d, subsResult);
						inc.Add(children[i], candidate);
					}
				}
				else
				{
					for (int i = 0; i < children.Count; ++i)
					{
						int n = children[i];
						int[] incl;
						// A child not present yet leaves incl null, so NewArray starts a fresh
						// array.
						inc.TryGetValue(n, out incl);
						int[] candidate = NewArray(incl, d, subsResult);
						inc[n] = candidate;
					}
				}
			}
		}

		/// <summary>
		/// Pairs an object with its decompressed stream; ReleaseDynamicDecompressedStreams matches
		/// ObjectId.ID against the usedFeatures keys.
		/// </summary>
		private struct DynamicContentStreamData
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IndirectObject ObjectId;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DecompressedStream DecompressedStream;

			public DynamicContentStreamData(IndirectObject objectId, DecompressedStream decompressedStream)
			{
				this.ObjectId = objectId;
				this.DecompressedStream = decompressedStream;
			}
		}

		/// <summary>
		/// Captures the arguments of an item check so it can run later. The captured copies of
		/// formatItemDef, itemFlags and constraints receive any changes made through the ref
		/// parameters, and those changes stay in this object.
		/// </summary>
		private sealed class DeferredItemCheck
		{
			private PdfAValidator validator;
			private FormatItemDef formatItemDef;
			private ItemDef itemDef;
			private ItemFlags itemFlags;
			private List<SignalConstraint> constraints;

			public DeferredItemCheck(PdfAValidator validator, ref FormatItemDef formatItemDef, ItemDef itemDef, ItemFlags itemFlags, List<SignalConstraint> constraints)
			{
				this.validator = validator;
				this.formatItemDef = formatItemDef;
				this.itemDef = itemDef;
				this.itemFlags = itemFlags;
				this.constraints = constraints;
			}

			public void Run()
			{
				if ((validator.CheckItem(ref formatItemDef, itemDef, ref itemFlags, ref constraints) & ItemCheckResult.StatusMask) != ItemCheckResult.Rejected)
				{
					validator.ValidateItem(ref formatItemDef, itemDef, itemFlags, constraints);
				}
			}
		}

		/// <summary>
		/// Like DeferredItemCheck, but also keeps the atom, parent atom and object and passes them
		/// to the validation step.
		/// </summary>
		private sealed class DeferredItemValidation
		{
			private PdfAValidator validator;
			private FormatItemDef formatItemDef;
			private ItemDef itemDef;
			private Atom atom;
			private Atom parentAtom;
			private ValidationObject vobj;
			private ItemFlags itemFlags;
			private ItemCheckResult checkResult;
			private List<SignalConstraint> constraints;

			public DeferredItemValidation(PdfAValidator validator, ref FormatItemDef formatItemDef, ItemDef itemDef, Atom atom, Atom parentAtom, ValidationObject vobj, ItemFlags itemFlags, ItemCheckResult checkResult, List<SignalConstraint> constraints)
			{
				this.validator = validator;
				this.formatItemDef = formatItemDef;
				this.itemDef = itemDef;
				this.atom = atom;
				this.parentAtom = parentAtom;
				this.vobj = vobj;
				this.itemFlags = itemFlags;
				this.checkResult = checkResult;
				this.constraints = constraints;
			}

			public void Run()
			{
				ItemCheckResult result = validator.CheckItem(ref formatItemDef, itemDef, ref itemFlags, ref constraints);
				if ((result & ItemCheckResult.StatusMask) != ItemCheckResult.Rejected)
				{
					// The stored check result is combined with the new one by bitwise OR before
					// validating.
					validator.ValidateItem(ref formatItemDef, itemFlags, checkResult | result, constraints, atom, parentAtom, vobj);
				}
			}
		}

		/// <summary>
		/// Exposes the validator's resolution and object definitions through IResolver. Inherited
		/// lookups go to the tree scope, discarding owner, path and object, and return null when
		/// there is no scope.
		/// </summary>
		private sealed class ValidatorResolver : PdfValidation.IResolver
		{
			private PdfAValidator validator;
			private TreeScope scope;

			public ValidatorResolver(PdfAValidator validator, TreeScope scope)
			{
				this.validator = validator;
				this.scope = scope;
			}

			public ObjectDef GetDef(PdfObjectType type)
			{
				return PdfAObjectDefinitions.GetDef(type);
			}

			public Atom Resolve(Atom atom)
			{
				return validator.Resolve(atom, null);
			}

			public Atom GetInherited(string key)
			{
				if (scope != null)
				{
					IndirectObject owner;
					string path;
					ValidationObject vobj;
					return scope.GetInherited(key, out owner, out path, out vobj);
				}
				return null;
			}
		}

		/// <summary>
		/// Holds delegates bound to one validator, created once in the constructor, and a list of
		/// definitions.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		protected struct Cache
		{
			public readonly ManagedResourceManager.InvokeDelegate Invoke;
			public readonly ResolverBase.ResolveObjDelegate ResolveObj;
			public readonly List<ItemDef> DefList;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Atom emptyResources;

			public Cache(PdfAValidator validator)
			{
				Invoke = new ManagedResourceManager.InvokeDelegate(validator.Invoke);
				ResolveObj = new ResolverBase.ResolveObjDelegate(validator.ResolveResourceObj);
				DefList = new List<ItemDef>();
				emptyResources = null;
			}

			/// <summary>
			/// Created on first read and reused by the same Cache value afterwards.
			/// </summary>
			public Atom EmptyResources
			{
				get
				{
					if (emptyResources == null)
					{
						emptyResources = new DictAtom();
					}
					return emptyResources;
				}
			}
		}

		#region Atom Wrapper Implementations
		/// <summary>
		/// Wrapper for name atoms: Text is the name's text. A value matches only when it is in
		/// validValues and its spec is not above the given PDF/A level and version; an unknown
		/// value never matches.
		/// </summary>
		private struct ValuesWrapper : IValuesWrapper
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private NameAtom atom;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private IDictionary<string, NameDef.EnumDef> validValues;

			public ValuesWrapper(NameAtom atom, IDictionary<string, NameDef.EnumDef> validValues)
			{
				this.atom = atom;
				this.validValues = validValues;
			}

			public string Text
			{
				get
				{
					return (atom == null) ? null : atom.Text;
				}
			}
			public bool HasValue
			{
				get { return true; }
			}
			public bool CanRestrictToList
			{
				get { return validValues != null; }
			}
			public string ValueToText(string value)
			{
				return value;
			}
			public bool MatchesValuePdfAVal(string value, PdfALevel pdfALevel, PdfSpec pdfVersion)
			{
				NameDef.EnumDef enumDef;
				if (validValues.TryGetValue(value, out enumDef))
				{
					return !(enumDef.PdfSpec.Above(pdfALevel, pdfVersion));
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Wrapper for number atoms: no text is exposed. ValueToText ignores its argument and
		/// prints the atom, and matching looks up the atom's real value, not the value argument.
		/// </summary>
		private struct NumValuesWrapper : IValuesWrapper
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private NumAtom atom;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private IDictionary<double, NumberDef.EnumDef> validValues;

			public NumValuesWrapper(NumAtom atom, IDictionary<double, NumberDef.EnumDef> validValues)
			{
				this.atom = atom;
				this.validValues = validValues;
			}

			public string Text
			{
				get
				{
					return null;
				}
			}
			public bool HasValue
			{
				get { return false; }
			}
			public bool CanRestrictToList
			{
				get { return validValues != null; }
			}
			public string ValueToText(string value)
			{
				return atom.ToString();
			}
			public bool MatchesValuePdfAVal(string value, PdfALevel pdfALevel, PdfSpec pdfVersion)
			{
				NumberDef.EnumDef enumDef;
				if (validValues.TryGetValue(atom.Real, out enumDef))
				{
					return !(enumDef.PdfSpec.Above(pdfALevel, pdfVersion));
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Wrapper for string or null atoms: ValueToText wraps a non-null value in the same fixed
		/// delimiter on both sides. No list restriction is offered, so MatchesValuePdfAVal throws
		/// NotSupportedException.
		/// </summary>
		private struct StringOrNullValuesWrapper : IValuesWrapper
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private StringAtom atom;

			public StringOrNullValuesWrapper(StringAtom atom)
			{
				this.atom = atom;
			}

			public string Text
			{
				get
				{
					return (atom == null) ? null : atom.Text;
				}
			}

			public bool HasValue
			{
				get { return true; }
			}

			public bool CanRestrictToList
			{
				get { return false; }
			}

			public string ValueToText(string value)
			{
				return (value == null) ? null : Settings._(21663) + value + Settings._(21663);
			}

			public bool MatchesValuePdfAVal(string value, PdfALevel pdfALevel, PdfSpec pdfVersion)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Wrapper for atoms with no comparable value: no text, no list restriction, and it never
		/// matches.
		/// </summary>
		private struct NullValuesWrapper : IValuesWrapper
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Atom incoming;

			public NullValuesWrapper(Atom a)
			{
				this.incoming = a;
			}

			public string Text
			{
				get { return null; }
			}

			public bool HasValue
			{
				get { return false; }
			}

			public bool CanRestrictToList
			{
				get { return false; }
			}

			public string ValueToText(string value)
			{
				return value;
			}

			public bool MatchesValuePdfAVal(string value, PdfALevel pdfALevel, PdfSpec pdfVersion)
			{
				return false;
			}
		}

		/// <summary>
		/// Lets one check handle every atom kind: HasValue says whether Text carries the value, and
		/// CanRestrictToList says whether MatchesValuePdfAVal can look the value up.
		/// </summary>
		private interface IValuesWrapper
		{
			string Text { get; }
			bool HasValue { get; }
			bool CanRestrictToList { get; }
			string ValueToText(string value);
			bool MatchesValuePdfAVal(string value, PdfALevel pdfALevel, PdfSpec pdfVersion);
		}
		#endregion
		#endregion

	}
}
