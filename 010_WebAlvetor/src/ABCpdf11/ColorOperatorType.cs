using System.Dynamic;
using WebAlvetor.ABCpdf10;
using WebAlvetor.ABCpdf10.Elements;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;

namespace WebAlvetor.ABCpdf11 {
	/// <include file='documentation.xml' path='doc/objects/ColorOperatorType/*'/> 
	public enum ColorOperatorType {
		/// <include file='documentation.xml' path='doc/objects/ColorOperatorType/None/*'/> 
		None = 0,
		/// <include file='documentation.xml' path='doc/objects/ColorOperatorType/DeviceGray/*'/> 
		DeviceGray = 1,
		/// <include file='documentation.xml' path='doc/objects/ColorOperatorType/DeviceRGB/*'/> 
		DeviceRGB = 3,
		/// <include file='documentation.xml' path='doc/objects/ColorOperatorType/DeviceCMYK/*'/> 
		DeviceCMYK = 4,
		/// <include file='documentation.xml' path='doc/objects/ColorOperatorType/ColorSpace/*'/> 
		ColorSpace = 1<<12
	}
}
