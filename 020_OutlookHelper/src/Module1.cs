using System;
using Microsoft.VisualBasic;

namespace OutlookHelper
{
    /// <summary>
    /// Entry point. Loads the start-up instructions, then runs one job chosen by m_sHelperAction,
    /// and hands its success flag to OLCloseHelperApp.
    /// </summary>
    static class Module1
    {
        [STAThread]
        public static void Main()
        {
            var _processor = new CMessageProcessor();
            {
                // If loading fails, the helper is closed with a failure result; OLCloseHelperApp ends
                // the process, so the action switch below runs only after a successful load.
                if ((_processor.MSGHelperLoadCMD() == false))
                {
                    _processor.OLCloseHelperApp(false);
                }
            }
            switch (_processor.m_sHelperAction)
            {
                case "download":
                    _processor.OLCloseHelperApp(_processor.DownloadMSGFiles());
                    break;
                // Any action other than "download", including an empty one, processes a single
                // message file.
                default:
                    _processor.OLCloseHelperApp(_processor.ProcessMSGFile());
                    break;
            }
        }
    }
}
