/*
 * Sends a user or security group id, together with a tracking number, to a SQL Server stored
 * procedure through Dapper. Each call opens and disposes its own connection, built from the
 * connection string stored at construction.
 */
using System.Data;
using System.Data.SqlClient;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.DataAccess
{
    public class PermissionDataAccess
    {
        public PermissionDataAccess(string connectionString)
        {
            this.ConnectionString = connectionString.SanitizeConnectionString();

        }

        private string ConnectionString { get; }

        public void EnsurePermissionUser(string userId, int trackingNumber)
        {
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                // Dapper opens the closed connection itself and turns the anonymous object's
                // property names into the procedure's parameter names, so renaming userId or
                // trackingNumber changes what is sent.
                sqlConnection.Execute("Permissions_EnsureUser", new
                {
                    userId,
                    trackingNumber
                }, commandType: CommandType.StoredProcedure);
            }
        }
        public void EnsurePermissionGroup(string secGroupId, int trackingNumber)
        {
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                // Works the same way as EnsurePermissionUser, with secGroupId as the id parameter.
                sqlConnection.Execute("Permissions_EnsureGroup", new
                {
                    secGroupId,
                    trackingNumber
                }, commandType: CommandType.StoredProcedure);
            }
        }
    }
}
