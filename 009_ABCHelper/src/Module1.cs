using System;

namespace ABCHelper
{
    static class Module1
    {
        [STAThread()]
        public static void Main()
        {
            CABCProcessor abcHelper = new CABCProcessor();
            if (abcHelper.ABCHelperLoadCMD() == true)
            {
                abcHelper.CloseHelperApp(abcHelper.ProcessABCFile());
            }
            // Reached when command-line loading fails, because CloseHelperApp ends the process.
            abcHelper.CloseHelperApp(false);
        }
    }
}
