/*
 * Carries the details of one login attempt, which User.AuditLoginAttempt passes to the data access
 * layer to record in a database log.
 */
using System;

namespace Trace.Common.Users.Models
{
    public class LoginAuditAttempt
    {
        public string TraceApplication { get; set; }
        public string IpAddress { get; set; }
        public string Keywords { get; set; }
        public string LoginUser { get; set; }
        public string EventSource { get; set; }
        public bool IsSuccessful { get; set; }
        public DateTime DateLogged { get; set; }
        public string OldTraceUserId { get; set; }
    }
}
