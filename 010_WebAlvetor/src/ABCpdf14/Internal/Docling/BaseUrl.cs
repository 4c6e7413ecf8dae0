/*
 * Wraps a Python URL object as the first member of a two-way union with PythonPath, so code
 * holding an IRefUnion can tell which type it has and read the URL text. The union members are
 * implemented explicitly, so they are reachable only through the interface. TypeNum reports 1,
 * AsType1 returns this object and AsType2 returns null.
 */
using System.Diagnostics;
using System.Linq;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling {
	/// <summary>
	/// Only used in BaseItem.get_all_comments_as_markdown.<br />
	/// https://github.com/docling-project/docling/blob/v2.68.0/docling_core/types/doc/document.py#L501-L503
	/// </summary>
	sealed unsafe class BaseUrl : CachingDependentRef, IRefUnion<BaseUrl, PythonPath> {
		/// <summary>
		/// https://github.com/pydantic/pydantic/blob/v2.12.5/pydantic/networks.py#L695<br />
		/// https://github.com/pydantic/pydantic/blob/v2.12.5/pydantic/networks.py#L729
		/// </summary>
		public BaseUrl(DocumentCache cache, in NewReference reference) : base(cache, in reference) { }
		public BaseUrl(DocumentCache cache, BorrowedReference reference) : base(cache, reference) { }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DocumentCache IRefUnion<BaseUrl, PythonPath>.Cache {
			get {
				return _cache;
			}
		}

		int IRefUnion<BaseUrl, PythonPath>.TypeNum {
			get {
				// 1 marks the union's first type, BaseUrl, so callers that check TypeNum know
				// AsType1 is the non-null member.
				return 1;
			}
		}

		BaseUrl IRefUnion<BaseUrl, PythonPath>.AsType1 {
			get {
				return this;
			}
		}

		PythonPath IRefUnion<BaseUrl, PythonPath>.AsType2 {
			get {
				return null;
			}
		}

		/// <summary>
		/// Calls the wrapped object's Python unicode_string method and returns its result as a C#
		/// string.
		/// </summary>
		public string UnicodeString {
			get {
				// https://github.com/pydantic/pydantic/blob/v2.12.5/pydantic/networks.py#L847
				return InvokeMethod<string>("unicode_string", true);
			}
		}

		// [Note]
		// This program uses only "unicode_string" from pydantic_core.Url or AnyUrl at present.
	}
}
