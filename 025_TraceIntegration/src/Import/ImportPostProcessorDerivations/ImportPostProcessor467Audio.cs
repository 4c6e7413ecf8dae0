/*
 * Sets the audio transaction identified by this import's tracking number to
 * FileInfo.RecordingDate, through the document transaction data access.
 */
namespace Trace.Integration.Import.ImportPostProcessorDerivations
{
    using Trace.Integration.Import.BaseClasses;
    using Trace.Integration.Import.DataAccess;

    public class ImportPostProcessor467Audio : ImportPostProcessor
    {
        internal override void DoPostProcessing()
        {
            var dataAccess = new DocumentTransactionDataAccess(CurrentServer.AldavoDb);
            dataAccess.UpdateAudioTransactionDate(TrackingNumber, FileInfo.RecordingDate);
        }
    }
}
