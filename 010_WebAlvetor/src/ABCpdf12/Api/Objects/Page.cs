namespace WebAlvetor.ABCpdf12.Objects
{
	/// <summary>
	/// A page object of a document.
	/// </summary>
	public class Page : IndirectObject
	{
		internal Page(Doc doc, int id) : base(doc, id) { }
	}
}
