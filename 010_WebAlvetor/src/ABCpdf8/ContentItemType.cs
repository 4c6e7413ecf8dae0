using System.ComponentModel;

namespace WebAlvetor.ABCpdf8 {
	/// <summary>
	/// Content items to process.
	/// </summary>
	[Category("Settings")]
	[Description("Content items to process.")]
	public enum ContentItemType {
		/// <summary>
		/// Use module-specific default settings.
		/// </summary>
		[Category("Settings")]
		[Description("Use module-specific default settings.")]
		Default,

		///<summary>
		/// Import only main content.
		/// </summary>
		[Category("Settings")]
		[Description("Import only main content.")]
		Content,

		///<summary>
		/// Import main content and mark-up.
		/// </summary>
		[Category("Settings")]
		[Description("Import main content and mark-up.")]
		WithMarkup,
	}
}
