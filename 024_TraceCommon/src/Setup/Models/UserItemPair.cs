/*
 * Pairs an int TraceUserId with a string UserID; Team.GetUsersForHospital returns these.
 */
namespace Trace.Common.Setup.Models
{
    public class UserItemPair
    {
        public int TraceUserId { get; set; }

        public string UserID { get; set; }
    }
}
