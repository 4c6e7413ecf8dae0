/*
 * Training request states, from New through image upload to Completed or Error.
 */
namespace Trace.Common.AutomatedDocumentIndexing.Models
{
    public enum TrainingRequestStatusEnum
    {
        New = 1,
        UploadingImage = 2,
        Pending = 3,
        Completed = 4,
        Error = 5,
    }
}
