using System.Collections.Generic;

namespace Trace.Common.Users.Models
{
    /// <summary>
    /// Outcome of one SignIn call. UserID can be set even when Success is false, as for an inactive
    /// user.
    /// </summary>
    public class UserLoginResult
    {
        public bool Success { get; set; }
        public string UserID { get; set; }
        public bool NeedsPasswordChange { get; set; }
        public UserLoginErrorCodes ErrorCode { get; set; }
        public List<TraceProductLicenses> EnabledLicenseses { get; set; }

        // if true, it authenticated directly via LDAP domain without traversing through lookup fields
        public bool AuthenticatedViaLdap { get; set; }
    }
}
