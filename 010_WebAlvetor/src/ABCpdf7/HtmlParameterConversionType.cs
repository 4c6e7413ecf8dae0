using System.ComponentModel;

namespace WebAlvetor.ABCpdf7 {
	/// <summary>
	/// The conversion used for the values of HTML parameters.
	/// </summary>
	[Category("Settings")]
	[Description("The conversion used for the values of HTML parameters.")]
	public enum HtmlParameterConversionType {
		/// <summary>
		/// No conversion.
		/// </summary>
		[Category("Settings")]
		[Description("No conversion.")]
		None = 0,
		/// <summary>
		/// Sets the value to the text content of the file pointed to by the value as a URL.
		/// </summary>
		[Category("Settings")]
		[Description("Sets the value to the text content of the file pointed to by the value as a URL.")]
		UrlToTextFileContent = 1,
	}
}
