/*
 * Kinds of feedback on automated document indexing, numbered 1 to 5.
 */
namespace Trace.Common.AutomatedDocumentIndexing
{
    public enum AutoIndexFeedbackType
    {
        NoProblems = 1,
        WrongData = 2,
        DataMissing = 3,
        LowAccuracy = 4,
        Other = 5,
    }
}
