/*
 * Carries one user entry of a group list as plain string fields: names, home team and its ID,
 * UserID and SecGroupID.
 */
namespace Trace.Clients.Tracker.Users.Models
{
    public class GroupUserListItem
    {
        public string FirstName { get; set; }
        public string HomeTeam { get; set; }
        public string HomeTeamID { get; set; }
        public string LastName { get; set; }
        public string UserID { get; set; }
        public string SecGroupID { get; set; }
    }
}
