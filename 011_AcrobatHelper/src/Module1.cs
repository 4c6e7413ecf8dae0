using System;

namespace AcrobatHelper
{
    static class Module1
    {
        /// <summary>
        /// Main runs in a single-threaded apartment for COM automation.
        /// </summary>
        [STAThread()]
        public static void Main()
        {
            CAcrobatProcessor acroHelper;
            acroHelper = new CAcrobatProcessor();
            if (acroHelper.AcrobatHelperLoadCMD() == true)
            {
                acroHelper.AcroCloseHelperApp(acroHelper.ProcessAcrobatFile());
            }
            // Reached when command-line loading fails.
            acroHelper.AcroCloseHelperApp(false);
        }
    }
}
