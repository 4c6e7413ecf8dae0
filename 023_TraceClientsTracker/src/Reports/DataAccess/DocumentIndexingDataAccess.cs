/*
 * Reads document-indexing report data through two stored procedures, and Dapper maps each result
 * row onto a model type by column name. Each method opens its own connection, passes its arguments
 * as named parameters and returns a fully materialized list.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Trace.Clients.Tracker.Reports.Models;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
    public class DocumentIndexingDataAccess
    {
        public DocumentIndexingDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }
        public string ConnectionString { get; set; }

        public List<DocumentIndexingStats> GetSummaryStats(string selectedHospital, DateTime beginDate, DateTime endDate)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                // The true argument makes Dapper buffer all rows, so the list is complete before
                // the connection is disposed.
                return con.Query<DocumentIndexingStats>("DocumentIndexing_GetSummaryStats",
                    new
                    {
                        selectedHospital,
                        beginDate,
                        endDate
                    }, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }

        internal List<DocIndexingComparisonReportResultItem> GetDocIndexingComparisonReport(string hospitalId, DateTime beginDate, DateTime endDate)
        {
            using (var con = new SqlConnection(ConnectionString) as IDbConnection)
            {
                // This procedure receives @hospitalId, whereas the summary procedure receives
                // @selectedHospital, because the anonymous property names set the parameter names.
                return con.Query<DocIndexingComparisonReportResultItem>("Reports_DocIndexingIndexingComparison",
                    new
                    {
                        hospitalId,
                        beginDate,
                        endDate
                    }, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }
    }
}
