/*
 * Holds one team's ID, description, hospital, department and master id, as listed by the TeamItem
 * overloads of Team.GetTeamList.
 */
namespace Trace.Common.Setup.Models
{
    public class TeamItem
    {
        public string Team { get; set; }

        public string Description { get; set; }

        public string HospitalId { get; set; }

        public string DepartmentId { get; set; }

        public int TeamMasterId { get; set; }
    }
}
