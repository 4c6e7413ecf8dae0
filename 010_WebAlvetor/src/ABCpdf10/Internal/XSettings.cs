/*
 * Makes licence details and licence installation reachable from COM by forwarding each call to the
 * static members of WebAlvetor.ABCpdf10.XSettings. Every member implements IXSettings explicitly,
 * so callers reach them only through that interface.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10;
using WebAlvetor.MDynamic;

namespace WebAlvetor.ABCpdf10.Internal {
	[ GuidAttribute( "1C74BB7B-8FE4-4AD6-8890-79E11590E9BA" ),
	ClassInterfaceAttribute( ClassInterfaceType.None ),
	ComDefaultInterface( typeof( IXSettings ) ),
	ProgId( "ABCpdf10.XSettings" ),
	ComVisible( true )]
	public sealed class XSettings : IXSettings {

		/// <summary>
		/// Hidden from debugger variable windows; it returns the shared ComFactory.Instance rather
		/// than creating a new factory.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		IComFactory IXSettings.ComFactory {
			get {
				return ComFactory.Instance;
			}
		}

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		string IXSettings.License {
			get {
				return WebAlvetor.ABCpdf10.XSettings.LicenseDescription;
			}
		}

		bool IXSettings.InstallRedistributionLicense( string license ) {
			return WebAlvetor.ABCpdf10.XSettings.InstallRedistributionLicense( license );
		}

		bool IXSettings.InstallLicense( string license ) {
			return WebAlvetor.ABCpdf10.XSettings.InstallLicense( license );
		}

		bool IXSettings.InstallSystemLicense( string license ) {
			return WebAlvetor.ABCpdf10.XSettings.InstallSystemLicense( license );
		}
	}
}
