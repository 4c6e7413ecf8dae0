/*
 * LdapOnly is 0, and Any follows implicitly as 1.
 */
using LandaRen.Core;

namespace Trace.Common.Users
{
    public enum AuthenticationModesAllowed
    {
        LdapOnly = 0,
        Any
    }
}
