using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Clients.Tracker.Users.DataAccess;
using Trace.Clients.Tracker.Users.Models;
using Trace.Common.Users;
using HospitalAccess = Trace.Integration.Export.Admin.Profiles.GroupAccess;
using HospitalProfile = Trace.Integration.Export.Admin.Profiles.Profile;

namespace Trace.Clients.Tracker.Users;

/// <summary>
/// Tracker user loaded from two databases: VCTWeb decides whether the person may use the tracker,
/// and Aldavo holds most of the profile, preference and list data. Demographics, Account and
/// Permissions are set only by RetrieveUserSettings, so they stay null unless that ran.
/// </summary>
[Serializable]
public class User : Common.Users.User {
    public bool IsValidTrackerUser { get; set; }
    public Permissions Permissions { get; private set; }
    public AccountDetails Account { get; private set; }
    public Demographics Demographics { get; private set; }

    #region Constructors
    /// <summary>
    /// Always runs the tracker check and, if it passes, loads the settings.
    /// </summary>
    public User(Server curServer, string userId) : base(curServer) {
        UserID = userId;
        Initialize();
    }

    /// <summary>
    /// With retrieveSettings false, IsValidTrackerUser stays false and Demographics, Account and
    /// Permissions stay null.
    /// </summary>
    public User(Server curServer, string userId, bool retrieveSettings) : base(curServer) {
        UserID = userId;
        if (retrieveSettings)
            Initialize();
    }
    #endregion

    /// <summary>
    /// Settings load only for verified users; an unverified user keeps null settings rather than an
    /// exception.
    /// </summary>
    private void Initialize() {
        if (IsVerifiedTrackerUser())
            RetrieveUserSettings();
    }

    #region Save
    /// <summary>
    /// Needs Demographics loaded by the constructor.
    /// </summary>
    public void SaveDemographics() => Demographics.Save(CurrentServer, UserID);
    /// <summary>
    /// Works on the id passed in, not on this instance's UserID, and writes to VCTWeb.
    /// </summary>
    public async Task UpdateSessionExpirationAsync(string userId) {
        UserDataAccess dataAccess = new(CurrentServer.VCTWebDb);
        await dataAccess.UpdateSessionExpirationAsync(userId);
    }
    #endregion

    #region Strict methods
    /// <summary>
    /// Uses the Aldavo database; the static overloads take the connection string instead.
    /// </summary>
    public bool HasPermissionsForTransaction(int trackingNumber) {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        return dataAccess.HasPermissionsForTransaction(UserID, trackingNumber);
    }
    public static bool HasPermissionsForTransaction(int trackingNumber, string userId, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        return dataAccess.HasPermissionsForTransaction(userId, trackingNumber);
    }
    /// <summary>
    /// Same check keyed by the numeric trace user id rather than the login id.
    /// </summary>
    public static bool HasPermissionsForTransaction(int trackingNumber, int traceUserId, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        return dataAccess.HasPermissionsForTransaction(traceUserId, trackingNumber);
    }
    public void UpdateLastLoggedInDate() {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        dataAccess.UpdateLastLoggedInDate(UserID);
    }
    #endregion

    #region Get User Lists
    /// <summary>
    /// Returns a list of active Tracker users for the given team filter
    /// </summary>
    /// <param name="currentServer"></param>
    /// <param name="teamFilter"></param>
    /// <returns></returns>
    public static List<TrackerUserItem> GetActiveTrackerUsersByTeam(Server currentServer, string teamFilter) {
        // Reads VCTWeb, unlike the other list methods, which read Aldavo.
        UserDataAccess dataAccess = new(currentServer.VCTWebDb);
        return dataAccess.GetActiveTrackerUsersByTeam(teamFilter);
    }
    #endregion

    #region I/O
    public bool IsTeamPrinterAvailable(string teamId) {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        // True when the team has at least one printer row.
        return dataAccess.GetTeamPrinters(teamId).Rows.Count > 0;
    }
    #endregion

    #region Validation
    /// <summary>
    /// Validates if user exists in VCTWeb, which means user of Tracker
    /// </summary>
    /// <returns></returns>
    private bool IsVerifiedTrackerUser() {
        // Reset first, so a failed lookup never leaves an earlier true value behind.
        IsValidTrackerUser = false;
        try {
            UserDataAccess dataAccess = new(CurrentServer.VCTWebDb);
            IsValidTrackerUser = dataAccess.VerifyTrackerUserAccess(UserID);
        } catch {
            // Any exception counts as not a tracker user, which also skips settings loading.
            IsValidTrackerUser = false;
        }
        return IsValidTrackerUser;
    }
    #endregion

