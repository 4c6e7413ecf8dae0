/*
 * Reads, adds and removes assignment favorites through three stored procedures. Reads are keyed by
 * a user and team pair, and deletes by the favorite's integer id. Each call opens a fresh
 * SqlConnection from ConnectionString and disposes it at the end.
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
    public class AssignmentFavoritesDataAccess
    {
        public AssignmentFavoritesDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        /// <summary>
        /// Public and settable, unlike the private one in AssignmentDataAccess. A caller can
        /// replace it after construction, and a replacement set this way skips
        /// SanitizeConnectionString.
        /// </summary>
        public string ConnectionString { get; set; }

        public List<AssignmentFavoritesDetails> GetAssignmentFavoritesByUserAndTeam(string userId, string teamId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                return conn.Query<AssignmentFavoritesDetails>(
                        "AssignmentFavorites_GetByUserAndTeam",
                        new { userId, teamId },
                        commandType: CommandType.StoredProcedure)
                    .ToList();
            }
        }

        /// <summary>
        /// The four strings go to the procedure as parameters with the same names.
        /// </summary>
        public void CreateAssignmentFavorite(string userId, string teamId, string assignmentUserId, string assignmentGroupId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(
                    "AssignmentFavorites_Create",
                    new { userId, teamId, assignmentUserId, assignmentGroupId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        public void DeleteAssignmentFavorite(int assignmentFavoriteId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(
                    "AssignmentFavorites_Delete",
                    new { assignmentFavoriteId },
                    commandType: CommandType.StoredProcedure);
            }
        }
    }
}
