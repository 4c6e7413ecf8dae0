/*
 * Turns the ABCGECKO2 status codes below into a success test and a readable message.
 */
using WebAlvetor.ABCpdf10;

namespace WebAlvetor.ABCpdf10.Internal.Gecko
{
	internal static class GeckoResults
	{
		/// <summary>
		/// Only 0 counts as success, so every other code, 2 included, is treated as failure.
		/// </summary>
		public static bool Succeeded(int status)
		{
			return status == 0;
		}

		/// <summary>
		/// options may be null and is read only for status 6, where a non-empty GeckoPrefFile adds
		/// the preferences file to the listed causes.
		/// </summary>
		public static string MessageForStatus(int status, GeckoWorker.BaseOptions options)
		{
			if (status == 0)
			{
				return "Operation completed successfully.";
			}
			if (status == 3)
			{
				return "Page load failed. The specified file is unavailable. This could be related to network or permission issues, or OnLoadScript evaluation error.";
			}
			if (status == 4)
			{
				return "Page load timed out.";
			}
			if (status == 1)
			{
				return "Operation failed. Unspecified error.";
			}
			if (status == 2)
			{
				return "Gecko engine was shutting down.";
			}
			if (status == 5)
			{
				return "Gecko engine hit an error that it was unable to recover from. Possible causes: XULRunner folder is corrupt or is from another version of ABCpdf.";
			}
			// Status 6 takes the else branch. For example, 7 returns the render message, 9000
			// returns the no-printers message, and an unlisted value such as 8 or -1 gets the
			// unknown-error text.
			if (status != 6)
			{
				if (status == 7)
				{
					return "Gecko engine failed to render the page.";
				}
				if (status != 9000)
				{
					return "Unknown error occurred.";
				}
				return "Gecko engine failed to render page because it cannot detect any printers. Please check HKEY_USERS\\.DEFAULT\\Software\\Microsoft\\Windows NT\\CurrentVersion\\Devices and HKEY_CURRENT_USER\\Software\\Microsoft\\Windows NT\\CurrentVersion\\Devices.";
			}
			else
			{
				if (options != null && !string.IsNullOrEmpty(options.GeckoPrefFile))
				{
					return "Gecko engine failed to initialize. Possible causes: XULRunner folder not found, failure to create temporary browser profile directory, or failure to read the preferences file.";
				}
				return "Gecko engine failed to initialize. Possible causes: XULRunner folder not found or failure to create temporary browser profile directory.";
			}
		}

		public const int ABCGECKO2_OK = 0;

		public const int ABCGECKO2_FAIL = 1;

		public const int ABCGECKO2_RETIRING = 2;

		public const int ABCGECKO2_PAGE_LOAD_FAILED = 3;

		public const int ABCGECKO2_TIMED_OUT = 4;

		public const int ABCGECKO2_CRASHED = 5;

		public const int ABCGECKO2_FAILED_INIT = 6;

		public const int ABCGECKO2_RENDER_FAILED = 7;

		/// <summary>
		/// Lies outside the 0 to 7 range, so it gets its own check before the unknown-error
		/// fallback.
		/// </summary>
		public const int ABCGECKO2_RENDER_FAILED_NO_PRINTERS = 9000;
	}
}
