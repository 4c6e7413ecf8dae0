/*
 * Reads the four edges and the coordinate origin of a Python bounding box through attribute
 * lookups, passing NaN as the default for each edge. Static helpers compute width and height from
 * raw edge values.
 */
using System;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling {
	/// <summary>
	/// https://github.com/docling-project/docling-core/blob/v2.64.0/docling_core/types/doc/base.py#L85
	/// </summary>
	sealed unsafe class BoundingBox : CachingDependentRef {
		public BoundingBox(DocumentCache cache, in NewReference reference) : base(cache, in reference) { }
		public BoundingBox(DocumentCache cache, BorrowedReference reference) : base(cache, reference) { }

		public double L {
			get {
				return GetAttr<double>("l", double.NaN);
			}
		}

		public double T {
			get {
				return GetAttr<double>("t", double.NaN);
			}
		}

		public double R {
			get {
				return GetAttr<double>("r", double.NaN);
			}
		}

		public double B {
			get {
				return GetAttr<double>("b", double.NaN);
			}
		}

		public string CoordOrigin {
			get {
				return GetAttrEnumValueStr("coord_origin", this._cache.CoordOriginClass, null);
			}
		}

		#region Utils for future use (always "l = 0" is enough at present)

		/// <summary>
		/// https://github.com/docling-project/docling-core/blob/v2.64.0/docling_core/types/doc/base.py#L162-L163
		/// </summary>
		public static double Width(double l, double r) {
			// Signed difference with no ordering check: l = 10 and r = 40 give 30, while r below l
			// gives a negative width.
			return (r - l);
		}

		/// <summary>
		/// https://github.com/docling-project/docling-core/blob/v2.64.0/docling_core/types/doc/base.py#L168-L169
		/// </summary>
		public static double Height(double t, double b) {
			// The absolute value makes height independent of origin direction: t = 100, b = 20 and
			// t = 20, b = 100 both give 80.
			return Math.Abs(t - b);
		}

		#endregion

	}
}
