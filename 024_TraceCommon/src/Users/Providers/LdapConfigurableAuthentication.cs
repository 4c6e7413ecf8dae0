using System;
using System.Security.Cryptography.X509Certificates;
using LandaRen.Core;
using LandaRen.Core.Configuration.Models.Authentication;
using LandaRen.Core.Utilities;
using Trace.Common.Users.DataAccess;
using Trace.Common.Users.Models;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Security;

namespace Trace.Common.Users.Providers
{
    // Implementation to support multiple domains, and hardcoded LDAPS port for 636
    public class LdapConfigurableAuthentication
    {
        private string serverConnectionString;
        private bool isErrorLoggingEnabled;

        /// <summary>
        /// This flag gates both LogException and LogDetail. When it is false, this class logs
        /// nothing at all.
        /// </summary>
        public LdapConfigurableAuthentication(bool enableErrorLogging = false)
        {
            isErrorLoggingEnabled = enableErrorLogging;
        }

        public void Init(string connectionString)
        {
            serverConnectionString = connectionString.SanitizeConnectionString();
        }

        /// <summary>
        /// Tries each enabled domain in process order. The first domain whose bind succeeds ends
        /// the search. A bad password also ends it when AllowFailoverOnPasswordIncorrect is false.
        /// Other failures move on to the next domain. An empty domain list, or a run where every
        /// domain fails, falls through to NoValidDomainsSpecified.
        /// </summary>
        public UserLoginResult SignIn(string connectionString, string userId, string password, LdapConfig ldapConfig)
        {
            // The Trace user lookups below use this sanitized argument, not the string stored by
            // Init.
            var safeConnection = connectionString.SanitizeConnectionString();
            var enabledDomains = ldapConfig.GetEnabledDomainsByProcessOrder();

            // First succesful login or failover configuration in the user result
            foreach (var enabledDomain in enabledDomains)
            {
                // Get authentication result of user with selected/various LDAP binding protocols to the domain
                var authenticationResult =
                    IsValidLdapLogin(userId, password, enabledDomain.Server, enabledDomain.Type);

                // User login result object being setup
                var loginResult = new UserLoginResult();
                
                // Actually assign the results since it checks out!
                if (authenticationResult == LdapAuthenticationResult.Authenticated)
                {
                    // Succeeds in the user lookup by account name to Trace.
                    var traceUser = UserIdFromAdLogin(safeConnection, userId);
                    // A null or empty mapping means the directory account has no Trace user. The
                    // bind still succeeded, so the loop ends here with UnmappedDomainAccount and
                    // no later domain is tried.
                    if (!string.IsNullOrEmpty(traceUser))
                    {
                        // Active Trace user vs inactive one in the database
                        if (UserActive(safeConnection, traceUser))
                        {
                            loginResult.Success = true;
                            loginResult.UserID = traceUser;
                            loginResult.AuthenticatedViaLdap = true;
                            loginResult.ErrorCode = UserLoginErrorCodes.NoError;
                        }
                        else
                        {
                            loginResult.Success = false;
                            loginResult.UserID = traceUser;
                            loginResult.ErrorCode = UserLoginErrorCodes.UserMarkedInactiveInTrace;
                        }
                        
                    }
                    else
                    {
                        loginResult.Success = false;
                        loginResult.UserID = null;
                        loginResult.ErrorCode = UserLoginErrorCodes.UnmappedDomainAccount;
                    }
                }
                // Could not find a valid domain due to incorrect username/password specified
                else if ((authenticationResult == LdapAuthenticationResult.UserOrPasswordInvalid))
                {
                    loginResult.Success = false;
                    loginResult.UserID = null;
                    loginResult.ErrorCode = UserLoginErrorCodes.InvalidCredentials;
                }
                else if (authenticationResult == LdapAuthenticationResult.NotAuthenticated)
                {
                    loginResult.Success = false;
                    loginResult.UserID = null;
                    // NotAuthenticated covers unexpected bind errors and unknown authentication
                    // types. It never stops the loop, so the next domain is tried.
                    loginResult.ErrorCode = UserLoginErrorCodes.UnexpectedError;
                }

                // Success, immediately return success or something to the caller trying to authenticate stops processing.
                // But, if the option boolean is set - continue to allow failover on bad password.
                // Worst case multiple domains are set for failover and invalid credentials are for 2 different users.
                // So, we would want to be sure we are processing it to the end of the enabledDomain list
                if (loginResult.Success || authenticationResult == LdapAuthenticationResult.Authenticated || ((ldapConfig.Configuration.AllowFailoverOnPasswordIncorrect == false) && loginResult.ErrorCode == UserLoginErrorCodes.InvalidCredentials))
                {
                    // Any successful bind returns here, even when the Trace lookup marked the user
                    // unmapped or inactive. With failover on a bad password disabled, the first
                    // InvalidCredentials is also final.
                    return loginResult;
                }
            }
            // Should never ever ever be in here unless INVALID_LOGIN is sent as one of the domains
            return new UserLoginResult
            {
                Success = false,
                UserID = null,
                ErrorCode = UserLoginErrorCodes.NoValidDomainsSpecified
            };
        }

