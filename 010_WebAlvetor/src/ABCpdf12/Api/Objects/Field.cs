using PdfSharp.Pdf;

namespace WebAlvetor.ABCpdf12.Objects
{
	/// <summary>
	/// A form field. Name is the full name (parent names joined by '.'); Value is the text of the
	/// field, or the state name of a check box or radio button.
	/// </summary>
	public class Field : IndirectObject
	{
		internal readonly PdfDictionary mDict;

		internal Field(Doc doc, int id, PdfDictionary dict, string name) : base(doc, id)
		{
			mDict = dict;
			Name = name;
		}

		public string Name { get; }

		public string Value
		{
			get { return XForm.GetValue(mDict); }
			set { mDoc.Form.SetValue(mDict, value); }
		}
	}
}
