namespace Trace.Clients.Tracker.Reports.Models
{
    /// <summary>
    /// One row of the document indexing summary statistics. Filled by column name from its report procedure.
    /// </summary>
    public class DocumentIndexingStats
    {
    }
}
