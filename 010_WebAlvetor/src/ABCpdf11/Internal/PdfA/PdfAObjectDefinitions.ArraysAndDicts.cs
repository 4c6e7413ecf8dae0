/*
 * Helper factories that build the PDF/A validation definitions for strings, arrays, dictionaries,
 * streams, name trees, number trees and keyed dictionary entries. Each overload that takes no
 * PdfVer fills in PdfVerDef, and each one forwards to a StringDef, ArrayDef or DictDef constructor
 * or NewItemDef method. The tree builders combine the array, reference and MakeItem helpers in
 * this file, so changing one of those helpers also changes the tree definitions.
 */
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Internal;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
    // Definition of PDF objects and their allowed contents

    internal static partial class PdfAObjectDefinitions
    {
        /// <summary>
        /// The pattern overloads use the default version PdfVerDef. The PdfVer overloads below pass
        /// a null pattern, so a string item gets either a custom version or a pattern from these
        /// helpers, never both.
        /// </summary>
        private static ItemDef NewOptionalStringItem(string pattern) { return StringDef.NewItemDef(PdfVerDef, ItemFlags.None, pattern); }
        private static ItemDef NewRequiredStringItem(string pattern) { return StringDef.NewItemDef(PdfVerDef, ItemFlags.Required, pattern); }
        private static ItemDef NewOptionalStringItem(PdfVer pdfVer) { return StringDef.NewItemDef(pdfVer, ItemFlags.None, null); }
        private static ItemDef NewRequiredStringItem(PdfVer pdfVer) { return StringDef.NewItemDef(pdfVer, ItemFlags.Required, null); }
        /// <summary>
        /// The caller supplies the flags directly; the version is PdfVerDef and the pattern is
        /// null.
        /// </summary>
        private static ItemDef NewStringItem(ItemFlags flags) { return StringDef.NewItemDef(PdfVerDef, flags, null); }

        /// <summary>
        /// Builds a top-level array definition whose Subdef takes a single count together with the
        /// element definitions.
        /// </summary>
        private static ArrayDef NewArrayDef(PdfObjectType type, string typeName, int count, params ItemDef[] itemDefs)
        {
            return new ArrayDef(PdfVerDef, type, typeName, new ArrayDef.Subdef(count, itemDefs));
        }
        /// <summary>
        /// Same as the single-count form, but the Subdef receives a minimum and a maximum count.
        /// </summary>
        private static ArrayDef NewArrayDef(PdfObjectType type, string typeName, int minCount, int maxCount, params ItemDef[] itemDefs)
        {
            return new ArrayDef(PdfVerDef, type, typeName, new ArrayDef.Subdef(minCount, maxCount, itemDefs));
        }
        /// <summary>
        /// A single-count array definition tagged with the caller's PDF version instead of
        /// PdfVerDef.
        /// </summary>
        private static ArrayDef NewArrayDef(PdfVer pdfVer, PdfObjectType type, string typeName, int count, params ItemDef[] itemDefs)
        {
            return new ArrayDef(pdfVer, type, typeName, new ArrayDef.Subdef(count, itemDefs));
        }
        /// <summary>
        /// Takes a Subdef the caller has already built, for array shapes that the count-based
        /// overloads cannot express.
        /// </summary>
        private static ArrayDef NewArrayDef(PdfObjectType type, string typeName, ArrayDef.Subdef subdefs)
        {
            return new ArrayDef(PdfVerDef, type, typeName, subdefs);
        }

        /// <summary>
        /// Optional array item whose Subdef is built with count -1 and one element definition. The
        /// NewArrayItem overloads below take the count from the caller instead.
        /// </summary>
        private static ItemDef NewOptionalArrayItem(ItemDef itemDefs)
        {
            return ArrayDef.NewItemDef(PdfVerDef, ItemFlags.None, new ArrayDef.Subdef(-1, itemDefs));
        }
        private static ItemDef NewOptionalArrayItem(PdfVer pdfVer, ItemDef itemDefs)
        {
            return ArrayDef.NewItemDef(pdfVer, ItemFlags.None, new ArrayDef.Subdef(-1, itemDefs));
        }
        /// <summary>
        /// Required counterpart of NewOptionalArrayItem, also built with count -1 and one element
        /// definition.
        /// </summary>
        private static ItemDef NewRequiredArrayItem(ItemDef itemDefs)
        {
            return ArrayDef.NewItemDef(PdfVerDef, ItemFlags.Required, new ArrayDef.Subdef(-1, itemDefs));
        }
        /// <summary>
        /// Lets the caller choose both the flags and a fixed count, with the version taken from
        /// PdfVerDef.
        /// </summary>
        private static ItemDef NewArrayItem(ItemFlags flags, int count, params ItemDef[] itemDefs)
        {
            return ArrayDef.NewItemDef(PdfVerDef, flags, new ArrayDef.Subdef(count, itemDefs));
        }
        private static ItemDef NewArrayItem(PdfVer pdfVer, ItemFlags flags, int count, params ItemDef[] itemDefs)
        {
            return ArrayDef.NewItemDef(pdfVer, flags, new ArrayDef.Subdef(count, itemDefs));
        }
        /// <summary>
        /// Here the count is described by an ItemDef rather than an int. The tree builders below
        /// pass NumberDef.RequiredNonNegativeEvenInteger as this count definition for their Names
        /// and Nums arrays.
        /// </summary>
        private static ItemDef NewArrayItem(ItemFlags flags, ItemDef countDef, params ItemDef[] itemDefs)
        {
            return ArrayDef.NewItemDef(PdfVerDef, flags, new ArrayDef.Subdef(countDef, itemDefs));
        }
        private static ItemDef NewArrayItem(PdfVer pdfVer, ItemFlags flags, ItemDef countDef, params ItemDef[] itemDefs)
        {
            return ArrayDef.NewItemDef(pdfVer, flags, new ArrayDef.Subdef(countDef, itemDefs));
        }

        /// <summary>
        /// The DictDef constructor arguments are, in order: version, object type, type name,
        /// DictFlags, signal array, key definition, mapped-value definition and fixed entries. This
        /// overload sets only the fixed entries and leaves the signals and the key and mapped
        /// definitions null.
        /// </summary>
        private static DictDef NewDictDef(PdfObjectType type, string typeName, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.None, null, null, null, itemDefs);
        }
        private static DictDef NewDictDef(PdfVer pdfVer, PdfObjectType type, string typeName, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(pdfVer, type, typeName, DictFlags.None, null, null, null, itemDefs);
        }
        /// <summary>
        /// Describes a dictionary through a key definition and a mapped-value definition instead of
        /// named entries. The entry array is passed as null.
        /// </summary>
        private static DictDef NewDictDef(PdfObjectType type, string typeName, ItemDef keyDef, ItemDef mappedDef)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.None, null, keyDef, mappedDef, null);
        }
        /// <summary>
        /// Combines a key and mapped-value definition with named entries, for dictionaries that
        /// have both fixed keys and open-ended ones.
        /// </summary>
        private static DictDef NewDictDef(PdfObjectType type, string typeName, ItemDef keyDef, ItemDef mappedDef, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.None, null, keyDef, mappedDef, itemDefs);
        }
        private static DictDef NewDictDef(PdfVer pdfVer, PdfObjectType type, string typeName, ItemDef keyDef, ItemDef mappedDef, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(pdfVer, type, typeName, DictFlags.None, null, keyDef, mappedDef, itemDefs);
        }
        /// <summary>
        /// Same as the basic form but passes the caller's DictFlags instead of DictFlags.None.
        /// </summary>
        private static DictDef NewDictDef(PdfObjectType type, string typeName, DictFlags dictFlags, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(PdfVerDef, type, typeName, dictFlags, null, null, null, itemDefs);
        }
        /// <summary>
        /// Wraps the single DefSignal in a one-element array, because the constructor takes an
        /// array of signals.
        /// </summary>
        private static DictDef NewDictDefWithSignal(PdfObjectType type, string typeName, DefSignal defSignal, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.None, new DefSignal[] { defSignal }, null, null, itemDefs);
        }
        /// <summary>
        /// Produces a definition flagged NotDefined, with null signals, null key and mapped
        /// definitions and null entries.
        /// </summary>
        private static DictDef NewNotDefinedDictDef(PdfObjectType type, string typeName)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.NotDefined, null, null, null, null);
        }

        /// <summary>
        /// Stream definitions are dictionary definitions with DictFlags.IsStream set.
        /// </summary>
        private static DictDef NewStreamDef(PdfObjectType type, string typeName, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.IsStream, null, null, null, itemDefs);
        }
        private static DictDef NewStreamDef(PdfVer pdfVer, PdfObjectType type, string typeName, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(pdfVer, type, typeName, DictFlags.IsStream, null, null, null, itemDefs);
        }
        /// <summary>
        /// The caller's flags are OR-ed with IsStream, so IsStream stays set whatever flags are
        /// passed in.
        /// </summary>
        private static DictDef NewStreamDef(PdfObjectType type, string typeName, DictFlags dictFlags, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.IsStream | dictFlags, null, null, null, itemDefs);
        }
        private static DictDef NewStreamDef(PdfVer pdfVer, PdfObjectType type, string typeName, DictFlags dictFlags, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(pdfVer, type, typeName, DictFlags.IsStream | dictFlags, null, null, null, itemDefs);
        }
        /// <summary>
        /// Sets IsContentStream on its own, without IsStream, unlike NewStreamDef.
        /// </summary>
        private static DictDef NewContentStreamDef(PdfObjectType type, string typeName, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.IsContentStream, null, null, null, itemDefs);
        }
        /// <summary>
        /// Combines NotDefined with IsContentStream and passes no entries.
        /// </summary>
        private static DictDef NewNotDefinedContentStreamDef(PdfObjectType type, string typeName)
        {
            return new DictDef(PdfVerDef, type, typeName, DictFlags.NotDefined | DictFlags.IsContentStream, null, null, null, null);
        }

        /// <summary>
        /// Delegates to the version overload using PdfVerDef.
        /// </summary>
        private static DictDef NewNameTreeDef(PdfObjectType type, string typeName, ItemDef itemDef)
        {
            return NewNameTreeDef(PdfVerDef, type, typeName, itemDef);
        }
        private static DictDef NewNameTreeDef(PdfVer pdfVer, PdfObjectType type, string typeName, ItemDef itemDef)
        {
            // A tree node is defined by three entries. Limits is a required two-element string
            // array. Kids is an optional array of required references back to the same type,
            // flagged IsRef and IsTreeChild. Names is an array whose length must be a non-negative
            // even integer and whose elements pair a required string key with the caller's value
            // definition. Kids registers existence signal 0, and Names carries a
            // DisallowedIfSignaled constraint on signal 0, so the two entries are linked through
            // that signal index. Limits carries the same kind of constraint on index -1.
            return NewDictDef(pdfVer, type, typeName,
                new KeyValuePair<string, ItemDef>[] {
                    MakeItem("Limits", NewArrayItem(ItemFlags.Required, 2, StringDef.RequiredString).AddSignalConstraint(-1, ConstraintFlags.DisallowedIfSignaled)),
                    MakeItem("Kids", NewOptionalArrayItem(NewItemRef(type, ItemFlags.Required | ItemFlags.IsRef | ItemFlags.IsTreeChild)).AddExistenceSignal(0)),
                    MakeItem("Names", NewArrayItem(ItemFlags.Required, NumberDef.RequiredNonNegativeEvenInteger, StringDef.RequiredString, itemDef).AddSignalConstraint(0, ConstraintFlags.DisallowedIfSignaled)),
                }
            );
        }
        /// <summary>
        /// Same layout as the name tree, but the Limits and the keys in Nums are required integers
        /// instead of strings. There is no PdfVer overload, so the version is always PdfVerDef.
        /// </summary>
        private static DictDef NewNumberTreeDef(PdfObjectType type, string typeName, ItemDef itemDef)
        {
            return NewDictDef(PdfVerDef, type, typeName,
                new KeyValuePair<string, ItemDef>[] {
                    MakeItem("Limits", NewArrayItem(ItemFlags.Required, 2, NumberDef.RequiredInteger).AddSignalConstraint(-1, ConstraintFlags.DisallowedIfSignaled)),
                    MakeItem("Kids", NewOptionalArrayItem(NewItemRef(type, ItemFlags.Required | ItemFlags.IsRef | ItemFlags.IsTreeChild)).AddExistenceSignal(0)),
                    MakeItem("Nums", NewArrayItem(ItemFlags.Required, NumberDef.RequiredNonNegativeEvenInteger, NumberDef.RequiredInteger, itemDef).AddSignalConstraint(0, ConstraintFlags.DisallowedIfSignaled)),
                }
            );
        }

        /// <summary>
        /// Inline dictionary items built from named entries. The Optional and Required variants
        /// differ only in the ItemFlags they pass.
        /// </summary>
        private static ItemDef NewOptionalDictItem(string typeName, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return DictDef.NewItemDef(PdfVerDef, typeName, ItemFlags.None, itemDefs);
        }
        private static ItemDef NewOptionalDictItem(PdfVer pdfVer, string typeName, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return DictDef.NewItemDef(pdfVer, typeName, ItemFlags.None, itemDefs);
        }
        private static ItemDef NewRequiredDictItem(string typeName, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return DictDef.NewItemDef(PdfVerDef, typeName, ItemFlags.Required, itemDefs);
        }
        /// <summary>
        /// Inline dictionary items described by a key definition and a mapped-value definition
        /// instead of named entries.
        /// </summary>
        private static ItemDef NewOptionalDictItem(string typeName, ItemDef keyDef, ItemDef mappedDef)
        {
            return DictDef.NewItemDef(PdfVerDef, typeName, ItemFlags.None, keyDef, mappedDef);
        }
        private static ItemDef NewOptionalDictItem(PdfVer pdfVer, string typeName, ItemDef keyDef, ItemDef mappedDef)
        {
            return DictDef.NewItemDef(pdfVer, typeName, ItemFlags.None, keyDef, mappedDef);
        }
        private static ItemDef NewRequiredDictItem(string typeName, ItemDef keyDef, ItemDef mappedDef)
        {
            return DictDef.NewItemDef(PdfVerDef, typeName, ItemFlags.Required, keyDef, mappedDef);
        }
        /// <summary>
        /// Lets the caller pass arbitrary flags for an inline dictionary item with named entries.
        /// </summary>
        private static ItemDef NewDictItem(string typeName, ItemFlags flags, params KeyValuePair<string, ItemDef>[] itemDefs)
        {
            return DictDef.NewItemDef(PdfVerDef, typeName, flags, itemDefs);
        }
        private static ItemDef NewDictItem(string typeName, ItemFlags flags, ItemDef keyDef, ItemDef mappedDef)
        {
            return DictDef.NewItemDef(PdfVerDef, typeName, flags, keyDef, mappedDef);
        }
        /// <summary>
        /// Pairs a dictionary key name with its definition, in the form that the params entry
        /// arrays of the DictDef builders expect.
        /// </summary>
        private static KeyValuePair<string, ItemDef> MakeItem(string s, ItemDef def)
        {
            return new KeyValuePair<string, ItemDef>(s, def);
        }
        /// <summary>
        /// Builds the same key/definition pair, with the definition produced by NewItemRef from the
        /// given object type and flags.
        /// </summary>
        private static KeyValuePair<string, ItemDef> MakeItemRef(string s, PdfObjectType type, ItemFlags flags)
        {
            return new KeyValuePair<string, ItemDef>(s, NewItemRef(type, flags));
        }
        private static KeyValuePair<string, ItemDef> MakeItemRef(string s, PdfVer pdfVer, PdfObjectType type, ItemFlags flags)
        {
            return new KeyValuePair<string, ItemDef>(s, NewItemRef(pdfVer, type, flags));
        }
        /// <summary>
        /// Entry shortcut that pairs the key with NewOptionalItemRef for the given type; an
        /// overload below also takes a PdfVer.
        /// </summary>
        private static KeyValuePair<string, ItemDef> MakeOptionalItemRef(string s, PdfObjectType type)
        {
            return new KeyValuePair<string, ItemDef>(s, NewOptionalItemRef(type));
        }
        private static KeyValuePair<string, ItemDef> MakeOptionalItemRef(string s, PdfVer pdfVer, PdfObjectType type)
        {
            return new KeyValuePair<string, ItemDef>(s, NewOptionalItemRef(pdfVer, type));
        }
    }

}
