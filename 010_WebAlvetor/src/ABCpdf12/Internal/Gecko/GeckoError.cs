/*
 * Turns Gecko rendering result codes into readable error text, adding any detail the caller
 * supplies. Succeeded treats only OK as success. GetResultMessage picks a fixed phrase for each
 * known code. For an unlisted code it falls back to the detail alone, or to a generic phrase.
 */
using System;

namespace WebAlvetor.ABCpdf12.Internal.Gecko
{
    static class GeckoError
    {
        /// <summary>
        /// Any code other than OK, including ones not listed below, counts as failure.
        /// </summary>
        public static bool Succeeded(GeckoResult result)
        {
            return result == GeckoResult.OK;
        }

        public static string GetResultMessage(GeckoResult result, string detail, GeckoWorker.BaseOptions baseOptions)
        {
            // Null marks a code with no case below, which sends it to the fallback at the end.
            string message = null;
            switch (result)
            {
                case GeckoResult.OK:
                    // An empty message for OK means a non-empty detail returns as ": detail".
                    message = "";
                    break;
                case GeckoResult.Fail:
                    message = "Failed";
                    break;
                case GeckoResult.Retiring:
                    message = "Retiring";
                    break;
                case GeckoResult.PageLoadFailed:
                    message = "Page load failed";
                    break;
                case GeckoResult.TimedOut:
                    message = "Timed out";
                    break;
                case GeckoResult.Crashed:
                    message = "Crashed";
                    break;
                case GeckoResult.InitFailed:
                    // A configured pref file is added to the list of likely causes.
                    if (baseOptions == null || String.IsNullOrEmpty(baseOptions.GeckoPrefFile))
                    {
                        message = "Initialization failed (maybe due to incorrect Preferences folder or missing NPPrefsPlugin.dll)";
                    }
                    else
                    {
                        message = "Initialization failed (maybe due to incorrect Preferences folder or missing NPPrefsPlugin.dll or missing PrefFile)";
                    }
                    break;
                case GeckoResult.RenderFailed:
                    message = "Rendering failed";
                    break;
                case GeckoResult.RenderTerminated:
                    message = "Rendering terminated";
                    break;
            }
            // For example, TimedOut with detail "30s" gives "Timed out: 30s".
            if (message != null)
            {
                if (String.IsNullOrEmpty(detail) == false)
                    return String.Format("{0}: {1}", message, detail);
                return message;
            }
            else if (String.IsNullOrEmpty(detail) == false)
                return detail;
            // Reached only for an unlisted code with null or empty detail.
            return "Generic error";
        }
    }
}
