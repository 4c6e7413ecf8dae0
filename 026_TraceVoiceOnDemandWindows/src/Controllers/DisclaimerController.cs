/*
 * Finds the disclaimer recording in the disclaimer directory, first copying in the copy installed
 * beside the executable if needed. It exposes that path and a live existence check.
 */
using LandaRen.TraceVoice.Lib;
using System.IO;
using System.Diagnostics;

namespace Trace.VoiceOnDemand.Windows.Controllers
{
    public class DisclaimerController
    {
        private DisclaimerController() => Initialize();

        /// <summary>
        /// Setup, including any copy, runs once per process, when the type is initialized.
        /// </summary>
        public static DisclaimerController Instance { get; } = new DisclaimerController();

        public string FileName { get; private set; }

        /// <summary>
        /// Checked on every read, so later deletion or creation of the file shows up.
        /// </summary>
        public bool IsValid => File.Exists(FileName);

        private void Initialize()
        {
            string disclaimerFile = Path.Combine(LandaRen.TraceVoice.Lib.TraceDirectories.DisclaimerDirectory.FullName, "disclaimer.wav");
            string installedDisclaimerFile = Path.Combine(System.Windows.Forms.Application.StartupPath, "disclaimer.wav");

            if (!File.Exists(disclaimerFile) && File.Exists(installedDisclaimerFile))
            {
                // Copies only when missing, so an existing recording is kept; a missing install
                // copy is skipped and IsValid reports false.
                File.Copy(installedDisclaimerFile, disclaimerFile);
            }

            // Set to the target path even when no file exists there.
            FileName = disclaimerFile;
        }
    }
}
