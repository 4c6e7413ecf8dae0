/*
 * Custom PDF/A checks for Type3 fonts, Type0 fonts and embedded CMaps, plus the generic path that
 * validates one dictionary entry or array element against its item definition. ValidateItem
 * resolves the value and raises signals for the matching item definitions. It then evaluates their
 * constraints and either finishes at once through ValidateComplete or ValidateCompleteNull, or,
 * when a constraint depends on a forward signal reference, defers that step to the DefScope's
 * Completed event. An indirect value is queued with a child context, while a direct value is
 * validated inline with ValidateObject. Validator state shared across calls includes
 * _type3FontInfoList, _uniqueIndirectObjList and the reused _cache.DefList.
 */
using System;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;
using WebAlvetor.ABCpdf11.Internal.XmpMeta;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Internal;


namespace WebAlvetor.ABCpdf11.Internal.PdfA {
  using IR = WebAlvetor.ABCpdf11.Internal.PdfValidation.IResolver;

  partial class PdfAValidator : PdfValidator
  {
    #region CustomValidateType3Font

    /// <summary>
    /// For PDF/A-1, FirstChar and LastChar must lie in 0..255 and Widths must cover the range
    /// between them. Each glyph that the page's font decoder names in that range needs a CharProcs
    /// entry, and its width and procedure object ID go into a Type3FontInfo added to
    /// _type3FontInfoList. PDF/A-1a also needs ToUnicode or an encoding accepted by
    /// CustomValidateEncoding. Only that last failure adds an error here; the other failures just
    /// make the method return false.
    /// </summary>
    bool CustomValidateType3Font(ref FormatObjectDef<DictDef> def, DictAtom dict, ValidationObject vobj)
    {
      #region PdfA-1

      if (!IsPdfAPart1)
        return true;

      bool result = true;

      ArrayAtom wa = Resolve(dict["Widths"], null) as ArrayAtom;
      // A missing or non-array Widths gives a count of 0, which skips every PDF/A-1 range and
      // glyph check below.
      int count = wa == null ? 0 : wa.Count;

      if (count > 0)
      {
        int firstChar = 0, lastChar = 0;
        NumAtom a = Resolve(dict["FirstChar"], null) as NumAtom;
        if (a != null)
        {
          firstChar = a.Num;
          // An out-of-range FirstChar fails the font and nulls a, so LastChar is never read and
          // count is zeroed below.
          if (firstChar < 0 || firstChar >= 256)
          {
            result = false;
            a = null;
          }
          else a = Resolve(dict["LastChar"], null) as NumAtom;
        }
        // Reached with a null a when FirstChar is missing or invalid, or when LastChar is missing
        // or not a number; glyph checking is then skipped.
        if (a == null)
          count = 0;
        else
        {
          lastChar = a.Num;
          if (lastChar < 0 || lastChar >= 256)
          {
            result = false;
            count = 0;
          }
          else if (firstChar > lastChar)
          {
            count = 0;
          }
          else if (count < lastChar - firstChar + 1)
          {
            result = false;
            count = 0;
          }
        }
        if (count > 0)
        {
          bool temp = false;
          Atom charProcsAtom;
          ValidationObject vobj0 = ResolveObj(dict["CharProcs"], vobj, out charProcsAtom, ref temp);
          DictAtom charProcs = (charProcsAtom ?? (vobj0 == null ? null : vobj0.Atom)) as DictAtom;

          // For a direct font dictionary (no vobj), the identity passed to GetGlyphNames is built
          // from the dictionary, the containing object's ID and the definition path.
          AtomOrObject obj = vobj == null ? new AtomOrObject(dict, def.Object.ID, GetPath(ref def)) : new AtomOrObject(vobj.Object);

          // The callback reads a native record in this layout: an int glyph index at offset 0,
          // then a pointer to the name at offset 4, then the name length at 4 plus the pointer
          // size (8 with 4-byte pointers, 12 with 8-byte pointers).
          const int int32Size = sizeof(int);
          int intPtrSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr));

          // GetGlyphNames returns a glyph count, which is compared with this number of codes once
          // all callbacks have run.
          int checkCount = lastChar - firstChar + 1;
          Type3FontInfo info = new Type3FontInfo(ref def);
          _type3FontInfoList.Add(info);

          // parameters points to an int flag shared across callbacks. A missing CharProcs entry
          // sets it to 1, and the next invocation that sees a nonzero flag clears it and returns
          // without recording anything.
          count = _contentStreamValidator.Page.GetGlyphNames(_contentStreamValidator.FontDecoder, obj.FullNameBytes, obj.Object, obj.Atom, (uint)firstChar, (uint)lastChar, (IntPtr data, IntPtr parameters) =>
          {
            if (SafeUtils.Marshal_ReadInt32(parameters) != 0)
            {
              SafeUtils.Marshal_WriteInt32(parameters, 0);
              return;
            }
            int index = SafeUtils.Marshal_ReadInt32(data);
            // index comes from the native record and is used directly as the position in Widths; a
            // non-numeric width skips the glyph.
            NumAtom widthAtom = Resolve(wa[index], null) as NumAtom;
            if (widthAtom == null)
              return;
            string glyphName = SafeUtils.Marshal_PtrToStringAnsi(SafeUtils.Marshal_ReadIntPtr(data, int32Size), SafeUtils.Marshal_ReadInt32(data, int32Size + intPtrSize));
            if (glyphName == null)
              return;
            bool temp2 = false;
            Atom streamAtom;
            // The glyph's procedure is resolved relative to the CharProcs object when CharProcs
            // was indirect, otherwise relative to the font's object.
            ValidationObject vobj2 = charProcs == null ? null : ResolveObj(charProcs[glyphName], vobj0 ?? vobj, out streamAtom, ref temp2);
            if (vobj2 == null)
            {
              // fail
              info.WidthsInconsistent = true;
              SafeUtils.Marshal_WriteInt32(parameters, 1);
              return;
            }
            // A later glyph with the same name overwrites the earlier entry.
            info.Glyphs[glyphName] = new Type3FontInfo.Glyph(widthAtom.Real, vobj2.Object.ID);
          });
          if (count < checkCount)
            result = false;
        }
      }

