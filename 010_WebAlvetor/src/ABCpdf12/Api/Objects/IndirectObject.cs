namespace WebAlvetor.ABCpdf12.Objects
{
	/// <summary>
	/// An object of a document's object soup, known by its object number.
	/// </summary>
	public class IndirectObject
	{
		internal readonly Doc mDoc;

		internal IndirectObject(Doc doc, int id)
		{
			mDoc = doc;
			ID = id;
		}

		public int ID { get; }
	}
}
