namespace Trace.Common.Clients
{
    public static class QuickIndexing
    {
        /// <summary>
        /// A user with the team, department and hospital the user's flags are looked up for.
        /// </summary>
        public class FlagUser
        {
            public string RhaId { get; set; }
            public string TeamId { get; set; }
            public string DepartmentId { get; set; }
            public string HospitalId { get; set; }
        }
    }
}
