/*
 * Describes a page's content, either one stream or several read as one, plus the page resources.
 * It builds a single or concatenated reader and a resolver over the page resources only; Objects
 * and VObjs are parallel arrays.
 */
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	[StructLayout(LayoutKind.Auto)]
	struct ContentsData {
		public IndirectObject Container;
		public IndirectObject[] Objects;
		public ValidationObject[] VObjs;
		public int PageResourcesId;
		public string PageResourcesPath;
		public DictAtom PageResources;

		public ContentsData(
			IndirectObject container, IndirectObject[] objList,
			ValidationObject[] vobjList, IndirectObject pageResourcesObj,
			string pageResourcesPath, DictAtom pageResources
		) {
			Container = container;
			Objects = objList;
			VObjs = vobjList;
			// A null resources object is stored as ID 0, which NewResourceResolver treats as a
			// signal to use Container.ID.
			PageResourcesId = pageResourcesObj == null ? 0 :
				pageResourcesObj.ID;
			PageResourcesPath = pageResourcesPath;
			PageResources = pageResources;
		}

		public ContentStream NewContentStream(PdfAValidator validator) {
			ContentStream content;
			// Any count other than one, zero included, uses the concatenated reader; only a single
			// stream is read from raw data here.
			if (Objects.Length != 1) {
				content = new UnmanagedConcatenatedStream(Objects, VObjs);
			} else {
				var obj = Objects[0];
				System.IntPtr data; uint length;
				if (!obj.GetStreamRawData(out data, out length)) {
					validator.ReportStreamRawDataFailure(obj);
					return null;
				}
				content = new ContentStreamData.UnmanagedContentStream(
					VObjs[0], data, length
				);
			}
			content.Validator = validator;
			return content;
		}

		public ResolverBase NewResourceResolver(
			ResolverBase.ResolveObjDelegate resolveObj
		) {
			// A missing or empty page dictionary gives a resolver that finds nothing.
			if (PageResources == null || PageResources.Count <= 0) {
				return new EmptyResolver(resolveObj,
					PageResourcesId != 0 ? PageResourcesId : Container.ID
				);
			} else {
				return new ResourceResolver(resolveObj, PageResources,
					PageResourcesId, PageResourcesPath, null
				);
			}
		}

		sealed class UnmanagedConcatenatedStream
			: Render.UnmanagedConcatenatedStream, IValidationContentStream {
			ValidationObject[] _vobjList;

			public UnmanagedConcatenatedStream(IndirectObject[] objList,
				ValidationObject[] vobjList
			) : base (objList) {
				_vobjList = vobjList;
			}

			public ValidationObject CurrentValidationObject {
				// Indexes VObjs by the base stream's current object index, so VObjs needs an entry
				// for every object in Objects.
				get { return _vobjList[CurrentObjectIndex]; }
			}
		}

		public sealed class ValidationComparer {
			ContentsData _v;

			public ValidationComparer(ref ContentsData v) {
				_v = v;
			}

			public bool EqualTo(ContentsData v) {
				return Equal(_v, v);
			}

			public static bool Equal(ContentsData v0, ContentsData v1) {
				// The same array, or two nulls, skips the element check.
				if (v0.Objects != v1.Objects) {
					if (v0.Objects == null || v1.Objects == null ||
						v0.Objects.Length != v1.Objects.Length) {
						return false;
					}
					for (int i = 0; i < v0.Objects.Length; ++i) {
						// Objects are compared by their native handles, not by wrapper identity.
						if (v0.Objects[i].mIndirectObject != v1.Objects[i].mIndirectObject) {
							return false;
						}
					}
				}
				// Container, VObjs and the resources ID and path take no part in the comparison.
				return Atom.NativeSame(v0.PageResources, v1.PageResources);
			}
		}
	}
}
