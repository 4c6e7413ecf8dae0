namespace Trace.Common.AutomatedDocumentIndexing.Models
{
    /// <summary>
    /// A page sent to train the document classifier, with the state of its request.
    /// </summary>
    public class TrainingRequest
    {
        public int TrackingNumber { get; set; }
        public int PageNumber { get; set; }
        public string RequestedByUserId { get; set; }
        public TrainingRequestStatusEnum Status { get; set; }
        public string StatusDetail { get; set; }
        public string ExternalId { get; set; }
    }
}
