/*
 * Runs caller-supplied SQL text against the AldavoDb connection and returns all result rows loaded
 * into a DataTable.
 */
using System.Data;
using System.Data.SqlClient;

using Dapper;

using LandaRen.Core.Servers;

namespace Trace.Clients.Tracker.Dashboard.DataAccess
{
    public class CustomQueryDataAccess
    {
        private readonly Server _server;

        public CustomQueryDataAccess(Server server)
        {
            _server = server;
        }

        public DataTable RunCustomQuery(string query)
        {
            // Dapper opens the closed connection for the reader; the command timeout is given in
            // seconds.
            using (var connection = new SqlConnection(_server.AldavoDb))
            using (var reader = connection.ExecuteReader(query, commandTimeout: 6000000))
            {
                var dataTable = new DataTable();
                dataTable.Load(reader);

                return dataTable;
            }
        }
    }
}
