/*
 * LDAP sign-in outcomes; Authenticated is value 0, the enum's default.
 */
namespace Trace.Common.Users.Models
{
    public enum LdapAuthenticationResult
    {
        Authenticated = 0,
        UserOrPasswordInvalid = 1,
        NotAuthenticated = 2

    }
}
