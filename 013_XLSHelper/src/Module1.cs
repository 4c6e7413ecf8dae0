using System;

namespace XLSHelper
{
    static class Module1
    {
        /// <summary>
        /// Main runs in a single-threaded apartment for COM automation.
        /// </summary>
        [STAThread()]
        public static void Main()
        {
            CXLSProcessor xlsHelper;
            xlsHelper = new CXLSProcessor();
            if (xlsHelper.XLSHelperLoadCMD() == true)
            {
                xlsHelper.CloseHelperApp(xlsHelper.ProcessExcelFile());
            }
            // Reached when command-line loading fails.
            xlsHelper.CloseHelperApp(false);
        }
    }
}
