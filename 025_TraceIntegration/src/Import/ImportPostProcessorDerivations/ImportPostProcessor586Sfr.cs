/*
 * Writes a feedback text file holding the transaction's tracking number into a "feedback" folder
 * under the profile's share directory, named after the imported info file. Any exception while
 * writing is logged together with the tracking number and does not leave DoPostProcessing.
 */
namespace Trace.Integration.Import.ImportPostProcessorDerivations
{
    using System;
    using System.Diagnostics;
    using System.IO;

    using Trace.Integration.Import.BaseClasses;

    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public class ImportPostProcessor586Sfr : ImportPostProcessor
    {
        internal override void DoPostProcessing()
        {
            try
            {
                this.WriteTrackingNumberFeedbackFile();
            }
            catch (Exception ex)
            {
                Log.LogException(
                    ApplicationEnum.AldavoIntegration,
                    "ImportPostProcessor586Sfr.DoPostProcessing",
                    "Error processing consent form transaction; see exception.",
                    this.TrackingNumber,
                    ex,
                    TraceEventType.Error);
            }
        }

        private void WriteTrackingNumberFeedbackFile()
        {
            var feedbackExportDirectory = Path.Combine(this.ImportProfile.ShareDirectory, "feedback");

            // CreateDirectory also creates any missing parent folders of the share path.
            if (!Directory.Exists(feedbackExportDirectory))
            {
                Directory.CreateDirectory(feedbackExportDirectory);
            }

            string importFileWithoutExtension = Path.GetFileNameWithoutExtension(this.FileInfo.InfoFileName);
            // For an info file "consent_01.xml" this gives share\feedback\consent_01.txt;
            // WriteAllText overwrites any existing file of that name.
            string exportFilePath = Path.Combine(feedbackExportDirectory, importFileWithoutExtension + ".txt");
            File.WriteAllText(exportFilePath, this.TrackingNumber.ToString());
        }
    }
}
