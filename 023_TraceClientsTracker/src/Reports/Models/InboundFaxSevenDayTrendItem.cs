namespace Trace.Clients.Tracker.Reports.Models
{
    /// <summary>
    /// One row of the seven day trend of inbound faxes of a hospital. Filled by column name from its report procedure.
    /// </summary>
    public class InboundFaxSevenDayTrendItem
    {
    }
}
