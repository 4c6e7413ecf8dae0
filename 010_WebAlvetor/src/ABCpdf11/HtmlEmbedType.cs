using System.Dynamic;
using System.ComponentModel;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;

namespace WebAlvetor.ABCpdf11 {
	/// <include file='documentation.xml' path='doc/objects/HtmlEmbedTyoe/*'/> 
	[Category("Settings"),Description("The content type of the embedded file.")]
	public enum HtmlEmbedType {
		/// <include file='documentation.xml' path='doc/objects/HtmlEmbedTyoe/None/*'/> 
		[Category("Settings"),Description("No content.")] None = 0,
		/// <include file='documentation.xml' path='doc/objects/HtmlEmbedTyoe/Swf/*'/> 
		[Category("Settings"),Description("SWF file.")] Swf = 1
	}
}