    #region Get method(s)
    /// <summary>
    /// Retrieve the user settings
    /// </summary>
    private void RetrieveUserSettings() {
        // Order matters: Permissions needs the home hospital, department and team from Account.
        Demographics = Demographics.GetUserDemographics(CurrentServer, UserID);
        Account = AccountDetails.GetAccountDetails(CurrentServer, UserID);
        Permissions = Permissions.GetUserPermissions(CurrentServer, Account.HomeHospital, Account.HomeDepartment,
            Account.HomeTeam, UserID);
    }
    public async Task<Permissions> RetrieveUserPermissionsAsync(string hospital, string department, string team, string userId) {
        return await Permissions.GetUserPermissionsAsync(CurrentServer, hospital, department, team, userId);
    }
    public static Collection<string> GetInsuranceProviders(string userId, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        return dataAccess.GetInsuranceProviders(userId, string.Empty, 1000);
    }
    /// <summary>
    /// Export needs both an active profile for the team and an authenticated user; exceptions
    /// propagate.
    /// </summary>
    public bool IsUserEnabledToExportData(string userId, string teamId) {
        HospitalProfile hpf = new(CurrentServer);
        if (!hpf.TeamHasActiveProfile(teamId))
            return false;
        HospitalAccess hac = new(CurrentServer);
        return hac.IsAuthenticated(userId);
    }
    /// <summary>
    /// Unlike the instance overload, a failing profile check returns false. Exceptions from
    /// IsAuthenticated still propagate.
    /// </summary>
    public static bool IsUserEnabledToExportData(string team, string userId, Server currentServer) {
        try {
            HospitalProfile hpf = new(currentServer);
            if (!hpf.TeamHasActiveProfile(team))
                return false;
        } catch {
            return false;
        }
        HospitalAccess hac = new(currentServer);
        return hac.IsAuthenticated(userId);
    }
    #endregion

