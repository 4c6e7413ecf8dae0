using System.Dynamic;
using System.ComponentModel;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Elements;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;

namespace WebAlvetor.ABCpdf11 {
	/// <include file='documentation.xml' path='doc/objects/ErrorHandlingType/*'/> 
	[Category("Settings"),Description("The error-handling option for read operations.")]
	public enum ErrorHandlingType {
		/// <include file='documentation.xml' path='doc/objects/ErrorHandlingType/OutputUntilError/*'/> 
		[Category("Settings"),Description("Produces output until an error is encountered.")] OutputUntilError = 0,
		/// <include file='documentation.xml' path='doc/objects/ErrorHandlingType/NoOutputOnError/*'/> 
		[Category("Settings"),Description("No output is produced when an error is encountered.")] NoOutputOnError = 1
	}
}
