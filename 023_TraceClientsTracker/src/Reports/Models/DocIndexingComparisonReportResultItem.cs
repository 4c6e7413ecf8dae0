namespace Trace.Clients.Tracker.Reports.Models
{
    /// <summary>
    /// One row of the document indexing comparison report. Filled by column name from its report procedure.
    /// </summary>
    public class DocIndexingComparisonReportResultItem
    {
    }
}
