/*
 * Exposes licensing and a component factory to COM clients by forwarding each IXSettings member to
 * ComFactory.Instance or to static members of the public WebAlvetor.ABCpdf8.XSettings class,
 * holding no state of its own.
 */
using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf8.Internal.Drawing;

namespace WebAlvetor.ABCpdf8.Internal
{
	#region IXSettings

	[Guid("86151C70-F740-45ce-A700-933ACAB93E58")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IXSettings
	{
		IComFactory ComFactory { get; }
		string License { get; }
		bool InstallRedistributionLicense(string license);
		bool InstallLicense(string license);
		bool InstallSystemLicense(string license);
	}

	#endregion

	#region XSettings

	/// <summary>
	/// With ClassInterfaceType.None and explicit implementation, COM callers and .NET code alike
	/// reach these members only through IXSettings.
	/// </summary>
	[Guid("EFF60E69-DFFE-454a-84E8-76E3CCE91C9F")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IXSettings))]
	[ProgId("ABCpdf8.XSettings")]
	[ComVisible(true)]
	public sealed class XSettings : IXSettings
	{

		#region IXSettings Members

		IComFactory IXSettings.ComFactory
		{
			get { return ComFactory.Instance; }
		}

		string IXSettings.License
		{
			get { return WebAlvetor.ABCpdf8.XSettings.LicenseDescription; }
		}

		/// <summary>
		/// Returns the static method's result unchanged, so acceptance or rejection of the license
		/// is decided there.
		/// </summary>
		bool IXSettings.InstallRedistributionLicense(string license)
		{
			return WebAlvetor.ABCpdf8.XSettings.InstallRedistributionLicense(license);
		}
		bool IXSettings.InstallLicense(string license)
		{
			return WebAlvetor.ABCpdf8.XSettings.InstallLicense(license);
		}
		bool IXSettings.InstallSystemLicense(string license)
		{
			return WebAlvetor.ABCpdf8.XSettings.InstallSystemLicense(license);
		}

		#endregion
	}

	#endregion

}
