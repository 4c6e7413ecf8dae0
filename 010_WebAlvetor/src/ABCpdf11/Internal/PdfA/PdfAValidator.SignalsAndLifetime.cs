/*
 * Tracks which validation signals fire while PDF/A item definitions are checked, and sets up and
 * holds the validator's per-run state. Signal tests an item's signals against an atom and records
 * matches either in the validator-wide global list or in the current definition scope. Constraint
 * and ConstraintComplete read those records back through ConstraintWithSignal to make items
 * required, optional, disallowed or ignored, and Constraint also checks ordering rules across
 * successive array elements. The constructor must run first: it picks the conformance level,
 * checks it against the flags reported by NValidation, and creates the cache, queue and lists the
 * rest of the class fills. Errors and warnings go through AddError and AddWarning, which drop them
 * while _suppressMessage is set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using WebAlvetor.ABCpdf11;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Internal;
using WebAlvetor.ABCpdf11.Operations;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;
using WebAlvetor.ABCpdf11.Internal.ManagedResource;

#pragma warning disable 0219    // "The variable is assigned but its value is never used"

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
	//######################################################################
	internal partial class PdfAValidator: PdfValidator
	{
		//##############################################################
		#region Const


		//##############################################################

		private void Signal(ref FormatItemDef def, ItemDef itemDef, Atom atom, ValidationObject vobj, ValidationObject vobjContainer)
		{
			// An item definition with no signals leaves every signal record unchanged.
			Signal[] a = itemDef.Signals;
			if (a == null)
				return;

			for (int i = 0; i < a.Length; i++)
			{
				Signal signal = a[i];
				// A signal already recorded, in this context or globally as its Global flag says,
				// is skipped, so each one is recorded at most once.
				if (Signaled(def.Context, signal))
					continue;

				bool add = false;
				switch (signal.Type)
				{
				case SignalType.Existence:
					add = true;
					break;

				case SignalType.Text:
					{
						// Only name and string atoms can match a text signal; the comparison is an
						// exact, case-sensitive string equality, and any other atom kind yields
						// null and never matches.
						string s = atom is NameAtom? ((NameAtom)atom).Text: atom is StringAtom? ((StringAtom)atom).Text: null;
						if (s != null && s == ((TextSignal)signal).Text)
							add = true;
					}
					break;

				case SignalType.Number:
					// Exact double equality on the atom's Real value, so 1 matches a signal number
					// of 1.0 but 0.9999 does not.
					if (atom is NumAtom && ((NumAtom)atom).Real == ((NumberSignal)signal).Number)
						add = true;
					break;

				case SignalType.IntegerFlag:
					// Fires when the integer shares any bit with the flag: Num 6 with Flag 2 gives
					// 6 & 2 = 2, so it fires; Flag 1 gives 0, so it does not.
					if (atom is NumAtom && (((NumAtom)atom).Num & ((IntegerFlagSignal)signal).Flag) != 0)
						add = true;
					break;

				case SignalType.Def:
					// Def signals are decided by SignalsDef, which may run a full trial validation
					// of the atom.
					if (SignalsDef((DefSignal)signal, def.Object, atom, vobj, vobjContainer))
						add = true;
					break;
				}
				if (add)
					Signal(def.Context, vobj, signal);
			}
		}

		//--------------------------------------------------------------

		private bool SignalsDef(DefSignal signal, IndirectObject obj, Atom atom, ValidationObject vobj, ValidationObject vobjContainer)
		{
			// A Def that is not an ItemRef is tested by validating the atom against its object
			// definition; an ItemRef is tested by type alone in SignalsType.
			ItemRef itemRef = signal.Def as ItemRef;
			if (itemRef == null)
			{
				// The trial must not add messages, so suppression is switched on and the caller's
				// previous setting is restored afterwards, which keeps nested trials correct.
				bool prev = _suppressMessage;
				_suppressMessage = true;

				ValidationContext context = new ValidationContext(signal.Def.ObjectDef, atom);
				// The ValidationObject's own object is preferred as the owner, and the containing
				// indirect object is used only when there is none; the clause is None because any
				// failure here only means the signal does not fire.
				bool rval = ValidateObject(new FormatObjectDef(signal.Def.ObjectDef, vobj == null ? obj : vobj.Object, context), PdfAClause.None, atom, vobj, vobjContainer);
				context.Complete();

				_suppressMessage = prev;
				return rval;
			}
			else
				return SignalsType(itemRef, obj, atom);
		}

		//--------------------------------------------------------------

		internal void SignalGlobal(ValidationObject vobj, Signal signal)
		{
			// The global list is created on first use with room for five entries, so signal.Index
			// must lie in 0..4.
			if (_globalSignalList == null)
				_globalSignalList = new Signal[5];

			// Recording the same index again just overwrites the slot; SignaledGlobal only checks
			// that the slot is non-null.
			_globalSignalList[signal.Index] = signal;

			// Resource-type signals are also passed to the object being validated, so it carries
			// them for its resources.
			if (vobj != null && ValidationObject.IsResourceSignal(signal))
				vobj.SignalResources(signal);
		}

		//--------------------------------------------------------------

		private void Signal(ValidationContext context, ValidationObject vobj, Signal signal)
		{
			// Global signals outlive the current definition scope; the others are stored in
			// context.DefScope and seen only through that context.
			if (signal.Global)
				SignalGlobal(vobj, signal);
			else
				context.DefScope.Signal(signal);
		}

		//--------------------------------------------------------------

		private bool SignalsType(ItemRef itemRef, IndirectObject obj, Atom atom)
		{
			// Only a FieldWidgetAnnot reference can match by type, and only when the atom is a
			// dictionary.
			if (itemRef.Type != PdfObjectType.FieldWidgetAnnot)
				return false;

			DictAtom dict = atom as DictAtom;
			if (dict == null)
				return false;

			// When Subtype resolves to a name, it alone decides: a Subtype of Link gives false
			// even if Type is Annot. Type is consulted only when Subtype is absent or not a name.
			NameAtom name = Resolve(dict["Subtype"], null) as NameAtom;
			if (name != null)
				return name.Text == "Widget";

			name = Resolve(dict["Type"], null) as NameAtom;
			return name != null && name.Text == "Annot";
		}

		//--------------------------------------------------------------

		private bool Signaled(ValidationContext context, int index)
		{
			// The pseudo-indices -3 and -2 are answered from the conformance level rather than
			// from recorded signals, so definitions can test for PDF/A-1a and PDF/A-1 like any
			// other signal.
			switch (index)
			{
				case -3: return IsPdfAPart1a;
				case -2: return IsPdfAPart1;
				default: return context.Signaled(index);
			}
		}

		//--------------------------------------------------------------

		private bool SignaledGlobal(int index)
		{
			// Before the first global signal is recorded the list is null, and every index counts
			// as not signaled.
			return _globalSignalList != null && _globalSignalList[index] != null;
		}

		//--------------------------------------------------------------

		private bool Signaled(ValidationContext context, Signal signal)
		{
			return signal.Global? SignaledGlobal(signal.Index): Signaled(context, signal.Index);
		}

		//--------------------------------------------------------------

		private bool Signaled(ValidationContext context, SignalConstraint constraint)
		{
			return constraint.Global? SignaledGlobal(constraint.Index): Signaled(context, constraint.Index);
		}

		//--------------------------------------------------------------

		private Signal GetSignal(ValidationContext context, int index)
		{
			// The pseudo-indices have no Signal object behind them, so callers get null for them.
			switch (index)
			{
				case -3:
				case -2:
					return null;

				default:
					return context.GetSignal(index);
			}
		}

		//--------------------------------------------------------------

		private ConstraintResult Constraint(ref FormatItemDef def, ItemDef itemDef, Atom atom, ref ItemFlags flags, ref List<SignalConstraint> constraintList)
		{
			// Results of the individual constraints are ORed together, but an Ignore from any
			// signal constraint returns at once and skips the rest.
			Constraint[] a = itemDef.Constraints;
			if (a == null)
				return ConstraintResult.OK;

			DefScope scope = def.Context.DefScope;
			ConstraintResult rval = ConstraintResult.OK;

			for (int i = 0; i < a.Length; i++)
			{
				Constraint c = a[i];
				switch (c.Type)
				{
					case ConstraintType.Signal:
						{
							SignalConstraint signalConstraint = (SignalConstraint)c;
							// A constraint that refers forward to a signal not yet seen is not
							// evaluated here; the result only carries ForwardReferenceOK.
							if ((signalConstraint.Flags & ConstraintFlags.ForwardSignalReference) != 0)
							{
								rval |= ConstraintResult.ForwardReferenceOK;
								break;
							}

							SignalConstraint outConstraint;
							ConstraintResult flag = ConstraintWithSignal(def.Context, signalConstraint, ref flags, out outConstraint);
							// Only the MainMask part of the result is compared, so extra bits such
							// as Include or UniqueObject do not stop Ignore from being recognised.
							if ((flag & ConstraintResult.MainMask) == ConstraintResult.Ignore)
								return ConstraintResult.Ignore;

							rval |= flag;

							// Constraints whose effect depends on a recorded signal are handed
							// back to the caller through constraintList, which is created on the
							// first such constraint.
							if (outConstraint != null)
							{
								if (constraintList == null)
									constraintList = new List<SignalConstraint>();
								constraintList.Add(outConstraint);
							}
						}
						break;

					// Each array element is compared with the element boundIndexDiff places before
					// it, using a window of 2 * boundIndexDiff stored values kept in the
					// definition scope for this constraint.
					case ConstraintType.ArrayInterval:
						{
							NumAtom num = atom as NumAtom;
							int boundIndexDiff = ((ArrayIntervalConstraint)c).BoundIndexDiff;
							int scopeIndex;
							if (scope == null)
							{
								// With no scope yet, one is created and the constraint is treated
								// as absent; -1 complements to insert position 0.
								scope = def.Context.EnsureDefScope();
								scopeIndex = -1;
							}
							else
								scopeIndex = scope.GetArrayConstraintIndex(c);

							// A negative scopeIndex is the complement of the insert position; the
							// first element is stored at position 0 without any comparison.
							if (scopeIndex < 0)
								scope.AddArrayConstraint(~scopeIndex, c, 0, boundIndexDiff * 2, num == null? Double.NaN: num.Real);
							else
							{
								// The position advances by one per element. When it reaches 2 *
								// boundIndexDiff it wraps to 0, and that element is stored without
								// comparison. A non-number stores NaN, and NaN makes every later
								// comparison false, so no message follows.
								int index = scope.GetArrayIndex(scopeIndex) + 1;
								if (num == null)
									scope.SetArray(scopeIndex, index >= boundIndexDiff * 2? 0: index, Double.NaN);
								else
								{
									double value = num.Real;
									// Trace with boundIndexDiff 2 and elements 0, 10, 5, 3: 0 goes
									// to position 0, 10 to position 1, 5 is compared with 0 and
									// passes, and 3 is compared with 10 and gives "(3) is smaller
									// than the 2nd preceding element (10)."
									if (index < boundIndexDiff)
										scope.SetArray(scopeIndex, index, value);
									else if (index >= boundIndexDiff * 2)
										scope.SetArray(scopeIndex, 0, value);
									else
									{
										double minValue = scope.GetArrayValue(scopeIndex, index - boundIndexDiff);
										if (minValue > value)
										{
											string s;
											if (boundIndexDiff > 1)
											{
												string order;
												switch (boundIndexDiff)
												{
													case 3: order = "3rd"; break;
													case 2: order = "2nd"; break;
													// Any distance above 3 takes a plain "th" suffix,
													// e.g. "4th".
													default: order = StringFormat("{0}th", boundIndexDiff); break;
												}
												s = StringFormat(" ({0}) is smaller than the {1} preceding element ({2}).", value, order, minValue);
											}
											else
												s = StringFormat(" ({0}) is {1} than the preceding element ({2}).", value, "smaller", minValue);

											// Warning constraints only log a message; only error
											// constraints set the Error bit in the result.
											if (c.IsWarning)
												def.AddWarningEntryFormat(this, s);
											else
											{
												def.AddErrorEntryFormat(this, PdfAClause.None, s);
												rval |= ConstraintResult.Error;
											}
										}

										// The value is stored even after a failed check, so the
										// next comparison uses the actual element rather than the
										// last valid one.
										scope.SetArray(scopeIndex, index, value);
									}
								}
							}
						}
						break;

					// Each number element is compared with the one before it, using one stored
					// value per constraint in the definition scope.
					case ConstraintType.ArrayMonotone:
						{
							NumAtom num = atom as NumAtom;
							int scopeIndex;
							if (scope == null)
							{
								scope = def.Context.EnsureDefScope();
								scopeIndex = -1;
							}
							else
								scopeIndex = scope.GetArrayConstraintIndex(c);

							// The first element only seeds the stored value.
							if (scopeIndex < 0)
								scope.AddArrayConstraint(~scopeIndex, c, num == null? Double.NaN: num.Real);
							else
							{
								if (num == null)
									scope.SetArray(scopeIndex, Double.NaN);
								else
								{
									double value = num.Real;
									double minValue = scope.GetArrayValue(scopeIndex);
									// The flags are matched as a whole value: Strict alone means
									// strictly increasing and Strict | Decreasing means strictly
									// decreasing. Any other combination matches no case, so
									// nothing is checked, but the value is still stored.
									switch (((ArrayMonotoneConstraint)c).Flags)
									{
										case MonotoneConstraintFlags.Increasing:
											// Example for Increasing: 2 then 1 reports "(1) is
											// smaller than the preceding element (2)", while 2
											// then 2 passes; under Strict, 2 then 2 fails as "not
											// larger".
											if (minValue > value)
											{
												string s = StringFormat(" ({0}) is {1} than the preceding element ({2}).", value, "smaller", minValue);
												if (c.IsWarning)
													def.AddWarningEntryFormat(this, s);
												else
												{
													def.AddErrorEntryFormat(this, PdfAClause.None, s);
													rval |= ConstraintResult.Error;
												}
											}
											break;

										case MonotoneConstraintFlags.Decreasing:
											if (minValue < value)
											{
												string s = StringFormat(" ({0}) is {1} than the preceding element ({2}).", value, "larger", minValue);
												if (c.IsWarning)
													def.AddWarningEntryFormat(this, s);
												else
												{
													def.AddErrorEntryFormat(this, PdfAClause.None, s);
													rval |= ConstraintResult.Error;
												}
											}
											break;

										case MonotoneConstraintFlags.Strict:
											if (minValue >= value)
											{
												string s = StringFormat(" ({0}) is {1} than the preceding element ({2}).", value, "not larger", minValue);
												if (c.IsWarning)
													def.AddWarningEntryFormat(this, s);
												else
												{
													def.AddErrorEntryFormat(this, PdfAClause.None, s);
													rval |= ConstraintResult.Error;
												}
											}
											break;

										case MonotoneConstraintFlags.Strict | MonotoneConstraintFlags.Decreasing:
											if (minValue <= value)
											{
												string s = StringFormat(" ({0}) is {1} than the preceding element ({2}).", value, "not smaller", minValue);
												if (c.IsWarning)
													def.AddWarningEntryFormat(this, s);
												else
												{
													def.AddErrorEntryFormat(this, PdfAClause.None, s);
													rval |= ConstraintResult.Error;
												}
											}
											break;
									}
									// Becomes the value the next element is compared with.
									scope.SetArray(scopeIndex, value);
								}
							}
						}
						break;
				}
			}
			return rval;
		}

		//--------------------------------------------------------------

		private ConstraintResult ConstraintComplete(ref FormatItemDef def, ItemDef itemDef, ref ItemFlags flags, ref List<SignalConstraint> constraintList)
		{
			// Evaluates the item's signal constraints again once the item has been processed.
			// Unlike Constraint, forward-reference constraints are not skipped here, so signals
			// recorded later now count. Only Ignore is passed back; any other result bits are
			// dropped and OK is returned.
			foreach (Constraint constraint in itemDef.Constraints)
			{
				if (constraint.Type == ConstraintType.Signal)
				{
					SignalConstraint outConstraint;
					ConstraintResult result = ConstraintWithSignal(def.Context, (SignalConstraint)constraint, ref flags, out outConstraint);
					if ((result & ConstraintResult.MainMask) == ConstraintResult.Ignore)
						return ConstraintResult.Ignore;

					if (outConstraint != null)
					{
						if (constraintList == null)
							constraintList = new List<SignalConstraint>();
						constraintList.Add(outConstraint);
					}
				}
			}
			return ConstraintResult.OK;
		}

		//--------------------------------------------------------------

		private ConstraintResult ConstraintWithSignal(ValidationContext context, SignalConstraint constraint, ref ItemFlags flags, out SignalConstraint outConstraint)
		{
			// outConstraint stays null unless the constraint applies because its signal is
			// present, which lets the caller keep only those constraints.
			outConstraint = null;
			ConstraintResult rval = ConstraintResult.OK;
			var cflags = constraint.Flags;

			// When the signal is missing, Ignored wins outright. Optional clears Required and
			// takes precedence over Required, while Disallowed and UniqueObject add to whatever
			// was set. Example: flags Required with OptionalIfNotSignaled and no signal leaves
			// Required cleared.
			if (!Signaled(context, constraint))
			{
				if ((cflags & ConstraintFlags.IgnoredIfNotSignaled) != 0)
					return ConstraintResult.Ignore;
				if ((cflags & ConstraintFlags.OptionalIfNotSignaled) != 0)
					flags = (flags & ~ItemFlags.Required) | ItemFlags.None;
				else if ((cflags & ConstraintFlags.RequiredIfNotSignaled) != 0)
					flags = (flags & ~ItemFlags.Required) | ItemFlags.Required;
				if ((cflags & ConstraintFlags.DisallowedIfNotSignaled) != 0)
					flags |= ItemFlags.Disallowed;
				if ((cflags & ConstraintFlags.UniqueIndirectObjIfNotSignaled) != 0)
					rval |= ConstraintResult.UniqueObject;
			}
			else
			{
				if ((cflags & ConstraintFlags.IgnoredIfSignaled) != 0)
					return ConstraintResult.Ignore;

				// A constraint that would be ignored without its signal is reported back when the
				// signal exists, and PdfAConstraint instances also mark the result Include.
				if ((cflags & ConstraintFlags.IgnoredIfNotSignaled) != 0)
				{
					outConstraint = constraint;
					if (outConstraint is PdfAConstraint)
						rval |= ConstraintResult.Include;
				}

				// Setting Optional only clears Required and reports nothing back; Required,
				// Disallowed and unique-object constraints are all handed back through
				// outConstraint.
				if ((cflags & ConstraintFlags.OptionalIfSignaled) != 0)
					flags = (flags & ~ItemFlags.Required) | ItemFlags.None;
				else if ((cflags & ConstraintFlags.RequiredIfSignaled) != 0)
				{
					flags = (flags & ~ItemFlags.Required) | ItemFlags.Required;
					outConstraint = constraint;
				}
				if ((cflags & ConstraintFlags.DisallowedIfSignaled) != 0)
				{
					flags |= ItemFlags.Disallowed;
					outConstraint = constraint;
				}
				if ((cflags & ConstraintFlags.UniqueIndirectObjIfSignaled) != 0)
				{
					outConstraint = constraint;
					rval |= ConstraintResult.UniqueObject;
				}
			}

			return rval;
		}

		//--------------------------------------------------------------

		protected static ObjectDef GetDef(ObjectDef def, IResolver resolver, IndirectObject obj, Atom atom, Atom parent)
		{
			// Refines the definition step by step: each concrete type found for the object selects
			// a new definition from PdfAObjectDefinitions, until a definition reports its own type
			// or None. With None the last definition found is returned.
			PdfObjectType newType;
			while ((newType = def.GetConcreteType(resolver, obj, atom, parent)) != def.Type)
			{
				if (newType == PdfObjectType.None)
					break;
				def = PdfAObjectDefinitions.GetDef(newType);
			}
			return def;
		}

		#endregion


		//##############################################################
		#region Start/End

		public PdfAValidator(Doc doc, PdfALevel pdfALevel)
			: base(doc)
		{
			_pdfALevel = pdfALevel;
			int arrayIndex;
			// Maps the level to its slot in the flags array filled by NValidation; any other level
			// is rejected, with a separate message for PDF/A-2 levels.
			switch (_pdfALevel)
			{
				case PdfALevel.Pdf:
					arrayIndex = 0;
					break;
				case PdfALevel.Part1b:
					arrayIndex = 1;
					break;
				case PdfALevel.Part1a:
					arrayIndex = 2;
					break;
				default:
					throw new ArgumentException(IsPdfAPart2? "Not supported PdfALevel.": "Invalid PdfALevel.", "pdfALevel");
			}

			long[] flagsArray = new long[3];
			// GetValidationFlags fills up to three entries and returns how many it filled; a level
			// whose slot lies beyond that count is rejected.
			if (arrayIndex >= NValidation.GetValidationFlags(flagsArray, flagsArray.Length))
				throw PDFException.Create("Validation conformance not supported.");

			_unmanagedFlags = flagsArray[arrayIndex];

			// Every flag this level needs must be present in the flags reported for its slot,
			// otherwise construction fails.
			long flags = (int)Flags;
			if ((_unmanagedFlags & flags) != flags)
				throw PDFException.Create("Incompatible conformance.");

			// Must be called before any definition lookup such as GetDef.
			PdfAObjectDefinitions.Init();

			_cache = new Cache(this);

			//##############################################################

			_errorList = new List<PdfAObjectDefinitions.MessageInfo>();
			_warningList = new List<PdfAObjectDefinitions.MessageInfo>();

			//##############################################################

			_majorVer = -1;
			_minorVer = -1;
			_adbeExtLevel = -1;
			_objList = new SortedDictionary<int, ValidationObject>();
			_validationList = new Queue<ValidationObject>();
			_type3FontInfoList = new List<Type3FontInfo>();
			_contentsDataList = new List<ContentsData>();
			_contentStreamDataList = new List<ContentStreamData>();
			_metadataList = new SortedDictionary<int, bool>();
		}

		//--------------------------------------------------------------

		public override void Dispose()
		{
			// Clearing the field after disposing makes a repeated Dispose skip this step.
			if (_contentStreamValidator != null)
			{
				_contentStreamValidator.Dispose();
				_contentStreamValidator = null;
			}

			base.Dispose();
		}

		#endregion


		//##############################################################
		//  Flags

		//--------------------------------------------------------------

		//  This returns the flags related to this validation
		//
		public PdfValidationFlags Flags
		{
			get
			{
				// PDF/A-1 adds the second header line check and the 1_5 range and size limits to
				// the shared set of checks.
				return (IsPdfAPart1?
					(
					PdfValidationFlags.FileHeader |
					 PdfValidationFlags.FileHeaderSecondLine |
					 PdfValidationFlags.EOF |
					 PdfValidationFlags.StartXRef |
					 PdfValidationFlags.FileTrailerDict |
					 PdfValidationFlags.FileTrailerDictPrev |
					 PdfValidationFlags.XRefStream |
					 PdfValidationFlags.XRefStreamPrev |
					 PdfValidationFlags.XRefSection |
					 PdfValidationFlags.XRefSubsection |
					 PdfValidationFlags.ObjectBoundary |
					 PdfValidationFlags.StreamBoundary |
					 PdfValidationFlags.Number |
					 PdfValidationFlags.String |
					 PdfValidationFlags.Name |
					 PdfValidationFlags.Array |
					 PdfValidationFlags.Dict |
					 PdfValidationFlags.HexString |
					 PdfValidationFlags.IntegerRange |
					 PdfValidationFlags.RealRange1_5 |
					 PdfValidationFlags.StringLimit1_5 |
					 PdfValidationFlags.NameLimit |
					 PdfValidationFlags.ArrayLimit1_5 |
					 PdfValidationFlags.DictLimit1_5 |
					 PdfValidationFlags.InlineImage |
					 PdfValidationFlags.FirstObject |
					 PdfValidationFlags.ObjectFix
					) :
					(
					PdfValidationFlags.FileHeader |
					 PdfValidationFlags.EOF |
					 PdfValidationFlags.StartXRef |
					 PdfValidationFlags.FileTrailerDict |
					 PdfValidationFlags.FileTrailerDictPrev |
					 PdfValidationFlags.XRefStream |
					 PdfValidationFlags.XRefStreamPrev |
					 PdfValidationFlags.XRefSection |
					 PdfValidationFlags.XRefSubsection |
					 PdfValidationFlags.ObjectBoundary |
					 PdfValidationFlags.StreamBoundary |
					 PdfValidationFlags.Number |
					 PdfValidationFlags.String |
					 PdfValidationFlags.Name |
					 PdfValidationFlags.Array |
					 PdfValidationFlags.Dict |
					 PdfValidationFlags.HexString |
					 PdfValidationFlags.IntegerRange |
					 PdfValidationFlags.NameLimit |
					 PdfValidationFlags.InlineImage |
					 PdfValidationFlags.FirstObject |
					 PdfValidationFlags.ObjectFix
					));
			}
		}

		//--------------------------------------------------------------

		public override long UnmanagedFlags
		{
			get
			{
				return _unmanagedFlags;
			}
		}

		//--------------------------------------------------------------

		public override bool GetTargetContainer(out int outId, out int outGen, out AtomContainer outContainer)
		{
			IndirectObject obj;
			// _containerList selects which list _containerIndex points into: 1 for content-array
			// data and 2 for content stream data. Any other value returns false with a zero ID and
			// the IndirectObj container.
			switch (_containerList)
			{
				case 1:
					{
						ContentsData data = _contentsDataList[_containerIndex];
						obj = data.Container;
						outContainer = AtomContainer.ContentStreamArray;
					}
					break;

				case 2:
					{
						ContentStreamData data = _contentStreamDataList[_containerIndex];
						obj = data.VObj.Object;
						outContainer = AtomContainer.ContentStreamDict;
					}
					break;

				default:
					outId = 0;
					outGen = 0;
					outContainer = AtomContainer.IndirectObj;
					return false;
			}

			outId = (int)obj.ID;
			outGen = obj.Gen;
			return true;
		}

		//--------------------------------------------------------------

		public override ManagedResourceManager.InvokeDelegate InvokeDelegate
		{
			get
			{
				// The license is checked on every access, before the cache's delegate is returned.
				CheckLicense();
				return _cache.Invoke;
			}
		}

		//--------------------------------------------------------------

		public bool IsPdfAPart1
		{
			get
			{
				return PdfAClause.LevelIsPart1(_pdfALevel);
			}
		}

		//--------------------------------------------------------------

		public bool IsPdfAPart1a
		{
			get
			{
				return PdfAClause.LevelIsPart1a(_pdfALevel);
			}
		}

		//--------------------------------------------------------------

		public bool IsPdfAPart2
		{
			get
			{
				return PdfAClause.LevelIsPart2(_pdfALevel);
			}
		}

		//--------------------------------------------------------------

		protected bool SuppressMessage
		{
			get
			{
				return _suppressMessage;
			}
			set
			{
				_suppressMessage = value;
			}
		}

		//--------------------------------------------------------------

		protected int MajorVersion
		{
			get
			{
				return _majorVer;
			}
			set
			{
				_majorVer = value;
			}
		}

		//--------------------------------------------------------------

		protected int MinorVersion
		{
			get
			{
				return _minorVer;
			}
			set
			{
				_minorVer = value;
			}
		}

		//--------------------------------------------------------------

		protected int AdbeExtLevel
		{
			get
			{
				return _adbeExtLevel;
			}
			set
			{
				_adbeExtLevel = value;
			}
		}

		//--------------------------------------------------------------

		protected bool Linearized
		{
			get
			{
				return _linearized;
			}
			set
			{
				_linearized = value;
			}
		}

		//--------------------------------------------------------------

		protected int ValidationCount
		{
			get
			{
				return _validationList.Count;
			}
		}

		//--------------------------------------------------------------

		protected void ClearValidation()
		{
			_validationList.Clear();
		}

		//--------------------------------------------------------------

		protected ValidationObject PeekValidation()
		{
			// Peek and Dequeue throw InvalidOperationException on an empty queue, so check
			// ValidationCount first.
			return _validationList.Peek();
		}

		//--------------------------------------------------------------

		protected ValidationObject DequeueValidation()
		{
			return _validationList.Dequeue();
		}

		//--------------------------------------------------------------

		protected void EnqueueValidation(ValidationObject vobj)
		{
			// Contains scans the whole queue, so each enqueue costs time proportional to the queue
			// length but an object is never queued twice.
			if (!_validationList.Contains(vobj))
				_validationList.Enqueue(vobj);
		}

		//--------------------------------------------------------------

		protected void EnqueueValidation(ValidationObject vobj, bool isNew)
		{
			// Passing isNew as true skips the scan; an object already in the queue is then queued
			// a second time.
			if (isNew || !_validationList.Contains(vobj))
				_validationList.Enqueue(vobj);
		}

		//--------------------------------------------------------------

		public void AddErrorsTo(List<string> list)
		{
			// Capacity is grown once up front so that adding the messages one by one does not
			// reallocate repeatedly.
			if (list.Capacity < list.Count + _errorList.Count)
				list.Capacity = list.Count + _errorList.Count;

			for (int i = 0; i < _errorList.Count; i++)
				list.Add(_errorList[i].Message);
		}

		//--------------------------------------------------------------

		public void AddWarningsTo(List<string> list)
		{
			if (list.Capacity < list.Count + _warningList.Count)
				list.Capacity = list.Count + _warningList.Count;

			for (int i = 0; i < _warningList.Count; i++)
				list.Add(_warningList[i].Message);
		}

		//--------------------------------------------------------------

		protected IResolver NewResolver(ValidationContext context)
		{
			return new Resolver(this, context.TreeScope);
		}

		//--------------------------------------------------------------

		private static string StringFormat(string format, params object[] args)
		{
			// Formats with the class's Culture, so numbers in messages do not follow the thread's
			// culture.
			return String.Format(Culture, format, args);
		}

		//--------------------------------------------------------------

		private void AddError(PdfAClause clause, string s)
		{
			// While messages are suppressed, for example during a trial validation in SignalsDef,
			// errors are dropped entirely.
			if (_suppressMessage)
				return;

			PdfAObjectDefinitions.MessageInfo errorText = PdfAObjectDefinitions.GetMessage(s);
			// For PDF/A-1 levels the message gets the prefix "PDF/A-1 <clause>: ", and the
			// type-name span is shifted by the prefix length. A five-character clause number gives
			// 8 + 5 + 2 = 15. Other levels keep the message as given.
			switch (clause.Level)
			{
				case PdfALevel.Part1b:
				case PdfALevel.Part1a:
					int offset = "PDF/A-1 ".Length + clause.ClauseNumber.Length + ": ".Length;
					errorText.TypeNameStart += offset;
					errorText.TypeNameEnd += offset;
					errorText.Message = "PDF/A-1 " + clause.ClauseNumber + ": " + s;
					break;
			}
			_errorList.Add(errorText);
		}

		internal void AddErrorFormat(PdfAClause clause, string format, params object[] args)
		{
			if (!_suppressMessage)
				AddError(clause, StringFormat(format, args));
		}

		private void AddWarning(string s)
		{
			if (!_suppressMessage)
				_warningList.Add(PdfAObjectDefinitions.GetMessage(s));
		}
		internal void AddWarningFormat(string format, params object[] args)
		{
			if (!_suppressMessage)
				_warningList.Add(PdfAObjectDefinitions.GetMessage(StringFormat(format, args)));
		}

		//##############################################################
		//  Notifications

		//--------------------------------------------------------------

		public override void ReportStreamRawDataFailure(IndirectObject obj)
		{
			AddErrorFormat(
				PdfAClause.None,
				"Failed to get raw data of stream {0} {1}.",
				obj.ID,
				obj.Gen);
		}

		//--------------------------------------------------------------

		public override void ReportFileHeader(ulong offset, int majorVer, int minorVer)
		{
			// An offset of UInt64.MaxValue means no header was found. A header at any other
			// non-zero offset is an error only under PDF/A-1.
			if (offset >= UInt64.MaxValue)
				AddErrorFormat(PdfAClause.None, "The file header is missing.");
			else if (offset != 0 && IsPdfAPart1)
				AddErrorFormat(PdfAClause.Part1_1_2, "The file header is at {0} (at 0 required).", offset);

			// Only major version 1 is accepted. Major 2 with minor 0 reports "nonsupported version
			// number 2.0", a negative major reports a missing number, and major 1 with a negative
			// minor reports a missing minor.
			if (majorVer != 1)
				AddError(
					PdfAClause.None,
					majorVer < 0?
					"The file header does not contain version number." :
					minorVer < 0?
						String.Format(NumberFormat, "The file header contains nonsupported version number {0}.", majorVer) :
						String.Format(NumberFormat, "The file header contains nonsupported version number {0}.{1}", majorVer, minorVer));
			else if (minorVer < 0)
				AddError(PdfAClause.None, "The file header does not contain minor version number.");

			// The reported numbers are stored even when they were rejected above.
			_majorVer = majorVer;
			_minorVer = minorVer;
		}

		//--------------------------------------------------------------

		public override void ReportFileHeaderSecondLine(IntPtr p, ulong len)
		{
			// Only PDF/A-1 checks the second line, and each check returns after the first failure,
			// so at most one error is added.
			if (IsPdfAPart1)
			{
				if (p == IntPtr.Zero)
				{
					AddError(PdfAClause.Part1_1_2, "The file header line is not followed by a line.");
					return;
				}
				// Five characters are needed: the percent sign plus the four bytes tested below.
				if (len < 5)
				{
					AddErrorFormat(PdfAClause.Part1_1_2, "The line following the file header line contains {0} character(s) (5 required).", len);
					return;
				}
				if (SafeUtils.Marshal_ReadByte(p) != (byte)'%')
				{
					AddError(PdfAClause.Part1_1_2, "The file header line is not followed by a comment (% character required).");
					return;
				}

				// Reads the four bytes after the '%' as one integer and tests the high bit of each
				// byte. Byte order does not matter, because the mask covers every byte; a single
				// byte such as 0x41 makes the test fail.
				if ((SafeUtils.Marshal_ReadInt32(p, 1) & 0x80808080) != 0x80808080)
					AddError(
						PdfAClause.Part1_1_2,
						"The comment following the file header line does not start with 4 characters whose values are each above 127.");
			}
		}
	}
}
