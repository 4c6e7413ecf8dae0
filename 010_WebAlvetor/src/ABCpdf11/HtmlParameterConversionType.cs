using System.Dynamic;
using System.ComponentModel;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;

namespace WebAlvetor.ABCpdf11 {
	/// <include file='documentation.xml' path='doc/objects/HtmlParameterConversionType/*'/> 
	[Category("Settings"),Description("The conversion used for the values of HTML parameters.")]
	public enum HtmlParameterConversionType {
		/// <include file='documentation.xml' path='doc/objects/HtmlParameterConversionType/None/*'/> 
		[Category("Settings"),Description("No conversion.")] None = 0,
		/// <include file='documentation.xml' path='doc/objects/HtmlParameterConversionType/UrlToTextFileContent/*'/> 
		[Category("Settings"),Description("Sets the value to the text content of the file pointed to by the value as a URL.")] UrlToTextFileContent = 1
	}
}
