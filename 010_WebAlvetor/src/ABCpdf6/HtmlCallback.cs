namespace WebAlvetor.ABCpdf6
{
	/// <summary>
	/// The delegate called during HTML rendering.
	/// </summary>
	[System.ComponentModel.Category("Settings")]
	[System.ComponentModel.Description("The delegate called during HTML rendering.")]
	public delegate void HtmlCallback(string stage, object page);
}
