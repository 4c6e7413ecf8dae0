using System.ComponentModel;

namespace WebAlvetor.ABCpdf8 {
	/// <summary>
	/// The content type of the embedded file.
	/// </summary>
	[Category("Settings")]
	[Description("The content type of the embedded file.")]
	public enum HtmlEmbedType {
		/// <summary>
		/// No content.
		/// </summary>
		[Category("Settings")]
		[Description("No content.")]
		None = 0,

		/// <summary>
		/// SWF file.
		/// </summary>
		[Category("Settings")]
		[Description("SWF file.")]
		Swf = 1,
	}
}
