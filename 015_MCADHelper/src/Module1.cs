/*
 * Entry point on an STA thread, as COM automation needs: it loads the arguments, processes the
 * file and exits through CloseHelperApp.
 */
using System;
using System.Xml.Serialization;
using Microsoft.VisualBasic.CompilerServices;


namespace MCADHelper
{
    [StandardModule]
    sealed class Module1
    {
        [STAThread]
        public static void Main ()
        {
            CMCADProcessor MCADProcessor = new CMCADProcessor();

            if (MCADProcessor.MCADHelperLoadCMD())
            {
                MCADProcessor.CloseHelperApp(MCADProcessor.ProcessMCADFile());
            }
            // Reached only when loading returns false.
            MCADProcessor.CloseHelperApp(false);
        }
    }
}
