using System.Runtime.Versioning;
using WebAlvetor.ABCpdf11.Internal;
namespace WebAlvetor.ABCpdf11.Internal
{
	static class ProjectProperties
	{
		public const string kProductVersionMajor = "11";
		public const string kProductVersionMinor = "2";
		public const string kProductVersionBuild = "0";
		public const string kProductVersionRevision = "6";
		public const string kProductVersion = kProductVersionMajor + "." + kProductVersionMinor + "." + kProductVersionBuild + "." + kProductVersionRevision;
		public const string kProductCopyright = "WebAlvetor 2019";
		public const string kProductName = "ABCpdf .NET";
		public const string kProductFileNamePrefix = "ABCpdf";
		public const string kABCGeckoWPMD5 = "83673d8d60b23398411de8aaa55a43f8";
	}
}
