/*
 * Carries a user ID, a pass phrase, a new pass phrase and a security token.
 */
namespace Trace.Common.Clients
{
    public class UserToken
    {
        public string UserID { get; set; }
        public string PassPhrase { get; set; }
        public string NewPassPhrase { get; set; }
        public string SecurityToken { get; set; }
    }
}
