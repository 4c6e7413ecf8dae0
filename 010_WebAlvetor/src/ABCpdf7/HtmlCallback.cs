using System.ComponentModel;

namespace WebAlvetor.ABCpdf7 {
	/// <summary>
	/// The delegate called during HTML rendering.
	/// </summary>
	[Category("Settings")]
	[Description("The delegate called during HTML rendering.")]
	public delegate void HtmlCallback(string stage, object page);
}
