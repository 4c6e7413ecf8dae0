using System.ComponentModel;

namespace WebAlvetor.ABCpdf8 {
	/// <summary>
	/// The engine to use for HTML parsing and layout.
	/// </summary>
	[Category("Settings")]
	[Description("The engine to use for HTML parsing and layout.")]
	public enum EngineType {
		/// <summary>
		/// Rendering engine used in Microsoft Internet Explorer.
		/// </summary>
		[Category("Settings")]
		[Description("Rendering engine used in Microsoft Internet Explorer.")]
		MSHtml = 0,

		/// <summary>
		///	Rendering engine used in Mozilla Firefox.
		/// </summary>
		[Category("Settings")]
		[Description("Rendering engine used in Mozilla Firefox.")]
		Gecko = 1,
	}
}
