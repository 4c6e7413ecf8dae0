/*
 * Transcription states with fixed numbers: 1 to 8, then 12 to 14 for the automated transcription
 * steps, then Closed 15 and Error 16. No member has 9, 10 or 11.
 */
namespace Trace.Common.Transactions.Transcriptions
{
    public enum TranscriptionStatus
    {
        New = 1,
        InProgress = 2,
        WaitingForImport = 3,
        SuccessfulImport = 4,
        FailedToImport = 5,
        FailedToDeliver = 6,
        FailedToSubmit = 7,
        UploadingToServer = 8,
        AutomatedTranscritionNew = 12,
        AutomatedTranscriptionSubmitted = 13,
        AutomatedTranscriptionRetrieved = 14,
        Closed = 15,
        Error = 16

    }
}