    #region Preference
    /// <summary>
    /// Saves, or if previously existing, updates a user preference
    /// </summary>
    /// <param name="preference"></param>
    /// <param name="preferenceValue"></param>
    public void SetUserPreference(TrackerUserPreference preference, string preferenceValue) {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        // A null or empty stored value takes the insert path; any other value is updated.
        if (string.IsNullOrEmpty(dataAccess.RetrieveUserPreference(preference, UserID)))
            dataAccess.InsertUserPreference(preference, UserID, preferenceValue);
        else
            dataAccess.UpdateUserPreference(preference, UserID, preferenceValue);
    }
    /// <summary>
    /// Retrieves the input preference for the specified user id
    /// </summary>
    /// <param name="aldavoConnectionString"></param>
    /// <param name="userId"></param>
    /// <param name="preference"></param>
    /// <returns></returns>
    public static string RetrieveUserPreference(string aldavoConnectionString, string userId, TrackerUserPreference preference) {
        UserDataAccess dataAccess = new(aldavoConnectionString);
        return dataAccess.RetrieveUserPreference(preference, userId);
    }
    /// <summary>
    /// Retrieves the input flag for the specified user id
    /// </summary>
    /// <param name="aldavoConnectionString"></param>
    /// <param name="userId"></param>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static string RetrieveUserFlag(string aldavoConnectionString, string userId, string flag) {
        UserDataAccess dataAccess = new(aldavoConnectionString);
        return dataAccess.RetrieveUserFlag(userId, flag);
    }
    /// <summary>
    /// Retrieves the value, description, and onclick() function of the input flag for the specified user id
    /// </summary>
    /// <param name="aldavoConnectionString"></param>
    /// <param name="userId"></param>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static (string value, string description, string onclick, bool marked) RetrieveUserFlagValues(string aldavoConnectionString, string userId, string flag) {
        UserDataAccess dataAccess = new(aldavoConnectionString);
        return dataAccess.RetrieveUserFlagValues(userId, flag);
    }
    /// <summary>
    /// Retrieves the input preference for this user or the default value if the preference value is not found.
    /// </summary>
    /// <param name="preference">The name of the preference.</param>
    /// <param name="defaultValue">The value to return if the user preference is not found.</param>
    /// <returns>Returns the preference value or the default value if no preference value is found.</returns>
    public async Task<string> RetrieveUserPreferenceAsync(TrackerUserPreference preference, string defaultValue = null) {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        // An empty stored value also returns defaultValue, which may be null.
        string value = await dataAccess.RetrieveUserPreferenceAsync(preference, UserID);
        // return the default value when the preference value can't be found.
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
    /// <summary>
    /// Retrieves the input preference for this user or the default value if the preference value is not found.
    /// </summary>
    /// <param name="connectionString"></param>
    /// <param name="userId"></param>
    /// <param name="preference"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static async Task<string> RetrieveUserPreferenceAsync(string connectionString, string userId, TrackerUserPreference preference, string defaultValue = null) {
        UserDataAccess dataAccess = new(connectionString);
        string value = await dataAccess.RetrieveUserPreferenceAsync(preference, userId);
        // return the default value when the preference value can't be found.
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
    #endregion

    #region Password
    /// <summary>
    /// Compare the passwords of the user's and the input
    /// </summary>
    /// <param name="password"></param>
    /// <returns></returns>
    public bool ComparePassword(string password) => ComparePassword(UserID, password, CurrentServer.VCTWebDb);

    /// <summary>
    /// Change the user's password
    /// </summary>
    /// <param name="oldPassword">the old password used by the user</param>
    /// <param name="password">the new password to be updated</param>
    /// <returns></returns>
    public bool ChangePassword(string oldPassword, string password) => ChangePassword(UserID, oldPassword, password, CurrentServer.VCTWebDb);

    public void ClearPasswordChangeFlag() {
        AccountDetailsDataAccess dataAccess = new(CurrentServer.VCTWebDb);
        dataAccess.ClearPasswordChangeFlag(UserID);
    }
    #endregion

    #region Users
    public List<UserListItem> GetUserList(string selectedHospital) {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        return dataAccess.GetUserList(selectedHospital);
    }

    /// <summary>
    /// Returns a list of Active TVAR Users in the same hospital
    /// </summary>
    /// <returns></returns>
    public List<TrackerUserItem> GetActiveTrackerUsersForSameHospital() {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        return dataAccess.GetActiveTrackerUsers(UserID);
    }
    /// <summary>
    /// Returns a list of Active TVAR Users in a specific hospital
    /// </summary>
    /// <param name="currentServer"></param>
    /// <param name="hospitalId"></param>
    /// <returns></returns>
    public static List<TrackerUserItem> GetActiveTrackerUsersForHospital(Server currentServer, string hospitalId) {
        UserDataAccess dataAccess = new(currentServer.AldavoDb);
        return dataAccess.GetActiveTrackerUsersForHospital(hospitalId);
    }
    /// <summary>
    /// Returns a list of Active TVAR Users in the same hospital and team
    /// </summary>
    /// <returns></returns>
    public List<TrackerUserItem> GetActiveTrackerUsersForSameTeam() {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        return dataAccess.GetActiveTrackerUsersForSameTeam(UserID);
    }

    /// <summary>
    /// Retrieves the user's FirstName LastName 
    /// </summary>
    /// <param name="connectionString"></param>
    /// <param name="aldavoUserId"></param>
    /// <returns></returns>
    public static (string firstName, string lastName) GetTraceUserName(string connectionString, string aldavoUserId) {
        UserDataAccess dataAccess = new(connectionString);
        var name = dataAccess.GetUserName(aldavoUserId);
        // Only when both parts are empty; for id abc123 the result is ("User", "abc123"). One
        // empty part is returned as is.
        if (string.IsNullOrEmpty(name.firstName) && string.IsNullOrEmpty(name.lastName))
            name = ("User", aldavoUserId);
        return name;
    }
    public static int GetTraceUserId(string userId, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        return dataAccess.GetTraceUserId(userId);
    }
    public static (string teamName, string hospital, int teamId, int hospitalId) GetUserTeamAndHospital(string userId, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        return dataAccess.GetUserTeamAndHospital(userId);
    }
    public static async Task<(string teamName, string hospital)> GetUserTeamAndHospitalAsync(string userId, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        return await dataAccess.GetUserTeamAndHospitalAsync(userId);
    }
    public static string GetUserAccountNumber(string userId, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        return dataAccess.GetUserAccountNumber(userId);
    }
    public static string[] GetUserSecurityGroups(string userId, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        return dataAccess.GetUserSecurityGroups(userId);
    }
    public bool IsUrgentRulesSetup() {
        UserDataAccess dataAccess = new(CurrentServer.AldavoDb);
        return dataAccess.IsUrgentRulesSetup();
    }
    /// <summary>
    /// Never returns null; callers check IsFound.
    /// </summary>
    public static BaseUserInfo GetBaseUserInfo(string email, string connectionString) {
        UserDataAccess dataAccess = new(connectionString);
        var userInfo = dataAccess.GetBaseUserInfo(email);
        // The not-found result leaves every other property at its default.
        if (userInfo == null)
            return new() { IsFound = false };
        userInfo.IsFound = true;
        return userInfo;

    }
    #endregion
}
