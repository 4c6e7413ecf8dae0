/*
 * Fetches the fax disclosure report for one account number by running the Reports_FaxDisclosure
 * stored procedure through Dapper and loading the returned rows into a DataTable.
 */
using Dapper;
using System.Data;
using System.Data.SqlClient;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
    internal class FaxDisclosureDataAccess
    {
        public FaxDisclosureDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }
        public string ConnectionString { get; set; }

        public DataTable GetFaxDisclosures (string accountNumber)
        {
            using (var con = new SqlConnection(ConnectionString) as IDbConnection)
            {
                using (var reader = con.ExecuteReader("Reports_FaxDisclosure",
                    new
                    {
                        accountNumber
                    }, null, null, CommandType.StoredProcedure))
                {
                    var dt = new DataTable();
                    // Load drains the reader before the using blocks dispose it and the
                    // connection, so the table comes back with all of its rows.
                    dt.Load(reader);

                    return dt;
                }
            }
        }
    }
}
