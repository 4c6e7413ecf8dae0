using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms; 
namespace WebAlvetor.ABCpdf10 {
	#region external enum
	/// <summary>
	/// Specifies the type of a color operator.
	/// </summary>
	public enum ColorOperatorType {
		/// <summary>
		/// No operation.
		/// </summary>
		None = 0,
		/// <summary>
		/// Set DeviceGray Color.
		/// </summary>
		DeviceGray = 1,
		/// <summary>
		/// Set DeviceRGB Color.
		/// </summary>
		DeviceRGB = 3,
		/// <summary>
		/// Set DeviceCMYK Color.
		/// </summary>
		DeviceCMYK = 4,
		/// <summary>
		/// Set ColorSpace Color.
		/// </summary>
		ColorSpace = 4096
	}
	#endregion
}
namespace WebAlvetor.ABCpdf10 {
	/// <summary>
	/// Specifies the engine to use for processing HTML.
	/// </summary>
	[Category("Settings"), Description("The engine to use for HTML parsing and layout.")]
	public enum 
		EngineType {
		/// <summary>
		/// Corresponds to the MSHtml engine (The one used by Microsoft Internet Explorer).
		/// </summary>
		[Category("Settings"), Description("Rendering engine used in Microsoft Internet Explorer.")]
		MSHtml = 0,
		/// <summary>
		/// Corresponds to the Gecko engine (The one used by Mozilla Firefox).
		/// </summary>
		[Category("Settings"), Description("Rendering engine used in Mozilla Firefox.")]
		Gecko = 1
	}
	#region delegates
	/// <summary>
	/// Methods of this signature are used to receive callback messages during page rendering.
	/// </summary>
	/// <param name="stage">The current stage of the layout process.</param>
	/// <param name="page">Identifies the current page.</param>
	[Category("Settings"), Description("The delegate called during HTML rendering.")]
	public delegate void HtmlCallback(string stage, object page);
	/// <summary>
	/// Methods of this signature are used to notify the user about an HTML embed object.
	/// </summary>
	/// <param name="doc">The Doc being used to perform the conversion.</param>
	/// <param name="info">Details of the embed element including rendered position.</param>
	[Category("Settings"), Description("The delegate called during HTML rendering.")]
	public delegate void HtmlEmbedCallback(Doc doc, HtmlEmbedInfo info);
	#endregion
}
