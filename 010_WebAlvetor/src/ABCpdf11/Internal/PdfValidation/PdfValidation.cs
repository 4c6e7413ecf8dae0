/*
 * Describes PDF dictionaries whose concrete validation type is chosen at run time. AbstractDictDef
 * maps the value of one key, a name or an integer, through a sorted table to a subtype. It falls
 * back to MissingSubtype when the key is absent and to DefaultSubtype or the abstract Type
 * otherwise. Nested variants decide from context instead: decode parameters by the filter at the
 * same position in the parent, transform parameters by a key of the parent, and form fields by
 * whether the field is a widget. AbstractVariantDef resolves a set of alternative item definitions
 * and defers to the chosen one.
 */
using System;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal.PdfValidation
{
	using WebAlvetor.ABCpdf11.Atoms;
	using WebAlvetor.ABCpdf11.Objects;

	internal class AbstractDictDef : ObjectDef
	{
		/// <summary>
		/// Types a decode-parameters dictionary by the filter found at the same index as the
		/// dictionary within the parent's decode-parameters entry.
		/// </summary>
		private sealed class DecodeParmsDictDef: AbstractDictDef
		{
			public DecodeParmsDictDef(PdfObjectType type, string typeName,
				string[] filterKeys, string[] decodeParmsKeys,
				KeyValuePair<string, PdfObjectType>[] subtypes)
				: base(PdfVerDef, type, typeName, null, PdfObjectType.None, PdfObjectType.None, subtypes)
			{
				FilterKeys = filterKeys;
				DecodeParmsKeys = decodeParmsKeys;
			}

			/// <summary>
			/// True because GetConcreteType reads the parent dictionary, not only the atom.
			/// </summary>
			public override bool ReferencesParent
			{
				get
				{
					return true;
				}
			}

			public readonly string[] FilterKeys;
			public readonly string[] DecodeParmsKeys;

			/// <summary>
			/// Only the first filter key present in the parent is used, hence the break. Each
			/// decode-parameters key is then tried until one holds this atom. Example: a parent
			/// with a two-name Filter array and DecodeParms [null, this dict] yields index 1, so
			/// the second filter name picks the subtype.
			/// </summary>
			public override PdfObjectType GetConcreteType(IResolver resolver, IndirectObject obj, Atom atom, Atom parent)
			{
				DictAtom dpd = parent as DictAtom;
				if (dpd != null) {
					if (atom is DictAtom) {
						for (int i = 0 ; i < FilterKeys.Length ; i++) {
							Atom filter = resolver.Resolve(dpd[FilterKeys[i]]);
							if (!PdfValidator.IsNull(filter)) {
								for (int j = 0 ; j < DecodeParmsKeys.Length ; j++) {
									Atom decodeParms = resolver.Resolve(dpd[DecodeParmsKeys[j]]);
									PdfObjectType itype;
									if (!PdfValidator.IsNull(decodeParms) && GetConcreteType(resolver, atom, filter, decodeParms, out itype)) {
										return itype;
									}
								}
								break;
							}
						}
					}
				}
				return Type;
			}

			/// <summary>
			/// parms is either the atom itself, which means index 0, or an array whose element at i
			/// is the atom. Matching uses Atom.NativeSame, so an equal but distinct dictionary does
			/// not match.
			/// </summary>
			private bool GetConcreteType(IResolver resolver, Atom atom, Atom filter, Atom parms, out PdfObjectType outType)
			{
				if (Atom.NativeSame(parms, atom)) {
					outType = GetConcreteType(resolver, filter, 0);
					return true;
				}
				ArrayAtom parmsArray = parms as ArrayAtom;
				if (parmsArray != null) {
					for (int i = 0, iN = parmsArray.Count ; i < iN ; i++) {
						Atom parm = resolver.Resolve(parmsArray[i]);
						if (Atom.NativeSame(parm, atom)) {
							outType = GetConcreteType(resolver, filter, i);
							return true;
						}
					}
				}
				outType = Type;
				return false;
			}

			/// <summary>
			/// A single-name filter is used only for index 0, and an array filter is read at index
			/// when it is long enough. An unlisted name or any other value gives Type.
			/// </summary>
			private PdfObjectType GetConcreteType(IResolver resolver, Atom filter, int index)
			{
				PdfObjectType itype;
				NameAtom name;
				if (index <= 0) {
					name = filter as NameAtom;
					if (name != null) {
						if (!Subtypes.TryGetValue(name.Text, out itype)) {
							return Type;
						}
						return itype;
					}
				}
				ArrayAtom array = filter as ArrayAtom;
				if (array != null && array.Count > index) {
					name = resolver.Resolve(array[index]) as NameAtom;
					if (name != null) {
						if (Subtypes.TryGetValue(name.Text, out itype)) {
							return itype;
						}
					}
				}
				return Type;
			}
		}

		private sealed class TransformParamsDictDef: AbstractDictDef
		{
			public TransformParamsDictDef(PdfObjectType type, string typeName, string key, KeyValuePair<string, PdfObjectType>[] subtypes)
				: base(PdfVerDef, type, typeName, key, PdfObjectType.None, PdfObjectType.None, subtypes)
			{
			}

			public override bool ReferencesParent
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Unlike the base, the key is read from the parent dictionary. The result is Type
			/// unless both atoms are dictionaries and the name is in the table.
			/// </summary>
			public override PdfObjectType GetConcreteType(IResolver resolver, IndirectObject obj, Atom atom, Atom parent)
			{
				DictAtom dtd = parent as DictAtom;
				if (dtd != null) {
					if (atom is DictAtom) {
						NameAtom name = resolver.Resolve(dtd[Key]) as NameAtom;
						PdfObjectType itype;
						if (name != null && Subtypes.TryGetValue(name.Text, out itype)) {
							return itype;
						}
					}
				}
				return Type;
			}
		}

		private sealed class FieldDictDef: AbstractDictDef
		{
			public FieldDictDef(PdfObjectType type, string typeName, string key, PdfObjectType defaultSubtype, KeyValuePair<string, PdfObjectType>[] subtypes)
				: base(PdfVerDef, type, typeName, key, PdfObjectType.None, defaultSubtype, subtypes)
			{
			}

			/// <summary>
			/// First checks that the field is a widget. Without Kids the dictionary itself, and
			/// with Kids its first kid, must have Subtype Widget or, lacking Subtype, Type Annot.
			/// Otherwise, including for an empty Kids array, DefaultSubtype is returned. Then the
			/// Key value is read from the dictionary or inherited through the resolver, and a
			/// missing or unlisted value gives Type.
			/// </summary>
			public override PdfObjectType GetConcreteType(IResolver resolver, IndirectObject obj, Atom atom, Atom parent)
			{
				DictAtom dict = atom as DictAtom;
				if (dict != null) {
					ArrayAtom kids = resolver.Resolve(dict["Kids"]) as ArrayAtom;
					NameAtom subtype;
					if (kids == null) {
						subtype = resolver.Resolve(dict["Subtype"]) as NameAtom;
						if (subtype != null) {
							if (subtype.Text != "Widget") {
								return DefaultSubtype;
							}
						} else {
							subtype = resolver.Resolve(dict["Type"]) as NameAtom;
							if (subtype == null || subtype.Text != "Annot") {
								return DefaultSubtype;
							}
						}
					} else if (kids.Count > 0) {
						DictAtom kid = resolver.Resolve(kids[0]) as DictAtom;
						if (kid == null) {
							return DefaultSubtype;
						}
						subtype = resolver.Resolve(kid["Subtype"]) as NameAtom;
						if (subtype != null) {
							if (subtype.Text != "Widget") {
								return DefaultSubtype;
							}
						} else {
							subtype = resolver.Resolve(kid["Type"]) as NameAtom;
							if (subtype == null || subtype.Text != "Annot") {
								return DefaultSubtype;
							}
						}
					} else {
						return DefaultSubtype;
					}
					subtype = resolver.Resolve(dict[Key]) as NameAtom;
					if (subtype == null) {
						subtype = resolver.GetInherited(Key) as NameAtom;
						if (subtype == null) {
							return Type;
						}
					}
					PdfObjectType itype;
					if (Subtypes.TryGetValue(subtype.Text, out itype)) {
						return itype;
					}
				}
				return Type;
			}
		}

		/// <summary>
		/// With no table, GetConcreteType applies only the absent-key check and DefaultSubtype.
		/// </summary>
		public AbstractDictDef(PdfVer pdfVer, PdfObjectType type, string typeName, string key,
			PdfObjectType missingSubtype, PdfObjectType defaultSubtype)
			: base(pdfVer, type, typeName)
		{
			Key = key;
			MissingSubtype = missingSubtype;
			DefaultSubtype = defaultSubtype;
		}

		public AbstractDictDef(PdfVer pdfVer, PdfObjectType type, string typeName, string key,
			PdfObjectType missingSubtype, PdfObjectType defaultSubtype,
			KeyValuePair<string, PdfObjectType>[] subtypes)
			: base(pdfVer, type, typeName)
		{
			Key = key;
			MissingSubtype = missingSubtype;
			DefaultSubtype = defaultSubtype;
			// SortedList.Add throws ArgumentException on a duplicate key, so each table must list
			// every name once.
			Subtypes = new SortedList<string, PdfObjectType>(subtypes.Length, PdfValidator.NameComparer);
			for (int i = 0 ; i < subtypes.Length ; i++) {
				Subtypes.Add(subtypes[i].Key, subtypes[i].Value);
			}
		}

		public AbstractDictDef(PdfVer pdfVer, PdfObjectType type, string typeName, string key,
			KeyValuePair<int, PdfObjectType>[] subtypes)
			: base(pdfVer, type, typeName)
		{
			Key = key;
			IntSubtypes = new SortedList<int, PdfObjectType>(subtypes.Length);
			for (int i = 0 ; i < subtypes.Length ; i++) {
				IntSubtypes.Add(subtypes[i].Key, subtypes[i].Value);
			}
		}

		/// <summary>
		/// These private constructors pass no type to the base and back the definitions built by
		/// NewItemDef. MissingSubtype and DefaultSubtype stay zero here.
		/// </summary>
		private AbstractDictDef(PdfVer pdfVer, string typeName, string key,
			KeyValuePair<string, PdfObjectType>[] subtypes)
			: base(pdfVer, typeName)
		{
			Key = key;
			Subtypes = new SortedList<string, PdfObjectType>(subtypes.Length, PdfValidator.NameComparer);
			for (int i = 0 ; i < subtypes.Length ; i++) {
				Subtypes.Add(subtypes[i].Key, subtypes[i].Value);
			}
		}

		private AbstractDictDef(PdfVer pdfVer, string typeName, string key,
			KeyValuePair<int, PdfObjectType>[] subtypes)
			: base(pdfVer, typeName)
		{
			Key = key;
			IntSubtypes = new SortedList<int, PdfObjectType>(subtypes.Length);
			for (int i = 0 ; i < subtypes.Length ; i++) {
				IntSubtypes.Add(subtypes[i].Key, subtypes[i].Value);
			}
		}

		public override PdfAtomType AtomType
		{
			get
			{
				return PdfAtomType.Dictionary;
			}
		}

		public override bool Abstract
		{
			get
			{ 
				return true;
			}
		}

		public readonly string Key;
		public readonly PdfObjectType MissingSubtype;
		public readonly PdfObjectType DefaultSubtype;
		public readonly SortedList<string, PdfObjectType> Subtypes;
		public readonly SortedList<int, PdfObjectType> IntSubtypes;

		/// <summary>
		/// A non-dictionary gives Type. With a name table, a listed name returns its subtype, and
		/// an absent or null key returns MissingSubtype, or Type when that is zero. An integer
		/// table works the same way on NumAtom.Num. With neither table only the absent case is
		/// checked. Any other value, such as an unlisted name or a value of the wrong kind, falls
		/// through to DefaultSubtype, or Type when that is zero.
		/// </summary>
		public override PdfObjectType GetConcreteType(IResolver resolver, IndirectObject obj, Atom atom, Atom parent)
		{
			DictAtom dict = atom as DictAtom;
			if (dict == null) {
				return Type;
			}
			atom = resolver.Resolve(dict[Key]);
			PdfObjectType itype;
			if (Subtypes != null) {
				NameAtom name = atom as NameAtom;
				if (name != null) {
					if (Subtypes.TryGetValue(name.Text, out itype)) {
						return itype;
					}
				} else if (PdfValidator.IsNull(atom)) {
					return MissingSubtype == 0 ? Type : MissingSubtype;
				}
			} else if (IntSubtypes != null) {
				NumAtom num = atom as NumAtom;
				if (num != null) {
					if (IntSubtypes.TryGetValue(num.Num, out itype)) {
						return itype;
					}
				} else if (PdfValidator.IsNull(atom)) {
					return MissingSubtype == 0 ? Type : MissingSubtype;
				}
			} else if (MissingSubtype != 0 && PdfValidator.IsNull(atom)) {
				return MissingSubtype;
			}
			return DefaultSubtype == 0 ? Type : DefaultSubtype;
		}

		public static AbstractDictDef NewDecodeParmsDictDef(PdfObjectType type, string typeName,
			string[] filterKeys, string[] decodeParmsKeys, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return new DecodeParmsDictDef(type, typeName, filterKeys, decodeParmsKeys, subtypes);
		}

		public static AbstractDictDef NewTransformParamsDictDef(PdfObjectType type, string typeName,
			string key, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return new TransformParamsDictDef(type, typeName, key, subtypes);
		}

		public static AbstractDictDef NewFieldDictDef(PdfObjectType type, string typeName,
			string key, PdfObjectType defaultSubtype, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return new FieldDictDef(type, typeName, key, defaultSubtype, subtypes);
		}

		public static ItemDef NewItemDef(PdfVer pdfVer, ItemFlags flags, string key, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return new ObjectItemDef(new AbstractDictDef(pdfVer, "abstract dictionary", key, subtypes), flags);
		}

		public static ItemDef NewItemDef(PdfVer pdfVer, ItemFlags flags, string key, params KeyValuePair<int, PdfObjectType>[] subtypes)
		{
			return new ObjectItemDef(new AbstractDictDef(pdfVer, "abstract dictionary", key, subtypes), flags);
		}

		private static KeyValuePair<string, PdfObjectType> MakeType(string v, PdfObjectType type)
		{
			return new KeyValuePair<string, PdfObjectType>(v, type);
		}

		private static KeyValuePair<int, PdfObjectType> MakeType(int v, PdfObjectType type)
		{
			return new KeyValuePair<int, PdfObjectType>(v, type);
		}

		/// <summary>
		/// For example, HalftoneType 6 gives Type6Halftone. An unlisted 5 falls through, and since
		/// this constructor leaves DefaultSubtype at zero, the result is Type.
		/// </summary>
		public static readonly ItemDef RequiredNonType5Halftone = NewItemDef(PdfVerDef, ItemFlags.Required, "HalftoneType", 
			MakeType(1, PdfObjectType.Type1Halftone),
			MakeType(6, PdfObjectType.Type6Halftone),
			MakeType(10, PdfObjectType.Type10Halftone),
			MakeType(16, PdfObjectType.Type16Halftone));
	}

	internal sealed class AbstractVariantDef: ObjectDef
	{
		public AbstractVariantDef(PdfVer pdfVer, PdfObjectType type, string typeName, ItemDef[] itemDefs)
			: base(pdfVer, type, typeName)
		{
			// All alternatives are wrapped in a single Required variant item.
			Def = new VariantItemDef(ItemFlags.Required, itemDefs);
		}

		public override PdfAtomType AtomType
		{
			get { return PdfAtomType.None; }
		}

		public override bool Abstract
		{
			get { return true; }
		}

		public readonly VariantItemDef Def;

		/// <summary>
		/// Picks the matching alternative using a fresh cache and an empty list. An ItemRef
		/// supplies its own type, and a definition without an ObjectDef gives Type. Otherwise the
		/// chosen definition's own GetConcreteType decides with the same arguments.
		/// </summary>
		public override PdfObjectType GetConcreteType(IResolver resolver, IndirectObject obj, Atom atom, Atom parent)
		{
			ItemDef.CachedDef cache = new ItemDef.CachedDef();
			ItemDef id = Def.GetActualDef(resolver, obj, atom, parent, new List<ItemDef>(), ref cache);
			if (id == null) {
				return Type;
			}
			ItemRef id2 = id as ItemRef;
			if (id2 != null) {
				return id2.Type;
			}
			if (id.ObjectDef == null) {
				return Type;
			}
			return id.ObjectDef.GetConcreteType(resolver, obj, atom, parent);
		}
	}
}
