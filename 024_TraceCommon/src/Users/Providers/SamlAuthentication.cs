using System.Collections.Generic;
using LandaRen.Core.Utilities;
using Trace.Common.Users.DataAccess;
using Trace.Common.Users.Models;

namespace Trace.Common.Users.Providers
{
    /// <summary>
    /// Authenticates the SAML authentication (single sign-on). The user has already provided the session information that is
    /// confirmed with the identity provider so this validates that the user is an active trace user and then returns.
    /// </summary>
    public class SamlAuthentication : IAuthenticationProvider
    {
        /// <summary>
        /// Init must set this before SignIn is called, since every lookup opens UserDataAccess with
        /// it.
        /// </summary>
        private string serverConnectionString;

        /// <summary>
        /// Call when the database underneath will truly be altered.
        /// </summary>
        public void Init(string connectionString)
        {
            serverConnectionString = connectionString.SanitizeConnectionString();
        }

        /// <summary>
        /// Authenticates the SAML session based on what was passed in for the iss/sub (user) data. This checks
        /// if it is active in Trace, then leaves, skipping any password check junk.
        /// </summary>
        public UserLoginResult SignIn(string userId, string password, List<string> domains)
        {
            // let the password be passed in, we don't care what it is. But, we verify the email that is passed in
            // is attached to the account that was passed in via the iss/sub session. If it matches, the user
            // is authenticated. By the system login request, IF the emails don't match it kicks out.
            var result = new UserLoginResult
            {
                Success = true,
                NeedsPasswordChange = false,
                ErrorCode = UserLoginErrorCodes.NoError,
                UserID = UserIdFromEmail(userId)
            };

            // No password is checked here. Success depends only on the email mapping to a Trace id
            // and that id being active. When there is no mapping, the result keeps the empty or
            // null lookup value as UserID.
            if (string.IsNullOrWhiteSpace(result.UserID))
            {
                result.Success = false;
                result.ErrorCode = UserLoginErrorCodes.TraceUserNotFound;
            }
            else if (!IsActiveInTrace(result.UserID))
            {
                result.Success = false;
                result.ErrorCode = UserLoginErrorCodes.UserMarkedInactiveInTrace;
            }
            return result;
        }

        /// <summary>
        /// Gets the new UserId when needed. This is when an email address is passed.
        /// </summary>
        private string UserIdFromEmail(string userId)
        {
            var data = new UserDataAccess(serverConnectionString);
            // Returns null or empty when the value is not a known email. The caller treats both as
            // user not found.
            return data.GetUserRhaFromEmail(userId);
        }


        /// <summary>
        /// Checks to see if the user is actually an active user in Trace
        /// </summary>
        private bool IsActiveInTrace(string userId)
        {
            var data = new UserDataAccess(serverConnectionString);
            return data.CheckUserExistsAndActive(userId);
        }
    }
}
