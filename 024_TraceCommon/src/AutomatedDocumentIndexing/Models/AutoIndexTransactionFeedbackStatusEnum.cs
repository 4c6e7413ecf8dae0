/*
 * Feedback record states, numbered like TrainingRequestStatusEnum except that no member has value
 * 2.
 */
namespace Trace.Common.AutomatedDocumentIndexing.Models
{
    public enum AutoIndexTransactionFeedbackStatusEnum
    {
        New = 1,
        Pending = 3,
        Completed = 4,
        Error = 5,
    }
}
