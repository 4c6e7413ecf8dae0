/*
 * Describes a team by numeric id, hospital code, team code and description.
 */
namespace Trace.Clients.Tracker.Dashboard
{
    public class Team
    {
        public int TeamID { get; set; }
        public string HospitalCode { get; set; }
        public string TeamCode { get; set; }
        public string TeamDescription { get; set; }
    }
}
