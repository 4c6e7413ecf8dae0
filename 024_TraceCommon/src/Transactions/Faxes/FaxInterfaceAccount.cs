/*
 * Maps fax interface account rows to FaxInterfaceAccount objects and saves them back through
 * FaxInterfaceAccountsDataAccess. The static reads sanitize the connection string, convert each
 * row with PopulateAccount, and drop rows that fail to convert. SaveAccount writes the current
 * properties, while the invalid flag changes only through InvalidateAccount and ValidateAccount.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Trace.Common.Transactions.Faxes.DataAccess;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.Faxes
{
    public class FaxInterfaceAccount
    {
        #region constructors

        public FaxInterfaceAccount()
        {
            // AccountID starts at 0 and is passed unchanged to the save call.
            AccountID = 0;
        }

        #endregion

        #region Properties

        public int AccountID { get; set; }
        public string FaxInterfaceUserID { get; set; }
        public string FaxInterfacePassword { get; set; }
        public string TeamID { get; set; }
        public string DNIS { get; set; }
        public bool IsActive { get; set; }
        public bool IsDefaultSendingAccount { get; set; }
        public bool IsInvalid { get; set; }
        public FaxInterfaceTypes FaxInterfaceID { get; set; }
        public string ExtendedInfo { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Returns false without touching the database when FaxInterfaceUserID, TeamID or DNIS is
        /// null or empty; the password may be empty. IsInvalid is not part of the save, and an
        /// exception is logged and reported as false rather than thrown.
        /// </summary>
        public bool SaveAccount(string connectionString)
        {
            try
            {
                if (String.IsNullOrEmpty(FaxInterfaceUserID) || String.IsNullOrEmpty(TeamID) || String.IsNullOrEmpty(DNIS))
                    return false;

                FaxInterfaceAccountsDataAccess.SaveAccount(AccountID, FaxInterfaceUserID, FaxInterfacePassword, TeamID, DNIS, IsActive, IsDefaultSendingAccount, FaxInterfaceID, ExtendedInfo, connectionString.SanitizeConnectionString());
                return true;
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.WebServices, "FaxInterfaceAccount.SaveAccount", "Error saving account", ex, TraceEventType.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns an empty list when no rows come back; rows that PopulateAccount turns into null
        /// are left out instead of failing the whole call.
        /// </summary>
        public static List<FaxInterfaceAccount> GetAllAccounts(FaxInterfaceTypes faxInterfaceId, string connectionString)
        {
            var accountDataList = FaxInterfaceAccountsDataAccess.GetAllAccounts(faxInterfaceId, connectionString.SanitizeConnectionString());
            var accountList = new List<FaxInterfaceAccount>();
            foreach (var accountData in accountDataList)
            {
                var account = PopulateAccount(accountData);
                if (account != null)
                    accountList.Add(account);
            }

            return accountList;
        }



        /// <summary>
        /// Same conversion as GetAllAccounts, applied to the active-account query.
        /// </summary>
        public static List<FaxInterfaceAccount> GetActiveAccounts(FaxInterfaceTypes faxInterfaceId, string connectionString)
        {
            var accountDataList = FaxInterfaceAccountsDataAccess.GetActiveAccounts(faxInterfaceId, connectionString.SanitizeConnectionString());
            var accountList = new List<FaxInterfaceAccount>();
            foreach (var accountData in accountDataList)
            {
                var account = PopulateAccount(accountData);
                if (account != null)
                    accountList.Add(account);
            }

            return accountList;
        }

        /// <summary>
        /// Returns null when the data access returns no row, since PopulateAccount maps a null row
        /// to null.
        /// </summary>
        public static FaxInterfaceAccount GetAccountByTeam(string teamId, FaxInterfaceTypes faxInterfaceId, string connectionString)
        {
            return PopulateAccount(FaxInterfaceAccountsDataAccess.GetAccountByTeam(teamId, faxInterfaceId, connectionString.SanitizeConnectionString()));
        }

        public static FaxInterfaceAccount GetDefaultSendingAccount(FaxInterfaceTypes faxInterfaceId, string connectionString)
        {
            return PopulateAccount(FaxInterfaceAccountsDataAccess.GetDefaultSendingAccount(faxInterfaceId, connectionString.SanitizeConnectionString()));
        }

        /// <summary>
        /// InvalidateAccount sets the invalid flag to true and ValidateAccount sets it to false for
        /// the given account ID.
        /// </summary>
        public static void InvalidateAccount(int accountId, string connectionString)
        {
            FaxInterfaceAccountsDataAccess.UpdateAccountInvalidStatus(accountId, true, connectionString.SanitizeConnectionString());
        }

        public static void ValidateAccount(int accountId, string connectionString)
        {
            FaxInterfaceAccountsDataAccess.UpdateAccountInvalidStatus(accountId, false, connectionString.SanitizeConnectionString());
        }

        /// <summary>
        /// Copies every field across and casts FaxInterfaceID to FaxInterfaceTypes; an exception
        /// during the copy is logged and yields null, which the list readers skip.
        /// </summary>
        private static FaxInterfaceAccount PopulateAccount(Models.FaxInterfaceAccountData row)
        {
            if (row == null) return null;

            try
            {
                var result = new FaxInterfaceAccount
                {
                    AccountID = row.AccountID,
                    DNIS = row.DNIS,
                    IsActive = row.IsActive,
                    IsDefaultSendingAccount = row.IsDefaultSendingAccount,
                    IsInvalid = row.IsInvalid,
                    FaxInterfacePassword = row.FaxInterfacePassword,
                    FaxInterfaceUserID = row.FaxInterfaceUserID,
                    TeamID = row.TeamID,
                    FaxInterfaceID = (FaxInterfaceTypes)row.FaxInterfaceID,
                    ExtendedInfo = row.ExtendedInfo
                };

                return result;
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.WebServices, "FaxInterfaceAccount.PopulateAccount", "Error populating account", ex, TraceEventType.Error);
                return null;
            }
        }

        #endregion
    }
}
