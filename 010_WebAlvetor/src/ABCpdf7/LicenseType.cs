/*
 * An internal license enum with implicit values zero through three, so None is the default value.
 */
namespace WebAlvetor.ABCpdf7{
	internal enum LicenseType{
		None,
		TimePeriod,
		Standard,
		Professional
	}
}
