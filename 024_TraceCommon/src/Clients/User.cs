/*
 * Builds a client-side user profile and handles sign-in for it. LoginUser checks credentials
 * against the GaltaTec licence and writes an audit record for the attempt. GetUser loads the
 * user's row and fills the profile from several sources: flags, fax settings, payers, fields,
 * favorites, the REST base URI and licence state. GetUserFlags merges team flags with per-user and
 * system settings; a flag the team already sets is never overwritten. A profile can also be saved
 * to and read back from a JSON file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Trace.Common.Clients.DataAccess;
using Trace.Common.Core;
using Trace.Common.Clients.Fax;
using Trace.Common.Setup.DataAccess;
using Trace.Common.Documents;
using Trace.Common.Transactions;
using Trace.Common.Transactions.Models;
using Trace.Common.Users;
using Trace.Common.Users.Models;

using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using LandaRen.Core.Configuration.Models.Authentication;
using CustomField = Trace.Common.Core.CustomField;

namespace Trace.Common.Clients
{
    /// <summary>
    /// Profile object that GetUser fills and that LoadFromFile and WriteToFile round-trip as JSON;
    /// PhoneNumber, EmailAddress and IsActive's database value are the only parts GetUser does not
    /// set from a dedicated lookup.
    /// </summary>
    public class User
    {
        public string UserID { get; set; }
        /// <summary>
        /// Taken from the Server instance created in GetUser, not from the user's row.
        /// </summary>
        public int ServerID { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string HomeTeam { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }

        /// <summary>
        /// Filled from the user's "WSURL" setting by GetBaseRestUriForUser.
        /// </summary>
        public string BaseUri { get; set; }

        public bool IsActive { get; set; }
        public bool IsLicensed { get; set; }

        /// <summary>
        /// Keyed by flag name, such as "ALLOWFAILOVER"; values are strings, with a missing team
        /// flag value stored as an empty string.
        /// </summary>
        public Dictionary<string, string> UserFlags { get; set; }
        public ClientFaxSettings FaxSettings { get; set; }

        public List<string> PayerList { get; set; }

        public List<StandardEmailFavorite> StandardEmailFavorites { get; set; }
        public bool IsStandardEmailEnabled { get; set; }

        public List<StandardField> StandardFields { get; set; }
        public List<CustomField> CustomFields { get; set; }

        public List<AssignmentFavoritesDetails> AssignmentFavorites { get; set; }
        public List<UserDocument> FaxAttachmentFavorites { get; set; }

        public bool IsGaltatecExportEnabled { get; set; }

        /// <summary>
        /// Returns null instead of throwing when the file is missing or is not valid JSON for a
        /// User; the error is logged.
        /// </summary>
        public static User LoadFromFile(string filePath)
        {
            try
            {

                return JsonConvert.DeserializeObject<User>(File.ReadAllText(filePath));
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.Common, "User.LoadFromFile", "File Name: " + filePath, ex, TraceEventType.Error);
                return null;
            }
        }

        /// <summary>
        /// Overwrites any existing file with indented JSON; unlike LoadFromFile, errors are not
        /// caught here and reach the caller.
        /// </summary>
        public static void WriteToFile(User user, string filePath)
        {
            File.WriteAllText(filePath, JsonConvert.SerializeObject(user, Newtonsoft.Json.Formatting.Indented));
        }

        public static UserLoginResult LoginUser(string userId, string password, string vctwebDb, string aldavoDb, LdapConfig ldapConfig, LoginAuditAttempt loginAuditAttempt)
        {
            // Created up front so the catch block can still return a result, marked as failed with
            // UnexpectedError.
            var loginResult = new UserLoginResult();

            try
            {
                // Sign-in is checked against the GaltaTec licence only, whatever application later
                // loads the profile.
                loginResult = Authentication.SignIn(vctwebDb, userId, password, ldapConfig, new List<TraceProductLicenses>() { TraceProductLicenses.GaltaTec });
                if (!loginResult.Success)
                {
                    Log.LogDetail(ApplicationEnum.Common, "User.LoginUser", $"User login failed for {userId}: {loginResult.ErrorCode}", null, TraceEventType.Warning);
                    loginAuditAttempt.IsSuccessful = false;
                    // Turns the error code into pipe-separated audit keywords; for example,
                    // NoValidDomainsSpecified gives "Authentication Failure|LDAP|No Valid
                    // Domain(s) Specified".
                    switch (loginResult.ErrorCode)
                    {
                        case UserLoginErrorCodes.UnmappedDomainAccount:
                        case UserLoginErrorCodes.NoValidDomainsSpecified:
                            var details = loginResult.ErrorCode == UserLoginErrorCodes.NoValidDomainsSpecified ? "No Valid Domain(s) Specified" : "Unmapped Domain Account";
                            loginAuditAttempt.Keywords = "Authentication Failure|LDAP|" + details;
                            break;
                        case UserLoginErrorCodes.TraceCredentialsNotAllowed:
                            loginAuditAttempt.Keywords = "Authentication Failure|LDAP|Domain Credentials Invalid";
                            break;
                        case UserLoginErrorCodes.UnlicensedUser:
                            loginAuditAttempt.Keywords = "Authentication Failure|License|Unlicensed User";
                            break;
                        default:
                            loginAuditAttempt.Keywords = "Authentication Failure|Invalid Credentials";
                            break;
                    }
                }
                else
                {
                    // The last-used date goes to the aldavo database, while the audit record
                    // below goes to the vctweb database.
                    Trace.Common.Users.User.UpdateLastUsedDate(loginResult.UserID, aldavoDb);
                    loginAuditAttempt.IsSuccessful = true;
                    loginAuditAttempt.Keywords = "Authenticated";
                    // The signed-in user ID from the result is stored on the audit record, not the
                    // ID that was typed in.
                    loginAuditAttempt.OldTraceUserId = loginResult.UserID;
                }

                // Runs on both success and failure, but it is skipped if an earlier step throws,
                // because control jumps to the catch.
                Trace.Common.Users.User.AuditLoginAttempt(loginAuditAttempt, vctwebDb);

                return loginResult;
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.Common, "User.LoginUser", "Error logging in " + userId, ex, TraceEventType.Error);
                loginResult.Success = false;
                loginResult.ErrorCode = UserLoginErrorCodes.UnexpectedError;
                return loginResult;
            }
        }

        /// <summary>
        /// Returns null when no row exists for the user or when any lookup outside the
        /// assignment-favorites block throws, so a single failed lookup drops the whole profile.
        /// </summary>
        public static User GetUser(string userId, ApplicationTypes applicationType)
        {
            try
            {
                // A new Server and configuration are created on every call; the later lookups all
                // use this server's aldavo database.
                var server = new Server();
                var configuration = new ApplicationConfig(server);

                var user = LoadUserFromRow(ClientDataAccess.GetUser(userId, server.AldavoDb));
                if (user == null)
                {
                    return null;
                }

                // LoadUserFromRow does not set these, so they are filled here from the argument
                // and the server.
                user.UserID = userId;
                user.ServerID = server.ServerID;

                // Needs HomeTeam from the row, so it must come after LoadUserFromRow.
                user.UserFlags = GetUserFlags(user.UserID, user.HomeTeam, applicationType, server.AldavoDb);
                user.FaxSettings = ClientFaxSettings.GetFaxSettings(userId, server.AldavoDb);
                user.PayerList = ClientDataAccess.GetPayerList(userId, server.AldavoDb);
                user.StandardFields = StandardField.GetStandardFields(userId, server.AldavoDb);
                user.CustomFields = CustomField.GetCustomFields(userId, applicationType, server.AldavoDb);
                user.FaxAttachmentFavorites = UserDocument.GetAssignedDocuments(user.HomeTeam, DocumentAssignmentUseTypes.Fax, server.AldavoDb);

                user.StandardEmailFavorites = StandardEmailFavorite.GetStandardEmailFavorites(userId, server);
                // Standard email counts as enabled only when the local SMTP setting is non-blank;
                // a missing setting falls back to the empty default and gives false.
                user.IsStandardEmailEnabled = !string.IsNullOrWhiteSpace(configuration.GetSettingValue(ApplicationConfigTypes.TaskEmail, "TASK_EMAIL_TRANSACTION_LOCAL_SMTP", string.Empty));

                // Has its own catch, so a failure here only leaves AssignmentFavorites null and
                // the rest of the profile still loads.
                try
                {
                    var assignments = new Assignments(server);
                    user.AssignmentFavorites = assignments.GetAssignmentFavorites(user.UserID, user.HomeTeam);
                }
                catch (Exception ex)
                {
                    Log.LogException(ApplicationEnum.Common, "User.GetUser:GetAssignments", "User ID: " + userId, ex, TraceEventType.Error);
                }

                user.BaseUri = GetBaseRestUriForUser(userId, server.AldavoDb);

                // Licence state depends on the requested application type, not on the licence used
                // at sign-in.
                user.IsLicensed = IsUserLicensed(userId, applicationType);

                user.IsGaltatecExportEnabled = ClientDataAccess.IsUserEnabledToExportGaltatecData(userId, user.HomeTeam, server);

                return user;
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.Common, "User.GetUser", "User ID: " + userId, ex, TraceEventType.Error);
                return null;
            }
        }

        /// <summary>
        /// Maps the application type to its product licence and validates that single licence; any
        /// other type, or an exception, gives false, and the validation's out detail is discarded.
        /// </summary>
        private static bool IsUserLicensed(string userId, ApplicationTypes applicationType)
        {
            try
            {
                TraceProductLicenses productLicense;
                switch (applicationType)
                {
                    case ApplicationTypes.GaltaTec:
                        productLicense = TraceProductLicenses.GaltaTec;
                        break;
                    case ApplicationTypes.TVOD:
                        productLicense = TraceProductLicenses.TVOD; ;
                        break;
                    case ApplicationTypes.ScreenRecording:
                        productLicense = TraceProductLicenses.ScreenRecording;
                        break;
                    default:
                        return false;
                }

                return TraceLicense.ValidateLicense(new List<TraceProductLicenses>() { productLicense }, userId, out _);
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.Common, "User.IsUserLicensed", "User ID: " + userId, ex, TraceEventType.Error);
                return false;
            }
        }

        /// <summary>
        /// Team flags go in first, then GaltaTec per-user and system flags, then the standard-field
        /// display mode. Each key is added only when absent, so the earliest source wins. If any
        /// step throws, the flags collected so far are returned rather than an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> GetUserFlags(string userId, string teamId, ApplicationTypes applicationType, string connectionString)
        {
            var userFlags = new Dictionary<string, string>();

            try
            {
                var flagDataAccess = new FlagDataAccess(connectionString);
                var flags = flagDataAccess.GetFlagsAssignedDirectlyToTeam(teamId);
                if (flags != null)
                {
                    foreach (var row in flags)
                    {
                        // When the team query returns the same flag name twice, the first row's
                        // value is kept and later rows are ignored.
                        if (userFlags.All(e => e.Key != row.FlagName))
                        {
                            userFlags.Add(row.FlagName, row.IsValue_1Null() ? string.Empty : row.Value_1);
                        }
                    }
                }

                // Only GaltaTec adds per-user and system flags; TVOD and every other application
                // type get just the team flags plus the standard-field display mode.
                switch (applicationType)
                {
                    case ApplicationTypes.GaltaTec:
                        if (userFlags.All(e => e.Key != "ALLOWFAILOVER"))
                        {
                            // A team flag named "ALLOWFAILOVER" would take precedence, so this
                            // per-user setting is read only as a fallback.
                            userFlags.Add("ALLOWFAILOVER", ClientDataAccess.GetSKSettingValue(userId, "ALLOWFAILOVER", connectionString, false));
                        }

                        if (userFlags.All(e => e.Key != "ALLOWIMAGESUBMISSION"))
                        {
                            userFlags.Add("ALLOWIMAGESUBMISSION", ClientDataAccess.GetSKSettingValue(userId, "ALLOWIMAGESUBMISSION", connectionString, false));
                        }

                        if (userFlags.All(e => e.Key != "SALESDEMO"))
                        {
                            userFlags.Add("SALESDEMO", ClientDataAccess.GetSKSettingValue(userId, "SALESDEMO", connectionString, false));
                        }

                        if (userFlags.All(e => e.Key != "ISPATIENTINDEXINGREQUIRED"))
                        {
                            userFlags.Add("ISPATIENTINDEXINGREQUIRED", ClientDataAccess.GetSKSettingValue(userId, "ISPATIENTINDEXINGREQUIRED", connectionString, false));
                        }

                        // The VCT and fax keys from here on come from system flags rather than the
                        // per-user settings used above.
                        if (userFlags.All(e => e.Key != "VCT-IsManualFaxEntryAvailable"))
                        {
                            userFlags.Add("VCT-IsManualFaxEntryAvailable", ClientDataAccess.GetSystemFlag(userId, "VCT-IsManualFaxEntryAvailable", connectionString));
                        }

                        if (userFlags.All(e => e.Key != "VCT-EnableSecureSend"))
                        {
                            userFlags.Add("VCT-EnableSecureSend", ClientDataAccess.GetSystemFlag(userId, "VCT-EnableSecureSend", connectionString));
                        }

                        if (userFlags.All(e => e.Key != "TrackerFaxDialogFromSelection"))
                        {
                            userFlags.Add("TrackerFaxDialogFromSelection", ClientDataAccess.GetSystemFlag(userId, "TrackerFaxDialogFromSelection", connectionString));
                        }

                        if (userFlags.All(e => e.Key != "VCT-IsFaxValidationRequired"))
                        {
                            userFlags.Add("VCT-IsFaxValidationRequired", ClientDataAccess.GetSystemFlag(userId, "VCT-IsFaxValidationRequired", connectionString));
                        }

                        if (userFlags.All(e => e.Key != "VCT-IsFaxCoversheetRequired"))
                        {
                            userFlags.Add("VCT-IsFaxCoversheetRequired", ClientDataAccess.GetSystemFlag(userId, "VCT-IsFaxCoversheetRequired", connectionString));
                        }

                        if (userFlags.All(e => e.Key != "VCT-UserAllowedToSaveManualPatient"))
                        {
                            userFlags.Add("VCT-UserAllowedToSaveManualPatient", ClientDataAccess.GetSystemFlag(userId, "VCT-UserAllowedToSaveManualPatient", connectionString));
                        }

                        if (userFlags.All(e => e.Key != "IsFaxDisabled"))
                        {
                            userFlags.Add("IsFaxDisabled", ClientDataAccess.GetSystemFlag(userId, "IsFaxDisabled", connectionString));
                        }

                        if (userFlags.All(e => e.Key != "ALLOWEXPORT"))
                        {
                            // The export flag is stored as the string form of whatever
                            // GetExportFlag returns.
                            userFlags.Add("ALLOWEXPORT", ClientDataAccess.GetExportFlag(userId, connectionString).ToString());
                        }

                        if (userFlags.All(e => e.Key != "PATIENT_SEARCH_ENFORCE_MINIMUM_FIELDS"))
                        {
                            var applicationConfig = new ApplicationConfig(connectionString);
                            // Falls back to "false" when the patient setting is missing, so the
                            // key is always present for GaltaTec.
                            userFlags.Add("PATIENT_SEARCH_ENFORCE_MINIMUM_FIELDS", applicationConfig.GetSettingValue(ApplicationConfigTypes.Patients, "PATIENT_SEARCH_ENFORCE_MINIMUM_FIELDS", "false"));
                        }

                        break;
                    case ApplicationTypes.TVOD:
                        break;
                    default:
                        break;
                }

                // Added for every application type, so TVOD and other types also get this key
                // unless a team flag already supplies it.
                if (userFlags.All(e => e.Key != "IsDisplayingStandardFields"))
                {
                    userFlags.Add("IsDisplayingStandardFields", flagDataAccess.GetStandardFieldDisplayMode());
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.Common, "User.GetUserFlags", "User ID: " + userId, ex, TraceEventType.Error);
            }

            return userFlags;
        }

        /// <summary>
        /// Reads the per-user "WSURL" setting through the same call used for several user flags in
        /// GetUserFlags.
        /// </summary>
        public static string GetBaseRestUriForUser(string userId, string connectionString)
        {
            return ClientDataAccess.GetSKSettingValue(userId, "WSURL", connectionString, false);
        }

        /// <summary>
        /// Same lookup as GetBaseRestUriForUser but for the "SRURL" setting; GetUser does not call
        /// it.
        /// </summary>
        public static string GetScreenRecordingBaseUriForUser(string userId, string connectionString)
        {
            return ClientDataAccess.GetSKSettingValue(userId, "SRURL", connectionString, false);
        }

        /// <summary>
        /// Maps only name, team and active state; a null row means no such user, and GetUser passes
        /// that on as null.
        /// </summary>
        private static User LoadUserFromRow(ClientDataSet.UserRow row)
        {
            if (row == null)
            {
                return null;
            }

            // Null name and team columns become empty strings. A null Active column counts as
            // active, so only a stored value that Change.ToBool converts to false makes the user
            // inactive.
            return new User()
            {

                FirstName = row.IsFirstNameNull() ? string.Empty : row.FirstName,
                HomeTeam = row.IsHomeTeamNull() ? string.Empty : row.HomeTeam, 
                IsActive = row.IsActiveNull() || Change.ToBool(row.Active, false),
                LastName = row.IsLastNameNull() ? string.Empty : row.LastName,
            };
        }
    }
}
