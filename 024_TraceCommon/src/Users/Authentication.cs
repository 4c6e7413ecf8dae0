/*
 * Signs users in and attaches the product licenses they may use. SignIn first asks whether the
 * user is restricted to LDAP. It tries LDAP when that is allowed and configured, then falls back
 * to Trace's own credential check only when any mode is allowed. SamlSignIn skips that choice and
 * signs in by email address alone. Every successful sign-in goes through
 * TraceLicense.ValidateLicense, and a user with no valid product license is turned into a failed
 * result with UnlicensedUser.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Net.Http.Headers;
using Trace.Common.Users.DataAccess;
using Trace.Common.Users.Models;
using Trace.Common.Users.Providers;
using LandaRen.Core;
using LandaRen.Core.Configuration.Models.Authentication;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Users
{
    public static class Authentication
    {
        public static UserLoginResult SamlSignIn(string connectionString, string emailAddress, List<TraceProductLicenses> productLicenses)
        {
            connectionString = StringExtensions.SanitizeConnectionString(connectionString);

            SamlAuthentication samlAuthenticationClient = new SamlAuthentication();
            samlAuthenticationClient.Init(connectionString);
            UserLoginResult loginResult = samlAuthenticationClient.SignIn(emailAddress, null, null);

            if (loginResult.Success)
            {
                List<TraceProductLicenses> enabledLicenses;
                // On license failure, the result keeps its UserID but gets Success false and
                // UnlicensedUser. EnabledLicenseses is filled only when at least one requested
                // license validates.
                if (!TraceLicense.ValidateLicense(productLicenses, loginResult.UserID, out enabledLicenses))
                {
                    loginResult.Success = false;
                    loginResult.ErrorCode = UserLoginErrorCodes.UnlicensedUser;
                    return loginResult;
                }
                else
                    loginResult.EnabledLicenseses = enabledLicenses;
            }

            return loginResult;
        }

        public static UserLoginResult SignIn(string connectionString, string userId, string password, LdapConfig ldapConfig, List<TraceProductLicenses> productLicenses)
        {
            // With this app setting on, the LDAP branch is skipped. An LdapOnly user then cannot
            // sign in at all, because the Trace fallback below also requires Any.
            bool bypassLdapCheck = ConfigurationManager.AppSettings["BYPASS_LDAP_CHECK"].ToBool();
            connectionString = StringExtensions.SanitizeConnectionString(connectionString);

            /* Get User's Authentication Provider */
            AuthenticationModesAllowed authenticationModeAllowed = GetAuthenticationModes(connectionString, userId);

            List<TraceProductLicenses> enabledLicenses;

            //Auth via LDAP
            if (ldapConfig != null && (authenticationModeAllowed == AuthenticationModesAllowed.Any || authenticationModeAllowed == AuthenticationModesAllowed.LdapOnly) && !bypassLdapCheck)
            {
                // Reached only when an LDAP config is supplied, the mode is Any or LdapOnly, and
                // the bypass setting is off.
                LdapConfigurableAuthentication ldapAuthenticationClient = new LdapConfigurableAuthentication(ldapConfig.Configuration.EnhancedLogging);
                ldapAuthenticationClient.Init(connectionString);
                UserLoginResult loginResult = ldapAuthenticationClient.SignIn(connectionString, userId, password, ldapConfig);

                if (loginResult.Success)
                {
                    if (!TraceLicense.ValidateLicense(productLicenses, loginResult.UserID, out enabledLicenses))
                    {
                        loginResult.Success = false;
                        loginResult.ErrorCode = UserLoginErrorCodes.UnlicensedUser;
                        return loginResult;
                    }
                    else
                        loginResult.EnabledLicenseses = enabledLicenses;

                    return loginResult;
                }
                else
                {
                    // An LDAP failure ends sign-in here only for LdapOnly users; Any users fall
                    // through to the Trace credential check. For example, an LdapOnly user whose
                    // identifier contains '@' and who fails LDAP gets TraceCredentialsNotAllowed.
                    // Without '@', the LDAP result is returned with its own error code.
                    if (authenticationModeAllowed == AuthenticationModesAllowed.LdapOnly)
                    {
                        if (!loginResult.Success && userId.Contains("@"))
                        {
                            loginResult.ErrorCode = UserLoginErrorCodes.TraceCredentialsNotAllowed;
                        }
                        return loginResult;
                    }
                }
            }

            //Auth via Trace on failure or preference
            if (authenticationModeAllowed == AuthenticationModesAllowed.Any)
            {
                TraceAuthentication traceAuthenticationClient = new TraceAuthentication();
                traceAuthenticationClient.Init(connectionString);
                UserLoginResult loginResult = traceAuthenticationClient.SignIn(userId, password, null);

                if (loginResult.Success)
                {
                    // Marks the result explicitly as not LDAP-authenticated, since this path
                    // succeeded through Trace credentials.
                    loginResult.AuthenticatedViaLdap = false;

                    if (!TraceLicense.ValidateLicense(productLicenses, loginResult.UserID, out enabledLicenses))
                    {
                        loginResult.Success = false;
                        loginResult.ErrorCode = UserLoginErrorCodes.UnlicensedUser;
                        return loginResult;
                    }
                    else
                        loginResult.EnabledLicenseses = enabledLicenses;

                    return loginResult;
                }
            }

            // Reached when Trace sign-in fails, when the mode forbids it, or when LDAP was skipped
            // for an LdapOnly user. A failed Trace result's own error code is dropped in favour of
            // InvalidCredentials.
            return new UserLoginResult() {Success = false, UserID = null, ErrorCode = UserLoginErrorCodes.InvalidCredentials};
        }

        /// <summary>
        /// Get's the authentication preference allowed by the user
        /// </summary>
        /// <param name="userInfo">Secure Email Address or UserID of the user.</param>
        /// <returns></returns>
        private static AuthenticationModesAllowed GetAuthenticationModes(string connectionString, string userInfo)
        {
            // Any exception while resolving the user or reading the permission is logged and
            // treated as Any, so both sign-in methods stay open.
            try
            {
                AuthenticationModesAllowed authorizationMode;
                Server curServer = new Server();

                // Uses the AldavoDb of a fresh Server, not the connectionString argument. The
                // identifier may be a secure email address or a user ID.
                string userId = User.UserIdFromUserIdentifier(curServer.AldavoDb, userInfo);
                
                // Unknown users get Any and go through the normal sign-in paths.
                if (userId == null)
                    return AuthenticationModesAllowed.Any;

                int? serverId = GetServerIdForUser(connectionString, userId);
                // The permission is read only if the user can reach at least one server at release
                // point 8 or later. Otherwise the method ends with Any.
                if (serverId != null)
                {
                    UserDataAccess userDataAccessClient = new UserDataAccess(curServer.AldavoDb);
                    string adminEmailAddress, adminUserId, firstName;
                    userDataAccessClient.GetUserBasicAccountInfo(userId, out adminEmailAddress, out adminUserId, out firstName);
                    string permissionName = "VCT-RequireLDAPAuthentication";
                    string permissionValue = userDataAccessClient.GetUserPermission(permissionName, adminEmailAddress, adminUserId, firstName, userId);

                    bool result;
                    // Only a value that parses as boolean true, such as "True" or "true", gives
                    // LdapOnly. Null, empty, "false" or unparseable text gives Any.
                    if (!String.IsNullOrEmpty(permissionValue) && bool.TryParse(permissionValue, out result) && result)
                    {
                        authorizationMode = AuthenticationModesAllowed.LdapOnly;
                    }
                    else
                    {
                        authorizationMode = AuthenticationModesAllowed.Any;
                    }
                    return authorizationMode;
                }
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.API2_RestService, "Authentication.GetAuthenticationModes", "Note: Defaulting to any authentication mode. Unable to retrieve user's LDAP authentication preference; " + userInfo, e, TraceEventType.Error);
                AuthenticationModesAllowed authorizationMode = AuthenticationModesAllowed.Any;
                return authorizationMode;
            }

            return AuthenticationModesAllowed.Any;
        }

        private static int? GetServerIdForUser(string connectionString, string userId)
        {
            // Returns the first server, in list order, whose ReleasePointVal is 8 or more. An
            // empty list, or one with no such server, gives null.
            List<Server> serverList = Server.GetUserAccessibleServers(userId, StringExtensions.SanitizeConnectionString(connectionString));
            foreach (Server server in serverList)
            {
                if (server.ReleasePointVal >= 8)
                {
                    return server.ServerID;
                }
            }
            return null;
        }
    }
}