        /// <summary>
        /// Binds to LDAP to query with userID and password to authenticate. The protocol to establish
        /// the communication between Trace and LDAP can be either SSL_TLS, Negotiate, or None depending
        /// upon the config for the ldap setting in Trace Settings.config/json
        /// </summary>
        private LdapAuthenticationResult IsValidLdapLogin(string userId, string password, string domainName, LdapAuthenticationType ldapAuthenticationType)
        {
            DirectoryEntry entry = null;
            NetworkCredential credentials = null;
            LdapConnection ldapConnection = null;
            try
            {
                // Only the transport differs by type. SslTls and Negotiate connect with SSL on
                // port 636, and None connects in plain text on port 389. An unrecognised type
                // returns NotAuthenticated before any connection is made.
                switch (ldapAuthenticationType)
                {
                    case LdapAuthenticationType.SslTls:
                        // as a convenience cast the password as secure to prepare for checking against LDAP.
                        var securePassword = new SecureString();

                        // A null password throws on Length below. The general catch turns that
                        // into NotAuthenticated.
                        var unsecurePassWordArray = password;

                        for (var index = 0; index < unsecurePassWordArray.Length; index++)
                        {
                            var secureChar = unsecurePassWordArray[index];
                            securePassword.AppendChar(secureChar);
                        }
                        credentials = new NetworkCredential(userId, securePassword);
                        ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(domainName, 636)); //636 LDAPS (SSL/TLS)
                        ldapConnection.SessionOptions.SecureSocketLayer = true;
                        // ProtocolVersion 3 is set only on the 636 paths. The 389 path keeps the
                        // library default.
                        ldapConnection.SessionOptions.ProtocolVersion = 3;
                        break;
                    case LdapAuthenticationType.Negotiate:
                        credentials = new NetworkCredential(userId, password);
                        ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(domainName, 636)); //636 LDAPS (Negotiate)
                        ldapConnection.SessionOptions.SecureSocketLayer = true;
                        ldapConnection.SessionOptions.ProtocolVersion = 3;
                        break;
                    case LdapAuthenticationType.None:
                        credentials = new NetworkCredential(userId, password);
                        ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(domainName, 389)); //389 LDAP (non-secure)
                        ldapConnection.SessionOptions.SecureSocketLayer = false;
                        break;
                    default:
                        return LdapAuthenticationResult.NotAuthenticated;
                }

                // Negotiate is the bind mechanism for all three types, including None.
                ldapConnection.AuthType = AuthType.Negotiate;

                LogDetail(LandaRen.Core.ApplicationEnum.CommonLibrary, "Authentication.IsValidActiveDirectoryLogin", 
                    $"LDAP domain attempted: LDAP://{domainName}");
                // Bind throws when the server rejects the credentials, so reaching the return
                // means they were accepted.
                ldapConnection.Bind(credentials);
                return LdapAuthenticationResult.Authenticated;
            }
            catch (DirectoryServicesCOMException dex)
            {
                LogException(ApplicationEnum.CommonLibrary, "LdapConfigurableAuthentication.IsValidActiveDirectoryLogin", 
                    $"LDAP AD Failure (DirectoryServicesCOMException) for user {userId} at domain {domainName}", dex);

                // The failure is sorted by English message text. Any other wording becomes
                // NotAuthenticated, which SignIn treats as a reason to try the next domain rather
                // than as InvalidCredentials.
                if (dex.Message.Contains("The user name or password is incorrect") ||
                    dex.Message.Contains("The supplied credential is invalid"))
                {
                    return LdapAuthenticationResult.UserOrPasswordInvalid;
                }
                else
                {
                    return LdapAuthenticationResult.NotAuthenticated;
                }               
            }
            catch (Exception ex)
            {
                // LdapException thrown by Bind is not a DirectoryServicesCOMException, so bind
                // failures arrive here. They are logged under LandaRenCore rather than
                // CommonLibrary.
                LogException(ApplicationEnum.LandaRenCore, "LdapConfigurableAuthentication.IsValidActiveDirectoryLogin",
                    $"LDAP AD Failure (Exception) for user {userId} at domain {domainName}", ex);
                
                if (ex.Message.Contains("The user name or password is incorrect") || 
                    ex.Message.Contains("The supplied credential is invalid"))
                    {
                        return LdapAuthenticationResult.UserOrPasswordInvalid;
                    }
                    else
                    {
                        return LdapAuthenticationResult.NotAuthenticated;
                    }                
            }
            finally
            {
                entry?.Dispose();
                // This runs on every exit, including the early return for an unknown type.
                ldapConnection?.Dispose();
            }
        }

        /// <summary>
        /// Validate the logon of the user and return the id if valid. The id is from a mapping to the account name of LDAP.
        /// </summary>
        public static string UserIdFromAdLogin(string connectionString, string userId)
        {
            // Returns the Trace user id mapped to the directory account name. Null or empty means
            // no mapping exists.
            var data = new UserDataAccess(connectionString);
            return data.GetUserFromDomain(userId);
        }

        /// <summary>
        /// Checks check if a user is not marked terminated in the user table. This simply validates that the
        /// Trace user actually exists and serves as the authentication of the account being active for Trace.
        /// </summary>
        public static bool UserActive(string connectionString, string traceUserId)
        {
            // True only when the Trace user exists and is active.
            var data = new UserDataAccess(connectionString);
            return data.CheckUserExistsAndActive(traceUserId);
        }
        private void LogException(ApplicationEnum application, string methodName, string message, Exception exception)
        {
            if (isErrorLoggingEnabled)
            {
                Log.LogException(application, methodName, message, exception);
            }
        }
        private void LogDetail(ApplicationEnum application, string methodName, string message)
        {
            if (isErrorLoggingEnabled)
            {
                Log.LogDetail(application, methodName, message);
            }
        }
    }
}
