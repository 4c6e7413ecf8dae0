using System.ComponentModel;

namespace WebAlvetor.ABCpdf8 {
	/// <summary>
	/// The delegate called during HTML rendering.
	/// </summary>
	[Category("Settings")]
	[Description("The delegate called during HTML rendering.")]
	public delegate void HtmlEmbedCallback(Doc doc, HtmlEmbedInfo info);
}
