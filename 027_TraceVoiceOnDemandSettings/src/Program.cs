/*
 * Runs the settings form on an STA thread and reports any exception escaping startup or its
 * message loop to the event log and a message box.
 */
using System;
using System.Windows.Forms;

namespace Trace.VoiceOnDemand.Settings
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var eventLog = new System.Diagnostics.EventLog();
            eventLog.Source = "PCCall";
            try
            {
                Application.EnableVisualStyles();
                // Both calls must come before the first window is created, so they precede
                // Application.Run.
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new TvodSettings());
            }
            catch (Exception ex)
            {
                // The entry is written under the "PCCall" source set before the try.
                eventLog.WriteEntry("Trace Voice Settings Error:" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
