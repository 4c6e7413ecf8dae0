/*
 * Ties a named dictionary entry to a FormatObjectDef so that problems with that entry can be
 * reported. Plain methods defer to the object's formats; the Entry variants fill EntryFormat with
 * the object ID and the entry name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	[StructLayout(LayoutKind.Auto)]
	struct FormatItemDef {
		FormatObjectDef<PdfValidation.ObjectDef> _def;
		public readonly string Entry;

		public FormatItemDef(
			ref FormatObjectDef<PdfValidation.ObjectDef> def, 
			string entry
		) {
			// _def is a copy, so format strings cached lazily through it stay in this struct and
			// not in the caller's.
			_def = def;
			Entry = entry;
		}

		public PdfValidation.ObjectDef Def { get { return _def.Def; } }
		public IndirectObject Object { get { return _def.Object; } }
		public ValidationContext Context { get { return _def.Context; } }
		public string Format { get { return _def.Format; } }
		public string FormatArg { get { return _def.FormatArg; } }
		public string EntryFormat { get { return _def.EntryFormat; } }

		public void AddErrorFormat(PdfAValidator validator,
			PdfAClause clause, string arg
		) {
			_def.AddErrorFormat(validator, clause, arg);
		}

		public void AddWarningFormat(PdfAValidator validator, string arg) {
			_def.AddWarningFormat(validator, arg);
		}

		public void AddErrorEntryFormat(PdfAValidator validator,
			PdfAClause clause, string arg
		) {
			// Entry replaces FormatArg here, unlike in AddErrorFormat.
			validator.AddErrorFormat(clause, _def.EntryFormat,
				_def.Object.ID, Entry, arg
			);
		}

		public void AddWarningEntryFormat(PdfAValidator validator, string arg) {
			validator.AddWarningFormat(
				_def.EntryFormat,
				_def.Object.ID, Entry, arg
			);
		}

		public void AddWarningForUsing(PdfAValidator validator,
			PdfValidation.PdfVer pdfVer
		) {
			// The entry name becomes the final argument of the version warning.
			_def.AddWarningForUsing(validator, pdfVer, Entry);
		}
	}
}
