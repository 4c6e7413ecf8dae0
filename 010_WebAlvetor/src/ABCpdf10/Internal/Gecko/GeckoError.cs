/*
 * Turns Gecko engine result codes into readable error messages and tests a code for success.
 * GetResultMessage picks a fixed text for each known code, then appends any extra detail passed in
 * err.
 */
namespace WebAlvetor.ABCpdf10.Internal.Gecko
{
	internal static class GeckoError
	{
		/// <summary>
		/// Only OK counts as success, so every other value, including one not listed in the switch
		/// below, is a failure.
		/// </summary>
		public static bool Succeeded(GeckoResult result)
		{
			return result == GeckoResult.OK;
		}

		public static string GetResultMessage(GeckoResult result, string err, GeckoWorker.BaseOptions options)
		{
			string text = null;
			switch (result)
			{
			case GeckoResult.OK:
				text = "Operation completed successfully.";
				break;
			case GeckoResult.Fail:
				text = "Operation failed. Unspecified error.";
				break;
			case GeckoResult.Retiring:
				text = "Gecko engine was shutting down.";
				break;
			case GeckoResult.PageLoadFailed:
				text = "Page load failed. The specified file is unavailable. This could be related to network or permission issues, or OnLoadScript evaluation error.";
				break;
			case GeckoResult.TimedOut:
				text = "Page load timed out.";
				break;
			case GeckoResult.Crashed:
				text = "Gecko engine hit an error that it was unable to recover from.";
				break;
			case GeckoResult.InitFailed:
				// The preferences file is named as a cause only when options gives a non-empty
				// GeckoPrefFile. Null options are treated as having no file.
				if (options == null || string.IsNullOrEmpty(options.GeckoPrefFile))
				{
					text = "Gecko engine failed to initialize. Possible causes: XULRunner folder not found or failure to create temporary browser profile directory.";
				}
				else
				{
					text = "Gecko engine failed to initialize. Possible causes: XULRunner folder not found, failure to create temporary browser profile directory, or failure to read the preferences file.";
				}
				break;
			case GeckoResult.RenderFailed:
				text = "Gecko engine failed to render the page.";
				break;
			case GeckoResult.RenderTerminated:
				text = "Gecko engine did not completely render the page.";
				break;
			}
			// Text stays null for codes the switch doesn't handle. For a known code, err is joined
			// after one space, as in "Page load timed out. x" for TimedOut with err "x".
			if (text != null)
			{
				if (!string.IsNullOrEmpty(err))
				{
					return text + " " + err;
				}
				return text;
			}
			// For an unhandled code, err becomes the whole message. If err is also empty, the
			// generic text is returned.
			if (!string.IsNullOrEmpty(err))
			{
				return err;
			}
			return "Unknown error occurred.";
		}
	}
}
