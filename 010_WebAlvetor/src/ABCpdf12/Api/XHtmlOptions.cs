using WebAlvetor.ABCpdf8;

namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// Options for HTML and URL import. The layout is done by the wkhtmltopdf program whatever
	/// engine is named.
	/// </summary>
	public class XHtmlOptions
	{
		public EngineType Engine { get; set; }
	}
}
