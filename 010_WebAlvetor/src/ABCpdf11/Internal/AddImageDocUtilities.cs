/*
 * Draws one page of a source document onto the current page of a destination document and can
 * bring that page's annotations and form fields along. The main AddImageDoc overload saves both
 * documents' page, orientation and unit settings. It switches both to bottom-up points to build a
 * transform from the source rectangle to the destination rectangle, then draws the page. It copies
 * the annotations through an object subset and rescales their geometry, border widths and font
 * sizes when that transform moves the media box corners. The alpha overload runs this path, then
 * inserts one ExtGState into the drawn layer's content and into the copied annotations' appearance
 * streams.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal
{
	internal static class AddImageDocUtilities
	{
		/// <summary>
		/// Passes no native state; alpha is a plain double here, so it is always range-checked.
		/// </summary>
		public static int AddImageDoc(Doc dst, Doc src, int page, XRect rect, bool addAnnotations, double alpha)
		{
			return AddImageDoc(dst, src, page, rect, addAnnotations, alpha, IntPtr.Zero);
		}

		/// <summary>
		/// alpha is on a 0–255 scale. Null or 255 leaves the drawing opaque and skips the
		/// transparency step entirely. The annotation list is filled during the draw so the same
		/// graphics state can later reach their appearances.
		/// </summary>
		public static int AddImageDoc(Doc dst, Doc src, int page, XRect rect, bool addAnnotations, double? alpha, IntPtr state)
		{
			if (alpha != null && (alpha < 0.0 || alpha > 255.0))
			{
				throw new ArgumentOutOfRangeException("alpha");
			}
			List<int> annotationIDs = new List<int>();
			int result = AddImageDoc(dst, src, page, rect, addAnnotations, annotationIDs, state);
			try
			{
				// Converts to an opacity fraction; e.g. alpha 127.5 gives 0.5, applied to both
				// fill and stroke.
				if (alpha != null && alpha.Value < 255.0)
				{
					string gsName = null;
					int gs = 0;
					ApplyAlphaToLastLayer(dst, alpha.Value / 255.0, out gsName, out gs);
					foreach (int annotationID in annotationIDs)
					{
						ApplyAlphaToAnnotation(dst, annotationID, gsName, gs);
					}
				}
			}
			catch (Exception innerException)
			{
				// The page and annotations were already added before this point, so this exception
				// does not undo them.
				throw PDFException.Create("Unable to apply alpha to page layer.", innerException);
			}
			return result;
		}

		/// <summary>
		/// Works on the layer counted back from the end by doc.Layer. It takes the first name
		/// starting with /Iabc in that layer's content and places a "gs" operator in front of it.
		/// </summary>
		private static void ApplyAlphaToLastLayer(Doc doc, double alpha, out string gsName, out int gs)
		{
			Page page = (Page)doc.ObjectSoup[doc.Page];
			StreamObject[] layers = page.GetLayers();
			StreamObject layer = layers[layers.Length - doc.Layer];
			// Decompressing first lets GetText return readable content operators.
			layer.Decompress();
			string content = layer.GetText();
			int start = content.IndexOf("/Iabc");
			int end = content.IndexOf(" ", start);
			string imageName = content.Substring(start, end - start);
			// Resolves the image name through the page resources so that XObject can be marked as
			// a transparency group.
			int xobjectID = doc.GetInfoInt(doc.Page, "/Resources*/XObject*" + imageName + ":Ref");
			AddGraphicsStateWithAlpha(doc, alpha, doc.Page, out gsName, out gs);
			SetGroupTransparency(doc, xobjectID);
			// Replace changes every occurrence of the name, so each use of that image is preceded
			// by the graphics state.
			content = content.Replace(imageName, string.Format("{0} gs\r\n{1}", gsName, imageName));
			layer.SetText(content);
		}

		/// <summary>
		/// Reuses an ExtGState already registered under the same name in the container's resources.
		/// Repeated calls with the same opacity therefore share one object. /ca sets fill opacity
		/// and /CA sets stroke opacity.
		/// </summary>
		private static void AddGraphicsStateWithAlpha(Doc doc, double alpha, int containerID, out string gsName, out int gs)
		{
			string alphaText = NumAtom.Encode(alpha);
			gsName = "/Alpha" + alphaText;
			string path = "/Resources/ExtGState" + gsName + ":Ref";
			gs = doc.GetInfoInt(containerID, path);
			if (gs == 0)
			{
				gs = doc.AddObject(string.Format("<< /Type /ExtGState /ca {0} /CA {1} >>", alphaText, alphaText));
				doc.SetInfo(containerID, path, gs);
			}
		}

		/// <summary>
		/// Marks the XObject as a transparency group in the DeviceRGB colour space.
		/// </summary>
		private static void SetGroupTransparency(Doc doc, int xobjID)
		{
			doc.SetInfo(xobjID, "/Group/Type", "/Group");
			doc.SetInfo(xobjID, "/Group/S", "/Transparency");
			doc.SetInfo(xobjID, "/Group/CS", "/DeviceRGB");
		}

		/// <summary>
		/// /AP values are either an appearance stream or a dictionary of named states, each holding
		/// a stream; both levels are handled. A missing annotation or /AP is skipped without error.
		/// </summary>
		private static void ApplyAlphaToAnnotation(Doc doc, int id, string gsName, int gsID)
		{
			IndirectObject annotation = doc.ObjectSoup[id];
			if (annotation == null)
			{
				return;
			}
			DictAtom appearances = annotation.Resolve(Atom.GetItem(doc.ObjectSoup[id].Atom, "AP")) as DictAtom;
			if (appearances == null)
			{
				return;
			}
			Atom[] values = appearances.GetValues();
			foreach (Atom atom in values)
			{
				StreamObject xobj = annotation.ResolveObj(atom) as StreamObject;
				if (xobj != null)
				{
					ApplyAlphaToFormXObject(doc, xobj, gsName, gsID);
					continue;
				}
				DictAtom states = annotation.Resolve(atom) as DictAtom;
				if (states == null)
				{
					continue;
				}
				Atom[] stateValues = states.GetValues();
				foreach (Atom stateAtom in stateValues)
				{
					xobj = (annotation.ResolveObj(stateAtom) as StreamObject);
					if (xobj != null)
					{
						ApplyAlphaToFormXObject(doc, xobj, gsName, gsID);
					}
				}
			}
		}

		/// <summary>
		/// Registers the shared state object under the same name in the stream's own resources and
		/// prefixes the content with the gs operator. Errors are swallowed so one bad appearance
		/// does not stop the others.
		/// </summary>
		private static void ApplyAlphaToFormXObject(Doc doc, StreamObject xobj, string gsName, int gsID)
		{
			try
			{
				xobj.Decompress();
				doc.SetInfo(xobj.ID, "/Resources/ExtGState" + gsName + ":Ref", gsID);
				SetGroupTransparency(doc, xobj.ID);
				xobj.SetText(gsName + " gs\r\n" + xobj.GetText());
			}
			catch
			{
			}
		}

		public static int AddImageDoc(Doc dst, Doc src, int page, XRect rect, bool addAnnotations, List<int> annotationIDs)
		{
			return AddImageDoc(dst, src, page, rect, addAnnotations, annotationIDs, IntPtr.Zero);
		}

		public static int AddImageDoc(Doc dst, Doc src, int page, XRect rect, bool addAnnotations, List<int> annotationIDs, IntPtr state)
		{
			// These five settings are changed below and restored in the finally block, whether
			// drawing succeeds or throws.
			int srcPage = src.Page;
			bool srcTopDown = src.TopDown;
			UnitType srcUnits = src.Units;
			bool dstTopDown = dst.TopDown;
			UnitType dstUnits = dst.Units;
			try
			{
				if (page < 1 || page > src.PageCount)
				{
					throw new ArgumentOutOfRangeException("page");
				}
				src.PageNumber = page;
				// Both documents use bottom-up points so the transform below is built in a single
				// coordinate system.
				src.TopDown = (dst.TopDown = false);
				dst.Units = (src.Units = UnitType.Point);
				XTransform xform = null;
				if (addAnnotations)
				{
					// With no rect, the source media box is the source rectangle. The transform
					// maps it onto dst.Rect and then through dst.Transform.
					xform = new XTransform((rect == null) ? new XRect(src.MediaBox.String) : rect, dst.Rect);
					xform.PostMultiply(dst.Transform);
				}
				// Restores src's current page before drawing; the page to draw is passed
				// explicitly.
				src.Page = srcPage;
				int result = dst.AddImageDoc(src, page, rect, state);
				if (addAnnotations)
				{
					if (annotationIDs == null)
					{
						// A list created here stays local, so the caller does not receive the
						// annotation IDs.
						annotationIDs = new List<int>();
					}
					bool hasFields = CopyAnnotationsAndFields(src, page, dst, annotationIDs);
					// Rescaling is skipped when every media box corner moves less than sqrt(0.5)
					// points on each axis.
					if (!IsIdentity(xform, src.MediaBox))
					{
						ResizeAnnotations(dst, annotationIDs, xform);
						if (hasFields)
						{
							// Receives the annotation IDs, so only /DA entries on the copied
							// annotation objects are rescaled.
							ResizeFields(dst, annotationIDs, xform);
						}
					}
				}
				return result;
			}
			finally
			{
				src.Page = srcPage;
				src.TopDown = srcTopDown;
				src.Units = srcUnits;
				dst.TopDown = dstTopDown;
				dst.Units = dstUnits;
			}
		}

		/// <summary>
		/// Returns true when at least one source field was reached from the page's annotations and
		/// added to the destination /AcroForm /Fields.
		/// </summary>
		private static bool CopyAnnotationsAndFields(Doc src, int pageNumber, Doc dst, List<int> annotationIDs)
		{
			bool result = false;
			int fieldCount = src.Form.Fields.Count;
			// Maps each field's object ID to its index in Form.Fields, so copied objects can be
			// matched back to fields.
			SortedDictionary<int, int> fieldIndexes = new SortedDictionary<int, int>();
			int[] fieldIDs = new int[fieldCount];
			bool[] fieldUsed = new bool[fieldCount];
			for (int i = 0; i < fieldCount; i++)
			{
				Field field = src.Form.Fields[i];
				fieldIndexes[field.ID] = i;
				fieldIDs[i] = field.ID;
			}
			Page page = src.ObjectSoup.Catalog.Pages.GetPage(pageNumber);
			Annotation[] annotations = page.GetAnnotations();
			ObjectSoupSubset subset = new ObjectSoupSubset(src.ObjectSoup);
			// Copied references to objects of type Page or Catalog are redirected to the
			// destination's current page and root.
			subset.RemapTypes["Page"] = dst.Page;
			subset.RemapTypes["Catalog"] = dst.Root;
			DictAtom acroFormDR = (fieldCount > 0) ? GetAcroFormDR(src) : null;
			// The form's default resources join the subset before the annotations, so their
			// objects are copied and remapped in the same pass.
			subset.AddFamily(acroFormDR);
			foreach (Annotation annotation in annotations)
			{
				if (annotation == null)
				{
					continue;
				}
				subset.AddFamily(annotation);
				// Scans the whole subset built so far. Any field reachable from an annotation
				// counts as used.
				foreach (IndirectObject obj in subset.Objects)
				{
					int index;
					if (fieldIndexes.TryGetValue(obj.ID, out index))
					{
						fieldUsed[index] = true;
					}
				}
			}
			// Objects are copied once, after all families are gathered; RemapIDs then holds the
			// new IDs used below.
			subset.CopyTo(dst.ObjectSoup);
			foreach (Annotation annotation in annotations)
			{
				if (annotation != null)
				{
					int newID = subset.RemapIDs[annotation.ID];
					dst.SetInfo(dst.Page, "/Annots*[]:Ref", newID);
					annotationIDs.Add(newID);
				}
			}
			for (int i = 0; i < fieldCount; i++)
			{
				if (fieldUsed[i])
				{
					int fieldID = subset.RemapIDs[fieldIDs[i]];
					dst.SetInfo(dst.Root, "/AcroForm*/Fields*[]:Ref", fieldID);
					result = true;
				}
			}
			// Merges the source default resources into the destination, category by category (for
			// example fonts).
			if (result && acroFormDR != null)
			{
				Catalog catalog = dst.ObjectSoup.Catalog;
				DictAtom acroForm = catalog.Resolve(Atom.GetItem(catalog.Atom, "AcroForm")) as DictAtom;
				DictAtom dr = catalog.Resolve(Atom.GetItem(acroForm, "DR")) as DictAtom;
				if (dr == null)
				{
					dr = (Atom.SetItem(acroForm, "DR", new DictAtom()) as DictAtom);
				}
				foreach (KeyValuePair<string, Atom> category in acroFormDR)
				{
					DictAtom srcCategory = category.Value as DictAtom;
					if (srcCategory == null)
					{
						continue;
					}
					DictAtom dstCategory = catalog.Resolve(Atom.GetItem(dr, category.Key)) as DictAtom;
					if (dstCategory == null)
					{
						dstCategory = (Atom.SetItem(dr, category.Key, new DictAtom()) as DictAtom);
					}
					foreach (KeyValuePair<string, Atom> entry in srcCategory)
					{
						// On a name clash the destination entry wins and the source entry is
						// dropped.
						if (dstCategory.Contains(entry.Key))
						{
							continue;
						}
						// Only indirect references are carried over; direct values are skipped.
						RefAtom srcRef = entry.Value as RefAtom;
						if (srcRef == null)
						{
							continue;
						}
						RefAtom dstRef = new RefAtom();
						dstCategory.Add(entry.Key, dstRef);
						int newRefID = 0;
						if (subset.RemapIDs.TryGetValue(srcRef.ID, out newRefID))
						{
							dstRef.ID = newRefID;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when there is no catalog or no /AcroForm.
		/// </summary>
		private static DictAtom GetAcroFormDR(Doc src)
		{
			Catalog catalog = src.ObjectSoup.Catalog;
			DictAtom acroForm = ((catalog != null) ? (catalog.Resolve(Atom.GetItem(catalog.Atom, "AcroForm")) as DictAtom) : null);
			if (acroForm == null)
			{
				return null;
			}
			return catalog.Resolve(Atom.GetItem(acroForm, "DR")) as DictAtom;
		}

		/// <summary>
		/// Compares each corner of the rectangle with its transformed position. A 0.5-point shift
		/// counts as identity. A 1.01 scale on a 612-point-wide box moves a corner about 6 points,
		/// so it does not.
		/// </summary>
		private static bool IsIdentity(XTransform xform, XRect src)
		{
			XPoint[] corners = src.GetCorners();
			XPoint[] transformed = src.GetCorners();
			xform.TransformPoints(transformed);
			int count = Math.Min(corners.Length, transformed.Length);
			double tolerance = Math.Sqrt(0.5);
			for (int i = 0; i < count; i++)
			{
				if (Math.Abs(corners[i].X - transformed[i].X) >= tolerance)
				{
					return false;
				}
				if (Math.Abs(corners[i].Y - transformed[i].Y) >= tolerance)
				{
					return false;
				}
			}
			return true;
		}

		private static void ResizeAnnotations(Doc doc, List<int> annotationIDs, XTransform xform)
		{
			double lengthScale = GetLengthScale(xform);
			foreach (int annotationID in annotationIDs)
			{
				Annotation annotation = doc.ObjectSoup[annotationID] as Annotation;
				if (annotation == null)
				{
					continue;
				}
				TransformRect(annotation, "Rect", xform);
				Atom bs = Atom.GetItem(annotation.Atom, "BS");
				Atom border = Atom.GetItem(annotation.Atom, "Border");
				// When neither border form is present, the implied [0 0 1] is written so it can be
				// scaled; a uniform scale of 2 gives [0 0 2].
				if (bs == null && border == null)
				{
					Atom.SetItem(annotation.Atom, "Border", Atom.FromString("[ 0 0 1 ]"));
				}
				TransformLengthsBorder(annotation, "Border", xform);
				if (bs != null)
				{
					NumAtom width = annotation.Resolve(Atom.GetItem(bs, "W")) as NumAtom;
					// A /BS without /W gets a width of 1 so the scaling below has a value to
					// change.
					if (width == null)
					{
						Atom.SetItem(bs, "W", Atom.FromString("1"));
					}
				}
				TransformLength(annotation, "BS", "W", lengthScale);
				TransformLengths(annotation, "BS", "W", lengthScale);
				TransformPoints(annotation, "QuadPoints", xform);
				TransformPoints(annotation, "CL", xform);
				// InkList is an array of point arrays, each transformed separately.
				TransformPointsArrays(annotation, "InkList", xform);
				TransformPoints(annotation, "L", xform);
				TransformLength(annotation, "LL", lengthScale);
				TransformLength(annotation, "LLE", lengthScale);
				TransformLength(annotation, "LLO", lengthScale);
				TransformLengths(annotation, "RD", lengthScale);
				TransformPoints(annotation, "Vertices", xform);
				Atom fixedPrint = Atom.GetItem(annotation.Atom, "FixedPrint");
				// The existing /FixedPrint matrix is followed by xform. If no matrix exists,
				// composition starts from a default XTransform.
				if (fixedPrint != null)
				{
					Atom matrix = Atom.GetItem(fixedPrint, "Matrix");
					XTransform matrixTransform = new XTransform();
					if (matrix != null)
					{
						matrixTransform.String = matrix.ToString();
					}
					matrixTransform.PostMultiply(xform);
					Atom.SetItem(fixedPrint, "Matrix", Atom.FromString("[" + matrixTransform.String + "]"));
				}
				// Scales the font size inside rich text (/RC) and rich default values (/RV).
				TransformLengthsRichText(annotation, "RC", lengthScale);
				TransformLengthsRichText(annotation, "RV", lengthScale);
			}
		}

		/// <summary>
		/// Rewrites the font size that precedes the last "Tf" in each /DA. For "/Helv 12 Tf 0 g",
		/// end stops at index 7 and start at 6, so "12" is read; at scale 0.5 it becomes "/Helv 6
		/// Tf 0 g".
		/// </summary>
		private static void ResizeFields(Doc doc, List<int> fieldIDs, XTransform xform)
		{
			double lengthScale = GetLengthScale(xform);
			foreach (int fieldID in fieldIDs)
			{
				IndirectObject field = doc.ObjectSoup[fieldID];
				StringAtom da = field.Resolve(Atom.GetItem(field.Atom, "DA")) as StringAtom;
				if (da == null)
				{
					continue;
				}
				string text = da.Text;
				int end = text.LastIndexOf("Tf", StringComparison.Ordinal) - 1;
				for (; end > 0 && char.IsWhiteSpace(text[end]); end--)
				{
				}
				// No "Tf", or nothing before it, leaves the string unchanged.
				if (end <= 0)
				{
					continue;
				}
				int start = end;
				for (; start > 0 && (char.IsNumber(text[start]) || text[start] == '.'); start--)
				{
				}
				// A number that runs back to the start of the string is not rewritten.
				if (start <= 0)
				{
					continue;
				}
				start++;
				string sizeText = text.Substring(start, end - start + 1);
				double size;
				Utilities.TryParseDouble(sizeText, out size);
				size *= lengthScale;
				da.Text = text.Substring(0, start) + NumAtom.Encode(size) + text.Substring(end + 1);
			}
		}

		/// <summary>
		/// Stores the bounding box of the transformed corners, so rotation yields an axis-aligned
		/// box; a 100×20 rectangle rotated 90 degrees becomes 20×100.
		/// </summary>
		private static void TransformRect(IndirectObject io, string name, XTransform xform)
		{
			ArrayAtom array = io.Resolve(Atom.GetItem(io.Atom, name)) as ArrayAtom;
			if (array != null)
			{
				XRect rect = new XRect(array.ToString());
				rect = XRect.FromPoints(xform.TransformPoints(rect.GetCorners()));
				Atom.SetItem(io.Atom, name, Atom.FromString("[" + rect.String + "]"));
			}
		}

		private static void TransformPoints(IndirectObject io, string name, XTransform xform)
		{
			ArrayAtom array = io.Resolve(Atom.GetItem(io.Atom, name)) as ArrayAtom;
			TransformPoints(io, array, xform);
		}

		private static void TransformPointsArrays(IndirectObject io, string name, XTransform xform)
		{
			ArrayAtom list = io.Resolve(Atom.GetItem(io.Atom, name)) as ArrayAtom;
			if (list == null)
			{
				return;
			}
			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				ArrayAtom points = io.Resolve(list[i]) as ArrayAtom;
				TransformPoints(io, points, xform);
			}
		}

		/// <summary>
		/// Reads values as x,y pairs and ignores a trailing odd element. Pairs that are not both
		/// numbers stay unchanged. Matching atoms are edited in place.
		/// </summary>
		private static void TransformPoints(IndirectObject io, ArrayAtom array, XTransform xform)
		{
			if (array == null)
			{
				return;
			}
			int count = array.Count / 2;
			for (int i = 0; i < count; i++)
			{
				NumAtom xAtom = io.Resolve(array[i * 2]) as NumAtom;
				NumAtom yAtom = io.Resolve(array[i * 2 + 1]) as NumAtom;
				if (xAtom != null && yAtom != null)
				{
					double x = xAtom.Real;
					double y = yAtom.Real;
					xform.TransformPoint(ref x, ref y);
					xAtom.Real = x;
					yAtom.Real = y;
				}
			}
		}

		private static double GetLengthScale(XTransform xform)
		{
			// Uses the lengths of the transformed unit axes, so rotation does not change the scale.
			// Scales of 2 and 0.5 give 1.25.
			double scaleX = Math.Sqrt(xform.Elements[0] * xform.Elements[0] + xform.Elements[1] * xform.Elements[1]);
			double scaleY = Math.Sqrt(xform.Elements[2] * xform.Elements[2] + xform.Elements[3] * xform.Elements[3]);
			return (scaleX + scaleY) / 2.0;
		}

		/// <summary>
		/// Scales a number nested one dictionary deep, such as /BS /W.
		/// </summary>
		private static void TransformLength(IndirectObject io, string name1, string name2, double scale)
		{
			DictAtom dict = io.Resolve(Atom.GetItem(io.Atom, name1)) as DictAtom;
			if (dict != null)
			{
				NumAtom length = io.Resolve(Atom.GetItem(dict, name2)) as NumAtom;
				if (length != null)
				{
					length.Real *= scale;
				}
			}
		}

		private static void TransformLength(IndirectObject io, string name, double scale)
		{
			NumAtom length = io.Resolve(Atom.GetItem(io.Atom, name)) as NumAtom;
			if (length != null)
			{
				length.Real *= scale;
			}
		}

		private static void TransformLengths(IndirectObject io, string name1, string name2, double scale)
		{
			DictAtom dict = io.Resolve(Atom.GetItem(io.Atom, name1)) as DictAtom;
			if (dict != null)
			{
				ArrayAtom array = io.Resolve(Atom.GetItem(dict, name2)) as ArrayAtom;
				TransformLengths(io, array, scale);
			}
		}

		private static void TransformLengths(IndirectObject io, string name, double scale)
		{
			ArrayAtom array = io.Resolve(Atom.GetItem(io.Atom, name)) as ArrayAtom;
			TransformLengths(io, array, scale);
		}

		private static void TransformLengths(IndirectObject io, ArrayAtom array, double scale)
		{
			if (array == null)
			{
				return;
			}
			int count = array.Count;
			for (int i = 0; i < count; i++)
			{
				NumAtom length = io.Resolve(array[i]) as NumAtom;
				if (length != null)
				{
					length.Real *= scale;
				}
			}
		}

		/// <summary>
		/// Border is [horizontal radius, vertical radius, width, dashes]. Radii use the x and y
		/// axis scales; width and dashes use their mean. With x-scale 2 and y-scale 1, [4 4 1]
		/// becomes [8 4 1.5].
		/// </summary>
		private static void TransformLengthsBorder(IndirectObject io, string name, XTransform xform)
		{
			ArrayAtom border = io.Resolve(Atom.GetItem(io.Atom, name)) as ArrayAtom;
			if (border == null)
			{
				return;
			}
			double[] scales = new double[3];
			scales[0] = Math.Sqrt(xform.Elements[0] * xform.Elements[0] + xform.Elements[1] * xform.Elements[1]);
			scales[1] = Math.Sqrt(xform.Elements[2] * xform.Elements[2] + xform.Elements[3] * xform.Elements[3]);
			scales[2] = (scales[0] + scales[1]) / 2.0;
			int count = border.Count;
			for (int i = 0; i < count; i++)
			{
				if (i < 3)
				{
					NumAtom length = io.Resolve(border[i]) as NumAtom;
					if (length != null)
					{
						length.Real *= scales[i];
					}
				}
				else if (i == 3)
				{
					ArrayAtom dashes = io.Resolve(border[i]) as ArrayAtom;
					if (dashes != null)
					{
						TransformLengths(io, dashes, scales[2]);
					}
				}
			}
		}

		/// <summary>
		/// Only the last "font-size" value ending in "pt" is scaled; e.g. "font-size:12pt" at scale
		/// 0.5 becomes "font-size:6pt".
		/// </summary>
		private static void TransformLengthsRichText(IndirectObject io, string name, double scale)
		{
			Atom item = Atom.GetItem(io.Atom, name);
			if (item == null)
			{
				return;
			}
			string text = null;
			StringAtom stringAtom = io.Resolve(item) as StringAtom;
			StreamObject streamObject = io.ResolveObj(item) as StreamObject;
			// A stream value is decompressed to read it and then recompressed. The scaled text is
			// later written as a new string that replaces the stream entry.
			if (streamObject != null && streamObject.Decompress())
			{
				text = streamObject.GetText();
				streamObject.Compress();
			}
			else if (stringAtom != null)
			{
				text = stringAtom.Text;
			}
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			int start = text.LastIndexOf("font-size", StringComparison.OrdinalIgnoreCase);
			if (start < 0)
			{
				return;
			}
			start = text.IndexOf(":", start, StringComparison.Ordinal);
			if (start < 0)
			{
				return;
			}
			start++;
			int end = text.IndexOf("pt", start, StringComparison.OrdinalIgnoreCase);
			if (end < 0)
			{
				return;
			}
			string sizeText = text.Substring(start, end - start);
			double size;
			if (!Utilities.TryParseDouble(sizeText, out size))
			{
				return;
			}
			size *= scale;
			if (stringAtom == null)
			{
				stringAtom = (Atom.SetItem(io.Atom, name, new StringAtom()) as StringAtom);
			}
			stringAtom.Text = text.Substring(0, start) + NumAtom.Encode(size) + text.Substring(end);
		}
	}
}
