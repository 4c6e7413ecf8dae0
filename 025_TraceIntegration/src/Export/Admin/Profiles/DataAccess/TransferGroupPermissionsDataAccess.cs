/*
 * Reads and changes which security groups may use a transfer profile, lists the users in those
 * groups, and answers whether a user is permitted. Every method opens and disposes its own
 * SqlConnection, built from the connection string that the constructor cleans once, so calls share
 * no state beyond that string. All methods except GetActiveGroupUsers call stored procedures
 * through Dapper; GetActiveGroupUsers sends inline SQL instead. Results map onto
 * TransferGroupPermissionItem or TransferGroupPermissionUserItem by column name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Admin.Profiles.DataAccess
{
    /// <summary>
    /// One permission row linking a transfer profile to a security group; Dapper fills it by
    /// matching result columns to these property names.
    /// </summary>
    public class TransferGroupPermissionItem
    {
        public Guid TransferGroupPermissionID { get; set; }
        public Guid TransferProfileID { get; set; }
        public string SecGroupID { get; set; }
        public string GroupName { get; set; }
    }

    public class TransferGroupPermissionsDataAccess
    {
        public TransferGroupPermissionsDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        #region Retrieve

        public List<TransferGroupPermissionItem> GetGroups(Guid transferProfileId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // buffered: true reads every row before the connection is disposed, so the
                // returned list is complete; a profile with no groups gives an empty list.
                return connection.Query<TransferGroupPermissionItem>("TransferGroupPermissions_Retrieve", new {TransferProfileID = transferProfileId}, commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }
        public List<TransferGroupPermissionUserItem> GetGroupUsers(Guid transferProfileId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferGroupPermissionUserItem>("TransferGroupPermissions_RetrieveUsers", new {TransferProfileID = transferProfileId}, commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }

        public List<TransferGroupPermissionUserItem> GetActiveGroupUsers(Guid transferProfileId)
        {
            // Joins permissions to group members and then to user records, and aliases RHA_ID to
            // UserID to match TransferGroupPermissionUserItem. The WHERE clause requires R.Active
            // = 'Y', so a member with no matching RHA row fails the test and is dropped despite
            // the LEFT JOIN. DISTINCT collapses a user who belongs to two permitted groups into
            // one row.
            const string sql =
                @"
SELECT DISTINCT
		S.RHA_ID as UserID,
		R.FirstName,
		R.LastName
	FROM TransferGroupPermissions P
		LEFT JOIN SecGroupMembers S
			ON S.SecGroupID = P.SecGroupID
		LEFT JOIN RHA R
			ON R.RHA_ID = S.RHA_ID
	WHERE P.TransferProfileID = @TransferProfileID AND R.Active = 'Y'
	ORDER BY R.LastName, R.FirstName";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferGroupPermissionUserItem>(sql, new {TransferProfileID = transferProfileId}, commandType: CommandType.Text, buffered: true).ToList();
            }
        }
        #endregion

        #region Create

        public void Create(Guid transferProfileId, string securityGroupId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // A new permission id is generated on each call, so two calls with the same
                // profile and group send two different ids.
                connection.Execute("TransferGroupPermissions_Create", new {TransferGroupPermissionID=Guid.NewGuid(), TransferProfileID = transferProfileId, SecGroupID = securityGroupId}, commandType: CommandType.StoredProcedure);
            }
        }

        #endregion

        #region Delete

        public void Delete(Guid transferGroupPermissionId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("TransferGroupPermissions_Delete", new {TransferGroupPermissionID = transferGroupPermissionId}, commandType: CommandType.StoredProcedure);
            }
        }

        #endregion

        #region IsUserPermitted

        public bool IsUserPermitted(string userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // Single throws unless the procedure returns exactly one row; any nonzero value,
                // including a negative one, counts as permitted.
                return connection.Query<int>("TransferGroupPermissions_IsUserEnabled", new {UserID = userId}, commandType: CommandType.StoredProcedure, buffered: true).Single() != 0;
            }
        }

        #endregion

    }

    /// <summary>
    /// GetActiveGroupUsers aliases its SQL columns to these names so that Dapper can map them.
    /// </summary>
    public class TransferGroupPermissionUserItem
    {
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
