/*
 * Indexing stages numbered 0 to 7: submission pending, failed or done, then a timeout, one of
 * three failure kinds, or success at 7.
 */
namespace Trace.Common.Transactions
{
    public enum DocumentIndexingStatus
    {
        DocumentSubmissionPending = 0,
        DocumentCouldNotBeSubmittedForIndexing = 1,
        DocumentSubmittedForIndexing = 2,
        DocumentIndexingTimeout = 3,
        DocumentIndexingGeneralFailure = 4,
        DocumentIndexingExtractionFailure = 5,
        DocumentIndexingClassificationFailure = 6,
        DocumentIndexingSuccess = 7
    }
}
