/*
 * Pairs a scorecard's display name with its numeric id.
 */
namespace Trace.Clients.Tracker.Dashboard
{
    public class Scorecard
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
