using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Trace.Common.Transactions.Faxes.Models;

namespace Trace.Common.Transactions.Faxes.DataAccess
{
    /// <summary>
    /// Reads and writes the teams' fax provider logins through the FaxInterfaceAccounts_
    /// procedures. The connection strings come in sanitized.
    /// </summary>
    public static class FaxInterfaceAccountsDataAccess
    {
        public static List<FaxInterfaceAccountData> GetAllAccounts(FaxInterfaceTypes faxInterfaceId, string connectionString)
        {
            using var connection = new SqlConnection(connectionString);
            return connection.Query<FaxInterfaceAccountData>("FaxInterfaceAccounts_GetAllAccounts",
                new { FaxInterfaceID = (int)faxInterfaceId }, commandType: CommandType.StoredProcedure).ToList();
        }

        public static List<FaxInterfaceAccountData> GetActiveAccounts(FaxInterfaceTypes faxInterfaceId, string connectionString)
        {
            using var connection = new SqlConnection(connectionString);
            return connection.Query<FaxInterfaceAccountData>("FaxInterfaceAccounts_GetActiveAccounts",
                new { FaxInterfaceID = (int)faxInterfaceId }, commandType: CommandType.StoredProcedure).ToList();
        }

        /// <summary>
        /// Null when the team has no account for the interface.
        /// </summary>
        public static FaxInterfaceAccountData GetAccountByTeam(string teamId, FaxInterfaceTypes faxInterfaceId, string connectionString)
        {
            using var connection = new SqlConnection(connectionString);
            return connection.Query<FaxInterfaceAccountData>("FaxInterfaceAccounts_GetAccountByTeam",
                new { TeamID = teamId, FaxInterfaceID = (int)faxInterfaceId }, commandType: CommandType.StoredProcedure).FirstOrDefault();
        }

        public static FaxInterfaceAccountData GetDefaultSendingAccount(FaxInterfaceTypes faxInterfaceId, string connectionString)
        {
            using var connection = new SqlConnection(connectionString);
            return connection.Query<FaxInterfaceAccountData>("FaxInterfaceAccounts_GetDefaultSendingAccount",
                new { FaxInterfaceID = (int)faxInterfaceId }, commandType: CommandType.StoredProcedure).FirstOrDefault();
        }

        /// <summary>
        /// Inserts the account when accountId is 0, otherwise updates it.
        /// </summary>
        public static void SaveAccount(int accountId, string faxInterfaceUserId, string faxInterfacePassword, string teamId, string dnis, bool isActive,
            bool isDefaultSendingAccount, FaxInterfaceTypes faxInterfaceId, string extendedInfo, string connectionString)
        {
            using var connection = new SqlConnection(connectionString);
            connection.Execute("FaxInterfaceAccounts_SaveAccount",
                new
                {
                    AccountID = accountId,
                    FaxInterfaceUserID = faxInterfaceUserId,
                    FaxInterfacePassword = faxInterfacePassword,
                    TeamID = teamId,
                    DNIS = dnis,
                    IsActive = isActive,
                    IsDefaultSendingAccount = isDefaultSendingAccount,
                    FaxInterfaceID = (int)faxInterfaceId,
                    ExtendedInfo = extendedInfo
                },
                commandType: CommandType.StoredProcedure);
        }

        public static void UpdateAccountInvalidStatus(int accountId, bool isInvalid, string connectionString)
        {
            using var connection = new SqlConnection(connectionString);
            connection.Execute("FaxInterfaceAccounts_UpdateInvalidStatus",
                new { AccountID = accountId, IsInvalid = isInvalid }, commandType: CommandType.StoredProcedure);
        }
    }
}
