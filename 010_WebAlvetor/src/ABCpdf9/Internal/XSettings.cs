using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Drawing.Imaging;
using WebAlvetor.ABCpdf9;

namespace WebAlvetor.ABCpdf9.Internal
{
	/// <summary>
	/// COM wrapper that forwards every member to the static WebAlvetor.ABCpdf9.XSettings of the
	/// same name. ClassInterface None exposes only IXSettings, so COM clients see exactly that
	/// interface.
	/// </summary>
	[Guid("8B8F8DF5-5A82-4471-A80F-0DA298660911")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("ABCpdf9.XSettings")]
	[ComDefaultInterface(typeof(IXSettings))]
	[ComVisible(true)]
	public sealed class XSettings : IXSettings
	{
		#region IXSettings Members

		/// <summary>
		/// Hidden from debugger views so inspecting this object does not trigger the factory
		/// getter.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IComFactory IXSettings.ComFactory { get { return ComFactory.Instance; } }
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string IXSettings.License { get { return WebAlvetor.ABCpdf9.XSettings.LicenseDescription; } }

		/// <summary>
		/// Returns whatever the static installer reports; no checking of the string happens here.
		/// </summary>
		bool IXSettings.InstallRedistributionLicense(string license)
		{
			return WebAlvetor.ABCpdf9.XSettings.InstallRedistributionLicense(license);
		}
		bool IXSettings.InstallLicense(string license)
		{
			return WebAlvetor.ABCpdf9.XSettings.InstallLicense(license);
		}
		bool IXSettings.InstallSystemLicense(string license)
		{
			return WebAlvetor.ABCpdf9.XSettings.InstallSystemLicense(license);
		}

		#endregion
	}
}
