/*
 * Describes one PDF stream to validate and builds what is needed to walk it: a content stream over
 * its raw bytes, and a resource resolver chosen by Def.Type that layers the object's own
 * /Resources over fallback resources. ValidationComparer checks whether two descriptions would
 * give the same reports.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
    [StructLayout(LayoutKind.Auto)]
    struct ContentStreamData {
		public DictDef Def;
		public ValidationObject VObj;
		public int FallbackResourcesId;
		public string FallbackResourcesPath;
		public DictAtom FallbackResources;
		public PdfColorProcessing UseColor;

		public ContentStreamData(DictDef def, ValidationObject vobj,
			int fallbackResourcesId, string fallbackResourcesPath,
			DictAtom fallbackResources, PdfColorProcessing useColor
		) {
			Def = def;
			VObj = vobj;
			FallbackResourcesId = fallbackResourcesId;
			FallbackResourcesPath = fallbackResourcesPath;
			FallbackResources = fallbackResources;
			UseColor = useColor;
		}

		public ContentStream NewContentStream(PdfAValidator validator) {
			IntPtr stmData; uint stmLength;
			// On failure the validator reports it and null is returned, so callers must handle a
			// null stream.
			if (!VObj.Object.GetStreamRawData(out stmData, out stmLength)) {
				validator.ReportStreamRawDataFailure(VObj.Object);
				return null;
			}
			var content = new UnmanagedContentStream(VObj, stmData, stmLength);
			content.Validator = validator;
			return content;
		}

		public ResolverBase NewResourceResolver(
			ResolverBase.ResolveObjDelegate resolveObj
		) {
			ResourceResolver fallback = null;
			switch (Def.Type) {
				case PdfObjectType.ContentStream:
				case PdfObjectType.FormXObject:
				case PdfObjectType.Type3GlyphDescription:
				case PdfObjectType.AlphaTransparencyGroupXObject:
				case PdfObjectType.LuminosityTransparencyGroupXObject:
					if (FallbackResources != null && FallbackResources.Count > 0) {
						fallback = new ResourceResolver(resolveObj,
							FallbackResources, FallbackResourcesId,
							FallbackResourcesPath, null
						);
						// A plain content stream uses only the fallback resources and never its
						// own /Resources entry.
						if (Def.Type == PdfObjectType.ContentStream) {
							return fallback;
						}
					}
					// Other types try the object's own /Resources first, chained to the fallback;
					// a plain content stream without fallback resources gets null here and ends in
					// an EmptyResolver.
					var local = Def.Type == PdfObjectType.ContentStream ? null :
						ResolverBase.NewLocalResolver(resolveObj, VObj.Object, fallback);
					return local ?? new EmptyResolver(resolveObj, VObj.Object.ID);
				// Tiling patterns take no fallback, so only their own /Resources count.
				case PdfObjectType.TilingPattern:
					return ResolverBase.NewLocalResolver(resolveObj, VObj.Object, null) ??
						new EmptyResolver(resolveObj, VObj.Object.ID);
				// Other types resolve nothing; reports point at the fallback resources object when
				// its ID is nonzero, otherwise at this object.
				default:
					return new EmptyResolver(resolveObj,
						FallbackResourcesId != 0 ? FallbackResourcesId : VObj.Object.ID
					);
			}
		}

		internal sealed class UnmanagedContentStream
			: Render.UnmanagedContentStream, IValidationContentStream {
			ValidationObject _vobj;

			public UnmanagedContentStream(ValidationObject vobj,
				IntPtr data, uint length
			) : base (vobj.Object, data, length) {
				_vobj = vobj;
			}

			public ValidationObject CurrentValidationObject {
				get { return _vobj; }
			}
		}

		public sealed class ValidationComparer {
			ContentStreamData _v;

			/// <summary>
			/// The struct is copied into _v, so later changes to the caller's value go unseen.
			/// </summary>
			public ValidationComparer(ref ContentStreamData v) {
				_v = v;
			}

			// Checks everything used to define reports for this content stream.
			public bool EqualTo(ContentStreamData v) {
				// UseColor and the fallback ID and path are not compared.
				return 
					_v.Def == v.Def &&
					IndirectObject.NativeSame(_v.VObj.Object, v.VObj.Object) &&
					Atom.NativeSame(_v.FallbackResources, v.FallbackResources);
			}

			/// <summary>
			/// Like EqualTo, but fallback resources are ignored; only the definition and the native
			/// stream object must match.
			/// </summary>
			public bool StreamEqualTo(ContentStreamData v) {
				return
					_v.Def == v.Def &&
					IndirectObject.NativeSame(_v.VObj.Object, v.VObj.Object);
			}
		}
	}
}
