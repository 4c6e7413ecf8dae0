namespace Trace.Clients.Tracker.Records.Models
{
    /// <summary>
    /// A user offered for quality review, identified by WeltavikId, with team.
    /// </summary>
    public class QualityUserItem
    {
        public string WeltavikId { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string TeamId { get; set; }
    }
}
