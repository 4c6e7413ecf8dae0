/*
 * Bundles a validation definition, the object it applies to and its context, and builds the format
 * strings used to report violations and warnings about that object. Format and EntryFormat are
 * computed on first use and cached in the struct, so a copy made before first use computes them
 * again. ToDef and the ref constructors convert between the general and a specific definition type
 * and carry the cached strings across.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	[StructLayout(LayoutKind.Auto)]
	struct FormatObjectDef<DefT> where DefT : PdfValidation.ObjectDef {
		public readonly DefT Def;
		public readonly IndirectObject Object;
		public readonly ValidationContext Context;

		/// <summary>
		/// The format of the violation or warning being reported.
		/// </summary>
		string _format;

		/// <summary>
		/// The argument reported alongside the object's ID when formatting a
		/// violation or warning.
		/// </summary>
		public readonly string FormatArg;

		/// <summary>
		/// The format of the entry being reported. (foo = bar)
		/// </summary>
		string _entryFormat;

		public FormatObjectDef(
			DefT def,
			IndirectObject obj,
			ValidationContext context
		) {
			Def = def;
			Object = obj;
			Context = context;
			_format = null;
			FormatArg = null;
			_entryFormat = null;
		}

		public FormatObjectDef(
			DefT def,
			IndirectObject obj,
			ValidationContext context,
			string format,
			string formatArg
		) {
			Def = def;
			Object = obj;
			Context = context;
			_format = format;
			FormatArg = formatArg;
			_entryFormat = null;
		}

		public FormatObjectDef(ref FormatObjectDef<PdfValidation.ObjectDef> def
		) {
			// The cast throws InvalidCastException if the stored definition is not a DefT.
			Def = (DefT)def.Def;
			Object = def.Object;
			Context = def.Context;
			_format = def._format;
			FormatArg = def.FormatArg;
			_entryFormat = def._entryFormat;
		}

		public FormatObjectDef(ref FormatObjectDef<PdfValidation.ObjectDef> def,
			ValidationContext context
		) {
			// Takes the definition from the new context rather than from def, again cast to DefT.
			Def = (DefT)context.Def;
			Object = def.Object;
			Context = context;
			_format = def._format;
			FormatArg = def.FormatArg;
			_entryFormat = def._entryFormat;
		}

		[SuppressMessage("Microsoft.Globalization",
			"CA1308:NormalizeStringsToUppercase")]
		public string Format {
			get {
				if (_format == null) {
					_format = PdfAValidator.GetFormat(Def.CapTypeName);
				}
				return _format;
			}
		}

		public string EntryFormat {
			get {
				if (_entryFormat == null) {
					// _format is passed by reference, so this call can fill or reuse the object
					// format as well.
					_entryFormat = PdfAValidator.GetEntryFormat(
						ref _format, FormatArg, Def.CapTypeName
					);
				}
				return _entryFormat;
			}
		}

		/// <summary>
		/// The initializer copies _entryFormat, which no constructor accepts, so both cached
		/// strings survive the conversion.
		/// </summary>
		public FormatObjectDef<PdfValidation.ObjectDef> ToDef() {
			return new FormatObjectDef<PdfValidation.ObjectDef>(
				Def, Object, Context, _format, FormatArg
			) {
				_entryFormat = _entryFormat
			};
		}

		public void AddErrorFormat(
			PdfAValidator validator,
			PdfAClause clause,
			string arg
		) {
			validator.AddErrorFormat(clause, Format, Object.ID, FormatArg, arg);
		}
		public void AddWarningFormat(
			PdfAValidator validator,
			string arg
		) {
			validator.AddWarningFormat(Format, Object.ID, FormatArg, arg);
		}
		public void AddTypeError(
			PdfAValidator validator,
			PdfAClause clause
		) {
			// Passes the _format field as it stands, without the lazy lookup, so the value may be
			// null.
			validator.AddTypeError(
				Def, _format, FormatArg, clause, Object
			);
		}
		public void AddWarningForUsing(
			PdfAValidator validator
		) {
			// This overload reports Def's own version and type name; the other overload takes both
			// from the caller and passes false.
			validator.AddWarningForUsing(
				Def.PdfVersion, Format, Object.ID, FormatArg,
				Def.TypeName, true
			);
		}
		public void AddWarningForUsing(
			PdfAValidator validator, PdfValidation.PdfVer pdfVer, string arg10
		) {
			validator.AddWarningForUsing(
				pdfVer, Format, Object.ID, FormatArg, arg10,
				false
			);
		}
	}
}
