/*
 * Registers Form XObject content streams and metadata streams for later checks, settles the file's
 * effective PDF version and checks the trailer-dictionary rules of PDF/A-1. It also formats
 * version-related warnings and type errors, and defines nested helpers. The version fields
 * _majorVer, _minorVer and _adbeExtLevel are shared state: ValidateReported raises them to the
 * catalog's version, and WarnForNotSupporting compares feature versions against them. The nested
 * classes hold state for constraints whose completion waits on forward references, adapt the
 * validator to IResolver, and cache delegates bound to one validator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.ManagedResource;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
    internal partial class PdfAValidator : PdfValidator
    {
        #region Major members
        /// <summary>
        /// Keeps one entry per distinct stream, using StreamEqualTo. For a stream already listed,
        /// only a stronger color-processing level is applied. Outside PDF/A Part 1, useColor is
        /// forced to None, so duplicates are left unchanged.
        /// </summary>
        internal void AddDoFormXObject(ValidationObject vobj,
            int fallbackResourcesId, string fallbackResourcesPath, DictAtom fallbackResources,
            PdfColorProcessing useColor)
        {
            if (!IsPdfAPart1)
            {
                useColor = PdfColorProcessing.None;
            }
            ContentStreamData data = new ContentStreamData(
                (DictDef)PdfAObjectDefinitions.GetDef(PdfObjectType.FormXObject),
                vobj, fallbackResourcesId, fallbackResourcesPath, fallbackResources, useColor);
            int index = _contentStreamDataList.FindIndex(
                new ContentStreamData.ValidationComparer(ref data).StreamEqualTo);
            if (index < 0)
            {
                _contentStreamDataList.Add(data);
            }
            else if (useColor != PdfColorProcessing.None)
            {
                data = _contentStreamDataList[index];
                // Relies on the ordering of PdfColorProcessing values: the larger value is kept.
                if (data.UseColor < useColor)
                {
                    data.UseColor = useColor;
                    _contentStreamDataList[index] = data;
                }
            }
        }

        /// <summary>
        /// Maps the metadata stream's object ID to whether it was found at document level; a later
        /// call for the same stream overwrites the flag. A null parent or non-stream metadata is
        /// ignored.
        /// </summary>
        private void AddMetadata(DictAtom parentDict, bool isDocLevel)
        {
            if (parentDict == null)
            {
                return;
            }
            Atom nameErrorContext;
            bool isConstRef = false;
            ValidationObject metadataVobj = ResolveObj(parentDict["Metadata"], null,
                out nameErrorContext, ref isConstRef);
            if ((metadataVobj != null) && (metadataVobj.Object as StreamObject != null))
            {
                _metadataList[metadataVobj.Object.ID] = isDocLevel;
            }
        }

        private void ValidateReported(IndirectObject catalog)
        {
            // The catalog version is encoded as major*10+minor; for example, 17 with a header of
            // 1.4 sets the version to 1.7.
            int lowerBound = catalog.Version;
            if (_majorVer * 10 + _minorVer < lowerBound)
            {
                // Not PdfVer but int
                _majorVer = lowerBound / 10;
                _minorVer = lowerBound % 10;
            }
            // extLevel holds the base minor version and the extension level. For example, {7, 3}
            // on a 1.7 file sets minor 7 and level 3; it is applied only when the major version is
            // below 1, or is 1 with extLevel[0] >= minor.
            int[] extLevel = catalog.AdbeExtLevel;
            if ((extLevel != null) &&
                ((_majorVer < 1) || ((_majorVer == 1) && (extLevel[0] >= _minorVer))))
            {
                _minorVer = extLevel[0];
                _adbeExtLevel = extLevel[1];
            }
            // Trailer/XRefStream's numbers are not known at the file opening time.
            // In addition, there is no place to check the file trailer dictionary's owner and doc catalog.
            // Thus, these constraint validation logic have to put here.
            if ((_trailerDictCount > 2) || (_xrefStreamCount > 2))
            {
                // PDF Reference 1.4:3.4.7 Linearized PDF.
                _linearized = false;
            }
            Atom lastDictId, possibleId;
            bool possibleEncrypt;
            // Versions 1.0–1.4 consult only trailer dictionaries. Later versions prefer the
            // cross-reference stream's entry and fall back to the trailer. A linearized file uses
            // the first dictionary, and any other file uses the last.
            if ((_majorVer == 1) && (_minorVer >= 0) && (_minorVer <= 4))
            {
                possibleId = _lastTrailerId;
                if (_linearized)
                {
                    lastDictId = _firstTrailerId;
                    possibleEncrypt = _firstTrailerHasEncrypt;
                }
                else
                {
                    lastDictId = possibleId;
                    possibleEncrypt = _lastTrailerHasEncrypt;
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
                possibleId = _lastXRefStreamId ?? _lastTrailerId;
                if (_linearized)
                {
                    lastDictId = _firstXRefStreamId ?? _firstTrailerId;
                    possibleEncrypt = _firstXRefStreamHasEncrypt || _firstTrailerHasEncrypt;
                }
                else
                {
                    lastDictId = possibleId;
                    possibleEncrypt = _lastXRefStreamHasEncrypt || _lastTrailerHasEncrypt;
                }
            }
            // Part1,Table 4
            if (IsPdfAPart1)
            {
                // The ID entry is resolved first; a null result is reported as a missing ID.
                lastDictId = SanitizeNull(Resolve(lastDictId, null));
                if (lastDictId == null)
                {
                    // 1 : "ID" (must be present)
                    AddError(PdfAClause.Part1_1_3,
                        "The file trailer dictionary does not contain ID.");
                }
                if (possibleEncrypt)
                {
                    // 1 : "Encrypt" (must not be present)
                    AddError(PdfAClause.Part1_1_3,
                        "The file trailer dictionary contains Encrypt.");
                }
                // In a linearized file the first-page and last trailer IDs must match, either as
                // the same native atom or by value.
                if (_linearized && (lastDictId != null))
                {
                    possibleId = SanitizeNull(Resolve(possibleId, null));
                    if (possibleId == null)
                    {
                        AddError(PdfAClause.Part1_1_3,
                            "The last trailer dictionary in the linearized PDF document does not contain ID.");
                    }
                    else
                    {
                        if (!(Atom.NativeSame(lastDictId, possibleId) || lastDictId.Equals(possibleId)))
                        {
                            AddError(PdfAClause.Part1_1_3,
                                "The values of the ID's in the first page trailer and the last trailer dictionaries in the linearized PDF document are different.");
                        }
                    }
                }
            }
        }
        #endregion

        #region Library members
        /// <summary>
        /// notSupport is true when the file version, at major version 1 or below, is older than the
        /// feature's, or has the same minor version with a lower extension level. For example, a
        /// 1.4 file using a 1.5 feature gives true. A warning is due when notSupport is true, for
        /// any PDF/A-1 file, or when the feature is newer than PdfVerMax.
        /// </summary>
        internal bool WarnForNotSupporting(PdfVer pdfVer, out bool notSupport)
        {
            notSupport = ((_majorVer <= 1) && (_minorVer >= 0) && ((pdfVer.MinorVersion > _minorVer) ||
                ((pdfVer.MinorVersion == _minorVer) && (pdfVer.AdbeExtLevel > 0) && (pdfVer.AdbeExtLevel > _adbeExtLevel))));

            return (notSupport || IsPdfAPart1 || (pdfVer > PdfAObjectDefinitions.PdfVerMax));
        }

        /// <summary>
        /// Picks one of four formats, depending on whether an extension level exists and whether
        /// the version is unsupported; being chooses "is" over "uses" in the message.
        /// </summary>
        internal void AddWarningForUsing(PdfVer pdfVer,
            string format, int arg0, string arg1, string arg10, bool being)
        {
            bool notSupport;
            if (!WarnForNotSupporting(pdfVer, out notSupport))
            {
                return;
            }
            string formatMessage = (pdfVer.AdbeExtLevel <= 0) ?
                StringFormat(notSupport ? _formatUsesVersionBelow : _formatUsesVersionValue,
                                (being ? "is" : "uses"), arg10, pdfVer.MinorVersion) :
                StringFormat(notSupport ? _formatUsesVersionExtLevelBelow : _formatUsesVersionExtLevelValue,
                                (being ? "is" : "uses"), arg10, pdfVer.MinorVersion, pdfVer.AdbeExtLevel);
            AddWarningFormat(format, arg0, arg1, formatMessage);
        }

        /// <summary>
        /// Falls back to _formatObj when no format is given; the object ID is the first format
        /// argument.
        /// </summary>
        internal void AddTypeError(ObjectDef def, string format, string formatArg,
            PdfAClause clause, IndirectObject obj)
        {
            AddErrorFormat(clause, format ?? _formatObj, obj.ID, formatArg,
                StringFormat(_formatIsNot, def.TypeName));
        }

        internal void AddWarningForContaining(PdfVer pdfVer,
            string format, int arg0, string arg1, string arg10)
        {
            bool notSupport;
            if (!WarnForNotSupporting(pdfVer, out notSupport))
            {
                return;
            }
            string formatMessage = (pdfVer.AdbeExtLevel <= 0) ?
                StringFormat(notSupport ? _formatContainsVersionBelow : _formatContainsVersionEntry,
                                arg10, pdfVer.MinorVersion) :
                StringFormat(notSupport ? _formatContainsVersionExtLevelBelow : _formatContainsVersionExtLevelEntry,
                                arg10, pdfVer.MinorVersion, pdfVer.AdbeExtLevel);
            AddWarningFormat(format, arg0, arg1, formatMessage);
        }

        internal static string GetFormat(string typeName)
        {
            return StringFormat(_formatGeneric, typeName);
        }

        /// <summary>
        /// Passes "{0}" and "{2}" back in as arguments so the result is still a format string. With
        /// formatArg, the entry name gets that prefix ("X's {1}"); without it, the pattern "{0}'s
        /// {1}" is used.
        /// </summary>
        internal static string GetEntryFormat(string format, string formatArg)
        {
            if (formatArg != null)
            {
                return StringFormat(format, "{0}", formatArg + "'s {1}", "{2}");
            }
            return StringFormat(format, "{0}'s {1}", "", "{2}");
        }

        /// <summary>
        /// Outputs the type's generic format and returns the matching entry format.
        /// </summary>
        internal static string GetEntryFormat(out string outFormat, string typeName)
        {
            outFormat = GetFormat(typeName);
            return StringFormat(_formatEntry, typeName);
        }

        /// <summary>
        /// When format is null, it is filled with the type's generic format; otherwise formatArg is
        /// folded into the given format.
        /// </summary>
        internal static string GetEntryFormat(ref string format, string formatArg, string typeName)
        {
            return ((format == null) ? GetEntryFormat(out format, typeName) :
                GetEntryFormat(format, formatArg));
        }
        #endregion

        private static void CheckLicense()
        {
            // PDF/A validation requires a Professional license; otherwise a PDFException is
            // thrown.
            if (!NSettings.LicenseIsPro())
            {
                throw PDFException.Create("You need a Professional license for PDF/A validation. You can purchase a Professional license from the WebAlvetor web site.");
            }
        }

        #region Private or Protected Members

        /// <summary>
        /// The low three bits (MainMask) hold exactly one of OK to Ignore; Include and UniqueObject
        /// are flags above them. For example, ForwardReferenceError|Include = 11, and 11 &amp; 7 =
        /// 3.
        /// </summary>
        private enum ConstraintResult
        {
            OK = 0,
            Error = 1,
            ForwardReferenceOK = 2,
            ForwardReferenceError = 3,
            Ignore = 4,
            MainMask = 7,
            Include = 8,
            UniqueObject = 16,
        }

        /// <summary>
        /// Holds the state needed to finish a null-valued constraint once its forward references
        /// are known; Complete skips validation when ConstraintComplete yields Ignore.
        /// </summary>
        private sealed class ForwardSignalReferenceNullComplete
        {
            private PdfAValidator _validator;
            private FormatItemDef _def;
            private ItemDef _itemDef;
            private ItemFlags _flags;
            private List<SignalConstraint> _constraintList;

            public ForwardSignalReferenceNullComplete(PdfAValidator validator,
                ref FormatItemDef def, ItemDef itemDef, ItemFlags flags,
                List<SignalConstraint> constraintList)
            {
                _validator = validator;
                _def = def;
                _itemDef = itemDef;
                _flags = flags;
                _constraintList = constraintList;
            }

            public void Complete()
            {
                ConstraintResult result = _validator.ConstraintComplete(ref _def, _itemDef, ref _flags, ref _constraintList);
                if ((result & ConstraintResult.MainMask) != ConstraintResult.Ignore)
                {
                    _validator.ValidateCompleteNull(ref _def, _itemDef, _flags, _constraintList);
                }
            }
        }

        /// <summary>
        /// Like the null variant, but for a real atom: the result recorded at creation is OR-ed
        /// with the result of ConstraintComplete before ValidateComplete runs.
        /// </summary>
        private sealed class ForwardSignalReferenceComplete
        {
            private PdfAValidator _validator;
            private FormatItemDef _def;
            private ItemDef _itemDef;
            private Atom _atom; // Atom which will be validated.
            private Atom _resolvedAtom; // Canonicalized _atom
            private ValidationObject _vobj;
            private ItemFlags _flags;
            private ConstraintResult _result;
            private List<SignalConstraint> _constraintList;

            public ForwardSignalReferenceComplete(PdfAValidator validator,
                ref FormatItemDef def, ItemDef itemDef, Atom atom, Atom resolvedAtom, ValidationObject vobj,
                ItemFlags flags, ConstraintResult result, List<SignalConstraint> constraintList)
            {
                _validator = validator;
                _def = def;
                _itemDef = itemDef;
                _atom = atom;
                _resolvedAtom = resolvedAtom;
                _vobj = vobj;
                _flags = flags;
                _result = result;
                _constraintList = constraintList;
            }

            public void Complete()
            {
                ConstraintResult result = _validator.ConstraintComplete(ref _def, _itemDef, ref _flags, ref _constraintList);
                if ((result & ConstraintResult.MainMask) != ConstraintResult.Ignore)
                {
                    _validator.ValidateComplete(ref _def, _flags, _result | result,
                        _constraintList, _atom, _resolvedAtom, _vobj);
                }
            }
        }

        /// <summary>
        /// Adapts the validator to IResolver. Inherited lookups return null when there is no tree
        /// scope, and the extra outputs of GetInherited are dropped.
        /// </summary>
        private sealed class Resolver : IResolver
        {
            private PdfAValidator _validator;
            private TreeScope _treeScope;
            
            public Resolver(PdfAValidator validator, TreeScope treeScope)
            {
                _validator = validator;
                _treeScope = treeScope;
            }
            
            public ObjectDef GetDef(PdfObjectType type)
            {
                return PdfAObjectDefinitions.GetDef(type);
            }
            
            public Atom Resolve(Atom atom)
            {
                return _validator.Resolve(atom, null);
            }

            public Atom GetInherited(string s)
            {
                if (_treeScope != null)
                {
                    IndirectObject obj;
                    string entry;
                    ValidationObject vobj;
                    return _treeScope.GetInherited(s, out obj, out entry, out vobj);
                }
                return null;
            }
        }

        /// <summary>
        /// Holds delegates bound to the validator given to its constructor, a shared list of item
        /// definitions, and an empty resources dictionary that is created on first access.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        protected struct Cache
        {
            public readonly ManagedResourceManager.InvokeDelegate Invoke;
            public readonly ResolverBase.ResolveObjDelegate ResolveObj;
            public readonly List<ItemDef> DefList;
            private Atom _emptyResources;
            
            public Cache(PdfAValidator validator)
            {
                Invoke = validator.Invoke;
                ResolveObj = validator.ResolveObjInternal;
                DefList = new List<ItemDef>();
                _emptyResources = null;
            }

            public Atom EmptyResources
            {
                get
                {
                    if (_emptyResources == null)
                    {
                        _emptyResources = new DictAtom();
                    }
                    return _emptyResources;
                }
            }
        }
        #endregion
    }
}
