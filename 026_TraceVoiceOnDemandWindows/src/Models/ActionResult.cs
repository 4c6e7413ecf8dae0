/*
 * Carries the outcome of an action: a success flag and message, a user id, and flags for password
 * change, incomplete credentials and automatic login.
 */
namespace Trace.VoiceOnDemand.Windows.Models
{
    internal class ActionResult
    {
        public bool IsSuccessful { get; set; }
        public string Message { get; set; }
        public string TraceUserId { get; set; }
        public bool MustChangePassword { get; set; }
        public bool IsIncompleteCredentials { get; set; }
        public bool AutomaticLogin { get; set; }
    }
}
