/*
 * Checks parsed PDF atoms against object definitions and records PDF/A errors and warnings. The
 * internal ValidateObject resolves the definition, opens a ValidationContext and passes it to the
 * protected overload. That overload queues stream objects for a separate stream check and rejects
 * abstract definitions. It then dispatches on the expected atom type to one typed validator, and
 * each reports failures through its FormatObjectDef. Arrays check their element count through the
 * number validator, check each item through ValidateItem, and may add a ContentsData entry to the
 * shared _contentsDataList. Name, array and stream handling also touch other shared state, such as
 * signals and the validation queue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Document;
using WebAlvetor.ABCpdf11.EntityParsing;
using WebAlvetor.ABCpdf11.Fonts;
using WebAlvetor.ABCpdf11.Internal.PdfA;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Stream;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
  internal partial class PdfAValidator : PdfValidator
  {
    private PdfALevel _pdfALevel;
    private long _unmanagedFlags;
    protected Cache _cache;
    private bool _suppressMessage;
    private List<PdfAObjectDefinitions.MessageInfo> _errorList;
    private List<PdfAObjectDefinitions.MessageInfo> _warningList;
    private int _majorVer;
    private int _minorVer;
    private int _adbeExtLevel;
    private int _trailerDictCount;
    private int _xrefStreamCount;
    private bool _linearized;
    private Atom _lastTrailerId;
    private bool _lastTrailerHasEncrypt;
    private ulong _firstTrailerOffset;
    private Atom _firstTrailerId;
    private bool _firstTrailerHasEncrypt;
    private bool _hasXRefStream;
    private Atom _lastXRefStreamId;
    private bool _lastXRefStreamHasEncrypt;
    private ulong _firstXRefStreamOffset;
    private Atom _firstXRefStreamId;
    private bool _firstXRefStreamHasEncrypt;
    private bool _hasObjectStream;
    private SortedDictionary<int, ValidationObject> _objList;
    private Queue<ValidationObject> _validationList;
    private int[] _uniqueIndirectObjList;
    private Signal[] _globalSignalList;
    private List<Type3FontInfo> _type3FontInfoList;
    private List<ContentsData> _contentsDataList;
    private List<ContentStreamData> _contentStreamDataList;
    private SortedDictionary<int, bool> _metadataList;
    private int _containerList;
    private int _containerIndex;
    private PdfAContentStreamValidator _contentStreamValidator;

    #region Messaging

    private const string _msgIsMissing = " is missing.";
    private const string _msgIsRef = " is an indirect reference.";
    private const string _msgIsNotRef = " is not an indirect reference.";
    private const string _msgIsInvalid = " is invalid.";
    private const string _msgWidthsInconsistent = "'s Widths is inconsistent with the embedded font program.";
    private const string _formatRequiredMissing = "'s required {0} is missing.";
    private const string _formatRequiredMissingValue = "'s required {0} is missing ({1}).";
    private const string _formatIsNot = " is not {0}.";
    private const string _formatValueIsNot = "'s {0} is not {1}.";
    private const string _formatGeneric = "{0} {{0}}{{2}}";
    private const string _formatObj = "Object {0}{2}";
    private const string _formatEntry = "{0} {{0}}'s {{1}}{{2}}";
    private const string _formatIndex = "[{0}]";
    private const string _formatIsTooShort = " is too short ({0} found, {1} expected).";
    private const string _formatIsTooLong = " is too long ({0} found, {1} expected).";
    private const string _formatContains = " contains {0}.";
    private const string _formatContainsDisallowedValue = " contains {0} of disallowed value {1}.";
    private const string _formatUses = " uses {0}.";
    private const string _formatIsInvalid = " \"{0}\" is invalid.";
    private const string _formatPredicateAsInteger = " (integer {0}) {1}.";
    private const string _formatHasElements = " has {0} elements ({1} required).";
    private const string _formatUsesVersionBelow = " {0} {1} in PDF of version below 1.{2}.";
    private const string _formatUsesVersionExtLevelBelow = " {0} {1} in PDF of version below 1.{2} ExtensionLevel {3}.";
    private const string _formatUsesVersionValue = " {0} PDF 1.{2} {1}.";
    private const string _formatUsesVersionExtLevelValue = " {0} PDF 1.{2} ExtensionLevel {3} {1}.";
    private const string _formatContainsVersionBelow = " contains {0} in PDF of version below 1.{1}.";
    private const string _formatContainsVersionExtLevelBelow = " contains {0} in PDF of version below 1.{1} ExtensionLevel {2}.";
    private const string _formatContainsVersionEntry = " contains PDF 1.{1} entry {0}.";
    private const string _formatContainsVersionExtLevelEntry = " contains PDF 1.{1} ExtensionLevel {2} entry {0}.";

    /// <summary>
    /// Builds the short path of an object from its Format. Everything up to and including "{0}" is
    /// cut, plus a directly following "'s ". The rest goes to StringFormat with the object ID,
    /// FormatArg and an empty string as arguments 0, 1 and 2. For example, "Page {0}'s {1}{2}"
    /// leaves "{1}{2}", which gives just the FormatArg text.
    /// </summary>
    private string GetPath<DefT>(ref FormatObjectDef<DefT> def)
      where DefT : ObjectDef
    {
      string format = def.Format;
      int num = format.IndexOf("{0}", StringComparison.Ordinal);
      if (num >= 0)
      {
        num += 3;
        if (format.Length >= num + 3 && format[num] == '\'' && format[num + 1] == 's' && format[num + 2] == ' ')
          num += 3;
        format = format.Substring(num);
      }
      return StringFormat(format, def.Object.ID, def.FormatArg, "");
    }

    /// <summary>
    /// Works like the other GetPath, but trims EntryFormat instead and passes the entry name as
    /// argument 1. For example, "{0} {{0}}'s {{1}}{{2}}"-style formats reduce to the entry part
    /// after "{0}'s ".
    /// </summary>
    private string GetPath<DefT>(ref FormatObjectDef<DefT> def, string entry)
      where DefT : ObjectDef
    {
      string entryFormat = def.EntryFormat;
      int num = entryFormat.IndexOf("{0}", StringComparison.Ordinal);
      if (num >= 0)
      {
        num += 3;
        if (entryFormat.Length >= num + 3 && entryFormat[num] == '\'' && entryFormat[num + 1] == 's' && entryFormat[num + 2] == ' ')
          num += 3;
        entryFormat = entryFormat.Substring(num);
      }
      return StringFormat(entryFormat, def.Object.ID, entry, "");
    }
    #endregion

    #region Validating Objects

    internal bool ValidateObject(ObjectDef def, string format, string formatArg, IndirectObject obj, Atom atom,
      ValidationObject vobj, ValidationObject vobjContainer)
    {
      // The definition is resolved against the object held by vobj when one is given, so that
      // concrete subtypes can be chosen before validation.
      def = GetDef(def, new Resolver(this, null), vobj == null ? null : vobj.Object, atom, null);

      ValidationContext context = new ValidationContext(def, atom);
      // No specific PdfA clause is attached at this top level. Nested checks supply their own
      // clause when they report.
      bool result = ValidateObject(new FormatObjectDef(def, obj, context, format, formatArg),
        PdfAClause.None, atom, vobj, vobjContainer);
      // The context is completed only after the whole tree under this atom has been checked, so
      // any finishing work sees every child result.
      context.Complete();
      return result;
    }

    protected bool ValidateObject(FormatObjectDef def, PdfAClause clause, Atom atom, ValidationObject vobj, ValidationObject vobjContainer)
    {
      // A stream object checked against any definition other than StreamDef is also queued with a
      // StreamDef context, so its stream-level rules are checked later. The reference test stops
      // the queued StreamDef pass from queuing itself again.
      if (!ReferenceEquals(def.Def, PdfAObjectDefinitions.StreamDef) && vobj != null && vobj.Object is StreamObject)
      {
        vobj.AddContext(new ValidationContext(PdfAObjectDefinitions.StreamDef, atom));
        EnqueueValidation(vobj);
      }

      // An abstract definition has no concrete match. The message is " is invalid." when the type
      // name is the default abstract one, otherwise " is not <TypeName>.".
      if (def.Def.Abstract)
      {
        def.AddErrorFormat(this, clause, def.Def.TypeNameIsDefaultAbstract ? _msgIsInvalid : StringFormat(_formatIsNot, def.Def.TypeName));
        return false;
      }

      // Typed definitions newer than the PdfVerDef baseline produce a version warning but do not
      // fail validation.
      if (def.Def.Type != PdfObjectType.Default && def.Def.PdfVersion > PdfAObjectDefinitions.PdfVerDef)
        def.AddWarningForUsing(this);

      // The `as` casts give null when the actual atom has a different type. Each typed validator
      // reports that null as a type error. Atom types not listed here simply return false without
      // a message.
      switch (def.Def.AtomType)
      {
        case PdfAtomType.Null:
          return ValidateNullObject(def.ToDef<NullDef>(), clause, atom as NullAtom, vobj, vobjContainer);
        case PdfAtomType.Boolean:
          return ValidateBooleanObject(def.ToDef<BoolDef>(), clause, atom as BoolAtom, vobj, vobjContainer);
        case PdfAtomType.Number:
          return ValidateNumberObject(def.ToDef<NumberDef>(), clause, atom as NumAtom, false, 0, vobj, vobjContainer);
        case PdfAtomType.String:
          return ValidateStringObject(def.ToDef<StringDef>(), clause, atom as StringAtom, vobj, vobjContainer);
        case PdfAtomType.Name:
          return ValidateNameObject(def.ToDef<NameDef>(), clause, atom as NameAtom, null, vobj, vobjContainer);
        case PdfAtomType.Array:
          return ValidateArrayObject(def.ToDef<ArrayDef>(), clause, atom as ArrayAtom, vobj, vobjContainer);
        case PdfAtomType.Dictionary:
          return ValidateDictObject(def.ToDef<DictDef>(), clause, atom as DictAtom, vobj, vobjContainer);
      }
      return false;
    }

    /// <summary>
    /// A null atom here means the actual value was not a PDF null, so only a type error is
    /// possible.
    /// </summary>
    private bool ValidateNullObject(FormatObjectDef<NullDef> def, PdfAClause clause, NullAtom atom,
      ValidationObject vobj, ValidationObject vobjContainer)
    {
      if (atom == null)
      {
        def.AddTypeError(this, clause);
        return false;
      }
      return true;
    }

    private bool ValidateBooleanObject(FormatObjectDef<BoolDef> def, PdfAClause clause, BoolAtom atom,
      ValidationObject vobj, ValidationObject vobjContainer)
    {
      if (atom == null)
      {
        def.AddTypeError(this, clause);
        return false;
      }

      // Truth is optional. When it is set, the boolean must equal it exactly, for example a
      // definition requiring true rejects false.
      if (def.Def.Truth != null && atom.Truth != def.Def.Truth.Value)
      {
        def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, def.Def.Truth.Value ? "true" : "false"));
        return false;
      }

      return true;
    }

    /// <summary>
    /// When hasV is true, v supplies the value directly and atom may be null. The array validator
    /// uses this to check an element count. Otherwise v is read from atom.Real the first time any
    /// check needs it.
    /// </summary>
    private bool ValidateNumberObject(FormatObjectDef<NumberDef> def, PdfAClause clause, NumAtom atom,
      bool hasV, double v, ValidationObject vobj, ValidationObject vobjContainer)
    {
      if (atom == null && !hasV)
      {
        def.AddTypeError(this, clause);
        return false;
      }

      bool result = true;

      string message;
      NumberDef defNum = def.Def;
      if ((defNum.NumberFlags & NumberFlags.IsInteger) != 0)
      {
        if (!hasV)
        {
          hasV = true;
          v = atom.Real;
        }
        // The comparison is written negated so that NaN, which fails every comparison, is also
        // reported as an overflow. Under PDF/A Part 1 it is an error under clause 1_12; otherwise
        // it is only a warning.
        if (!(v <= int.MaxValue))
        {
          message = StringFormat(_formatPredicateAsInteger, v, "overflows");
          if (IsPdfAPart1)
            def.AddErrorFormat(this, PdfAClause.Part1_1_12, message);
          else
            def.AddWarningFormat(this, message);
        }
        else if (!(v >= int.MinValue))
        {
          message = StringFormat(_formatPredicateAsInteger, v, "underflows");
          if (IsPdfAPart1)
            def.AddErrorFormat(this, PdfAClause.Part1_1_12, message);
          else
            def.AddWarningFormat(this, message);
        }
        else
        {
          int vset = (int)v;
          // Every bit in SetBits must be set, and no bit outside ClearBits may be set. For
          // example, with SetBits 4 and ClearBits 7, the value 5 passes, but 8 fails both tests.
          if ((vset & defNum.SetBits) != defNum.SetBits
            || (vset | defNum.ClearBits) != defNum.ClearBits)
          {
            def.AddErrorFormat(this, clause, StringFormat(_formatIsInvalid, v));
          }
        }
      }

      // A Factor of zero means no divisibility rule. The message names the rule: factor 1 gives
      // "integer", factor 2 gives "even integer", and offset 1 with factor 2 gives "odd integer".
      // Other combinations use the generic "multiple of N plus M" wording.
      if (defNum.Factor != 0)
      {
        if (!hasV)
        {
          hasV = true;
          v = atom.Real;
        }

        if (!defNum.SatisfiesFactor(v))
        {
          if (defNum.Offset == 0)
            message = defNum.Factor == 1 ? "integer" : defNum.Factor == 2 ? "even integer" : StringFormat("multiple of {0}", defNum.Factor);
          else
            message = defNum.Offset == 1 && defNum.Factor == 2 ? "odd integer" : StringFormat("multiple of {0} plus {1}", defNum.Factor, defNum.Offset);
          def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, message));
          result = false;
        }
      }

      // A failed lower-limit test sets isOutOfRange, which skips the upper-limit test so a value
      // is not reported twice. A NaN limit means there is no bound.
      bool isOutOfRange = false;
      if (!double.IsNaN(defNum.LowerLimit))
      {
        if (!hasV)
        {
          hasV = true;
          v = atom.Real;
        }

        bool isStrict = (defNum.NumberFlags & NumberFlags.StrictLowerLimit) != 0;
        if (isStrict ? !(v > defNum.LowerLimit) : !(v >= defNum.LowerLimit))
        {
          isOutOfRange = true;
          // With both limits, the message shows the interval, for example "in interval [0, 1]" or
          // "(0, 1]" for a strict lower limit. With only a lower limit of 0, it reads "positive"
          // when strict and "non-negative" otherwise.
          message = !double.IsNaN(defNum.UpperLimit) ? StringFormat("in interval {3}{0}, {1}{2}",
            defNum.LowerLimit, defNum.UpperLimit, (defNum.NumberFlags & NumberFlags.StrictUpperLimit) != 0 ? ")" : "]",
            isStrict ? "(" : "[") : defNum.LowerLimit != 0 ? StringFormat(isStrict ? "above {0}" : "{0} or above",
            defNum.LowerLimit) : isStrict ? "positive" : "non-negative";
          def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, message));
          result = false;
        }
      }

      if (!isOutOfRange && !double.IsNaN(defNum.UpperLimit))
      {
        if (!hasV)
        {
          hasV = true;
          v = atom.Real;
        }

        bool isStrict = (defNum.NumberFlags & NumberFlags.StrictUpperLimit) != 0;
        if (isStrict ? !(v < defNum.UpperLimit) : !(v <= defNum.UpperLimit))
        {
          // This mirrors the lower-limit message. Interval brackets follow the strict flags, and a
          // lone upper limit of 0 reads "negative" or "non-positive".
          message = !double.IsNaN(defNum.LowerLimit) ? StringFormat("in interval {3}{0}, {1}{2}",
            defNum.LowerLimit, defNum.UpperLimit, isStrict ? ")" : "]",
            (defNum.NumberFlags & NumberFlags.StrictLowerLimit) != 0 ? "(" : "[")
            : defNum.UpperLimit != 0 ? StringFormat(isStrict ? "below {0}" : "{0} or below", defNum.UpperLimit)
            : isStrict ? "negative" : "non-positive";
          def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, message));
          result = false;
        }
      }

      if (defNum.EnumValues != null)
      {
        // try enum value
        if (!hasV)
        {
          hasV = true;
          v = atom.Real;
        }
        NumberDef.EnumDef enumDef;
        if (!defNum.EnumValues.TryGetValue(v, out enumDef))
        {
          // The allowed keys are listed in readable English. Two keys give "a or b", and three
          // give "a, b, or c".
          IList<double> values = defNum.EnumValues.Keys;
          StringBuilder sb = new StringBuilder();
          for (int i = 0; i < values.Count; i++)
          {
            if (i > 0)
              sb.Append(i < values.Count - 1 ? ", " : i < 2 ? " or "
              : ", or ");
            sb.Append(values[i].ToString(PdfValidator.NumberFormat));
          }
          def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, sb.ToString()));
          result = false;
        }
        else
        {
          // A known value can still be newer than its definition, which only warns. A value marked
          // Disallowed is an error but is still counted as recognised.
          if (enumDef.PdfVersion > defNum.PdfVersion)
            def.AddWarningForUsing(this, enumDef.PdfVersion, v.ToString(PdfValidator.NumberFormat));
          if ((enumDef.Flags & ItemFlags.Disallowed) != 0)
            def.AddErrorFormat(this, clause, StringFormat(_formatUses, v));
        }
      }

      return result;
    }

    private bool ValidateStringObject(FormatObjectDef<StringDef> def, PdfAClause clause, StringAtom atom,
      ValidationObject vobj, ValidationObject vobjContainer)
    {
      if (atom == null)
      {
        def.AddTypeError(this, clause);
        return false;
      }

      if (def.Def.Pattern != null)
      {
        string v = atom.Text;
        // Regex.IsMatch accepts a match anywhere in the text unless the pattern itself is
        // anchored. The match ignores the current culture.
        if (!System.Text.RegularExpressions.Regex.IsMatch(v, def.Def.Pattern, System.Text.RegularExpressions.RegexOptions.CultureInvariant))
        {
          def.AddErrorFormat(this, clause, StringFormat(_formatIsInvalid, v));
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Like the number validator, a name can be checked from the text v alone with a null atom. The
    /// text is read from the atom only when a check needs it.
    /// </summary>
    private bool ValidateNameObject(FormatObjectDef<NameDef> def, PdfAClause clause, NameAtom atom, string v,
      ValidationObject vobj, ValidationObject vobjContainer)
    {
      if (atom == null && v == null)
      {
        def.AddTypeError(this, clause);
        return false;
      }

      NameDef defName = def.Def;
      if (defName.TextSignals != null)
      {
        // determine if a text signal has asserted
        if (v == null)
          v = atom.Text;
        for (int i = 0; i < defName.TextSignals.Length; i++)
        {
          TextSignal sig = defName.TextSignals[i];
          // Every text signal whose text equals the name is raised, so several signals can fire
          // for one value. They attach to vobj, or to the container when this is a direct value.
          if (v == sig.Text)
            Signal(def.Context, vobj ?? vobjContainer, sig);
        }
      }

      ItemFlags flags = ItemFlags.None;
      if (defName.Constraints != null)
      {
        for (int i = 0; i < defName.Constraints.Length; i++)
        {
          SignalConstraint sg;
          // The constraint flags build up across iterations. A result of Ignore accepts the name
          // at once and skips the pattern and enum checks.
          ConstraintResult cr = ConstraintWithSignal(def.Context, defName.Constraints[i], ref flags, out sg);
          if ((cr & PdfAValidator.ConstraintResult.MainMask) == PdfAValidator.ConstraintResult.Ignore)
            return true;
          if ((flags & ItemFlags.Disallowed) != 0)
          {
            PdfAConstraint pc = sg as PdfAConstraint;
            // Only the first disallowing constraint is reported. It uses that constraint's own
            // clause when it is a PdfAConstraint, otherwise the caller's clause.
            def.AddErrorFormat(this, pc == null ? clause : pc.Clause, " is not allowed.");
            break;
          }
        }
      }

      bool result = true;
      if (defName.Pattern != null)
      {
        if (v == null)
          v = atom.Text;
        if (!System.Text.RegularExpressions.Regex.IsMatch(v, defName.Pattern, System.Text.RegularExpressions.RegexOptions.CultureInvariant))
        {
          def.AddErrorFormat(this, clause, StringFormat(_formatIsInvalid, v));
          result = false;
        }
      }

      if (defName.EnumValues != null)
      {
        // determine if we have something in the enum list
        if (v == null)
          v = atom.Text;
        NameDef.EnumDef enumDef;
        // Unknown names list every allowed key, using the same comma and "or" joining as the
        // number enum.
        if (!defName.EnumValues.TryGetValue(v, out enumDef))
        {
          IList<string> values = defName.EnumValues.Keys;
          StringBuilder sb = new StringBuilder();
          for (int i = 0; i < values.Count; i++)
          {
            if (i > 0)
              sb.Append(i < values.Count - 1 ? ", " : i < 2 ? " or "
              : ", or ");
            sb.Append(values[i]);
          }
          def.AddErrorFormat(this, clause, StringFormat(_formatIsNot, sb.ToString()));
          result = false;
        }
        else
        {
          if (enumDef.PdfVersion > defName.PdfVersion)
            def.AddWarningForUsing(this, enumDef.PdfVersion, v);
          if (enumDef.Constraints != null)
          {
            for (int i = 0; i < enumDef.Constraints.Length; i++)
            {
              SignalConstraint sg;
              // The constraints attached to a matched enum value add to the same flags as the
              // definition-level constraints. So a name already disallowed above is reported again
              // here as " uses <name>.".
              ConstraintWithSignal(def.Context, enumDef.Constraints[i], ref flags, out sg);
              if ((flags & ItemFlags.Disallowed) != 0)
              {
                PdfAConstraint pc = sg as PdfAConstraint;
                def.AddErrorFormat(this, pc == null ? clause : pc.Clause, StringFormat(_formatUses, v));
                break;
              }
            }
          }
        }
      }

      return result;
    }

    private bool ValidateArrayObject(FormatObjectDef<ArrayDef> def, PdfAClause clause, ArrayAtom arr,
      ValidationObject vobj, ValidationObject vobjContainer)
    {
      if (arr == null)
      {
        def.AddTypeError(this, clause);
        return false;
      }

      ArrayDef defArr = def.Def;
      ItemDef countDef = defArr.CountDef;
      NumberDef defCount = (NumberDef)countDef.ObjectDef;
      ValidationContext context = def.Context.GetChild(defCount, countDef.Flags, arr, false);
      int count = arr.Count;
      // The element count is checked as a number with no atom, in a child context labelled
      // "element count". Its result becomes the array's starting result.
      bool result = ValidateNumberObject(new FormatObjectDef<NumberDef>(defCount, def.Object, context,
        def.EntryFormat, "element count"), clause, null, true, count, null, vobj ?? vobjContainer);
      context.Complete();

      // An empty array has no items to check, so only the count result counts.
      if (count <= 0)
        return result;

      // don't bother parsing items that will error about count
      double countUpper = defCount.CalculatedUpperLimit;
      if (count > countUpper)
      {
        // For example, a calculated upper limit of 4.5 with 7 elements caps the item loop at 4.
        count = (int)Math.Floor(countUpper);
        if (count <= 0)
          return result;
      }

      ItemDef[] itemDefs = defArr.ItemDefs;
      if (itemDefs == null)
        return result;

      int modFirst = 0;
      int modBias = 0;
      // Factor from the count definition decides how item definitions repeat. Factor 0 or -1 means
      // no grouping: item i uses definition i, and extra items reuse the last definition.
      int factor = (int)defCount.Factor;
      if (factor != 1)
      {
        if (factor == 0 || factor == -1)
        {
          factor = 1;
        }
        else
        {
          if (factor < 0)
            factor = -factor;
          modFirst = Math.Abs((int)defCount.Offset) % factor;
          if (modFirst != 0)
            modBias = factor - modFirst;
          // This positions modFirst so that the cycle index points at the final group of
          // definitions. For example, with factor 2, offset 0 and two item definitions, modFirst
          // is 0, and items alternate between definitions 0, 1, 0, 1.
          modFirst += (((itemDefs.Length - 1) + (factor - modFirst)) / factor - 1) * factor;
        }
      }

      // Content streams are only gathered for a Contents array whose parent context has tree
      // scope. Otherwise no list is made.
      List<ValidationObject> contentObjs = defArr.Type != PdfObjectType.Contents || !def.Context.ParentHasTreeScope ? null : new List<ValidationObject>();
      FormatObjectDef<ObjectDef> fdArr = def.ToDef();
      for (int i = 0; i < count; i++)
      {
        int defIndex;
        if (factor == 1)
        {
          defIndex = Math.Min(itemDefs.Length - 1, i);
        }
        else
        {
          defIndex = modFirst + (i + modBias) % factor;
          // An index outside the definition table falls back to the last definition, so the loop
          // always has a definition to use.
          if (defIndex >= itemDefs.Length || defIndex < 0)
            defIndex = itemDefs.Length - 1;
        }

        ValidationObject cvobj = null;
        ItemFlags flags;
        // Each element is checked with an "[i]" path suffix and a DirectParent pointing back at
        // this array slot. cvobj receives the element's validation object when there is one.
        if (!ValidateItem(false, new FormatItemDef(ref fdArr, StringFormat(_formatIndex, i)), itemDefs[defIndex],
          arr[i], vobj, vobjContainer, ref cvobj, fdArr.Context, new DirectParent(arr, i), out flags))
        {
          // An item flagged AbortIfInvalid stops the whole array at its first failure. Other
          // failures only clear the result and the loop goes on.
          if ((flags & ItemFlags.AbortIfInvalid) != 0)
            return false;
          result = false;
        }
        if (contentObjs != null && cvobj != null)
          contentObjs.Add(cvobj);
      }

      if (contentObjs != null && contentObjs.Count > 0)
      {
        IndirectObject[] contentStreamObjArray = new IndirectObject[contentObjs.Count];
        for (int i = 0; i < contentStreamObjArray.Length; i++)
          contentStreamObjArray[i] = contentObjs[i].Object;
        // The gathered streams are stored with the page resources in force, so the content streams
        // can be checked against them later.
        ContentsData contentsData = new ContentsData(def.Object, contentStreamObjArray, contentObjs.ToArray(),
          fdArr.Context.PageResourcesObject, def.Context.PageResourcesPath, fdArr.Context.PageResources as DictAtom);
        // The same Contents set can be reached more than once. The ValidationComparer lookup adds
        // it only when no equal entry is already recorded.
        if (_contentsDataList.FindIndex(new ContentsData.ValidationComparer(ref contentsData).EqualTo) < 0)
          _contentsDataList.Add(contentsData);
      }

      return result;
    }
    #endregion
  }
}
