/*
 * Describes how PDF items are validated: each definition carries flags, signals and constraints,
 * and chained Add calls build a new definition with the extra entries appended. GetActualDef picks
 * the definition that applies to a given atom. Item references stand for an object type resolved
 * later, and variant definitions try their alternatives in order, resolving references through the
 * resolver and checking the atom's kind. Each variant that picks an alternative appends itself to
 * defList after any nested variants, and a failed alternative rolls defList and the shared
 * CachedDef back to their state on entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfValidation
{
	internal abstract class ItemDef
	{
		public readonly ItemFlags Flags;
		public readonly Signal[] Signals;
		public readonly Constraint[] Constraints;

		public abstract PdfVer PdfVersion { get; }
		public abstract PdfObjectType Type { get; }
		public abstract ObjectDef ObjectDef { get; }
		public abstract PdfAtomType AtomType { get; }

		protected static PdfVer PdfVerDef
		{
			get { return ObjectDef.PdfVerDef; }
		}

		protected ItemDef(ItemFlags flags, Signal[] signals, Constraint[] constraints)
		{
			Flags = flags;
			Signals = signals;
			Constraints = constraints;
		}

		/// <summary>
		/// Shared by ref through a whole GetActualDef walk: RefDef holds the object definition
		/// resolved from an item reference's type and ConcreteDef the definition reached after
		/// following GetConcreteType. Flush is paired with a defList rollback whenever an
		/// alternative fails, so the next alternative does not reuse another's resolution.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		public struct CachedDef
		{
			public ObjectDef RefDef;
			public ObjectDef ConcreteDef;

			public void Flush()
			{
				RefDef = null;
				ConcreteDef = null;
			}
		}

		/// <summary>
		/// Returns the definition that applies to atom, or null when none matches; implementations
		/// may append to defList and fill cached, and the variant callers undo both on a null.
		/// </summary>
		public abstract ItemDef GetActualDef(IResolver resolver, IndirectObject obj, Atom atom, Atom parent, List<ItemDef> defList, ref CachedDef cached);

		public ItemDef AddExistenceSignal(int index)
		{
			return AddSignals(new ExistenceSignal(index));
		}

		public ItemDef AddSkipValidationSignal(int index)
		{
			return AddSignals(new SkipValidationSignal(index));
		}

		public ItemDef AddTextSignal(int index, string text)
		{
			return AddSignals(new TextSignal(index, text));
		}

		public ItemDef AddNumberSignal(int index, double num)
		{
			return AddSignals(new NumberSignal(index, num));
		}

		public ItemDef AddIntegerFlagSignal(int index, int flag)
		{
			return AddSignals(new IntegerFlagSignal(index, flag));
		}

		public ItemDef AddDefSignal(int index, ItemDef def)
		{
			return AddSignals(new DefSignal(index, def, null));
		}

		public ItemDef AddDefSignal(int index, ItemDef def, string message)
		{
			return AddSignals(new DefSignal(index, def, message));
		}

		public ItemDef AddSignalConstraint(int index, ConstraintFlags flags)
		{
			return AddConstraints(new SignalConstraint(index, flags));
		}

		public ItemDef AddArrayIntervalConstraint(int indexDiff)
		{
			return AddConstraints(new ArrayIntervalConstraint(false, indexDiff));
		}

		public ItemDef AddArrayIntervalConstraint(int indexDiff, bool warn)
		{
			return AddConstraints(new ArrayIntervalConstraint(warn, indexDiff));
		}

		/// <summary>
		/// Implementations return a new instance of their own type with the signals appended and
		/// every other field passed over, leaving this one unchanged; shared static definitions
		/// such as OptionalAny stay as they are.
		/// </summary>
		public abstract ItemDef AddSignals(params Signal[] signals);

		public abstract ItemDef AddConstraints(params Constraint[] constraints);

		/// <summary>
		/// Concatenates in order, e.g. [a, b] and [c] give [a, b, c]; when v0 is null, v1 itself is
		/// returned without a copy.
		/// </summary>
		protected static T[] AppendArray<T>(T[] v0, T[] v1)
		{
			if (v0 == null)
				return v1;
			var vals = new T[v0.Length + v1.Length];
			Array.Copy(v0, vals, v0.Length);
			Array.Copy(v1, 0, vals, v0.Length, v1.Length);
			return vals;
		}
	}

	/// <summary>
	/// Names a PDF object type without holding its definition: ObjectDef is null and AtomType None,
	/// so variant definitions resolve it through IResolver.GetDef when they need an atom type.
	/// </summary>
	internal sealed class ItemRef : ItemDef
	{
		private readonly PdfVer _pdfVer;
		private readonly PdfObjectType _type;

		public ItemRef(PdfVer pdfVer, PdfObjectType type, ItemFlags flags, Signal[] signals, Constraint[] constraints)
			: base(flags, signals, constraints)
		{
			_pdfVer = pdfVer;
			_type = type;
		}

		public override PdfVer PdfVersion
		{
			get { return _pdfVer; }
		}

		public override PdfObjectType Type
		{
			get { return _type; }
		}

		public override ObjectDef ObjectDef
		{
			get { return null; }
		}

		public override PdfAtomType AtomType
		{
			get { return PdfAtomType.None; }
		}

		/// <summary>
		/// Always returns itself, whatever the atom; the type check happens in the variant
		/// definitions that resolve its object type.
		/// </summary>
		public override ItemDef GetActualDef(IResolver resolver, IndirectObject obj, Atom atom, Atom parent, List<ItemDef> defList, ref CachedDef cached)
		{
			return this;
		}

		public override ItemDef AddSignals(params Signal[] signals)
		{
			return new ItemRef(PdfVersion, Type, Flags, AppendArray(Signals, signals), Constraints);
		}

		public override ItemDef AddConstraints(params Constraint[] constraints)
		{
			return new ItemRef(PdfVersion, Type, Flags, Signals, AppendArray(Constraints, constraints));
		}
	}

	/// <summary>
	/// Accepts an item if any of its alternatives does; a null Defs, as built by NewAny, accepts
	/// anything.
	/// </summary>
	internal class VariantItemDef : ItemDef
	{
		public readonly ItemDef[] Defs;

		public VariantItemDef(ItemFlags flags, params ItemDef[] defs)
			: base(flags, null, null)
		{
			Defs = defs;
		}

		protected VariantItemDef(ItemFlags flags, Signal[] signals, Constraint[] constraints, ItemDef[] defs)
			: base(flags, signals, constraints)
		{
			Defs = defs;
		}

		public override PdfVer PdfVersion
		{
			// Takes the first alternative's version, so the order of alternatives matters; NewAny
			// falls back to the default version.
			get { return Defs != null ? Defs[0].PdfVersion : PdfVerDef; }
		}

		public override PdfObjectType Type
		{
			get { return PdfObjectType.None; }
		}

		public override ObjectDef ObjectDef
		{
			get { return null; }
		}

		public override PdfAtomType AtomType
		{
			get { return PdfAtomType.None; }
		}

		public override ItemDef GetActualDef(IResolver resolver, IndirectObject obj, Atom atom, Atom parent, List<ItemDef> defList, ref CachedDef cached)
		{
			if (Defs == null)
				return this;

			// Marks where defList stood on entry, so a failed alternative can remove exactly what
			// it added.
			var oldF = defList.Count;
			// Ref serves as a not-yet-read marker: the atom's own type is read lazily, by the
			// first alternative that reaches the type check, and then reused.
			var eval = Internal.AtomType.Ref;

			for (var i = 0; i < Defs.Length; ++i)
			{
				var subdef = Defs[i];
				ItemDef actualdef = null;
				var type = subdef.AtomType;

				switch (type)
				{
					// Alternatives without their own atom type, such as item references and plain
					// variants, are resolved first to learn which kind of atom they expect; a null
					// result skips the alternative.
					case PdfAtomType.None:
						actualdef = subdef.GetActualDef(resolver, obj, atom, parent, defList, ref cached);
						if (actualdef == null)
							continue;
						// A concrete definition already cached by a nested walk decides the type;
						// if it has none, the alternative fails and is rolled back.
						if (cached.ConcreteDef != null)
						{
							type = cached.ConcreteDef.AtomType;
							if (type == PdfAtomType.None)
							{
								cached.Flush();
								defList.RemoveRange(oldF, defList.Count - oldF);
								continue;
							}
						}
						else
						{
							type = actualdef.AtomType;
							if (type == PdfAtomType.None)
							{
								// Looks for an object definition in the cache, then on the result
								// itself, then by resolving an item reference's type and caching
								// it; a result that is none of these, such as a variant built by
								// NewAny, is accepted at once with no type check.
								var refdef = cached.RefDef;
								if (refdef == null)
									refdef = actualdef.ObjectDef;
								if (refdef == null)
								{
									var obref = actualdef as ItemRef;
									if (obref == null)
									{
										defList.Add(this);
										return actualdef;
									}
									cached.RefDef = refdef = resolver.GetDef(obref.Type);
								}
								// Walks from an abstract object def to concrete ones until one has
								// an atom type. If GetConcreteType returns the same type, the
								// state is rolled back and the loop ends with no atom type, so
								// this alternative does not match.
								while ((type = refdef.AtomType) == PdfAtomType.None)
								{
									var concrete = refdef.GetConcreteType(resolver, obj, atom, parent);
									if (concrete == refdef.Type)
									{
										cached.Flush();
										defList.RemoveRange(oldF, defList.Count - oldF);
										break;
									}
									else
										refdef = resolver.GetDef(concrete);
								}
							}
						}
						break;
				}

				var match = false;
				if (eval == Internal.AtomType.Ref)
				{
					eval = atom.mAtom.Type;
					GC.KeepAlive(atom);
				}
				// Maps the expected atom type onto the atom's actual type; a type left at None, or
				// any case not listed, never matches.
				switch (type)
				{
					case PdfAtomType.Null:
						match = eval == Internal.AtomType.Null;
						break;
					case PdfAtomType.Boolean:
						match = eval == Internal.AtomType.Bool;
						break;
					case PdfAtomType.Number:
						match = eval == Internal.AtomType.Num;
						break;
					case PdfAtomType.String:
						match = eval == Internal.AtomType.String;
						break;
					case PdfAtomType.Name:
						match = eval == Internal.AtomType.Name;
						break;
					case PdfAtomType.Array:
						match = eval == Internal.AtomType.Array;
						break;
					// A stream counts as a dictionary here, so dictionary alternatives also accept
					// streams.
					case PdfAtomType.Dictionary:
						match = eval == Internal.AtomType.Dict || eval == Internal.AtomType.Stream;
						break;
				}

				// Alternatives with their own atom type are asked for their actual definition only
				// after the kind check passes, which saves that work on a mismatch.
				if (match)
				{
					if (actualdef == null)
						actualdef = subdef.GetActualDef(resolver, obj, atom, parent, defList, ref cached);
					if (actualdef != null)
					{
						defList.Add(this);
						return actualdef;
					}
				}

				// Undoes anything this alternative added before the next one is tried, so nothing
				// from a failed attempt is left when the loop ends.
				cached.Flush();
				defList.RemoveRange(oldF, defList.Count - oldF);
			}

			return null;
		}

		public override ItemDef AddSignals(params Signal[] signals)
		{
			return new VariantItemDef(Flags, AppendArray(Signals, signals), Constraints, Defs);
		}

		public override ItemDef AddConstraints(params Constraint[] constraints)
		{
			return new VariantItemDef(Flags, Signals, AppendArray(Constraints, constraints), Defs);
		}

		public static VariantItemDef NewAny(ItemFlags flags)
		{
			return new VariantItemDef(flags, (Signal[])null, null, null);
		}

		public static VariantItemDef NewStringOrStream(PdfVer pdfVer, ItemFlags flags)
		{
			return new VariantItemDef(flags, StringDef.NewItemDef(pdfVer, flags, null),
				new ItemRef(pdfVer, PdfObjectType.Stream, flags, null, null));
		}

		public static VariantItemDef NewStringOrVersStream(PdfVer pdfVer, ItemFlags flags)
		{
			// The alternatives lose the Final and VersFinal flags while the variant keeps them,
			// and the string alternative uses the default version whereas the stream uses pdfVer.
			var badfFlags = flags & ~(ItemFlags.Final | ItemFlags.VersFinal);
			return new VariantItemDef(flags, StringDef.NewItemDef(PdfVerDef, badfFlags, null),
				new ItemRef(pdfVer, PdfObjectType.Stream, badfFlags, null, null));
		}

		public static readonly VariantItemDef OptionalAny = NewAny(ItemFlags.None);

		public static readonly VariantItemDef RequiredAny = NewAny(ItemFlags.Required);

		public static readonly VariantItemDef RequiredNullableNum = new VariantItemDef(
			ItemFlags.Required, NumberDef.RequiredNum, NullDef.RequiredNull);

		public static readonly VariantItemDef RequiredNullableName = new VariantItemDef(
			ItemFlags.Required, NameDef.RequiredName, NullDef.RequiredNull);

		public static readonly VariantItemDef OptionalStringOrStream = new VariantItemDef(ItemFlags.None,
			StringDef.NewItemDef(PdfVerDef, ItemFlags.None, null),
			new ItemRef(PdfVerDef, PdfObjectType.Stream, ItemFlags.None, null, null));

		public static readonly VariantItemDef RequiredStringOrStream = new VariantItemDef(ItemFlags.Required,
			StringDef.NewItemDef(PdfVerDef, ItemFlags.Required, null),
			new ItemRef(PdfVerDef, PdfObjectType.Stream, ItemFlags.Required, null, null));

		/// <summary>
		/// Accepts an action reference, or an array described by a subdefinition that requires
		/// action references.
		/// </summary>
		public static readonly VariantItemDef OptionalActionOrArray = new VariantItemDef(ItemFlags.None,
			new ItemRef(PdfVerDef, PdfObjectType.Action, ItemFlags.None, null, null),
			ArrayDef.NewItemDef(PdfVerDef, ItemFlags.None, new ArrayDef.Subdef(-1,
				new ItemRef(PdfVerDef, PdfObjectType.Action, ItemFlags.Required, null, null))));
	}

	/// <summary>
	/// Tells dictionaries from streams: an alternative counts only if its resolved object
	/// definition is a DictDef whose stream flags agree with whether the enclosing object is a
	/// stream.
	/// </summary>
	internal sealed class VariantDictStreamItemDef : VariantItemDef
	{
		public VariantDictStreamItemDef(ItemFlags flags, params ItemDef[] defs)
			: base(flags, defs)
		{
		}

		private VariantDictStreamItemDef(ItemFlags flags, Signal[] signals, Constraint[] constraints, ItemDef[] defs)
			: base(flags, signals, constraints, defs)
		{
		}

		public override PdfAtomType AtomType
		{
			get { return PdfAtomType.Dictionary; }
		}

		public override ItemDef GetActualDef(IResolver resolver, IndirectObject obj, Atom atom, Atom parent, List<ItemDef> defList, ref CachedDef cached)
		{
			// The stream check comes first and looks at the enclosing indirect object, so a
			// dictionary atom inside a stream object is judged as a stream; anything that is
			// neither a stream nor a DictAtom gives null.
			if (obj is StreamObject)
			{
				var oldF = defList.Count;

				for (var i = 0; i < Defs.Length; ++i)
				{
					var subdef = Defs[i];
					var actualdef = subdef.GetActualDef(resolver, obj, atom, parent, defList, ref cached);
					if (actualdef != null)
					{
						DictDef dictdef;
						// Prefers a concrete definition already in the cache, then the referenced
						// one, then the alternative's own; an alternative with none of these that
						// is not an item reference is skipped.
						var refdef = cached.ConcreteDef ?? cached.RefDef ?? actualdef.ObjectDef;
						if (refdef == null)
						{
							var obref = actualdef as ItemRef;
							if (obref == null)
							{
								cached.Flush();
								defList.RemoveRange(oldF, defList.Count - oldF);
								continue;
							}
							cached.RefDef = refdef = resolver.GetDef(obref.Type);
							// Follows GetConcreteType until it returns the definition's own type,
							// then caches the final definition as ConcreteDef alongside the
							// starting RefDef.
							while (true)
							{
								var concrete = refdef.GetConcreteType(resolver, obj, atom, parent);
								if (concrete == refdef.Type)
									break;
								refdef = resolver.GetDef(concrete);
							}
							cached.ConcreteDef = refdef;
						}
						dictdef = refdef as DictDef;
						if (dictdef != null && (dictdef.DictFlags & DictFlags.StreamMask) != 0)
						{
							defList.Add(this);
							return actualdef;
						}
						cached.Flush();
						defList.RemoveRange(oldF, defList.Count - oldF);
					}
				}
			}
			else if (atom is DictAtom)
			{
				var oldF = defList.Count;

				for (var i = 0; i < Defs.Length; ++i)
				{
					var subdef = Defs[i];
					var actualdef = subdef.GetActualDef(resolver, obj, atom, parent, defList, ref cached);
					if (actualdef != null)
					{
						DictDef dictdef;
						var refdef = cached.ConcreteDef ?? cached.RefDef ?? actualdef.ObjectDef;
						if (refdef == null)
						{
							var obref = actualdef as ItemRef;
							if (obref == null)
							{
								cached.Flush();
								defList.RemoveRange(oldF, defList.Count - oldF);
								continue;
							}
							cached.RefDef = refdef = resolver.GetDef(obref.Type);
							while (true)
							{
								var concrete = refdef.GetConcreteType(resolver, obj, atom, parent);
								if (concrete == refdef.Type)
									break;
								refdef = resolver.GetDef(concrete);
							}
							cached.ConcreteDef = refdef;
						}
						dictdef = refdef as DictDef;
						if (dictdef != null && (dictdef.DictFlags & DictFlags.StreamMask) == 0)
						{
							defList.Add(this);
							return actualdef;
						}
						cached.Flush();
						defList.RemoveRange(oldF, defList.Count - oldF);
					}
				}
			}
			return null;
		}

		public override ItemDef AddSignals(params Signal[] signals)
		{
			return new VariantDictStreamItemDef(Flags, AppendArray(Signals, signals), Constraints, Defs);
		}

		public override ItemDef AddConstraints(params Constraint[] constraints)
		{
			return new VariantDictStreamItemDef(Flags, Signals, AppendArray(Constraints, constraints), Defs);
		}

		/// <summary>
		/// Either a form XObject reference or an appearance map whose name keys each lead to a
		/// required form XObject.
		/// </summary>
		public static readonly VariantDictStreamItemDef OptionalStateAppearance = new VariantDictStreamItemDef(
			ItemFlags.None,
			new ItemRef(PdfVerDef, PdfObjectType.FormXObject, ItemFlags.None, null, null),
			DictDef.NewItemDef(PdfVerDef, "appearance map", ItemFlags.None,
				NameDef.RequiredName, new ItemRef(PdfVerDef, PdfObjectType.FormXObject, ItemFlags.Required, null, null)));

		public static readonly VariantDictStreamItemDef RequiredStateAppearance = new VariantDictStreamItemDef(
			ItemFlags.Required,
			new ItemRef(PdfVerDef, PdfObjectType.FormXObject, ItemFlags.Required, null, null),
			DictDef.NewItemDef(PdfVerDef, "appearance map", ItemFlags.Required,
				NameDef.RequiredName, new ItemRef(PdfVerDef, PdfObjectType.FormXObject, ItemFlags.Required, null, null)));
	}

	/// <summary>
	/// Chooses between array alternatives by looking inside the array, as set by Actualization,
	/// instead of by atom kind.
	/// </summary>
	internal sealed class VariantArrayItemDef : VariantItemDef
	{
		public readonly DefActualization Actualization;

		public enum DefActualization
		{
			AttributeBorderColor,
		}

		public VariantArrayItemDef(ItemFlags flags, DefActualization actualization, params ItemDef[] defs)
			: base(flags, defs)
		{
			Actualization = actualization;
		}

		private VariantArrayItemDef(ItemFlags flags, Signal[] signals, Constraint[] constraints, DefActualization actualization, ItemDef[] defs)
			: base(flags, signals, constraints, defs)
		{
			Actualization = actualization;
		}

		public override PdfAtomType AtomType
		{
			get { return PdfAtomType.Array; }
		}

		public override ItemDef GetActualDef(IResolver resolver, IndirectObject obj, Atom atom, Atom parent, List<ItemDef> defList, ref CachedDef cached)
		{
			var arr = atom as ArrayAtom;
			if (arr == null)
				return null;

			switch (Actualization)
			{
				case DefActualization.AttributeBorderColor:
					// Decides by the first element after resolving it: [0.5 0 0] starts with a
					// number and selects GetColorDef, while a first element that is an array or
					// null selects GetBorderColorsDef; an empty array or any other first element
					// gives null.
					atom = arr.Count > 0 ? resolver.Resolve(arr[0]) : null;
					if (atom is NumAtom)
						return GetColorDef(defList);
					if (atom is ArrayAtom || atom is NullAtom)
						return GetBorderColorsDef(defList);
					break;
			}
			return null;
		}

		/// <summary>
		/// Returns the first alternative whose array definition starts with a NumberDef item,
		/// recording this variant in defList.
		/// </summary>
		private ItemDef GetColorDef(List<ItemDef> defList)
		{
			for (var i = 0; i < Defs.Length; ++i)
			{
				var arrdef = Defs[i].ObjectDef as ArrayDef;
				if (arrdef != null && arrdef.ItemDefs != null && arrdef.ItemDefs[0].ObjectDef is NumberDef)
				{
					defList.Add(this);
					return Defs[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first alternative whose array definition starts with a variant item,
		/// recording this variant in defList.
		/// </summary>
		private ItemDef GetBorderColorsDef(List<ItemDef> defList)
		{
			for (var i = 0; i < Defs.Length; ++i)
			{
				var arrdef = Defs[i].ObjectDef as ArrayDef;
				if (arrdef != null && arrdef.ItemDefs != null && arrdef.ItemDefs[0] is VariantItemDef)
				{
					defList.Add(this);
					return Defs[i];
				}
			}
			return null;
		}

		public override ItemDef AddSignals(params Signal[] signals)
		{
			return new VariantArrayItemDef(Flags, AppendArray(Signals, signals), Constraints, Actualization, Defs);
		}

		public override ItemDef AddConstraints(params Constraint[] constraints)
		{
			return new VariantArrayItemDef(Flags, Signals, AppendArray(Constraints, constraints), Actualization, Defs);
		}
	}
}
