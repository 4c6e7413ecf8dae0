namespace Trace.Common.AutomatedDocumentIndexing.Models
{
    /// <summary>
    /// The workflow queue an indexed form goes to for a team.
    /// </summary>
    public class DocumentIndexingWorkflowQueueConfiguration
    {
        public string FormId { get; set; }
        public string TeamId { get; set; }
        public int WorkflowQueueId { get; set; }
    }
}
