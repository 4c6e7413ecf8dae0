/*
 * Sign-in contract: Init takes a connection string, and SignIn takes a user id, a password and a
 * list of domains and returns a UserLoginResult.
 */
using System.Collections.Generic;
using Trace.Common.Users.Models;

namespace Trace.Common.Users.Providers
{
    public interface IAuthenticationProvider
    {
        void Init(string connectionString);
        UserLoginResult SignIn(string userId, string password, List<string> domains);
    }
}
