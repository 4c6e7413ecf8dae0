/*
 * Wraps the user, password, login-audit, license and password-reset tables behind one data-access
 * class, using Dapper over SQL Server. Every method opens its own short-lived SqlConnection from
 * the connection string stored at construction, so calls share no connection or transaction and
 * can run in any order. Password work chains small methods: the salt is read or created, the
 * password is hashed with that salt, and the hash is stored or compared by stored procedures.
 * Login and compare first try the hashed path and then a second stored procedure. A successful
 * login through that second procedure writes a hash so later logins pass the hashed path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Dapper;
using Trace.Common.Users.Models;
using LandaRen.Core;
using LandaRen.Core.Encryption;
using LandaRen.Core.Utilities;

namespace Trace.Common.Users.DataAccess
{
    /// <summary>
    /// Holds no state beyond the connection string. Each call is an independent round trip, and
    /// nothing is cached between calls.
    /// </summary>
    public class UserDataAccess
    {
        /// <summary>
        /// Set once in the constructor and read by every method to build a new connection per call.
        /// </summary>
        private readonly string connectionString;

        public UserDataAccess(string connectionString)
        {
            // The argument is passed through the SanitizeConnectionString extension before it is
            // stored, so the stored value is that method's result, not the raw argument.
            this.connectionString = connectionString.SanitizeConnectionString();
        }

        public DataTable GetAllHospitalUsers()
        {
            // Dapper opens the closed connection for the reader. The using blocks dispose the
            // reader first and then the connection.
            using (var cnn = new SqlConnection(connectionString))
            using (var rdr = cnn.ExecuteReader("Rha_GetAllUsers", commandType: CommandType.StoredProcedure))
            {
                var dt = new DataTable();
                // Load drains the reader into memory before the using blocks close it, so the
                // returned table stays usable after the connection is gone.
                dt.Load(rdr);
                return dt;
            }
        }
        internal bool CheckUserExistsAndActive(string userID)
        {
            // IF EXISTS always yields exactly one row, 1 or 0, so Single below does not throw for
            // an unknown or inactive ID.
            const string query = @"IF EXISTS (SELECT 1 FROM aldavo.dbo.RHA where RHA_ID = @UserID AND Active='Y')
	SELECT 1
ELSE
	SELECT 0;";

            using (var conn = new SqlConnection(connectionString))
            {
                return conn.Query<bool>(query, new { UserId = userID }).Single();
            }
        }

        public string GetUserRhaFromEmail(string userId)
        {
            try
            {
                using (var cnn = new SqlConnection(connectionString))
                {
                    // The argument is sent as the Email parameter of the procedure.
                    var results = cnn.Query<string>(
                        "User_GetIDFromEmail",
                        new { Email = userId },
                        commandType: CommandType.StoredProcedure)
                        .ToList();
                    // Anything other than exactly one non-blank ID counts as no match. Zero rows,
                    // two rows or a whitespace-only value all return null.
                    if (results.Count != 1 || string.IsNullOrWhiteSpace(results.First()))
                    {
                        return null;
                    }

                    return results.First();
                }
            }
            catch
            {
                return null;
            }
        }

        internal UserItem GetUserById(int traceUserId)
        {
            var task = traceUserId;
            // Both overloads call the same procedure. IsIntegerId tells it how to read UserId.
            // SingleOrDefault returns null for no row and throws for more than one.
            using (var cnn = new SqlConnection(connectionString))
                return cnn.Query<UserItem>(
                    "Rha_GetUser",
                    new { IsIntegerId = true, UserId = task },
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
        }

        public UserItem GetUserById(string userId)
        {
            var task = userId;
            using (var cnn = new SqlConnection(connectionString))
                return cnn.Query<UserItem>(
                    "Rha_GetUser",
                    new { IsIntegerId = false, UserId = task },
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
        }

        internal IEnumerable<UserItem> GetUsers(bool onlyActive)
        {
            // ToList materializes the rows while the connection is still open, so the returned
            // sequence can be enumerated after disposal.
            using (var cnn = new SqlConnection(connectionString))
                return cnn.Query<UserItem>(
                    "Rha_GetUsers",
                    new { OnlyActive = onlyActive },
                    commandType: CommandType.StoredProcedure)
                    .ToList();
        }

        public string GetUserRhaFromIdentifier(string userIdentifier)
        {
            try
            {
                using (var cnn = new SqlConnection(connectionString))
                {
                    // The anonymous property name becomes the parameter name, so the procedure
                    // receives @userIdentifier.
                    var results = cnn.Query<string>(
                        "AutoIndexEvents_GetRhaIdFromAnonymousUserInfo",
                        new { userIdentifier },
                        commandType: CommandType.StoredProcedure)
                        .ToList();
                    // Same rule as the email lookup: exactly one non-blank result, or null.
                    if (results.Count != 1 || string.IsNullOrWhiteSpace(results.First()))
                    {
                        return null;
                    }

                    return results.First();
                }
            }
            catch
            {
                return null;
            }

        }

        public string GetUserName(string userId)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                // Returns null when the procedure yields no row and throws when it yields more
                // than one.
                return cnn.Query<string>(
                    "User_GetName",
                    new { UserId = userId },
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
            }
        }

        public DataTable GetUsersFromSameHospital(string userId)
        {
            // Returns the rows as an untyped DataTable whose columns are whatever the procedure
            // selects.
            using (var cnn = new SqlConnection(connectionString))
            using (var rdr = cnn.ExecuteReader(
                "User_GetOtherUsersFromHospital",
                new { UserId = userId },
                commandType: CommandType.StoredProcedure))
            {
                var dt = new DataTable();
                dt.Load(rdr);
                return dt;
            }
        }

        public string GetRhaIdByAuthenticationCode(string authenticationCode)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                // Maps the code to a user ID through the SecurityToken parameter. Null means no
                // match.
                return cnn.Query<string>(
                    "GetRhaFromSecurityCode",
                    new { SecurityToken = authenticationCode },
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
            }
        }

        public DataSet GetAllUsers()
        {
            // Passing a null User asks the procedure for its unfiltered result. The single table
            // is wrapped in a new DataSet.
            using (var cnn = new SqlConnection(connectionString))
            using (var rdr = cnn.ExecuteReader(
                "RHA_GetBasicUserAccountDetails",
                new { User = (string)null },
                commandType: CommandType.StoredProcedure))
            {
                var dt = new DataTable();
                dt.Load(rdr);
                var ds = new DataSet();
                ds.Tables.Add(dt);
                return ds;
            }
        }

        public Guid? GetPasswordSaltForUser(string userId)
        {
            Guid? saltId = null;
            using (var cnn = new SqlConnection(connectionString))
            {
                // ExecuteScalar reads the first column of the first row. No row yields null, which
                // callers treat as "no salt stored".
                saltId = cnn.ExecuteScalar<Guid?>(
                    "Password_GetSalt",
                    new { userId },
                    commandType: CommandType.StoredProcedure);
            }

            return saltId;
        }

        public Guid? CreateSaltForUser(string userId)
        {
            // The salt is a fresh random Guid. It is stored as its 16-byte array, and the Guid
            // itself is returned so the caller can hash with the same value at once.
            var newSaltId = Guid.NewGuid();
            var saltAsBytes = newSaltId.ToByteArray();

            // Overwrites any existing salt for the user. A hash made with an earlier salt will no
            // longer match after this call.
            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    "Password_UpdateSalt",
                    new { UserId = userId, SaltId = saltAsBytes },
                    commandType: CommandType.StoredProcedure);

            return newSaltId;
        }

        public bool UpdatePasswordForUser(string userId, string password, Guid? salt)
        {
            // A missing salt writes nothing and returns false. Otherwise the method returns true
            // once the procedure runs, whether or not a row changed.
            if (!salt.HasValue)
            {
                return false;
            }

            // UTF-8 bytes, Guid.ToByteArray and a work factor of 30000 must match
            // DoesPasswordMatchForUser and SetUserPassword exactly. A change in any one place
            // makes stored hashes stop matching.
            var passwordBytes = Encoding.UTF8.GetBytes(password);
            var saltAsBytes = salt.Value.ToByteArray();
            var workFactor = 30000;
            var hashedPassword = PasswordHashing.HashPassword(passwordBytes, saltAsBytes, workFactor);

            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    "Password_UpdateHash",
                    new { UserId = userId, PasswordHash = hashedPassword },
                    commandType: CommandType.StoredProcedure);

            return true;
        }

        public bool ChangePassword(string userId, string oldPassword, string password)
        {
            // if the password is the same, this will never change
            if (oldPassword == password)
            {
                return false;
            }

            // Reuses the stored salt when there is one, so only the hash changes.
            var userSaltValue = this.GetPasswordSaltForUser(userId);

            // no salt = no account or account with no password
            if (!userSaltValue.HasValue)
            {
                // Creates and stores a salt before hashing, so UpdatePasswordForUser receives a
                // value and does not return false.
                userSaltValue = this.CreateSaltForUser(userId);
            }

            return this.UpdatePasswordForUser(userId, password, userSaltValue);
        }

        public bool ChangePassword(string userId, string password)
        {
            // Same salt-then-hash sequence as the other overload, without the equality check.
            var userSaltValue = this.GetPasswordSaltForUser(userId);

            // no salt = no account or account with no password
            if (!userSaltValue.HasValue)
            {
                userSaltValue = this.CreateSaltForUser(userId);
            }

            return this.UpdatePasswordForUser(userId, password, userSaltValue);
        }

        public bool DoesPasswordMatchForUser(string userId, string password, Guid? salt)
        {
            // No salt means no hash can be built, so the result is false without querying.
            if (!salt.HasValue)
            {
                return false;
            }

            var passwordBytes = Encoding.UTF8.GetBytes(password);
            var saltAsBytes = salt.Value.ToByteArray();
            var workFactor = 30000;
            // Rebuilds the hash exactly as UpdatePasswordForUser does. The procedure then compares
            // it with the stored hash and returns a bit.
            var hashedPassword = PasswordHashing.HashPassword(passwordBytes, saltAsBytes, workFactor);

            var doesMatch = false;
            using (var cnn = new SqlConnection(connectionString))
                doesMatch = cnn.ExecuteScalar<bool>(
                    "Password_DoesHashMatch",
                    new { UserId = userId, PasswordHash = hashedPassword },
                    commandType: CommandType.StoredProcedure);

            return doesMatch;
        }

        public bool ComparePassword(string userId, string password)
        {
            // A null salt makes the first check return false at once, so users without a salt
            // always reach the second check.
            var saltAsGuid = this.GetPasswordSaltForUser(userId);
            var doesMatch = this.DoesPasswordMatchForUser(userId, password, saltAsGuid);

            if (doesMatch)
            {
                return true;
            }

            using (var cnn = new SqlConnection(connectionString))
            {
                // The second check passes the password as given to the procedure. A null or zero
                // result is false, and any other integer is true, so 1 becomes true and no row
                // becomes false.
                doesMatch = cnn.Query<int?>(
                    "Password_CheckMatchOnly",
                    new { UserId = userId, Password = password },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault().GetValueOrDefault() != 0;
            }

            return doesMatch;
        }

        public bool LoginCredentialsCorrect(string userId, string password)
        {
            var doesMatch = false;
            var saltAsGuid = this.GetPasswordSaltForUser(userId);
            // Tries the salted hash first. A match returns true without calling the second
            // procedure or rewriting anything.
            var doesPasswordMatchForUser = this.DoesPasswordMatchForUser(userId, password, saltAsGuid);
            if (doesPasswordMatchForUser)
            {
                return true;
            }

            using (var cnn = new SqlConnection(connectionString))
            {
                // Single throws if the procedure returns no row or more than one, so it must
                // always return exactly one bit.
                doesMatch = cnn.Query<bool>(
                    "AuthVCTUser",
                    new { User = userId, Password = password },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                    .Single();
            }

            // After a successful second check, the password is rehashed and stored so the next
            // login succeeds on the hashed path. A salt is created first when the user had none.
            if (doesMatch)
            {
                if (!saltAsGuid.HasValue)
                {
                    saltAsGuid = this.CreateSaltForUser(userId);
                }

                // The bool result is ignored here, because the salt is guaranteed non-null at this
                // point.
                this.UpdatePasswordForUser(userId, password, saltAsGuid);
            }

            return doesMatch;
        }

        public string GetUserFromDomain(string domainName)
        {
            // this can be applied to RHA table in VCTWeb for legacy. Which means to only allow domains that are configured in VCTWeb.RHA
            const string queryVctWeb = @"SELECT tr.RHA_ID FROM vctweb.dbo.RHA tr
	inner join aldavo.dbo.RHA vr
		on tr.RHA_ID = vr.RHA_ID
WHERE tr.DomainLogon LIKE @DomainLogon and vr.Active = 'Y'";

            // updated query for new system - assume that the domain matches the UserId with a backslash in front of it, because
            // the login screen only passes in the domain - no machine name.
            const string queryAldavo = @"SELECT tr.RHA_ID FROM vctweb.dbo.RHA tr
	inner join aldavo.dbo.RHA vr
		on tr.RHA_ID = vr.RHA_ID
WHERE tr.DomainLogon = @DomainLogon and vr.Active = 'Y'";

            // A value containing a backslash is matched exactly. Otherwise it is turned into a
            // LIKE pattern, so "jsmith" becomes "%\jsmith" and matches any DomainLogon ending in
            // "\jsmith".
            var param = domainName.Contains("\\") ? domainName : "%\\" + domainName;
            // The query choice follows the same backslash test as the parameter, so the exact
            // value goes with "=" and the pattern with LIKE.
            var query = domainName.Contains("\\") ? queryAldavo : queryVctWeb;

            // No row gives null. SingleOrDefault throws for two or more rows, and that lands in
            // the catch below.
            try
            {
                using (var cnn = new SqlConnection(connectionString))
                {
                    // check for a match in VCTWeb.RHA on DomainLogon
                    return cnn.Query<string>(query, new { DomainLogon = param }).SingleOrDefault();
                }
            }
            catch (Exception e)
            {
                // Any exception raised inside the try is logged here with the domain name, not
                // only the multiple-row case the message text describes.
                Log.LogException(
                    ApplicationEnum.AldaVo,
                    "UserDataAccess.GetUserFromDomain",
                    "The domain login provided '" + domainName + "' matches more than one row in VCTWeb.RHA. This is an error in setup. Returning empty string to prohibit login.",
                    e,
                    TraceEventType.Error);
                // An empty string, unlike the null returned for no match, marks a failed lookup.
                return String.Empty;
            }
        }

        public bool IsEmailAddressPresent(string userId)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                // The check is on whether a row exists for the ID in Aldavo RHA. The email column
                // is not read, so a row with a null address still returns true.
                string query = @"SELECT CASE WHEN EXISTS (
    SELECT 1 FROM [Aldavo].[dbo].[RHA] where RHA_ID=@userID
)
THEN CAST(1 AS BIT)
ELSE CAST(0 AS BIT) END";
                // CASE always returns one bit row, so Single does not throw.
                return cnn.Query<bool>(
                    query,
                    new { UserId = userId },
                    buffered: true,
                    commandType: CommandType.Text)
                    .Single();
            }
        }

        public string GetEmailAddress(string userId)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                string query = @"SELECT EmailAddr FROM [Aldavo].[dbo].[RHA] where RHA_ID=@UserID";
                // Returns null both when the user row is missing and when the column is null.
                return cnn.Query<string>(
                   query,
                   new { UserId = userId },
                   buffered: true,
                   commandType: CommandType.Text)
                   .SingleOrDefault();
            }
        }

        public void SetUserPassword(string userId, string password)
        {
            // Same steps as ChangePassword, with the salt creation done inline: an existing salt
            // is reused, and a new one is written only when none is stored.
            var salt = GetPasswordSaltForUser(userId);

            // if salt doesn't exist for this user, we make it
            if (!salt.HasValue)
            {
                // The new Guid is kept in salt, so the hash below uses the value just stored, in
                // the same 16-byte form.
                salt = Guid.NewGuid();
                var saltAsBytes = salt.Value.ToByteArray();

                using (var cnn = new SqlConnection(connectionString))
                    cnn.Execute(
                        "Password_UpdateSalt",
                        new { UserId = userId, SaltId = saltAsBytes },
                        commandType: CommandType.StoredProcedure);
            }

            var passwordBytes = Encoding.UTF8.GetBytes(password);
            var saltBytes = salt.Value.ToByteArray();
            var workFactor = 30000;
            // Must use the same encoding, salt bytes and work factor as DoesPasswordMatchForUser,
            // or later comparisons fail.
            var hashedPassword = PasswordHashing.HashPassword(passwordBytes, saltBytes, workFactor);

            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    "Password_UpdateHash",
                    new { UserId = userId, PasswordHash = hashedPassword },
                    commandType: CommandType.StoredProcedure);
        }

        public bool UserNeedsPasswordChange(string userId)
        {
            const string query = @"
SELECT ChangePassword
FROM [VCTWeb].[dbo].[RHA]
WHERE RHA_ID = @RhaId
";
            using (var cnn = new SqlConnection(connectionString))
            {
                // FirstOrDefault takes the first row if several exist and yields null if none do.
                var changePasswordFlag = cnn.Query<string>(query, new { RhaId = userId }).FirstOrDefault();
                // The flag is compared case-insensitively by uppercasing it, so "y" and "Y" return
                // true. Null, empty, no row or any other value returns false.
                return !string.IsNullOrEmpty(changePasswordFlag) && changePasswordFlag.ToUpper() == "Y";
            }
        }

        /// <summary>
        /// The permission argument is sent as ProductCode, together with the user's hospital,
        /// department and team scope.
        /// </summary>
        public string GetUserPermission(string permission, string hospitalId, string departmentId, string teamId, string userId)
        {
            using (var cnn = new SqlConnection(connectionString))
                return cnn.Query<string>(
                    "User_GetUserPermissions",
                    new { UserId = userId, DepartmentId = departmentId, TeamId = teamId, HospitalId = hospitalId, ProductCode = permission },
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
        }

        public void GetUserBasicAccountInfo(string userId, out string hospitalId, out string departmentId, out string teamId)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                // The untyped dynamic row exposes the selected columns as properties.
                // SingleOrDefault throws if the procedure returns several rows.
                dynamic userValuesRow = cnn.Query(
                    "User_GetTeamDepartmentHospital",
                    new { UserId = userId },
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();

                // Every out parameter has to be assigned before returning, so a missing user sets
                // all three to null.
                if (userValuesRow == null)
                {
                    hospitalId = null;
                    departmentId = null;
                    teamId = null;
                    return;
                }

                // The dynamic property names must match the procedure's column names, or this
                // throws at runtime.
                hospitalId = userValuesRow.HospitalID;
                departmentId = userValuesRow.DepartmentID;
                teamId = userValuesRow.TeamID;
            }
        }

        public UserStatus GetUserStatus(string userId)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                // With no row, SingleOrDefault yields the char default '\0', which the mapping
                // below turns into Inactive.
                var userStatus = cnn.Query<char>(
                    "User_GetUserStatus",
                    new { UserId = userId },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();

                // Example: a stored 'T' maps to Terminated, while a blank or unknown code maps to
                // Inactive.
                return this.ActiveFlagToUserStatus(userStatus);
            }
        }

        public void SetUserStatus(string userId, UserStatus status)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                // The enum is converted to the one-letter code before the update. Disabled is
                // written as 'X'.
                var userStatus = this.UserStatusToActiveFlag(status);
                cnn.Execute(
                    "User_UpdateUserStatus",
                    new { UserId = userId, ActiveFlag = userStatus },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The inverse of UserStatusToActiveFlag for the four known letters. Any other character
        /// falls through to Inactive.
        /// </summary>
        private UserStatus ActiveFlagToUserStatus(char activeFlag)
        {
            switch (activeFlag)
            {
                case 'Y':
                    return UserStatus.Active;
                case 'N':
                    return UserStatus.Inactive;
                case 'X':
                    return UserStatus.Disabled;
                case 'T':
                    return UserStatus.Terminated;
            }

            return UserStatus.Inactive;
        }

        /// <summary>
        /// The inverse of ActiveFlagToUserStatus. An enum value not listed falls back to 'N', so it
        /// reads back as Inactive.
        /// </summary>
        private char UserStatusToActiveFlag(UserStatus status)
        {
            switch (status)
            {
                case UserStatus.Active:
                    return 'Y';
                case UserStatus.Inactive:
                    return 'N';
                case UserStatus.Disabled:
                    return 'X';
                case UserStatus.Terminated:
                    return 'T';
            }

            return 'N';
        }

        public bool ValidateLicenseForProduct(TraceProductLicenses product, string userId)
        {
            string query;
            // The product selects a fixed column name, and only the user ID is parameterized. This
            // switch and the two below must list the same products.
            switch (product)
            {
                case TraceProductLicenses.Tracker:
                    query = "SELECT LicenseTracker FROM RHA WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TQA:
                    query = "SELECT LicenseTQA FROM RHA WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.GaltaTec:
                    query = "SELECT LicenseGaltaTec FROM RHA WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TVAR:
                    query = "SELECT LicenseTVAR FROM RHA WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TVOD:
                    query = "SELECT LicenseTVOD FROM RHA WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.F2F:
                    query = "SELECT LicenseF2F FROM RHA WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.ScreenRecording:
                    query = "SELECT LicenseScreenRecording FROM RHA WHERE RHA_ID = @userId";
                    break;
                default:
                    // An unknown product throws before any connection is opened.
                    throw new ArgumentException("Unknown Trace Product License - ValidateLicenseForProduct needs to be updated.");
            }

            using (var cnn = new SqlConnection(connectionString))
            {
                // No row or a NULL column both return true. Only a stored false denies the
                // license, so an unknown user ID validates as licensed.
                return cnn.Query<bool?>(
                    query,
                    new { userId },
                    buffered: true,
                    commandType: CommandType.Text)
                    .SingleOrDefault() ?? true;
            }
        }

        /// <summary>
        /// Uses the same product-to-column mapping as ValidateLicenseForProduct. Dapper sends
        /// hasActiveLicense as a bit parameter.
        /// </summary>
        public void UpdateLicenseForProduct(TraceProductLicenses product, string userId, bool hasActiveLicense)
        {
            string query;
            switch (product)
            {
                case TraceProductLicenses.Tracker:
                    query = "UPDATE RHA SET LicenseTracker = @hasActiveLicense WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TQA:
                    query = "UPDATE RHA SET LicenseTQA = @hasActiveLicense WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.GaltaTec:
                    query = "UPDATE RHA SET LicenseGaltaTec = @hasActiveLicense WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TVAR:
                    query = "UPDATE RHA SET LicenseTVAR = @hasActiveLicense WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TVOD:
                    query = "UPDATE RHA SET LicenseTVOD = @hasActiveLicense WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.F2F:
                    query = "UPDATE RHA SET LicenseF2F = @hasActiveLicense WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.ScreenRecording:
                    query = "UPDATE RHA SET LicenseScreenRecording = @hasActiveLicense WHERE RHA_ID = @userId";
                    break;
                default:
                    throw new ArgumentException("Unknown Trace Product License - UpdateLicenseForProduct needs to be updated.");
            }

            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    query,
                    new { userId, hasActiveLicense },
                    commandType: CommandType.Text);
        }

        /// <summary>
        /// Stamps the matching LastUsed column with the database server's clock, not the
        /// application's.
        /// </summary>
        public void UpdateLicenseLastUsedForProduct(TraceProductLicenses product, string userId)
        {
            string query;
            switch (product)
            {
                case TraceProductLicenses.Tracker:
                    query = "UPDATE RHA SET LicenseTrackerLastUsed = GETDATE() WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TQA:
                    query = "UPDATE RHA SET LicenseTQALastUsed = GETDATE() WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.GaltaTec:
                    query = "UPDATE RHA SET LicenseGaltaTecLastUsed = GETDATE() WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TVAR:
                    query = "UPDATE RHA SET LicenseTVARLastUsed = GETDATE() WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.TVOD:
                    query = "UPDATE RHA SET LicenseTVODLastUsed = GETDATE() WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.F2F:
                    query = "UPDATE RHA SET LicenseF2FLastUsed = GETDATE() WHERE RHA_ID = @userId";
                    break;
                case TraceProductLicenses.ScreenRecording:
                    query = "UPDATE RHA SET LicenseScreenRecordingLastUsed = GETDATE() WHERE RHA_ID = @userId";
                    break;
                default:
                    throw new ArgumentException("Unknown Trace Product License - UpdateLicenseLastUsedForProduct needs to be updated.");
            }

            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    query,
                    new { userId },
                    commandType: CommandType.Text);
        }

        #region AuditLoginAttempts
        /// <summary>
        /// Mutates the caller's object: empty or null EventSource and TraceApplication are replaced
        /// with "NOT_CAPTURED" before the insert, and the caller sees those values afterwards.
        /// </summary>
        public void AuditLoginAttempt(LoginAuditAttempt loginAuditAttempt)
        {
            // hack up the data so that the event log is full of pertinent info
            loginAuditAttempt.EventSource = string.IsNullOrEmpty(loginAuditAttempt.EventSource) ? "NOT_CAPTURED" : loginAuditAttempt.EventSource;
            loginAuditAttempt.TraceApplication = string.IsNullOrEmpty(loginAuditAttempt.TraceApplication) ? "NOT_CAPTURED" : loginAuditAttempt.TraceApplication;

            // Each anonymous property name becomes a stored procedure parameter of the same name.
            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    "AuditLoginAttempts_Insert",
                    new
                    {
                        loginAuditAttempt.TraceApplication,
                        loginAuditAttempt.DateLogged,
                        loginAuditAttempt.EventSource,
                        loginAuditAttempt.IpAddress,
                        loginAuditAttempt.IsSuccessful,
                        loginAuditAttempt.Keywords,
                        loginAuditAttempt.LoginUser,
                        loginAuditAttempt.OldTraceUserId
                    },
                    commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// The procedure receives only the IP address. No row yields 0 through SingleOrDefault on
        /// an int.
        /// </summary>
        public int GetFailedLoginCountFromLast15Min(string ipAddress)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                return cnn.Query<int>(
                    "AuditLoginAttempts_RetrieveCountForPast15Min",
                    new { ipAddress },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
            }
        }
        #endregion AuditLoginAttempts

        #region PasswordResets

        /// <summary>
        /// Stores the reset Guid with its user and its start and expiry times. Validity is checked
        /// later by IsResetIdentifierValid.
        /// </summary>
        internal void AddPasswordResetLink(string userId, Guid resetIdentifier, DateTime resetStartTime, DateTime resetExpireTime)
        {
            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    "UserPasswordResets_Create",
                    new { resetIdentifier, userId, resetStartTime, resetExpireTime },
                    commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Returns null when no reset record matches the identifier.
        /// </summary>
        internal string GetUserIdFromResetLinkId(Guid resetIdentifier)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                return cnn.Query<string>(
                    "UserPasswordResets_GetUserId",
                    new { resetIdentifier },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Marks the reset record complete through the procedure, keyed by the identifier.
        /// </summary>
        internal void SetPasswordResetLinkComplete(Guid resetIdentifier)
        {
            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    "UserPasswordResets_SetComplete",
                    new { resetIdentifier },
                    commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// The dateCheck value, which may be null, is passed as-is for the procedure to compare
        /// against. Single throws unless the procedure returns exactly one row.
        /// </summary>
        internal bool IsResetIdentifierValid(Guid resetIdentifier, DateTime? dateCheck)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                return cnn.Query<bool>(
                    "UserPasswordResets_IsLinkValid",
                    new { resetIdentifier, dateCheck },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                    .Single();
            }
        }
        #endregion PasswordResets

        /// <summary>
        /// Today's local date is sent as an eight-character year-month-day string, not as a
        /// DateTime parameter.
        /// </summary>
        internal void UpdateLastUsedDate(string userId)
        {
            var todaysDate = DateTime.Today.ToString("yyyyMMdd");
            using (var cnn = new SqlConnection(connectionString))
                cnn.Execute(
                    "Aldavo_UpdateLastLoggedIn",
                    new { UserId = userId, LastLoggedInDate = todaysDate },
                    commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Reads the license value for the fixed TraceSystem product code. No row yields null.
        /// </summary>
        internal string GetTraceServerLicense()
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                return cnn.Query<string>(
                    "ProductInfo_GetInfo",
                    new { ProductCode = "TraceSystem" },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
            }
        }

    }
}
