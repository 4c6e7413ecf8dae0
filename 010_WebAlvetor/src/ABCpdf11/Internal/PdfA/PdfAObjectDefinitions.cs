/*
 * Supplies the factory helpers and shared constants from which PDF/A object definitions are built:
 * PDF version markers, constraint builders, item references, and number, name and string item
 * definitions. Each helper fixes most of the arguments of a more general constructor, so callers
 * state only the flags, limits or enum values that differ. Helpers without a version argument take
 * PdfVerDef, which reads ObjectDef.PdfVerDef. The five global indices and GlobalSignalCount size
 * and address a shared set of global signals that include constraints can reference.
 */
using WebAlvetor.ABCpdf11.Internal;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;
using System;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
	static partial class PdfAObjectDefinitions
	{
		/// <summary>
		/// Global signal slots run from 0 to 4 without gaps, so each index is below
		/// GlobalSignalCount.
		/// </summary>
		public const int DeviceGrayGlobalIndex = 0;
		public const int DeviceRGBGlobalIndex = 1;
		public const int DeviceCMYKGlobalIndex = 2;
		public const int RGBOutputIntentGlobalIndex = 3;
		public const int CMYKOutputIntentGlobalIndex = 4;

		/// <summary>
		/// Equals the number of global index constants above; adding a new global index means
		/// raising this count to match.
		/// </summary>
		public const int GlobalSignalCount = 5;
		
		public static PdfVer PdfVerDef { get { return ObjectDef.PdfVerDef; } }

		/// <summary>
		/// Each access builds a new PdfVer, so these version properties never hand out a shared
		/// instance.
		/// </summary>
		private static PdfVer PdfVer5 { get { return new PdfVer(5, 0); } }
		private static PdfVer PdfVer6 { get { return new PdfVer(6, 0); } }
		private static PdfVer PdfVer7 { get { return new PdfVer(7, 0); } }
		private static PdfVer PdfVer73 { get { return new PdfVer(7, 3); } }
		/// <summary>
		/// The highest version the definitions know, here 7.3.
		/// </summary>
		public static PdfVer PdfVerMax { get { return PdfVer73; } }

		// Predefined constraints

		private static PdfAConstraint NewPart1aRequiredConstraint(PdfAClause clause)
		{
			// Part 1a constraints pass -3 where every other Part 1 helper passes -2, which keeps
			// them distinct from the plain Part 1 constraints.
			return new PdfAConstraint(-3, ConstraintFlags.RequiredIfSignaled, clause);
		}
		private static PdfAConstraint NewPart1RequiredConstraint(PdfAClause clause)
		{
			return new PdfAConstraint(-2, ConstraintFlags.RequiredIfSignaled, clause);
		}
		private static PdfAConstraint NewPart1DisallowedConstraint(PdfAClause clause)
		{
			return new PdfAConstraint(-2, ConstraintFlags.DisallowedIfSignaled, clause);
		}
		private static PdfAConstraint NewPart1IgnoredConstraint(PdfAClause clause)
		{
			return new PdfAConstraint(-2, ConstraintFlags.IgnoredIfSignaled, clause);
		}
		/// <summary>
		/// Unlike the other Part 1 helpers, this one marks the clause ignored when the signal is
		/// absent, so it takes effect only where the signal is raised.
		/// </summary>
		private static PdfAConstraint NewPart1IncludeConstraint(PdfAClause clause)
		{
			return new PdfAConstraint(-2, ConstraintFlags.IgnoredIfNotSignaled, clause);
		}
		private static PdfAConstraint NewPart1UniqueObjConstraint(PdfAClause clause, int uniqueIndex)
		{
			// Builds the PdfAUniqueObjConstraint subtype, which carries uniqueIndex alongside the
			// clause, and returns it through the base type.
			return new PdfAUniqueObjConstraint(-2, ConstraintFlags.UniqueIndirectObjIfSignaled, clause, uniqueIndex);
		}
		private static PdfAConstraint[] NewPart1IncludeConstraint(PdfAClause clause, int globalIndex, ConstraintFlags flags)
		{
			// Returns two constraints on the same clause: the ignored-if-not-signaled constraint
			// and a global constraint on the slot globalIndex, for example DeviceRGBGlobalIndex
			// (1).
			return new PdfAConstraint[] { NewPart1IncludeConstraint(clause), PdfAConstraint.NewGlobal(globalIndex, flags, clause) };
		}

		// ItemRefs

		private static ItemRef NewItemRef(PdfObjectType type, ItemFlags flags)
		{
			// Both null arguments are passed for every item reference built here; the overloads
			// differ only in version and in ItemFlags.
			return new ItemRef(PdfVerDef, type, flags, null, null);
		}
		private static ItemRef NewItemRef(PdfVer pdfVer, PdfObjectType type, ItemFlags flags)
		{
			return new ItemRef(pdfVer, type, flags, null, null);
		}
		/// <summary>
		/// Optional means ItemFlags.None, and the required variants below set ItemFlags.Required
		/// instead.
		/// </summary>
		private static ItemRef NewOptionalItemRef(PdfObjectType type)
		{
			return new ItemRef(PdfVerDef, type, ItemFlags.None, null, null);
		}
		private static ItemRef NewOptionalItemRef(PdfVer pdfVer, PdfObjectType type)
		{
			return new ItemRef(pdfVer, type, ItemFlags.None, null, null);
		}
		private static ItemRef NewRequiredItemRef(PdfObjectType type)
		{
			return new ItemRef(PdfVerDef, type, ItemFlags.Required, null, null);
		}
		private static ItemRef NewRequiredItemRef(PdfVer pdfVer, PdfObjectType type)
		{
			return new ItemRef(pdfVer, type, ItemFlags.Required, null, null);
		}

		// NumberDefs

		private static ItemDef NewIntegerItem(ItemFlags flags)
		{
			// Integer helpers fill the offset and factor slots with 0 and 1, the same slots
			// NewDivisibleNumberItem fills from its arguments; NaN in both limit slots leaves the
			// value unbounded.
			return NumberDef.NewItemDef(PdfVerDef, flags, NumberFlags.None, 0, 1, double.NaN, double.NaN, 0, -1);
		}
		private static ItemDef NewDivisibleNumberItem(ItemFlags flags, double offset, double factor)
		{
			// The trailing 0 and -1 occupy the slots that NewRequiredFlagsItem fills with setBits
			// and clearBits; every other number helper passes these same two values.
			return NumberDef.NewItemDef(PdfVerDef, flags, NumberFlags.None, offset, factor, double.NaN, double.NaN, 0, -1);
		}
		private static ItemDef NewDivisibleNumberItem(PdfVer pdfVer, ItemFlags flags, double offset, double factor, double lowerLimit, double upperLimit)
		{
			return NumberDef.NewItemDef(pdfVer, flags, NumberFlags.None, offset, factor, lowerLimit, upperLimit, 0, -1);
		}
		private static ItemDef NewDivisibleMinNumberItem(ItemFlags flags, double offset, double factor, double lowerLimit)
		{
			// Only the lower limit is set; the upper limit stays NaN.
			return NumberDef.NewItemDef(PdfVerDef, flags, NumberFlags.None, offset, factor, lowerLimit, double.NaN, 0, -1);
		}
		private static ItemDef NewOptionalPositiveNumberItem(PdfVer pdfVer)
		{
			// Differs from the non-negative helper below only in NumberFlags.StrictLowerLimit:
			// both pass a lower limit of 0, but this one adds the strict flag.
			return NumberDef.NewItemDef(pdfVer, ItemFlags.None, NumberFlags.StrictLowerLimit, 0, 0, 0, double.NaN, 0, -1);
		}
		private static ItemDef NewOptionalNonNegativeNumberItem(PdfVer pdfVer)
		{
			return NumberDef.NewItemDef(pdfVer, ItemFlags.None, NumberFlags.None, 0, 0, 0, double.NaN, 0, -1);
		}
		private static ItemDef NewOptionalNumberIntervalItem(double lowerLimit, double upperLimit)
		{
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.None, NumberFlags.None, 0, 0, lowerLimit, upperLimit, 0, -1);
		}
		private static ItemDef NewRequiredNumberIntervalItem(double lowerLimit, double upperLimit)
		{
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.Required, NumberFlags.None, 0, 0, lowerLimit, upperLimit, 0, -1);
		}
		private static ItemDef NewRequiredMinIntegerItem(int lowerLimit)
		{
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.Required, NumberFlags.None, 0, 1, lowerLimit, Double.NaN, 0, -1);
		}
		private static ItemDef NewRequiredIntegerIntervalItem(int lowerLimit, int upperLimit)
		{
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.Required, NumberFlags.None, 0, 1, lowerLimit, upperLimit, 0, -1);
		}
		private static ItemDef NewOptionalNonNegativeIntegerItem(PdfVer pdfVer)
		{
			return NumberDef.NewItemDef(pdfVer, ItemFlags.None, NumberFlags.None, 0, 1, 0, Double.NaN, 0, -1);
		}
		/// <summary>
		/// The caller's factor goes in the slot integer helpers set to 1, while offset stays 0, and
		/// both limits come from the arguments.
		/// </summary>
		private static ItemDef NewOptionalIntegerIntervalItem(int lowerLimit, int upperLimit, int factor)
		{
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.None, NumberFlags.None, 0, factor, lowerLimit, upperLimit, 0, -1);
		}
		private static ItemDef NewOptionalNumberItem(PdfVer pdfVer)
		{
			// Plain number helpers pass factor 0 instead of the 1 used by the integer helpers,
			// with no limits.
			return NumberDef.NewItemDef(pdfVer, ItemFlags.None, NumberFlags.None, 0, 0, double.NaN, double.NaN, 0, -1);
		}
		private static ItemDef NewRequiredNumberItem(PdfVer pdfVer)
		{
			return NumberDef.NewItemDef(pdfVer, ItemFlags.Required, NumberFlags.None, 0, 0, double.NaN, double.NaN, 0, -1);
		}
		private static ItemDef NewNumberItem(ItemFlags flags)
		{
			return NumberDef.NewItemDef(PdfVerDef, flags, NumberFlags.None, 0, 0, double.NaN, double.NaN, 0, -1);
		}
		private static ItemDef NewRequiredNumberConstantItem(double v)
		{
			// A required number whose only listed enum value is v, for example 1.0, built with the
			// same default version and ItemFlags.None that MakeNumberEnum uses.
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.Required, NumberFlags.None, 0, 0, double.NaN, double.NaN, 0, -1, new KeyValuePair<double, NumberDef.EnumDef>(v, new NumberDef.EnumDef(PdfVerDef, ItemFlags.None)));
		}
		private static ItemDef NewNumberItem(ItemFlags flags, params KeyValuePair<double, NumberDef.EnumDef>[] enumValues)
		{
			return NumberDef.NewItemDef(PdfVerDef, flags, NumberFlags.None, 0, 0, double.NaN, double.NaN, 0, -1, enumValues);
		}
		private static ItemDef NewRequiredNumberItem(params KeyValuePair<double, NumberDef.EnumDef>[] enumValues)
		{
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.Required, NumberFlags.None, 0, 0, double.NaN, double.NaN, 0, -1, enumValues);
		}
		private static ItemDef NewOptionalNumberItem(params KeyValuePair<double, NumberDef.EnumDef>[] enumValues)
		{
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.None, NumberFlags.None, 0, 0, double.NaN, double.NaN, 0, -1, enumValues);
		}
		private static ItemDef NewOptionalNumberItem(PdfVer pdfVer, params KeyValuePair<double, NumberDef.EnumDef>[] enumValues)
		{
			return NumberDef.NewItemDef(pdfVer, ItemFlags.None, NumberFlags.None, 0, 0, double.NaN, double.NaN, 0, -1, enumValues);
		}
		private static ItemDef NewRequiredFlagsItem(int setBits, int clearBits)
		{
			// setBits and clearBits go in the last two slots, which every other helper fills with
			// 0 and -1, and factor 1 matches the integer helpers.
			return NumberDef.NewItemDef(PdfVerDef, ItemFlags.Required, NumberFlags.None, 0, 1, double.NaN, double.NaN, setBits, clearBits);
		}
		private static ItemDef NewOptionalIntegerItem(PdfVer pdfVer)
		{
			return NumberDef.NewItemDef(pdfVer, ItemFlags.None, NumberFlags.None, 0, 1, double.NaN, double.NaN, 0, -1);
		}

		/// <summary>
		/// Public, so enum value pairs for number items can be built with the default version
		/// outside this class as well.
		/// </summary>
		public static KeyValuePair<double, NumberDef.EnumDef> MakeNumberEnum(double v)
		{
			return new KeyValuePair<double, NumberDef.EnumDef>(v, new NumberDef.EnumDef(PdfVerDef, ItemFlags.None));
		}
		public static KeyValuePair<double, NumberDef.EnumDef> MakeNumberEnum(PdfVer pdfVer, double v)
		{
			return new KeyValuePair<double, NumberDef.EnumDef>(v, new NumberDef.EnumDef(pdfVer, ItemFlags.None));
		}

		// NameDefs

		private static NameDef NewNameDef(PdfObjectType type, string typeName, params KeyValuePair<string, NameDef.EnumDef>[] enumValues)
		{
			// The three null arguments leave text signals, signal constraints and the remaining
			// slot empty; the overloads below fill either the signals or the constraints.
			return new NameDef(PdfVerDef, type, typeName, null, null, null, enumValues);
		}
		private static NameDef NewNameDef(PdfVer pdfVer, PdfObjectType type, string typeName, params KeyValuePair<string, NameDef.EnumDef>[] enumValues)
		{
			return new NameDef(pdfVer, type, typeName, null, null, null, enumValues);
		}
		private static NameDef NewNameDef(PdfObjectType type, string typeName, SignalConstraint constraint, params KeyValuePair<string, NameDef.EnumDef>[] enumValues)
		{
			// Wraps the single constraint in a one-element array, which fills the constraint slot
			// that the plain overloads leave null.
			return new NameDef(PdfVerDef, type, typeName, null, new SignalConstraint[] { constraint }, null, enumValues);
		}
		private static NameDef NewNameDefWithSignals(PdfObjectType type, string typeName, TextSignal[] textSignals, params KeyValuePair<string, NameDef.EnumDef>[] enumValues)
		{
			// Text signals take the slot before the constraints, which stays null here.
			return new NameDef(PdfVerDef, type, typeName, textSignals, null, null, enumValues);
		}
		private static ItemDef NewNameItem(ItemFlags flags)
		{
			// The null argument fills the pattern slot that the string overloads below supply.
			return NameDef.NewItemDef(PdfVerDef, flags, null);
		}
		private static ItemDef NewNameItem(ItemFlags flags, params KeyValuePair<string, NameDef.EnumDef>[] enumValues)
		{
			return NameDef.NewItemDef(PdfVerDef, flags, null, enumValues);
		}
		private static ItemDef NewOptionalNameItem(PdfVer pdfVer)
		{
			return NameDef.NewItemDef(pdfVer, ItemFlags.None, null);
		}
		private static ItemDef NewOptionalNameItem(string pattern)
		{
			return NameDef.NewItemDef(PdfVerDef, ItemFlags.None, pattern);
		}
		private static ItemDef NewOptionalNameItem(params KeyValuePair<string, NameDef.EnumDef>[] enumValues)
		{
			return NameDef.NewItemDef(PdfVerDef, ItemFlags.None, null, enumValues);
		}
		private static ItemDef NewOptionalNameItem(PdfVer pdfVer, params KeyValuePair<string, NameDef.EnumDef>[] enumValues)
		{
			return NameDef.NewItemDef(pdfVer, ItemFlags.None, null, enumValues);
		}
		private static ItemDef NewRequiredNameItem(string pattern)
		{
			return NameDef.NewItemDef(PdfVerDef, ItemFlags.Required, pattern);
		}
		private static ItemDef NewRequiredNameItem(params KeyValuePair<string, NameDef.EnumDef>[] enumValues)
		{
			return NameDef.NewItemDef(PdfVerDef, ItemFlags.Required, null, enumValues);
		}
		private static KeyValuePair<string, NameDef.EnumDef> MakeNameEnum(string s)
		{
			// An enum value with no constraints attached; the next overload attaches the given
			// ones.
			return new KeyValuePair<string, NameDef.EnumDef>(s, new NameDef.EnumDef(PdfVerDef, null));
		}
		private static KeyValuePair<string, NameDef.EnumDef> MakeNameEnum(string s, params SignalConstraint[] constraints)
		{
			return new KeyValuePair<string, NameDef.EnumDef>(s, new NameDef.EnumDef(PdfVerDef, constraints));
		}
		private static KeyValuePair<string, NameDef.EnumDef> MakeNameEnum(PdfVer pdfVer, string s)
		{
			return new KeyValuePair<string, NameDef.EnumDef>(s, new NameDef.EnumDef(pdfVer, null));
		}
		private static StringDef NewStringDef(PdfObjectType type, string typeName, string pattern)
		{
			// The pattern goes to StringDef together with the default version, the type and its
			// name.
			return new StringDef(PdfVerDef, type, typeName, pattern);
		}

		// stream

		public static readonly ObjectDef StreamDef;

		// standard abstractions

		private static readonly SimilarType[] _objSimilarity;
		/// <summary>
		/// Unlike its neighbours this array is not readonly, so it can be reassigned after type
		/// initialization.
		/// </summary>
		private static PdfObjectType[] _objDefTypes;

		/// <summary>
		/// Readonly like StreamDef, though that fixes only the array reference: its elements can
		/// still be replaced in place.
		/// </summary>
		private static readonly ObjectDef[] _objDefs;
	}
}
