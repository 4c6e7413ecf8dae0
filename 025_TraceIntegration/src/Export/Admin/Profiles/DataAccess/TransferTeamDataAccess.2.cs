/*
 * Lists, adds and removes team assignments on a transfer profile through stored procedures, and
 * uses a direct SQL count to check whether a team is assigned to any profile. Each method opens
 * its own connection from the sanitized string set in the constructor, and the class keeps no
 * other state.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Trace.Integration.Export.Admin.Profiles;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Admin.Profiles.DataAccess
{
    public class TransferTeamDataAccess
    {
        public TransferTeamDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        #region Properties

        public string ConnectionString { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the profile's team rows from TransferProfileTeams_Retrieve, or an empty list
        /// when none match.
        /// </summary>
        public List<TransferProfileTeamItem> GetTeams(Guid transferProfileId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<TransferProfileTeamItem>(sql: "TransferProfileTeams_Retrieve",
                                                      param: new { TransferProfileID = transferProfileId },
                                                      commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Differs from GetTeams only in the procedure it calls; TeamDescription is filled only
        /// when that procedure returns a column of that name, since Dapper maps by column name.
        /// </summary>
        public List<TransferProfileTeamItem> GetTeamsEx(Guid transferProfileId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<TransferProfileTeamItem>(sql: "TransferProfileTeams_RetrieveDescription",
                                                      param: new { TransferProfileID = transferProfileId },
                                                      commandType: CommandType.StoredProcedure).ToList();
            }
        }

        public Guid Create(Guid transferProfileId, string teamId)
        {
            // The key is made on the client and returned, so the caller has the new row's ID
            // without reading it back; if the procedure throws, the Guid is never returned.
            Guid newTransferProfileTeamID = Guid.NewGuid();
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(sql: "TransferProfileTeams_Create",
                             param: new
                             {
                                 TransferProfileTeamID = newTransferProfileTeamID,
                                 TransferProfileID = transferProfileId,
                                 TeamID = teamId,
                             },
                             commandType: CommandType.StoredProcedure);
            }

            return newTransferProfileTeamID;
        }

        /// <summary>
        /// Removes one assignment by its own TransferProfileTeamID, not by profile or team.
        /// </summary>
        public void Delete(Guid transferProfileTeamId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(sql: "TransferProfileTeams_Delete",
                             param: new { TransferProfileTeamID = transferProfileTeamId },
                             commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Counts assignments across all profiles. Dapper maps a count of zero to false and any
        /// other count to true. The three-part table name targets the aldavo database whatever
        /// catalog the connection string names.
        /// </summary>
        public bool IsInUseOnAnyProfile(string teamId)
        {
            // The team ID is bound as the @TeamID parameter rather than joined into the text;
            // count(*) always yields exactly one row, so Single does not throw for row count.
            string query = "SELECT count(*) FROM [aldavo].[dbo].[TransferProfileTeams] WHERE TeamID = @TeamID";
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<bool>(query, new { TeamID = teamId }, commandType: CommandType.Text).Single();
            }
        }

        #endregion
    }
}
