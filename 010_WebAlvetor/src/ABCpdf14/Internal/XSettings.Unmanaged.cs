/*
 * Gives COM clients license operations by forwarding the IXSettings license members to static
 * members of the managed WebAlvetor.ABCpdf14.XSettings class, while the factory property returns
 * the shared ComFactory.Instance; instances hold no state.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf14.Internal
{
	#region XSettings Class

	/// <summary>
	/// ClassInterfaceType.None exposes only the interfaces this class implements, with IXSettings
	/// as the default, so new members must be added through that interface.
	/// </summary>
	[Guid("A3FF4AC0-B55F-4163-84E6-D284667A2F30")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IXSettings))]
	[ProgId("ABCpdf14.XSettings")]
	public sealed class XSettings : IXSettings
	{
		public XSettings() {}
		#region IXSettings implementation
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IComFactory IXSettings.ComFactory
		{ get {return ComFactory.Instance; } }
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string IXSettings.License
		{ get {return WebAlvetor.ABCpdf14.XSettings.LicenseDescription; } }
		/// <summary>
		/// Each install member passes false as the second argument and returns the managed result
		/// unchanged.
		/// </summary>
		bool IXSettings.InstallRedistributionLicense(string license)
		{return WebAlvetor.ABCpdf14.XSettings.InstallRedistributionLicense(license, false);}
		bool IXSettings.InstallLicense(string license)
		{return WebAlvetor.ABCpdf14.XSettings.InstallLicense(license, false);}
		bool IXSettings.InstallSystemLicense(string license)
		{return WebAlvetor.ABCpdf14.XSettings.InstallSystemLicense(license, false);}
		#endregion
	}
	#endregion
}
