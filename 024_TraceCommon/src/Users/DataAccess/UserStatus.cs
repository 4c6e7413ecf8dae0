/*
 * User states numbered 0 to 3, with Active as the default value.
 */
using LandaRen.Core;

namespace Trace.Common.Users.DataAccess
{
    public enum UserStatus
    {
        Active = 0,
        Inactive = 1,

        Disabled = 2,

        Terminated = 3
    }
}