      #endregion

      #region PdfA-1a

      if (!IsPdfAPart1a)
        return result;

      // ToUnicode is required only when it is absent and CustomValidateEncoding rejects the
      // encoding.
      if (IsNull(Resolve(dict["ToUnicode"], null)) && !CustomValidateEncoding(ref def, dict))
      {
        def.AddErrorFormat(this, PdfAClause.Part1a_3_8, StringFormat(_formatRequiredMissing, "ToUnicode"));
        return false;
      }

      #endregion

      return result;
    }

    #endregion

    #region CustomValidateCmap

    /// <summary>
    /// For PDF/A-1, the WMode read from an embedded CMap stream must equal the dictionary's WMode,
    /// which defaults to 0 when absent or non-numeric. Direct or non-stream CMaps, and stream
    /// values that fail to parse, pass.
    /// </summary>
    bool CustomValidateCMap(ref FormatObjectDef<DictDef> def, DictAtom dict, ValidationObject vobj)
    {
      if (!IsPdfAPart1 || vobj == null || !(vobj.Object is StreamObject))
        return true;

      string wModeInCMapStream = vobj.Object.mIndirectObject.InvokeMethod(ObjectMethod.CMapInt32, 0, 0, null);
      // Keeps the wrapping object reachable until the native call on its indirect object has
      // returned.
      GC.KeepAlive(vobj.Object);
      // A null result means the stream defines no WMode at all.
      if (wModeInCMapStream == null)
      {
        def.AddErrorFormat(this, PdfAClause.Part1_3_3_3, " does not define WMode in the embedded CMap stream.");
        return false;
      }

      int a;
      if (!Utilities.TryParseInt32(wModeInCMapStream, out a))
        return true;

      NumAtom N = Resolve(dict["WMode"], null) as NumAtom;
      // Example: a stream WMode of 1 with no WMode in the dictionary gives b = 0 and reports the
      // mismatch.
      int b = N == null ? 0 : N.Num;

      if (a != b)
      {
        def.AddErrorFormat(this, PdfAClause.Part1_3_3_3, "'s WMode in the CMap dictionary and WMode in the embedded CMap stream are different.");
        return false;
      }
      return true;
    }

    #endregion

    #region CustomValidateType0Font

    /// <summary>
    /// Only the first descendant font is examined. PDF/A-1 checks that a subset font has a CIDSet
    /// and that the CIDFont's CIDSystemInfo agrees with the CMap given by Encoding. The embedded
    /// font file's metadata is passed to AddMetadata. PDF/A-1a additionally needs ToUnicode unless
    /// the collection is one of the four Adobe ones or the encoding is Identity-H/V.
    /// </summary>
    bool CustomValidateType0Font(ref FormatObjectDef<DictDef> def, DictAtom dict)
    {
      if (!IsPdfAPart1)
        return true;

      ArrayAtom da = Resolve(dict["DescendantFonts"], null) as ArrayAtom;
      // A missing or empty DescendantFonts, or a first element that is not a dictionary, passes
      // without further checks.
      DictAtom descendantDict = da == null || da.Count <= 0 ? null : Resolve(da[0], null) as DictAtom;
      if (descendantDict == null)
        return true;

      bool result = true;

      #region FontDescriptor

      DictAtom fontDescriptorDict = Resolve(descendantDict["FontDescriptor"], null) as DictAtom;
      if (fontDescriptorDict != null)
      {
        #region PdfA-1

        // CIDSet is required only when FontNameIsSubset accepts the FontName; non-subset fonts
        // pass.
        if (IsNull(Resolve(fontDescriptorDict["CIDSet"], null)))
        {
          NameAtom fontNameAtom = Resolve(fontDescriptorDict["FontName"], null) as NameAtom;
          if (fontNameAtom != null && ContentProcessor.FontNameIsSubset(fontNameAtom.Text))
          {
            def.AddErrorFormat(this, PdfAClause.Part1_3_5, " is a font subset without CIDSet.");
            result = false;
          }
        }

        #endregion

        #region PdfA-1a

        ValidationObject fontFileObj = null;
        bool isRef = false;
        Atom fontFileAtom = null;
        NameAtom subtypeAtom = Resolve(descendantDict["Subtype"], null) as NameAtom;
        // FontFile2 is looked up only for CIDFontType2 descendants.
        if (subtypeAtom != null && subtypeAtom.Text == "CIDFontType2")
          fontFileObj = ResolveObj(fontDescriptorDict["FontFile2"], (ValidationObject)null, out fontFileAtom, ref isRef);
        // FontFile3 is tried only when FontFile2 gave neither an object nor a non-null atom; isRef
        // is reset because ResolveObj takes it by reference.
        if (fontFileObj == null && IsNull(fontFileAtom))
        {
          isRef = false;
          fontFileObj = ResolveObj(fontDescriptorDict["FontFile3"], (ValidationObject)null, out fontFileAtom, ref isRef);
        }
        if (fontFileObj != null && fontFileObj.Object is StreamObject)
          AddMetadata(fontFileObj.Atom as DictAtom, false);

        #endregion
      }

      #endregion

      #region CIDSystemInfo

      DictAtom cidSystemInfo = Resolve(descendantDict["CIDSystemInfo"], null) as DictAtom;
      // Without CIDSystemInfo the method returns here, so such a font never reaches the PDF/A-1a
      // ToUnicode check below.
      if (cidSystemInfo == null)
        return result;

      // cidInfoCompatible starts true so that a CIDSystemInfo with neither Registry nor Ordering
      // string passes. encodingIsCompatible records an Identity-H/V Encoding name for the PDF/A-1a
      // check.
      bool cidInfoCompatible = true, encodingIsCompatible = false;
      string registry = null, ordering = null, name;

      NameAtom nameAtom = null;
      StringAtom stringAtom = Resolve(cidSystemInfo["Registry"], null) as StringAtom;
      registry = stringAtom == null ? null : stringAtom.Text;
      stringAtom = Resolve(cidSystemInfo["Ordering"], null) as StringAtom;
      ordering = stringAtom == null ? null : stringAtom.Text;

      if (registry != null || ordering != null)
      {
        cidInfoCompatible = false;

        Atom encodingAtom = Resolve(dict["Encoding"], null);
        nameAtom = encodingAtom as NameAtom;
        if (nameAtom != null)
        {
          name = nameAtom.Text;
          // Identity CMaps are accepted with any CIDSystemInfo.
          if (name == "Identity-H" || name == "Identity-V")
          {
            encodingIsCompatible = true;
            cidInfoCompatible = true;
          }
          else if (registry != null && ordering != null)
          {
            // A predefined CMap name must match the Ordering of its character collection, and the
            // Registry must be Adobe. Example: 90ms-RKSJ-H with Adobe and Japan1 passes, but with
            // GB1 it fails. Names not listed here stay incompatible.
            switch (name)
            {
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
                cidInfoCompatible = ordering == "CNS1";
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
                cidInfoCompatible = ordering == "Japan1";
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
                cidInfoCompatible = ordering == "Korea1";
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
                cidInfoCompatible = ordering == "GB1";
                break;

              default:
                break;
            }
            if (cidInfoCompatible && registry != "Adobe")
              cidInfoCompatible = false;
          }
        }
        else
        {
          // Encoding as an embedded CMap dictionary: a UseCMap naming Identity-H/V is accepted.
          // Otherwise cmapDict is replaced by that CMap's own CIDSystemInfo dictionary.
          DictAtom cmapDict = encodingAtom as DictAtom;
          if (cmapDict != null)
          {
            nameAtom = Resolve(cmapDict["UseCMap"], null) as NameAtom;
            if (nameAtom != null)
            {
              name = nameAtom.Text;
              if (name == "Identity-H" || name == "Identity-V")
                cidInfoCompatible = true;
            }
            if (!cidInfoCompatible)
              cmapDict = Resolve(cmapDict["CIDSystemInfo"], null) as DictAtom;
          }

          // Neither an embedded CMap dictionary nor a CIDSystemInfo inside it leaves nothing to
          // compare, so the pair is treated as compatible.
          if (cmapDict == null)
            cidInfoCompatible = true;

          if (!cidInfoCompatible)
          {
            stringAtom = Resolve(cmapDict["Registry"], null) as StringAtom;
            // A missing or non-string Registry or Ordering counts as null on each side, so two
            // nulls match.
            if (registry == (stringAtom == null ? null : stringAtom.Text))
            {
              stringAtom = Resolve(cmapDict["Ordering"], null) as StringAtom;
              if (ordering == (stringAtom == null ? null : stringAtom.Text))
                cidInfoCompatible = true;
            }
          }
        }

        if (!cidInfoCompatible)
        {
          def.AddErrorFormat(this, PdfAClause.Part1_3_3_1, "'s CIDFont and CMap contain incompatible CIDSystemInfo.");
          result = false;
        }
      }

      // The PDF/A-1a ToUnicode requirement is skipped when an Identity Encoding name was already
      // found.
      if (encodingIsCompatible || !IsPdfAPart1a)
        return result;

      // Adobe CNS1, Japan1, Korea1 and GB1 collections, or any ToUnicode entry, satisfy PDF/A-1a.
      if ((registry == "Adobe" && (ordering == "CNS1" || ordering == "Japan1" || ordering == "Korea1" || ordering == "GB1"))
        || (!IsNull(Resolve(dict["ToUnicode"], null))))
        return result;

      if (!encodingIsCompatible)
      {
        if (registry == null || ordering == null)
        {
          // With both strings missing the block above never ran, so Encoding is read now. With one
          // missing, nameAtom still holds what that block read from Encoding or UseCMap.
          if (registry == null && ordering == null)
            nameAtom = Resolve(dict["Encoding"], null) as NameAtom;
          if (nameAtom != null)
          {
            name = nameAtom.Text;
            if (name == "Identity-H" || name == "Identity-V")
              encodingIsCompatible = true;
          }
        }
      }

      if (!encodingIsCompatible)
      {
        def.AddErrorFormat(this, PdfAClause.Part1a_3_8, StringFormat(_formatRequiredMissing, "ToUnicode"));
        return false;
      }

      return result;

      #endregion
    }

    #endregion

    #region GetConcreteDef

    /// <summary>
    /// A concrete definition already in the cache is returned as is. Otherwise the start is the
    /// cached RefDef, else the definition for an ItemRef's type, else the item's own ObjectDef, and
    /// null when none exists. GetDef then narrows it against the resolver, object, atom and parent.
    /// </summary>
    static ObjectDef GetConcreteDef(ItemDef.CachedDef cached, ItemDef itemDef, IR resolver, IndirectObject obj, Atom atom, Atom parent)
    {
      if (cached.ConcreteDef != null)
        return cached.ConcreteDef;

      ObjectDef ddef = cached.RefDef;
      if (ddef == null)
      {
        ItemRef itemRef = itemDef as ItemRef;
        if (itemRef != null)
          ddef = PdfAObjectDefinitions.GetDef(itemRef.Type);
        else
        {
          ddef = itemDef.ObjectDef;
          if (ddef == null)
            return null;
        }
      }

      return GetDef(ddef, resolver, obj, atom, parent);
    }

    #endregion

    #region ValidateItem

    /// <summary>
    /// Returns false when any error is recorded for the item. outFlags receives the item's flags
    /// merged with those of every matched definition. vobj0 is passed by reference so the caller
    /// gets the resolved indirect object, and it is left unchanged when atom is null.
    /// </summary>
    bool ValidateItem(bool inDict, FormatItemDef def, ItemDef itemDef, Atom atom, ValidationObject vobj, ValidationObject vobjContainer
      , ref ValidationObject vobj0, ValidationContext parentContext, DirectParent directParent, out ItemFlags outFlags)
    {
      bool isRef = false;
      Atom finalAtom = null;

      // finalAtom stays null for an absent or null value, which sends control to the null branch
      // below.
      if (!IsNull(atom, inDict))
      {
        vobj0 = ResolveObj(atom, vobj ?? vobjContainer, out finalAtom, ref isRef);
        if (vobj0 != null)
          finalAtom = vobj0.Atom;
      }

      DefScope scope = def.Context.DefScope;

      bool result = true;
      outFlags = itemDef.Flags;
      List<SignalConstraint> constraintList = null;

      if (IsNull(finalAtom, inDict))
      {
        // MainMask isolates the main outcome from extra bits such as Include and UniqueObject.
        ConstraintResult cr1 = Constraint(ref def, itemDef, null, ref outFlags, ref constraintList), cr2 = cr1 & ConstraintResult.MainMask;

        if (cr2 == ConstraintResult.Ignore)
          return true;

        if (cr2 == ConstraintResult.Error || cr2 == ConstraintResult.ForwardReferenceError)
          result = false;

        // A forward-reference outcome means the constraint depends on a signal not yet known, so
        // the required-entry check runs when the scope completes. ForwardReferenceError has
        // already made the result false.
        if (cr2 == ConstraintResult.ForwardReferenceOK || cr2 == ConstraintResult.ForwardReferenceError)
          scope.Completed += new DefScope.CompleteMethod(new ForwardSignalReferenceNullComplete(this, ref def, itemDef, outFlags, constraintList).Complete);
        else if (!ValidateCompleteNull(ref def, itemDef, outFlags, constraintList))
          result = false;

        return result;
      }

      PdfVer pdfVer = itemDef.PdfVersion;
      Atom priorityAtom = scope == null ? null : scope.Atom;
      IR resolver = NewResolver(parentContext);

      ConstraintResult cr = ConstraintResult.OK;
      List<ItemDef> extraList;
      ItemDef.CachedDef cached;

      // A cleared, reused list that GetActualDef fills with the further definitions involved; it
      // is only read before the nested validation at the end of this method.
      extraList = _cache.DefList;
      extraList.Clear();

      cached = new ItemDef.CachedDef();

      ItemDef actualItemDef = itemDef.GetActualDef(resolver, vobj0 == null ? null : vobj0.Object, finalAtom, priorityAtom, extraList, ref cached);
      if (actualItemDef != null)
      {
        #region While Extra Signals

        if (extraList.Count > 0)
        {
          Signal(ref def, itemDef, finalAtom, vobj0, vobj ?? vobjContainer);
          // Signals are raised for itemDef first, then extras from the second-to-last down to the
          // first, then actualItemDef. Example: three extras give itemDef, extra[1], extra[0],
          // actual. The versions and flags of these definitions are merged only when extras exist.
          for (int i = extraList.Count - 2; i >= 0; i--)
          {
            ItemDef extraDef = extraList[i];

            if (extraDef.PdfVersion > pdfVer)
              pdfVer = extraDef.PdfVersion;
            outFlags |= extraDef.Flags;
            Signal(ref def, extraDef, finalAtom, vobj0, vobj ?? vobjContainer);
          }

          if (actualItemDef.PdfVersion > pdfVer)
            pdfVer = actualItemDef.PdfVersion;
          outFlags |= actualItemDef.Flags;
        }

        #endregion

        Signal(ref def, actualItemDef, finalAtom, vobj0, vobj ?? vobjContainer);

        // Constraints run for every extra, last to first, and then for actualItemDef.
        for (int i = extraList.Count - 1; i >= 0; i--)
        {
          ConstraintResult cr3 = Constraint(ref def, extraList[i], finalAtom, ref outFlags, ref constraintList);

          switch (cr3 & ConstraintResult.MainMask)
          {
            // Ignore from any constraint ends the item as valid, skipping completion and nested
            // validation.
            case ConstraintResult.Ignore:
              return true;

            case ConstraintResult.Error:
            case ConstraintResult.ForwardReferenceError:
              result = false;
              break;

            default:
              break;
          }

          // All bits are accumulated so that Include and UniqueObject from any definition reach
          // completion.
          cr |= cr3;
        }

        ConstraintResult cr2 = Constraint(ref def, actualItemDef, finalAtom, ref outFlags, ref constraintList);
        switch (cr2 & ConstraintResult.MainMask)
        {
          case ConstraintResult.Ignore:
            return true;

          case ConstraintResult.Error:
          case ConstraintResult.ForwardReferenceError:
            result = false;
            break;

          default:
            break;
        }

        cr |= cr2;
      }

      // The containing definition's version is compared with the highest version required by the
      // matched definitions.
      if (pdfVer > def.Def.PdfVersion)
        def.AddWarningForUsing(this, pdfVer);

      ObjectDef objDef = null;
      // For a direct value the concrete definition is computed early. If it is a dictionary that
      // must be indirect, IsRef makes ValidateComplete report the inline value.
      if (actualItemDef != null && vobj0 == null)
      {
        objDef = GetConcreteDef(cached, actualItemDef, resolver, null, finalAtom, priorityAtom);

        DictDef dictDef = objDef as DictDef;
        if (dictDef != null && dictDef.DictFlags.Has(DictFlags.Indirect))
          outFlags |= ItemFlags.IsRef;
      }

      ConstraintResult finalCr = cr & ConstraintResult.MainMask;
      // Completion is deferred when any definition produced a forward-reference outcome; otherwise
      // the disallowed, unique and reference checks run now.
      if (finalCr == ConstraintResult.ForwardReferenceOK || finalCr == ConstraintResult.ForwardReferenceError)
        scope.Completed += new DefScope.CompleteMethod(
          new ForwardSignalReferenceComplete(this, ref def, itemDef, atom, finalAtom, vobj0, outFlags, cr, constraintList).Complete);
      else if (!ValidateComplete(ref def, outFlags, cr, constraintList, atom, finalAtom, vobj0))
        result = false;

      // With no matching definition, completion has still run, and the error names the expected
      // type unless its type name is the abstract default.
      if (actualItemDef == null)
      {
        ItemRef itemRef = itemDef as ItemRef;
        objDef = itemRef == null ? itemDef.ObjectDef : PdfAObjectDefinitions.GetDef(itemRef.Type);
        def.AddErrorEntryFormat(this, PdfAClause.None, objDef == null || objDef.TypeNameIsDefaultAbstract ? _msgIsInvalid : StringFormat(_formatIsNot, objDef.TypeName));
        return false;
      }

      // A tree-parent entry must be the same native atom as the current TreeScope's Parent, and it
      // is not validated further.
      if (outFlags.Has(ItemFlags.IsTreeParent))
      {
        TreeScope ts = parentContext.TreeScope;
        if (ts != null && !Atom.NativeSame(ts.Parent, finalAtom))
        {
          def.AddErrorEntryFormat(this, PdfAClause.None, " does not identify its tree parent.");
          result = false;
        }
      }
      else
      {
        // An indirect value matched through an ItemRef gets a child context and is queued instead
        // of being validated inline.
        ItemRef item = actualItemDef as ItemRef;
        if (item != null && vobj0 != null)
        {
          vobj0.AddContext(def.Context.GetChild(cached.RefDef ?? PdfAObjectDefinitions.GetDef(item.Type), item.Flags, finalAtom, true));
          EnqueueValidation(vobj0, isRef);
        }
        else
        {
          if (objDef == null)
          {
            objDef = GetConcreteDef(cached, actualItemDef, resolver, vobj0 == null ? null : vobj0.Object, finalAtom, priorityAtom);
            if (objDef == null)
              return result;
          }

          SignalConstraint constraint = null;
          // When Include is set, the first IgnoredIfNotSignaled constraint supplies the clause
          // attached to errors from the nested validation.
          if ((cr & ConstraintResult.Include) != 0 && constraintList != null)
          {
            for (int i = 0; i < constraintList.Count; i++)
            {
              if (constraintList[i].Flags.Has(ConstraintFlags.IgnoredIfNotSignaled))
              {
                constraint = constraintList[i];
                break;
              }
            }
          }

          ValidationContext ctx = def.Context.GetChild(objDef, actualItemDef.Flags, finalAtom, item != null);
          // A direct value is reported against the containing object and entry, so its context
          // records the direct parent.
          if (vobj0 == null)
            ctx.SetDirectParent(ref directParent);

          FormatObjectDef fdef = vobj0 != null ? new FormatObjectDef(objDef, vobj0.Object, ctx) : new FormatObjectDef(objDef, def.Object, ctx, def.EntryFormat, def.Entry);

          PdfAConstraint c = constraint as PdfAConstraint;
          if (!ValidateObject(fdef, c == null ? PdfAClause.None : c.Clause, finalAtom, vobj0, vobj ?? vobjContainer))
            result = false;

          // The child context is completed only after nested validation has finished.
          ctx.Complete();
        }
      }

      return result;
    }
    #endregion

    #region ValidateCompleteNull

    /// <summary>
    /// Reports a required entry that is missing, unless the same flags also mark it disallowed. The
    /// reason is the first RequiredIfSignaled constraint, or else the first IgnoredIfNotSignaled
    /// one; its signal message is appended and its clause used. If the definition has a constant
    /// value, the message includes it.
    /// </summary>
    bool ValidateCompleteNull(ref FormatItemDef def, ItemDef itemDef, ItemFlags flags, List<SignalConstraint> constraintList)
    {
      if (flags.Has(ItemFlags.Required) && !flags.Has(ItemFlags.Disallowed))
      {
        #region Signal Lookup

        SignalConstraint constraint = null, constraint2 = null;
        Signal signal = null, signal2 = null;

        if (constraintList != null)
        {
          for (int i = 0; i < constraintList.Count; ++i)
          {
            ConstraintFlags cf = constraintList[i].Flags;
            if (cf.Has(ConstraintFlags.RequiredIfSignaled))
            {
              constraint = constraintList[i];
              signal = GetSignal(def.Context, constraint.Index);
              break;
            }
            if (constraint2 == null && cf.Has(ConstraintFlags.IgnoredIfNotSignaled))
            {
              constraint2 = constraintList[i];
              signal2 = GetSignal(def.Context, constraint2.Index);
            }
          }

          if (constraint == null)
          {
            constraint = constraint2;
            signal = signal2;
          }
        }

        #endregion

        // An item of type Unspecified with no ObjectDef has no definition, so no constant value is
        // shown.
        ObjectDef objDef = itemDef.ObjectDef ?? (itemDef.Type == ItemType.Unspecified ? null : PdfAObjectDefinitions.GetDef(itemDef.Type));
        string constantValue = objDef == null ? null : objDef.ConstantValue;

        string message = constantValue == null ? StringFormat(_formatRequiredMissing, def.Entry) : StringFormat(_formatRequiredMissingValue, def.Entry, constantValue);
        if (signal != null && signal.SignalMessage != null)
          message += " (" + signal.SignalMessage + ")";

        PdfAConstraint c = constraint as PdfAConstraint;
        def.AddErrorFormat(this, c == null ? PdfAClause.None : c.Clause, message);
        return false;
      }
      return true;
    }

    #endregion

    #region ValidateComplete

    /// <summary>
    /// Runs for a present value. When it is disallowed or a uniqueness bit is set, at most one
    /// disallowed error and one uniqueness error are reported across the constraints. The
    /// direct-or-indirect form of the written atom is then checked.
    /// </summary>
    bool ValidateComplete(ref FormatItemDef def, ItemFlags flags, ConstraintResult result, List<SignalConstraint> constraintList
      , Atom atom, Atom resolvedAtom, ValidationObject vobj)
    {
      if (flags.Has(ItemFlags.Disallowed) || (result & ConstraintResult.UniqueObject) != 0)
      {
        #region Local Stuff

        bool errorWithMissing = false, errorWithUnique = false;

        #endregion

        if (constraintList != null)
        {
          // The scan stops as soon as both kinds of error have been reported.
          for (int i = 0; i < constraintList.Count && (!errorWithMissing || !errorWithUnique); ++i)
          {
            SignalConstraint constraint = constraintList[i];
            ConstraintFlags cf = constraint.Flags;

            #region DisallowedIfSignaled

            if (!errorWithMissing && cf.Has(ConstraintFlags.DisallowedIfSignaled))
            {
              #region Identify Value

              string value = null;

              // The value is shown only for a required item with a direct non-null value: names
              // bare, strings quoted, other atoms through ToString.
              if (flags.Has(ItemFlags.Required) && !IsNull(resolvedAtom) && !(resolvedAtom is RefAtom))
              {
                NameAtom na = resolvedAtom as NameAtom;
                if (na != null)
                  value = na.Text;
                else
                {
                  StringAtom sa = resolvedAtom as StringAtom;
                  if (sa != null)
                    value = "\"" + sa.Text + "\"";
                  else
                    value = resolvedAtom.ToString();
                }
              }

              #endregion

              string message = value == null ? StringFormat(_formatContains, def.Entry) : StringFormat(_formatContainsDisallowedValue, def.Entry, value);

              Signal signal = GetSignal(def.Context, constraint.Index);
              if (signal != null && signal.SignalMessage != null)
                message += " (" + signal.SignalMessage + ")";

              PdfAConstraint c = constraint as PdfAConstraint;
              def.AddErrorFormat(this, c == null ? PdfAClause.None : c.Clause, message);

              errorWithMissing = true;
            }

            #endregion

            #region UniqueIndirectObjIfSignaled

            if (!errorWithUnique && cf.Has(ConstraintFlags.UniqueIndirectObjIfSignaled) && vobj != null)
            {
              PdfAUniqueObjConstraint uconstraint = (PdfAUniqueObjConstraint)constraint;

              int index = uconstraint.UniqueIndex;
              // Each slot holds the first object ID seen for a unique index, with zero meaning
              // unclaimed. Example: object 12 is recorded; a later 12 passes, but a 15 is reported
              // as not unique.
              if (_uniqueIndirectObjList == null)
              {
                _uniqueIndirectObjList = new int[1];
                _uniqueIndirectObjList[index] = vobj.Object.ID;
              }
              else if (_uniqueIndirectObjList[index] == 0)
                _uniqueIndirectObjList[index] = vobj.Object.ID;
              else if (_uniqueIndirectObjList[index] != vobj.Object.ID)
              {
                string message = "'s value is not unique.";

                Signal signal = GetSignal(def.Context, constraint.Index);
                if (signal != null && signal.SignalMessage != null)
                  message += " (" + signal.SignalMessage + ")";

                def.AddErrorEntryFormat(this, uconstraint.Clause, message);

                errorWithUnique = true;
              }
            }

            #endregion
          }
        }

        # region No Reason

        // A disallowed entry with no signaled reason is still reported, without a clause.
        if (flags.Has(ItemFlags.Disallowed) && !errorWithMissing)
          def.AddErrorFormat(this, PdfAClause.None, StringFormat(_formatContains, def.Entry));

        #endregion
      }

      #region Direct or Indirect

      // The checks use the atom as written, before resolution, so an indirect reference that
      // resolves to a direct-looking value still counts as a reference.
      if (flags.Has(ItemFlags.IsRef) && !(atom is RefAtom))
      {
        def.AddErrorEntryFormat(this, PdfAClause.None, _msgIsNotRef);
        return false;
      }
      if (flags.Has(ItemFlags.IsNotRef) && atom is RefAtom)
      {
        def.AddErrorEntryFormat(this, PdfAClause.None, _msgIsRef);
        return false;
      }

      #endregion

      return true;
    }

    #endregion
  }

}
