/*
 * A plain data holder for a user's ID, first, last and full names, and home team.
 */
namespace LandaRen.TraceVoice.Lib
{
    public class User
    {
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string HomeTeam { get; set; }
    }
}
