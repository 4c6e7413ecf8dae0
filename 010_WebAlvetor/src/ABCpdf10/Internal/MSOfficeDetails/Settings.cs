/*
 * Holds launch and diagnostic options exposed only through the explicit ISettings implementation.
 */
namespace WebAlvetor.ABCpdf10.Internal.MSOfficeDetails {
	internal sealed class Settings : ISettings {
		/// <summary>
		/// Each instance copies the public static defaults when it is constructed, so changing a
		/// static later affects only Settings objects created afterwards.
		/// </summary>
		private bool _preferDCOMLaunch = PreferDCOMLaunch;
		private bool _useCommandUris = UseCommandUris;
		private bool _isDiagnosticMode = IsDiagnosticMode;
		private bool _forceRotLaunching = ForceRotLaunching;

		bool ISettings.PreferDCOMLaunch {
			get { return _preferDCOMLaunch; }
			set { _preferDCOMLaunch = value; }
		}
		bool ISettings.UseCommandUris {
			get { return _useCommandUris; }
			set { _useCommandUris = value; }
		}
		bool ISettings.IsDiagnosticMode {
			get { return _isDiagnosticMode; }
			set { _isDiagnosticMode = value; }
		}
		bool ISettings.ForceRotLaunching {
			get { return _forceRotLaunching; }
			set { _forceRotLaunching = value; }
		}

		public static bool PreferDCOMLaunch = false;
		public static bool UseCommandUris = true;
		public static bool IsDiagnosticMode = false;
		public static bool ForceRotLaunching = false;
	}
}
