using System.Dynamic;
using System.ComponentModel;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Elements;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;

namespace WebAlvetor.ABCpdf11 {
	/// @exclude
	[Category("Settings"),Description("The delegate called during HTML rendering.")] 
	public delegate void HtmlCallback(string stage, object page);
}
