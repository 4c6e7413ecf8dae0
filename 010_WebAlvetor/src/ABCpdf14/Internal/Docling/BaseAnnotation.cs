using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling {
	/// <summary>
	/// Generic base class for all annotations.<br />
	/// https://github.com/docling-project/docling/blob/v2.68.0/docling_core/types/doc/document.py#L903
	/// </summary>
	unsafe class BaseAnnotation : CachingDependentRef {

		// [Note]
		// This is a temporary solution as we don't have plan to extend docling's Python API at the moment.
		public const string PictureClassificationData_Kind = "classification";
		/// <summary>
		/// Kind strings decide which of the properties below return real values; any other kind
		/// leaves them at the NaN or null fallback.
		/// </summary>
		public const string DescriptionAnnotation_Kind = "description";
		public const string PictureMoleculeData_Kind = "molecule_data";
		public const string MiscAnnotation_Kind = "misc";

		public BaseAnnotation(DocumentCache cache, in NewReference reference) : base(cache, in reference) { }
		public BaseAnnotation(DocumentCache cache, BorrowedReference reference) : base(cache, reference) { }

		/// <summary>
		/// Child wrappers are created lazily, so any of these fields may still be null when Dispose
		/// runs.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private RefAccessor _RefAccessor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DependentRefList<PictureClassificationClass> _list_PictureClassification;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DependentTupleList<double, double> _map_MolSize;

		/// <summary>
		/// Returns null here; only a derived annotation that overrides it yields chart data.
		/// </summary>
		public virtual PictureChartData AsChartData {
			get {
				return null;
			}
		}

		public string Kind {
			get {
				return GetAttr<string>("kind", null);
			}
		}

		public string Provenance {
			get {
				return GetAttr<string>("provenance", null);
			}
		}

		// [Caution]
		// Below attributes require "kind" to have a proper value, e.g., "classification", and "description", otherwise NaN or null is fetched.

		#region DescriptionAnnotation

		public string DescriptionAnnotation_Text {
			get {
				return GetAttr<string>("text", null);
			}
		}

		#endregion

		#region PictureMoleculeAnnotation

		public string PictureMoleculeData_ClassName {
			get {
				return GetAttr<string>("class_name", null);
			}
		}

		/// <summary>
		/// NaN, not zero, marks a missing confidence, so callers should test with double.IsNaN
		/// rather than comparing to zero.
		/// </summary>
		public double PictureMoleculeData_Confidence {
			get {
				return GetAttr<double>("confidence", double.NaN);
			}
		}

		public string PictureMoleculeData_Smi {
			get {
				return GetAttr<string>("smi", null);
			}
		}

		#endregion

		public override void Dispose() {
			// Child lists are released only when a reference flag is set, and before base.Dispose
			// so they go while the parent reference is still held.
			if (_RefAccessor.HasRefFlags != RefFlag.None) {
				// https://github.com/docling-project/docling/blob/v2.68.0/docling_core/types/doc/document.py#L768
				// https://github.com/docling-project/docling/blob/v2.68.0/docling_core/types/doc/document.py#L640
				_list_PictureClassification?.Dispose();

				// https://github.com/docling-project/docling/blob/v2.68.0/docling_core/types/doc/document.py#L785
				// https://github.com/docling-project/docling/blob/v2.68.0/docling_core/types/doc/base.py#L191
				// https://github.com/docling-project/docling/blob/v2.68.0/docling_core/types/doc/base.py#L17
				_map_MolSize?.Dispose();
			}

			// Runs on every path, so the base reference is released even when no child lists were
			// ever created.
			base.Dispose();
		}

	}
}
