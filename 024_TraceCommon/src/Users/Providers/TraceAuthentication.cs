using System.Collections.Generic;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Common.Users.DataAccess;
using Trace.Common.Users.Models;

namespace Trace.Common.Users.Providers
{
    public class TraceAuthentication : IAuthenticationProvider
    {
        private string serverConnectionString;

        /// <summary>
        /// Call when the database underneath will truly be altered.
        /// </summary>
        public void Init(string connectionString)
        {
            serverConnectionString = connectionString.SanitizeConnectionString();
        }

        /// <summary>
        /// Signs the in user taking into account the email parameter passed in. If the email parameter is used
        /// then it is converted to the user's Trace user ID prior to the credential check, which is the same either way.
        /// </summary>
        public UserLoginResult SignIn(string userId, string password, List<string> domains)
        {
            // When userId is not a known email, the lookup gives null and the value passed in is
            // used as the Trace id.
            var traceUserId = UserIdFromEmail(userId) ?? userId;

            if (LoginCredentialsCorrect(traceUserId, password))
            {
                // True here means the user is missing or not active. That branch returns
                // UserMarkedInactiveInTrace with the id filled in.
                var traceUserExistsAndActive = UserNotActive(traceUserId);
                if (traceUserExistsAndActive)
                {
                    return new UserLoginResult
                    {
                        Success = false,
                        UserID = traceUserId,
                        ErrorCode = UserLoginErrorCodes.UserMarkedInactiveInTrace
                    };                
                }
                else
                {
                    return new UserLoginResult
                    {
                        Success = true,
                        UserID = traceUserId,
                        NeedsPasswordChange = NeedsPasswordReset(traceUserId),
                        ErrorCode = UserLoginErrorCodes.NoError
                    };
                }
            }
            else
            {
                // A failed credential check never reveals whether the id exists, so UserID stays
                // null.
                return new UserLoginResult
                {
                    Success = false,
                    UserID = null,
                    ErrorCode = UserLoginErrorCodes.InvalidCredentials
                };
            }
        }

        /// <summary>
        /// Checks a user is not marked terminated in the user table. THis simply validates that the user actually
        /// exists and serves as the authentication of the account being active for Trace.
        /// </summary>
        private bool UserNotActive(string traceUserId)
        {
            var data = new UserDataAccess(serverConnectionString);
            return !data.CheckUserExistsAndActive(traceUserId);
        }

        /// <summary>
        /// Gets the new UserId when needed. This is when an email address is passed.
        /// </summary>
        private string UserIdFromEmail(string userId)
        {
            var data = new UserDataAccess(serverConnectionString);
            return data.GetUserRhaFromEmail(userId);
        }

        /// <summary>
        /// Gets the login credential check based on the pass in userId or password.
        /// </summary>
        private bool LoginCredentialsCorrect(string userId, string password)
        {
            // Only ids of exactly 7 characters reach the database. Anything else, including an
            // email that did not map to an id, fails as InvalidCredentials.
            if (string.IsNullOrEmpty(userId) || userId.Length != 7)
            {
                return false;
            }

            var data = new UserDataAccess(serverConnectionString);            
            return data.LoginCredentialsCorrect(userId, password);
        }

        /// <summary>
        /// Returns a current flag in the Users table for the user status.
        /// </summary>
        private bool NeedsPasswordReset(string userId)
        {
            // The password-change flag is read from Server's VCTWebDb, not from the connection
            // string given to Init.
            var server = new Server();
            var data = new UserDataAccess(server.VCTWebDb);
            return data.UserNeedsPasswordChange(userId);
        }
    }
}
