using System.ComponentModel;
using WebAlvetor.ABCpdf10.Elements;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Operations {
	/// <include file='documentation.xml' path='doc/objects/ProcessedObjectEvent/*'/> 
	[Category("Settings"),Description("Represents the method that handles the event of performing an Operation on an IndirectObject.")] 
	public delegate void ProcessedObjectEventHandler (object sender, ProcessedObjectEventArgs e);
}
