/*
 * Closes the transcription request identified by FileInfo.RelatedTrackingNumber, recording this
 * import's tracking number. The status is Closed when FileInfo.LastException is null and Error
 * otherwise.
 */
namespace Trace.Integration.Import.ImportPostProcessorDerivations
{
    using System;

    using Trace.Common.Transactions.Transcriptions;
    using Trace.Integration.Import.BaseClasses;
    using Trace.Integration.Import.DataAccess;

    public class ImportPostProcessorTrx : ImportPostProcessor
    {
        internal override void DoPostProcessing()
        {
            var dataAccess = new DocumentTransactionDataAccess(this.CurrentServer.AldavoDb);

            var status = this.FileInfo.LastException == null ? TranscriptionStatus.Closed : TranscriptionStatus.Error;
            // DateTime.Now records local server time, not UTC.
            dataAccess.CloseTranscriptionRequest(this.FileInfo.RelatedTrackingNumber, this.TrackingNumber, status, DateTime.Now);
        }
    }
}
