using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.Advanced;
using WebAlvetor.ABCpdf12.Internal;
using WebAlvetor.ABCpdf12.Objects;
using PdfXRect = PdfSharp.Drawing.XRect;

namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// The interactive form of a document: its fields by name, and Stamp, which draws the field
	/// values into the pages and removes the fields.
	/// </summary>
	public class XForm
	{
		private readonly Doc mDoc;

		internal XForm(Doc doc)
		{
			mDoc = doc;
			GenerateAppearances = true;
		}

		/// <summary>
		/// Whether Stamp makes the look of each field from its value (it always does here).
		/// </summary>
		public bool GenerateAppearances { get; set; }

		/// <summary>
		/// The form's NeedAppearances flag, which asks viewers to redraw the fields.
		/// </summary>
		public bool NeedAppearances
		{
			get { return AcroForm != null && AcroForm.Elements.GetBoolean("/NeedAppearances"); }
			set
			{
				if (AcroForm != null)
				{
					mDoc.Modified();
					AcroForm.Elements.SetBoolean("/NeedAppearances", value);
				}
			}
		}

		/// <summary>
		/// The field of that full name, or null.
		/// </summary>
		public Field this[string name]
		{
			get
			{
				foreach (Field field in Fields())
					if (field.Name == name)
						return field;
				return null;
			}
		}

		/// <summary>
		/// Draws the value of every field on the pages of its widgets, then removes the widgets and
		/// the form. Text is placed by the field's quadding (/Q) and font size (/DA); a check box or
		/// radio button that is on gets a cross.
		/// </summary>
		public void Stamp()
		{
			PdfDictionary acro = AcroForm;
			if (acro == null)
				return;
			mDoc.Modified();
			List<PdfDictionary> widgets = new List<PdfDictionary>();
			foreach (Field field in Fields())
			{
				bool button = IsButton(field.mDict);
				string value = field.Value;
				foreach (PdfDictionary widget in Widgets(field.mDict))
				{
					widgets.Add(widget);
					PdfPage page = PageOf(widget);
					PdfArray rect = widget.Elements.GetArray("/Rect");
					if (page == null || rect == null || rect.Elements.Count != 4)
						continue;
					double x1 = rect.Elements.GetReal(0), y1 = rect.Elements.GetReal(1), x2 = rect.Elements.GetReal(2), y2 = rect.Elements.GetReal(3);
					double l = Math.Min(x1, x2), b = Math.Min(y1, y2), r = Math.Max(x1, x2), t = Math.Max(y1, y2);
					if (button)
					{
						string state = widget.Elements.GetName("/AS");
						if (state.Length > 0 && state != "/Off")
							Doc.DrawOnPage(page, l, b, r, t, (g, area) =>
							{
								XPen pen = new XPen(XColors.Black, Math.Max(0.5, area.Height / 10));
								PdfXRect box = area;
								box.Inflate(-area.Width / 5, -area.Height / 5);
								g.DrawLine(pen, box.TopLeft, box.BottomRight);
								g.DrawLine(pen, box.TopRight, box.BottomLeft);
							});
						continue;
					}
					if (string.IsNullOrEmpty(value))
						continue;
					double size = FontSize(field.mDict, t - b);
					PdfItem flags = Inherited(field.mDict, "/Ff");
					bool multiLine = flags is PdfInteger && (((PdfInteger)flags).Value & (int)PdfAcroFieldFlags.Multiline) != 0;
					PdfItem q = Inherited(field.mDict, "/Q") ?? acro.Elements["/Q"];
					double hpos = q is PdfInteger ? ((PdfInteger)q).Value / 2.0 : 0;
					string text = multiLine ? value : Regex.Replace(value, "\r\n|\r|\n", " ");
					Doc.DrawOnPage(page, l + 2, b + 1, r - 2, t - 1, (g, area) =>
						TextLayout.Draw(g, area, TextLayout.Plain(text, size, false), hpos, multiLine ? 0 : 0.5, XBrushes.Black));
				}
			}
			foreach (PdfPage page in mDoc.mDoc.Pages)
			{
				PdfArray annots = page.Elements.GetArray("/Annots");
				if (annots == null)
					continue;
				for (int i = annots.Elements.Count - 1; i >= 0; i--)
				{
					PdfDictionary annot = Resolve(annots.Elements[i]) as PdfDictionary;
					if (annot != null && widgets.Contains(annot))
						annots.Elements.RemoveAt(i);
				}
			}
			mDoc.mDoc.Internals.Catalog.Elements.Remove("/AcroForm");
		}

		internal Field FindField(int id)
		{
			foreach (Field field in Fields())
				if (field.ID == id)
					return field;
			return null;
		}

		internal static string GetValue(PdfDictionary field)
		{
			PdfItem v = Inherited(field, "/V");
			if (v is PdfString)
				return ((PdfString)v).Value;
			if (v is PdfName)
				return v.ToString().TrimStart('/');
			if (v is PdfArray)
			{
				List<string> values = new List<string>();
				foreach (PdfItem item in ((PdfArray)v).Elements)
					values.Add(item is PdfString ? ((PdfString)item).Value : item.ToString());
				return string.Join(", ", values);
			}
			return "";
		}

		/// <summary>
		/// Sets the value. A button takes it as the name of its state, which its widgets show;
		/// other fields drop their old look and ask viewers to draw the new value.
		/// </summary>
		internal void SetValue(PdfDictionary field, string value)
		{
			value = value ?? "";
			mDoc.Modified();
			if (IsButton(field))
			{
				string state = "/" + (value.Length == 0 ? "Off" : value.TrimStart('/'));
				field.Elements["/V"] = new PdfName(state);
				foreach (PdfDictionary widget in Widgets(field))
				{
					PdfDictionary normal = widget.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N");
					widget.Elements["/AS"] = new PdfName(normal != null && normal.Elements.ContainsKey(state) ? state : "/Off");
				}
				return;
			}
			field.Elements["/V"] = new PdfString(value);
			foreach (PdfDictionary widget in Widgets(field))
				widget.Elements.Remove("/AP");
			NeedAppearances = true;
		}

		private PdfDictionary AcroForm
		{
			get { return mDoc.mDoc.Internals.Catalog.Elements.GetDictionary("/AcroForm"); }
		}

		/// <summary>
		/// The terminal fields, with their full names.
		/// </summary>
		private List<Field> Fields()
		{
			List<Field> fields = new List<Field>();
			PdfArray top = AcroForm?.Elements.GetArray("/Fields");
			if (top != null)
				Collect(top, "", fields);
			return fields;
		}

		private void Collect(PdfArray kids, string parent, List<Field> fields)
		{
			foreach (PdfItem item in kids.Elements)
			{
				PdfDictionary dict = Resolve(item) as PdfDictionary;
				if (dict == null)
					continue;
				string part = dict.Elements.GetString("/T");
				string name = part.Length == 0 ? parent : parent.Length == 0 ? part : parent + "." + part;
				PdfArray children = dict.Elements.GetArray("/Kids");
				bool hasFieldKids = false;
				if (children != null)
					foreach (PdfItem child in children.Elements)
						if (Resolve(child) is PdfDictionary kid && kid.Elements.ContainsKey("/T"))
							hasFieldKids = true;
				if (hasFieldKids)
					Collect(children, name, fields);
				else
					fields.Add(new Field(mDoc, dict.IsIndirect ? PdfInternals.GetObjectNumber(dict) : 0, dict, name));
			}
		}

		private static List<PdfDictionary> Widgets(PdfDictionary field)
		{
			List<PdfDictionary> widgets = new List<PdfDictionary>();
			if (field.Elements.ContainsKey("/Rect"))
				widgets.Add(field);
			PdfArray kids = field.Elements.GetArray("/Kids");
			if (kids != null)
				foreach (PdfItem kid in kids.Elements)
					if (Resolve(kid) is PdfDictionary widget)
						widgets.Add(widget);
			return widgets;
		}

		private PdfPage PageOf(PdfDictionary widget)
		{
			foreach (PdfPage page in mDoc.mDoc.Pages)
			{
				PdfArray annots = page.Elements.GetArray("/Annots");
				if (annots != null)
					foreach (PdfItem item in annots.Elements)
						if (ReferenceEquals(Resolve(item), widget))
							return page;
			}
			return null;
		}

		/// <summary>
		/// The font size of the field's default appearance; an automatic size (0) follows the
		/// height of the box.
		/// </summary>
		private double FontSize(PdfDictionary field, double height)
		{
			PdfItem da = Inherited(field, "/DA") ?? AcroForm.Elements["/DA"];
			Match m = Regex.Match(da is PdfString ? ((PdfString)da).Value : "", @"([0-9.]+)\s+Tf");
			double size;
			if (m.Success && double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out size) && size > 0)
				return size;
			return Math.Max(4, Math.Min(12, height * 0.7));
		}

		private static bool IsButton(PdfDictionary field)
		{
			PdfItem type = Inherited(field, "/FT");
			return type is PdfName && type.ToString() == "/Btn";
		}

		private static PdfItem Inherited(PdfDictionary dict, string key)
		{
			for (int depth = 0; dict != null && depth < 32; depth++)
			{
				PdfItem item = Resolve(dict.Elements[key]);
				if (item != null)
					return item;
				dict = Resolve(dict.Elements["/Parent"]) as PdfDictionary;
			}
			return null;
		}

		private static PdfItem Resolve(PdfItem item)
		{
			return item is PdfReference ? ((PdfReference)item).Value : item;
		}
	}
}
