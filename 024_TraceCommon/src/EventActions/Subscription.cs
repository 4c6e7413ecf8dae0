/*
 * Subscription row joined with its user's name and three email addresses. Email1, Email2 and
 * Email3 are filled from the EmailAddr, AlphaPageEmail and TextMessageEmail columns.
 */
namespace Trace.Common.EventActions
{
    public class Subscription
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Action { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string Email3 { get; set; }
        public string EventType { get; set; }
    }
}
