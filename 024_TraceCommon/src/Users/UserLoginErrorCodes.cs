/*
 * Login error codes with fixed numbers: NoError is 0, and 1 to 8 cover domain, credential,
 * license, lookup, unexpected and inactive-user failures.
 */
namespace Trace.Common.Users
{
    public enum UserLoginErrorCodes
    {
        NoError = 0,
        UnmappedDomainAccount = 1,
        InvalidCredentials = 2,
        TraceCredentialsNotAllowed = 3,
        UnlicensedUser = 4 ,
        NoValidDomainsSpecified = 5,
        TraceUserNotFound = 6,
        UnexpectedError = 7,
        UserMarkedInactiveInTrace = 8
    }
}
