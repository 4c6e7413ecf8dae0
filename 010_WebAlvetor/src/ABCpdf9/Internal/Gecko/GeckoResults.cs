/*
 * Maps the integer status codes returned by the native Gecko engine to a success test and to
 * readable messages.
 */
namespace WebAlvetor.ABCpdf9.Internal.Gecko {
	internal static class GeckoResults {
		public const int ABCGECKO2_OK = 0;
		public const int ABCGECKO2_FAIL = 1;
		public const int ABCGECKO2_RETIRING = 2;
		public const int ABCGECKO2_PAGE_LOAD_FAILED = 3;
		public const int ABCGECKO2_TIMED_OUT = 4;
		public const int ABCGECKO2_CRASHED = 5;
		public const int ABCGECKO2_FAILED_INIT = 6;
		public const int ABCGECKO2_RENDER_FAILED = 7;
		/// <summary>
		/// This value sits apart from the sequential codes 0 to 7.
		/// </summary>
		public const int ABCGECKO2_RENDER_FAILED_NO_PRINTERS = 9000;

		public static bool Succeeded(int status) {
			// Only 0 counts as success; every other value, known or not, is treated as failure.
			return status == ABCGECKO2_OK;
		}

		public static string MessageForStatus(int status, GeckoWorker.BaseOptions options) {
			switch (status) {
				case ABCGECKO2_OK:
					return "Operation completed successfully.";
				case ABCGECKO2_FAIL:
					return "Operation failed. Unspecified error.";
				case ABCGECKO2_RETIRING:
					return "Gecko engine was shutting down.";
				case ABCGECKO2_PAGE_LOAD_FAILED:
					return "Page load failed. The specified file is unavailable. This could be related to network or permission issues, or OnLoadScript evaluation error.";
				case ABCGECKO2_TIMED_OUT:
					return "Page load timed out.";
				case ABCGECKO2_CRASHED:
					return "Gecko engine hit an error that it was unable to recover from. Possible causes: XULRunner folder is corrupt or is from another version of ABCpdf.";
				case ABCGECKO2_FAILED_INIT:
					// A null options object is handled the same as an empty preferences path, so
					// the message leaves out the preferences-file cause.
					if (options == null || string.IsNullOrEmpty(options.GeckoPrefFile)) {
						return "Gecko engine failed to initialize. Possible causes: XULRunner folder not found or failure to create temporary browser profile directory.";
					}
					return "Gecko engine failed to initialize. Possible causes: XULRunner folder not found, failure to create temporary browser profile directory, or failure to read the preferences file.";
				case ABCGECKO2_RENDER_FAILED:
					return "Gecko engine failed to render the page.";
				case ABCGECKO2_RENDER_FAILED_NO_PRINTERS:
					return "Gecko engine failed to render page because it cannot detect any printers. Please check HKEY_USERS\\.DEFAULT\\Software\\Microsoft\\Windows NT\\CurrentVersion\\Devices and HKEY_CURRENT_USER\\Software\\Microsoft\\Windows NT\\CurrentVersion\\Devices.";
				// Any code not listed above, including 8, ends up here instead of raising an
				// error.
				default:
					return "Unknown error occurred.";
			}
		}
	}
}
