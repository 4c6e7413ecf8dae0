using System.ComponentModel;

namespace WebAlvetor.ABCpdf7 {
	/// <summary>
	/// Content scale mode.
	/// </summary>
	[Category("Settings")]
	[Description("Content scale mode.")]
	public enum ContentScaleMode {
		/// <summary>
		/// Make the content the biggest and completely within the area while keeping the aspect ratio.
		/// </summary>
		[Category("Settings")]
		[Description("Make the content the biggest and completely within the area while keeping the aspect ratio.")]
		ShowAll,
		/// <summary>
		/// Make the content the smallest and covering the entire area while keeping the aspect ratio.
		/// </summary>
		[Category("Settings")]
		[Description("Make the content the smallest and covering the entire area while keeping the aspect ratio.")]
		NoBorder,
		/// <summary>
		/// Scale the content possibly with distortion to fit the entire area.
		/// </summary>
		[Category("Settings")]
		[Description("Scale the content possibly with distortion to fit the entire area.")]
		ExactFit,
		/// <summary>
		/// No scaling.
		/// </summary>
		[Category("Settings")]
		[Description("No scaling.")]
		NoScale,
	}
}
