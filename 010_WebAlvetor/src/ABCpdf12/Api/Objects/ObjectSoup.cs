using PdfSharp.Pdf;

namespace WebAlvetor.ABCpdf12.Objects
{
	/// <summary>
	/// The objects of a document by object number: pages come back as Page, form fields as Field.
	/// </summary>
	public class ObjectSoup
	{
		private readonly Doc mDoc;

		internal ObjectSoup(Doc doc)
		{
			mDoc = doc;
		}

		public IndirectObject this[int id]
		{
			get
			{
				PdfDictionary dict = mDoc.GetObject(id) as PdfDictionary;
				if (dict == null)
					return null;
				if (dict.Elements.GetName("/Type") == "/Page")
					return new Page(mDoc, id);
				Field field = mDoc.Form.FindField(id);
				return field != null ? (IndirectObject)field : new IndirectObject(mDoc, id);
			}
		}
	}
}
