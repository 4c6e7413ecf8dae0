/*
 * Request form choosing phone or email delivery, with both contact fields and the requesting user.
 */
namespace Trace.Common.Queues.Messages
{
    public class SecureSendRequestForm
    {
        public bool IsPhone { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string RequestingUserId { get; set; }
    }
}
