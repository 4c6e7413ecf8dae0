/*
 * Wraps the assignment tables in short Dapper calls. Each method opens its own SqlConnection from
 * the stored connection string, runs one stored procedure or query, and disposes the connection
 * before returning, so calls share nothing but that string. Reads return lists or single names,
 * writes return nothing, and parameters go in by name from anonymous objects.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Trace.Common.Transactions.Models;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.DataAccess
{
    public class AssignmentDataAccess
    {
        /// <summary>
        /// The connection string passes through SanitizeConnectionString once here, and every
        /// method reuses the processed value.
        /// </summary>
        public AssignmentDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        public List<AssignmentDetails> GetAssignmentByTrackingNumber(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // The connection is opened explicitly here. The other methods pass a closed
                // connection and let Dapper open and close it around the call.
                conn.Open();

                // ToList builds the list while the connection is still open, before the using
                // block disposes it.
                return conn.Query<AssignmentDetails>(
                        "Assignments_GetByTrackingNumber",
                        new {trackingNumber},
                        commandType: CommandType.StoredProcedure)
                    .ToList();
            }
        }

        public void CreateAssignment(int trackingNumber, string userId, string groupId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(
                    "Assignments_Create",
                    new {trackingNumber, userId, groupId},
                    commandType: CommandType.StoredProcedure);
            }
        }

        public void DeleteTrackingNumber(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(
                    "Assignments_DeleteTrackNo",
                    new {trackingNumber},
                    commandType: CommandType.StoredProcedure);
            }
        }

        public void DeleteAssignedUser(int trackingNumber, string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(
                    "Assignments_DeleteUser",
                    new {trackingNumber, userId},
                    commandType: CommandType.StoredProcedure);
            }
        }

        public void DeleteAssignedGroup(int trackingNumber, string groupId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(
                    "Assignments_DeleteGroup",
                    new {trackingNumber, groupId},
                    commandType: CommandType.StoredProcedure);
            }
        }

        public string GetUserName(string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var sql = "SELECT ISNULL(CalcFullName1, @fallbackId) FROM Aldavo.dbo.RHA WHERE RHA_ID = @userId";
                // ISNULL returns the id itself when the name column is null, so a user with no
                // name yields its id. Single throws if no row or more than one row matches.
                return conn.Query<string>(sql, new { userId, fallbackId = userId }).Single();
            }
        }

        public string GetGroupName(string groupId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var sql = "SELECT ISNULL(GroupName, @fallbackId) FROM Aldavo.dbo.SecGroupMaster WHERE SecGroupID = @groupId";
                // This follows GetUserName: a missing group name falls back to the group id, and
                // Single needs exactly one matching row.
                return conn.Query<string>(sql, new { groupId, fallbackId = groupId }).Single();
            }
        }

        /// <summary>
        /// Internal, so only this assembly can call it. It returns one string per row from the
        /// procedure's first column, built into a list before the connection closes.
        /// </summary>
        internal IEnumerable<string> GetAssignedUsers(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<string>(
                        "Assignments_GetUserAssignments",
                        new { trackingNumber },
                        commandType: CommandType.StoredProcedure)
                    .ToList();
            }
        }
    }
}
