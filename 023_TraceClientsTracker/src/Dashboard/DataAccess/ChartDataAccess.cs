/*
 * Counts fax and voice transactions for dashboard charts: totals for fixed periods relative to
 * now, raw counts for today, and per-day series over a date range. Each count can be narrowed to
 * one team. Every public method builds its SQL text and adds Dapper parameters, adding the team
 * condition only when teamId is non-empty. It then runs the query on a fresh connection from
 * GetOpenConnection, which its using block closes. The period counts pick a fax or audio flag
 * column through SetRecordType. The today counts read the aldavo table directly and map teams
 * through TeamDim codes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

using Dapper;

namespace Trace.Clients.Tracker.Dashboard.DataAccess
{
    public class ChartDataAccess
    {
        /// <summary>
        /// Set once by the constructor and read by GetOpenConnection for every query; unqualified
        /// table names resolve against the database it points to.
        /// </summary>
        private string ConnectionString { get; set; }

        /// <summary>
        /// Any value other than exactly "Reporting", null included, selects the AldavoDb connection
        /// string.
        /// </summary>
        public ChartDataAccess(string databaseToUse = "Reporting")
        {
            var server = new Server();

            // Use the Reporting database unless another is specified.
            // NOTE: The comparison is case-sensitive.
            ConnectionString = (databaseToUse == "Reporting")
                ? server.ReportingDB.SanitizeConnectionString()
                : server.AldavoDb.SanitizeConnectionString();
        }

        public int GetCountLastMonth(RecordType type, string teamId)
        {
            // Year and month both come from this one shifted value, so a call made in January
            // looks at December of the previous year. On the 31st, AddMonths clamps to the last
            // day of the previous month, which is still the right month.
            var lastMonth = DateTime.Now.AddMonths(-1);

            var year = lastMonth.Year;
            var month = lastMonth.Month;

            // Only the flag column from SetRecordType is interpolated, and it is always one of two
            // fixed names; the values go in as parameters. The subquery keeps the transaction
            // types whose flag is 1.
            var query = $@"
                SELECT COUNT([f].[TrackingNumber]) 
                FROM [TransactionFact] AS [f]
                JOIN [TimeDim] AS [td]
                    ON [f].[TimeID] = [td].[TimeID]
                WHERE [td].[Year] = @year
                AND [td].[Month] = @month
                AND [TransactionTypeID] IN (
                    SELECT [TransactionTypeID]
                    FROM [Reporting].[dbo].[TransactionTypeDim]
                    WHERE {SetRecordType(type)} = 1
                )";

            var parameters = new DynamicParameters();
            parameters.Add("@year", year, null, null, null, null, null);
            parameters.Add("@month", month, null, null, null, null, null);

            // The team condition is appended after the closing parenthesis of the IN subquery, so
            // it joins the outer WHERE with AND; a null or empty teamId counts all teams.
            if (!string.IsNullOrEmpty(teamId))
            {
                query += " AND [f].[TeamID] = @TeamId";
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            using (var connection = GetOpenConnection())
            {
                // COUNT with no GROUP BY returns exactly one row even when nothing matches, so
                // Single gets that row and the result is 0 on empty data.
                return connection.Query<int>(query, parameters).Single();
            }
        }

        public int GetCountMonthToDate(RecordType type, string teamId)
        {
            var query = $@"
                SELECT COUNT([f].[TrackingNumber])
                FROM [TransactionFact] AS [f]
                JOIN [TimeDim] AS [td]
                    ON [f].[TimeID] = [td].[TimeID]
                WHERE [td].[Year] = @year
                AND [td].[Month] = @month
                AND [TransactionTypeID] IN (
                    SELECT [TransactionTypeID]
                    FROM [Reporting].[dbo].[TransactionTypeDim]
                    WHERE {SetRecordType(type)} = 1
                )";

            var parameters = new DynamicParameters();
            // DateTime.Now is read separately for year and month, and the query matches every
            // TimeDim row in the current calendar month with no bound on the day.
            parameters.Add("@year", DateTime.Now.Year, null, null, null, null, null);
            parameters.Add("@month", DateTime.Now.Month, null, null, null, null, null);

            if (!string.IsNullOrEmpty(teamId))
            {
                query += " AND [f].[TeamID] = @TeamId";
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            using (var connection = GetOpenConnection())
            {
                return connection.Query<int>(query, parameters).Single();
            }
        }

        public int GetCountYearToDate(RecordType type, string teamId)
        {
            var query = $@"
                SELECT COUNT([f].[TrackingNumber]) 
                FROM [TransactionFact] AS [f]
                JOIN [TimeDim] AS [td]
                    ON [f].[TimeID] = [td].[TimeID]
                WHERE [td].[Year] = @year
                AND [TransactionTypeID] IN (
                    SELECT [TransactionTypeID]
                    FROM [Reporting].[dbo].[TransactionTypeDim]
                    WHERE {SetRecordType(type)} = 1
                )";

            var parameters = new DynamicParameters();
            // Only the year is filtered, so the count covers every TimeDim row of the current
            // calendar year.
            parameters.Add("@year", DateTime.Now.Year, null, null, null, null, null);

            if (!string.IsNullOrEmpty(teamId))
            {
                query += " AND [f].[TeamID] = @TeamId";
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            using (var connection = GetOpenConnection())
            {
                return connection.Query<int>(query, parameters).Single();
            }
        }

        public int GetCountYesterday(RecordType type, string teamId)
        {
            // Year, month and day all come from the same shifted value. On the first of a month
            // this matches the previous month's last day, and on the first of January the previous
            // year's last day.
            var yesterday = DateTime.Now.AddDays(-1);

            var year = yesterday.Year;
            var month = yesterday.Month;
            var day = yesterday.Day;

            var query = $@"
                SELECT COUNT([f].[TrackingNumber]) 
                FROM [TransactionFact] AS [f]
                JOIN [TimeDim] AS [td]
                    ON [f].[TimeID] = [td].[TimeID]
                WHERE [td].[Year] = @year
                AND [td].[Month] = @month
                AND [td].[Day] = @day
                AND [TransactionTypeID] IN (
                    SELECT [TransactionTypeID]
                    FROM [Reporting].[dbo].[TransactionTypeDim]
                    WHERE {SetRecordType(type)} = 1
                )";

            var parameters = new DynamicParameters();
            parameters.Add("@year", year, null, null, null, null, null);
            parameters.Add("@month", month, null, null, null, null, null);
            parameters.Add("@day", day, null, null, null, null, null);

            if (!string.IsNullOrEmpty(teamId))
            {
                query += " AND [f].[TeamID] = @TeamId";
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            using (var connection = GetOpenConnection())
            {
                return connection.Query<int>(query, parameters).Single();
            }
        }

        public List<Team> GetTeams()
        {
            // Teams whose description starts with a tilde are left out; each row maps to Team by
            // column name.
            var query = @"
                SELECT
                    [TeamID],
                    [HospitalCode],
                    [TeamCode],
                    [TeamDescription]
                FROM [Reporting].[dbo].[TeamDim]
                WHERE [TeamDescription] NOT LIKE '~%'
                ORDER BY [TeamDescription];";

            using (var connection = GetOpenConnection())
            {
                return connection.Query<Team>(query).ToList();
            }
        }

        public int GetTodaysInboundFaxesCount(string teamId)
        {
            // The join and the filter are paired. The filter names the [td] alias, which exists
            // only when the join is added, so both rest on the same teamId test.
            var getInnerJoin = string.IsNullOrEmpty(teamId)
                ? string.Empty
                : "INNER JOIN [Reporting].[dbo].[TeamDim] AS [td] ON [v].[TranTeam] = [td].[TeamCode]";

            var getTeamFilter = string.IsNullOrEmpty(teamId)
                ? string.Empty
                : "AND [td].[TeamID] = @TeamId";

            // CONVERT(DATETIME, DATEDIFF(DAY, 0, GETDATE())) is midnight at the start of the
            // database server's current day, so "today" follows the server clock, not the
            // application's. An inbound fax counts only when its status is one of the two listed
            // values.
            var query = $@"
                SELECT COUNT(1) AS [InboundFaxes]
                FROM [aldavo].[dbo].[Aldavo] AS [v]
                {getInnerJoin}
                WHERE (
                    [v].[TranType] = 'FCI'
                    AND [v].[Status] IN ('FC-NODTMF', 'FC-DONE')
                )
                AND [v].[TranDate] >= CONVERT(DATETIME, DATEDIFF(DAY, 0, GETDATE()))
                {getTeamFilter}
            ;";

            // With no team the parameter set stays empty, matching a query text that has no
            // @TeamId in it.
            var parameters = new DynamicParameters();

            if (!string.IsNullOrEmpty(teamId))
            {
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            using (var connection = GetOpenConnection())
            {
                return connection.Query<int>(query, parameters).Single();
            }
        }

        public int GetTodaysOtherTransactionsCount(string teamId)
        {
            var getInnerJoin = string.IsNullOrEmpty(teamId)
                ? string.Empty
                : "INNER JOIN [Reporting].[dbo].[TeamDim] AS [td] ON [v].[TranTeam] = [td].[TeamCode]";

            var getTeamFilter = string.IsNullOrEmpty(teamId)
                ? string.Empty
                : "AND [td].[TeamID] = @TeamId";

            // Counts the three listed transaction types from server midnight on; the team join and
            // filter work as in the inbound fax count.
            var query = $@"
                SELECT COUNT(1) AS [OtherTransactions]
                FROM [aldavo].[dbo].[Aldavo] AS [v]
                {getInnerJoin}
                WHERE [v].[TranType] IN ('SK', 'DOC', 'FCA')
                AND [v].[TranDate] >= CONVERT(DATETIME, DATEDIFF(DAY, 0, GETDATE()))
                {getTeamFilter}
            ;";

            var parameters = new DynamicParameters();

            if (!string.IsNullOrEmpty(teamId))
            {
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            using (var connection = GetOpenConnection())
            {
                return connection.Query<int>(query, parameters).Single();
            }
        }

        public int GetTodaysOutboundFaxesCount(string teamId)
        {
            var getInnerJoin = string.IsNullOrEmpty(teamId)
                ? string.Empty
                : "INNER JOIN [Reporting].[dbo].[TeamDim] AS [td] ON [v].[TranTeam] = [td].[TeamCode]";

            var getTeamFilter = string.IsNullOrEmpty(teamId)
                ? string.Empty
                : "AND [td].[TeamID] = @TeamId";

            // Outbound faxes are one transaction type with no status condition, unlike the inbound
            // count.
            var query = $@"
                SELECT COUNT(1) AS [OutboundFaxes]
                FROM [aldavo].[dbo].[Aldavo] AS [v]
                {getInnerJoin}
                WHERE [v].[TranType] = 'FC'
                AND [v].[TranDate] >= CONVERT(DATETIME, DATEDIFF(DAY, 0, GETDATE()))
                {getTeamFilter}
            ;";

            var parameters = new DynamicParameters();

            if (!string.IsNullOrEmpty(teamId))
            {
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            using (var connection = GetOpenConnection())
            {
                return connection.Query<int>(query, parameters).Single();
            }
        }

        public int GetTodaysRecordingsCount(string teamId)
        {
            var query = @"
        SELECT COUNT(1) AS [Recordings]
        FROM [aldavo].[dbo].[Aldavo] AS [v]
        WHERE [v].[TranType] IN ('CCM', 'AV', 'MC')
        AND [v].[TranDate] >= CONVERT(DATETIME, DATEDIFF(DAY, 0, GETDATE()))
    ";

            var parameters = new DynamicParameters();

            if (!string.IsNullOrEmpty(teamId))
            {
                // An EXISTS test takes the place of the join used by the other today counts, so
                // each aldavo row is counted at most once even if several TeamDim rows share its
                // team code. It is appended after the date condition as one more AND.
                query += @"
            AND EXISTS (
                SELECT 1
                FROM [Reporting].[dbo].[TeamDim] AS [td]
                WHERE [v].[TranTeam] = [td].[TeamCode]
                AND [td].[TeamID] = @TeamId
            )
        ";
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            using (var connection = GetOpenConnection())
            {
                return connection.Query<int>(query, parameters).Single();
            }
        }

        public List<FaxInOutDataPoint> GetTotalFaxInOutCountForTeamByDay(string teamId, DateTime startDate, DateTime endDate)
        {
            // The recursive CTE yields one row per date from @start through @end inclusive; for
            // example, a start on the 1st and an end on the 3rd gives three rows. The anchor row
            // has no condition, so an end before the start still returns the start date. Declaring
            // the variables as date drops any time part of the arguments.
            var query = @"
                DECLARE @start date, @end date
                SET @start = @startDate
                SET @end = @endDate

                ;WITH [DimensionTable] (dimension) AS (
                    SELECT @start
                    UNION ALL
                    SELECT DATEADD(DAY, 1, dimension)
                    FROM [DimensionTable]
                    WHERE DATEADD(DAY, 1, dimension) <= @end
                )

                SELECT
                    COUNT([f].[TrackingNumber]) AS [FaxTotal],
                    SUM(CASE WHEN [f].[IsReceived] = 1 THEN 1 ELSE 0 END) AS [FaxIn],
                    SUM(CASE WHEN [f].[IsReceived] = 0 THEN 1 ELSE 0 END) AS [FaxOut],
                    [dt].[dimension] AS [Date]
                FROM [DimensionTable] AS [dt]
                LEFT JOIN [TimeDim] AS [td]
                    ON CAST([td].[Date] AS DATE) = [dt].[dimension]
                    AND [td].[Date] BETWEEN @start AND @end
                LEFT JOIN [FaxFact] AS [f]
                    ON [f].[TimeID] = [td].[TimeID]";

            var parameters = new DynamicParameters();
            parameters.Add("@startDate", startDate, null, null, null, null, null);
            parameters.Add("@endDate", endDate, null, null, null, null, null);

            // The team condition lands in the ON clause of the FaxFact join, so it narrows which
            // facts attach rather than removing dates. A day with no facts for the team still
            // appears, with zeros.
            if (!string.IsNullOrEmpty(teamId))
            {
                query += " AND [f].[TeamID] = @TeamId";
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            // GROUP BY has to follow the optional team condition, which is why it is appended
            // last. MAXRECURSION 0 lifts SQL Server's default limit of 100 recursions, so ranges
            // longer than about 100 days still run.
            query += @"
                GROUP BY [dt].[dimension]
                ORDER BY [dt].[dimension]
                OPTION (MAXRECURSION 0);";

            using (var connection = GetOpenConnection())
            {
                // Rows map to FaxInOutDataPoint by the FaxTotal, FaxIn, FaxOut and Date aliases,
                // in date order. Days with no facts get 0 in all three, since COUNT skips the NULL
                // tracking number and each CASE falls to its ELSE.
                return connection.Query<FaxInOutDataPoint>(query, parameters).ToList();
            }
        }

        public List<ChartDataPoint> GetTotalVoiceRecordCountByDay(string teamId, DateTime startDate, DateTime endDate)
        {
            // Builds the same date series as the fax method, but weekend dates fail the IsWeekday
            // test inside the join, so they appear with a count of 0 rather than dropping out.
            // Only transaction types flagged as audio attach.
            var query = $@"
                DECLARE @start date, @end date
                SET @start = @startDate
                SET @end = @endDate

                ;WITH [DimensionTable] (dimension) AS (
                    SELECT @start
                    UNION ALL
                    SELECT DATEADD(DAY, 1, dimension)
                    FROM [DimensionTable]
                    WHERE DATEADD(DAY, 1, dimension) <= @end
                )

                SELECT
                    COUNT([f].[TrackingNumber]) AS [y],
                    [dt].[dimension] AS [x]
                FROM [DimensionTable] AS [dt]
                LEFT JOIN [TimeDim] AS [td]
                    ON CAST([td].[Date] AS [date]) = [dt].[dimension]
                    AND [td].[IsWeekday] = 1
                    AND [td].[Date] BETWEEN @start AND @end
                LEFT JOIN [TransactionFact] AS [f]
                    ON [f].[TimeID] = [td].[TimeID]
                    AND [f].[TransactionTypeID] IN (
                        SELECT [TransactionTypeID]
                        FROM [Reporting].[dbo].[TransactionTypeDim]
                        WHERE [IsAudio] = 1
                    )";

            var parameters = new DynamicParameters();
            parameters.Add("@startDate", startDate, null, null, null, null, null);
            parameters.Add("@endDate", endDate, null, null, null, null, null);

            if (!string.IsNullOrEmpty(teamId))
            {
                // As in the fax series, the condition extends the TransactionFact join, so every
                // date stays in the output.
                query += " AND [f].[TeamID] = @TeamId";
                parameters.Add("@TeamId", teamId, null, null, null, null, null);
            }

            query += @"
                GROUP BY [dt].[dimension]
                ORDER BY [dt].[dimension]
                OPTION (MAXRECURSION 0);
            ";

            using (var connection = GetOpenConnection())
            {
                // The y and x aliases are the names ChartDataPoint is filled from.
                return connection.Query<ChartDataPoint>(query, parameters).ToList();
            }
        }

        #region Privates

        /// <summary>
        /// Returns a connection that is already open; each caller owns it and closes it through its
        /// using block.
        /// </summary>
        private SqlConnection GetOpenConnection()
        {
            var sqlConnection = new SqlConnection(ConnectionString);
            sqlConnection.Open();

            return sqlConnection;
        }

        /// <summary>
        /// Any type other than Voice maps to the fax flag. The bracketed name returned is spliced
        /// straight into the subquery of the period counts.
        /// </summary>
        private string SetRecordType(RecordType type)
        {
            string recordType = "[IsFax]";

            if (type == RecordType.Voice)
                recordType = "[IsAudio]";

            return recordType;
        }

        #endregion
    }
}
