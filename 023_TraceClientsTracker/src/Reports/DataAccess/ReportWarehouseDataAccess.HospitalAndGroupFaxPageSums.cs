/*
 * Builds pivoted report tables from the reporting database. They hold fax page sums per hospital
 * or per department group in day, week, month or year columns, and per-team, per-user fax indexing
 * counts by day or week. Each public ...ByTime method checks and normalizes the fax direction,
 * then picks a private builder by the exact timeSlice text, returning an empty DataTable for
 * anything it does not recognize. Every builder lists one label per period in the range and writes
 * those labels into both the SELECT list and the PIVOT IN list of a SQL string. It then adds the
 * hospital and direction filters and runs the query through Dapper with a 360-second timeout into
 * a DataTable. A column only fills when its label equals the period text the SQL builds from the
 * time columns; otherwise that column comes back all null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using System.Data.SqlClient;
using LandaRen.Core.Utilities;
using System.Data;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
    internal partial class ReportWarehouseDataAccess
    {
        /// <summary>
        /// Builds a pivot of fax indexing counts with one row per team and user and one column per
        /// week among the days from beginDate to endDate. Columns whose week has no rows come back
        /// as DBNull.
        /// </summary>
        private DataTable GetUserFaxIndexingCountsByWeeks(DateTime beginDate, DateTime endDate, string hospitalID, int? transactionTypeID = null)
        {
            //Timeslices need to be grouped together with the year for week #1 so it doesn't conflict with weeks in years before.
            // Each label must match the text the query builds from DATEPART(wk) and YEAR, for
            // example "5-2024". The pivot drops rows whose week has no label here, and a label
            // with no matching rows gives a column of nulls.
            List<string> columns = GetWeekLabels(beginDate, endDate);

            // The hospital filter is a parameter test inside the SQL, so a null @HospitalId turns
            // it off and keeps every hospital outside the three excluded codes.
            string hospitalClause = " and (@HospitalId IS NULL OR tm.HospitalID = @HospitalId)";

            // Any non-null transactionTypeID adds the same fixed 'FCI' transaction type filter;
            // the number itself is never sent to the query, and null adds no type filter.
            string tranTypeClause = transactionTypeID == null ? string.Empty : " and v.TranType = 'FCI'";

            //Queries the Auditing for indexing actions (AuditEvent = 100) between the date range.
            string query = string.Format(@"SELECT IndexTeamName [Indexed For Team]
    ,CalcFullName2 AS [User]
    ,[{0}]
FROM (
    SELECT CAST(DATEPART(wk, v.TranDate) as varchar(4)) + '-' + CAST(YEAR(v.TranDate) as varchar(4)) as [CombinedDate]
        ,r.CalcFullName2
        ,tm.Description AS IndexTeamName
        ,COUNT(a.TrackingNumber) AS IndexCount
    FROM aldavo.dbo.auditing a
    INNER JOIN aldavo.dbo.rha r ON a.UserID = r.RHA_ID
    INNER JOIN aldavo.dbo.AldaVo v ON a.TrackingNumber = v.TrackNo
    INNER JOIN aldavo.dbo.TeamMaster tm ON v.TranTeam = tm.Team
    WHERE a.AuditEvent = 100
        AND tm.HospitalID NOT IN (
            '1234567'
            ,'MCO'
            ,'SC'
            ) {1} {2}
        AND a.DateChanged >= @BeginDate 
        AND a.DateChanged <= @EndDate
    GROUP BY a.TrackingNumber
        ,r.CalcFullName2
        ,tm.Description
        ,v.TranDate
    ) AS SourceTable
pivot(SUM(IndexCount) FOR CombinedDate IN ([{0}])) AS PivotTable
ORDER BY IndexTeamName
    ,CalcFullName2", string.Join("],[", columns.ToArray()), hospitalClause, tranTypeClause);

            // A new connection per call, disposed after the reader; there is no Open call here
            // because Dapper opens a closed connection for ExecuteReader.
            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                // An empty or null hospitalID is sent as null so the hospital clause matches every
                // row. The anonymous object supplies @BeginDate, @EndDate and @HospitalId; 360 is
                // the command timeout in seconds and no transaction is used.
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate, endDate = endDate, hospitalId = string.IsNullOrEmpty(hospitalID) ? null : hospitalID }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    // Load pulls every row and takes column names from the pivot output, so the
                    // table has the team and user columns followed by one column per label in list
                    // order.
                    resultsTable.Load(reader);

                    //Turn off primary key and allow null values.
                    foreach (DataColumn col in resultsTable.Columns)
                    {
                        // Load can mark columns read-only from the reader's schema; clearing
                        // ReadOnly lets callers assign into any cell afterwards.
                        resultsTable.Columns[col.ColumnName].ReadOnly = false;
                        // With AllowDBNull on, a caller may write DBNull into any cell, matching
                        // the nulls the pivot already returns for empty periods.
                        resultsTable.Columns[col.ColumnName].AllowDBNull = true;
                    }

                    // The DataTable holds its own rows, so it stays usable after the reader and
                    // connection are disposed.
                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Builds the same team and user pivot as the weekly version but with one column per
        /// calendar day. Rows are kept by audit DateChanged yet bucketed by the transaction's
        /// TranDate, so an indexing action inside the range whose TranDate falls on a day with no
        /// label is dropped by the pivot.
        /// </summary>
        private DataTable GetUserFaxIndexingCountsByDay(DateTime beginDate, DateTime endDate, string hospitalID, int? transactionTypeID = null)
        {
            // Holds one label per day from beginDate through endDate inclusive; a range of 3/1 to
            // 3/3 gives three columns.
            List<string> columns = new List<string>(); ;

            //String formatting the dates (Cannot use dashes).
            for (DateTime date = beginDate; date <= endDate; date = date.AddDays(1))
            {
                // Month and day have no leading zeros so the text equals the SQL's MONTH/DAY/YEAR
                // casts: 5 March 2024 becomes 3/5/2024, and the brackets added in the query let
                // the slashes stand in a column name.
                columns.Add(date.ToString("M/d/yyyy"));
            }

            // Same nullable hospital test as the weekly query, applied to TeamMaster.HospitalID.
            string hospitalClause = " and (@HospitalId IS NULL OR tm.HospitalID = @HospitalId)";

            // As in the weekly query, only whether transactionTypeID is null matters here.
            string tranTypeClause = transactionTypeID == null ? string.Empty : " and v.TranType = 'FCI'";

            //Queries the Auditing for indexing actions (AuditEvent = 100) between the date range.
            string query = string.Format(@"SELECT IndexTeamName [Indexed For Team]
    ,CalcFullName2 AS [User]
    ,[{0}]
FROM (
    SELECT CAST(MONTH(v.TranDate) as varchar(2)) + '/' + CAST(DAY(v.TranDate) as varchar(2)) + '/' + CAST(YEAR(v.TranDate) as varchar(4)) as [CombinedDate]
        ,r.CalcFullName2
        ,tm.Description AS IndexTeamName
        ,COUNT(a.TrackingNumber) AS IndexCount
    FROM aldavo.dbo.auditing a
    INNER JOIN aldavo.dbo.rha r ON a.UserID = r.RHA_ID
    INNER JOIN aldavo.dbo.AldaVo v ON a.TrackingNumber = v.TrackNo
    INNER JOIN aldavo.dbo.TeamMaster tm ON v.TranTeam = tm.Team
    WHERE a.AuditEvent = 100
        AND tm.HospitalID NOT IN (
            '1234567'
            ,'MCO'
            ,'SC'
            ) {1} {2}
        AND a.DateChanged >= @BeginDate 
        AND a.DateChanged <= @EndDate
    GROUP BY a.TrackingNumber
        ,r.CalcFullName2
        ,tm.Description
        ,v.TranDate
    ) AS SourceTable
pivot(SUM(IndexCount) FOR CombinedDate IN ([{0}])) AS PivotTable
ORDER BY IndexTeamName
    ,CalcFullName2", string.Join("],[", columns.ToArray()), hospitalClause, tranTypeClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                // The dates stay full DateTime values, so the DateChanged bounds keep their time
                // of day: an endDate of 3/3 at midnight leaves out audits made later on 3/3.
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate, endDate = endDate, hospitalId = string.IsNullOrEmpty(hospitalID) ? null : hospitalID }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    //Turn off primary key and allow null values.
                    foreach (DataColumn col in resultsTable.Columns)
                    {
                        // Same unlocking as the weekly table, so both indexing results can be
                        // edited the same way.
                        resultsTable.Columns[col.ColumnName].ReadOnly = false;
                        resultsTable.Columns[col.ColumnName].AllowDBNull = true;
                    }

                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Entry point for hospital page sums. The fax direction is checked first, then timeSlice
        /// must be exactly Days, Weeks, Months or Years, case included; any other input returns an
        /// empty DataTable with no columns rather than throwing.
        /// </summary>
        public DataTable GetHospitalFaxPageSumByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // OrdinalIgnoreCase lets inbound or OUTBOUND pass the check; the set is rebuilt on
            // each call.
            HashSet<string> validFaxDirections = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Inbound", "Outbound", "Both Directions"
            };

            // This check trims and ignores case. The private builders below compare faxDirection
            // exactly, so the matching listed value is passed on.
            if (string.IsNullOrWhiteSpace(faxDirection) || !validFaxDirections.Contains(faxDirection.Trim()))
            {
                // Null, blank or unlisted directions end here before any database call.
                return new DataTable();
            }

            // TryGetValue overwrites faxDirection with the set's stored spelling, so " outbound "
            // becomes Outbound and the builders' exact comparisons see it.
            validFaxDirections.TryGetValue(faxDirection.Trim(), out faxDirection);

            // Case-sensitive match: "days" falls to the default and yields an empty table.
            switch (timeSlice)
            {
                case "Days":
                    return GetHospitalFaxPageSumByDay(beginDate, endDate, hospitalId, faxDirection);
                case "Weeks":
                    return GetHospitalFaxPageSumByWeeks(beginDate, endDate, hospitalId, faxDirection);
                case "Months":
                    return GetHospitalFaxPageSumByMonths(beginDate, endDate, hospitalId, faxDirection);
                case "Years":
                    return GetHospitalFaxPageSumByYears(beginDate, endDate, hospitalId, faxDirection);
                default:
                    // An empty table with no columns, so an unknown slice gives no rows and no
                    // error.
                    return new DataTable();
            }
        }

        /// <summary>
        /// Sums FaxPageCount per hospital per calendar year, with one column per year from
        /// beginDate.Year to endDate.Year.
        /// </summary>
        private DataTable GetHospitalFaxPageSumByYears(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // Labels are bare years such as 2023, which the pivot compares against the t.Year
            // values.
            List<string> columns = new List<string>(); ;

            // A single-year range yields one label, the same the loop would give.
            if (beginDate.Year == endDate.Year)
            {
                columns.Add(beginDate.Year.ToString());
            }
            else
            {
                // For 2022 to 2024 this adds 2022, 2023 and 2024; if beginDate's year is after
                // endDate's, nothing is added.
                for (int year = beginDate.Year; year <= endDate.Year; year++)
                {
                    columns.Add(year.ToString());
                }
            }

            // Here the hospital filter tests HospitalDim.HospitalCode rather than an ID column.
            string hospitalClause = " and (@HospitalId IS NULL OR h.HospitalCode = @HospitalId)";

            string faxDirectionClause;

            // Both Directions, null or empty add no IsReceived filter, so inbound and outbound
            // pages are summed together.
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                faxDirectionClause = string.Empty;
            }
            else
            {
                // Inbound keeps received faxes (IsReceived = 1); any other value reaching this
                // line, which through the public entry point can only be Outbound, keeps
                // IsReceived = 0.
                faxDirectionClause = faxDirection == "Inbound" ? " AND f.IsReceived = 1" : " AND f.IsReceived = 0";
            }

            // The query bounds years only from below; years after endDate.Year still reach the
            // pivot but are dropped because they have no column, which acts as the upper bound.
            string query = string.Format(@"
SELECT HospitalDescription AS [Hospital],
    [{0}]
FROM (
    SELECT t.Year,
        f.FaxPageCount,
        h.HospitalDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN HospitalDim h
        ON f.HospitalID = h.HospitalID
    where h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} AND t.Year >= @BeginDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR Year IN (
            [{0}]
            )) AS PivotTable
ORDER BY HospitalDescription", string.Join("],[", columns.ToArray()), hospitalClause, faxDirectionClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                // Only the begin year is sent, as an integer matched to t.Year; endDate is not a
                // parameter here.
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate.Year, hospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    // Returned as Load built it, without the column unlocking the indexing tables
                    // get.
                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Sums pages per hospital per calendar month, labelled month-year such as 3-2024 to match
        /// the SQL's CAST(t.Month) + '-' + CAST(t.Year).
        /// </summary>
        private DataTable GetHospitalFaxPageSumByMonths(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            List<string> columns = new List<string>(); ;

            // The stop test compares month and year via DateUtilities.GetStartOfMonth instead of
            // the raw dates. AddMonths clamps the day, so from 31 Jan 2024 the steps are 29 Feb
            // then 29 Mar, still one label per month.
            for (DateTime date = beginDate; DateUtilities.GetStartOfMonth(date.Month, date.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year); date = date.AddMonths(1))
            {
                // No leading zero on the month, matching the plain CAST of t.Month.
                columns.Add(date.Month.ToString() + "-" + date.Year);
            }

            string hospitalClause = " and (@HospitalId IS NULL OR h.HospitalCode = @HospitalId)";

            string faxDirectionClause;

            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                faxDirectionClause = string.Empty;
            }
            else
            {
                faxDirectionClause = faxDirection == "Inbound" ? " AND f.IsReceived = 1" : " AND f.IsReceived = 0";
            }

            // Unlike the yearly query, the full beginDate and endDate bound t.Date, so the first
            // and last months only sum the days inside the range.
            string query = string.Format(@"
SELECT HospitalDescription AS [Hospital],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        h.HospitalDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN HospitalDim h
        ON f.HospitalID = h.HospitalID
    where h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} 
        and t.Date >= @BeginDate 
        and t.Date <= @EndDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR [CombinedDate] IN (
            [{0}]
            )) AS PivotTable
ORDER BY HospitalDescription", string.Join("],[", columns.ToArray()), hospitalClause, faxDirectionClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate, endDate = endDate, hospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Sums pages per hospital per week, with labels in WeekOfYear-Year form such as 14-2024.
        /// </summary>
        private DataTable GetHospitalFaxPageSumByWeeks(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // The label must match CAST(t.WeekOfYear) + '-' + CAST(t.Year), so the week numbering
            // from GetWeekOfYear and timedim.WeekOfYear has to agree or the columns stay null.
            List<string> columns = GetWeekLabels(beginDate, endDate);

            string hospitalClause = " and (@HospitalId IS NULL OR h.HospitalCode = @HospitalId)";

            string faxDirectionClause;

            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                faxDirectionClause = string.Empty;
            }
            else
            {
                // Same direction mapping as the other builders: Inbound to IsReceived = 1,
                // otherwise 0.
                faxDirectionClause = faxDirection == "Inbound" ? " AND f.IsReceived = 1" : " AND f.IsReceived = 0";
            }

            // Weeks are keyed by timedim's WeekOfYear together with Year, so a week spanning New
            // Year splits into two labels, one per year.
            string query = string.Format(@"
SELECT HospitalDescription AS [Hospital],
    [{0}]
FROM (
    SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        h.HospitalDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN HospitalDim h
        ON f.HospitalID = h.HospitalID
    where h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} 
        and t.Date >= @BeginDate 
        and t.Date <= @EndDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR [CombinedDate] IN (
            [{0}]
            )) AS PivotTable
ORDER BY HospitalDescription", string.Join("],[", columns.ToArray()), hospitalClause, faxDirectionClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate, endDate = endDate, hospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Sums pages per hospital per calendar day, one column for each date from beginDate to
        /// endDate inclusive.
        /// </summary>
        private DataTable GetHospitalFaxPageSumByDay(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            List<string> columns = new List<string>();

            //String formatting the dates (Cannot use dashes).
            for (DateTime date = beginDate; date <= endDate; date = date.AddDays(1))
            {
                // M/d/yyyy text such as 12/1/2024 must equal the SQL's Month/Day/Year casts, which
                // have no leading zeros.
                columns.Add(date.ToString("M/d/yyyy"));
            }

            string hospitalClause = " and (@HospitalId IS NULL OR h.HospitalCode = @HospitalId)";

            string faxDirectionClause;

            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                faxDirectionClause = string.Empty;
            }
            else
            {
                faxDirectionClause = faxDirection == "Inbound" ? " AND f.IsReceived = 1" : " AND f.IsReceived = 0";
            }

            // A long range gives one column per day; a 90-day range yields 90 pivot columns plus
            // Hospital.
            string query = string.Format(@"
SELECT HospitalDescription AS [Hospital],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        h.HospitalDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN HospitalDim h
        ON f.HospitalID = h.HospitalID
    WHERE h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate 
        AND t.Date <= @EndDate
    ) AS SourceTable
PIVOT(SUM(FaxPageCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY HospitalDescription", string.Join("],[", columns.ToArray()), hospitalClause, faxDirectionClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate, endDate = endDate, hospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Entry point for page sums per department group. Validation and dispatch match the
        /// hospital version, and hospitalId filters the team's TeamDim.HospitalCode.
        /// </summary>
        public DataTable GetGroupFaxPageSumByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            HashSet<string> validFaxDirections = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Inbound", "Outbound", "Both Directions"
            };

            if (string.IsNullOrWhiteSpace(faxDirection) || !validFaxDirections.Contains(faxDirection.Trim()))
            {
                return new DataTable();
            }

            // Normalizes the direction to the listed spelling, as in the hospital entry point.
            validFaxDirections.TryGetValue(faxDirection.Trim(), out faxDirection);

            // Same exact, case-sensitive slice names as the hospital entry point.
            switch (timeSlice)
            {
                case "Days":
                    return GetGroupFaxPageSumByDay(beginDate, endDate, hospitalId, faxDirection);
                case "Weeks":
                    return GetGroupFaxPageSumByWeeks(beginDate, endDate, hospitalId, faxDirection);
                case "Months":
                    return GetGroupFaxPageSumByMonths(beginDate, endDate, hospitalId, faxDirection);
                case "Years":
                    return GetGroupFaxPageSumByYears(beginDate, endDate, hospitalId, faxDirection);
                default:
                    return new DataTable();
            }
        }

        /// <summary>
        /// Yearly page sums per department group. Each fax row is labelled with its team's
        /// department name, or the team description when the team has no department, and the pivot
        /// merges all teams sharing that label into one row.
        /// </summary>
        private DataTable GetGroupFaxPageSumByYears(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            List<string> columns = new List<string>(); ;

            if (beginDate.Year == endDate.Year)
            {
                columns.Add(beginDate.Year.ToString());
            }
            else
            {
                for (int year = beginDate.Year; year <= endDate.Year; year++)
                {
                    columns.Add(year.ToString());
                }
            }

            // Filters on the hospital code stored on TeamDim, so a group row sums only that
            // hospital's teams.
            string hospitalClause = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            string faxDirectionClause;

            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                faxDirectionClause = string.Empty;
            }
            else
            {
                faxDirectionClause = faxDirection == "Inbound" ? " AND f.IsReceived = 1" : " AND f.IsReceived = 0";
            }

            // The department lookup is a scalar subquery, so it must find at most one department
            // per team code or SQL Server raises an error. A team with no TeamMaster match falls
            // back to TeamDescription through ISNULL.
            string query = string.Format(@"
SELECT GroupDescription AS [Department Group],
	[{0}]
FROM (
	SELECT t.Year,
		f.FaxPageCount,
        ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription
    FROM FaxFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	where d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} AND t.Year >= @BeginDate
	) AS SourceTable
pivot(sum(FaxPageCount) FOR Year IN (
			[{0}]
			)) AS PivotTable
ORDER BY GroupDescription", string.Join("],[", columns.ToArray()), hospitalClause, faxDirectionClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                // As with hospitals, only the begin year is sent; later years are cut off by the
                // pivot's column list.
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate.Year, hospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Monthly group sums; labels and the month loop follow the hospital monthly builder.
        /// </summary>
        private DataTable GetGroupFaxPageSumByMonths(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            List<string> columns = new List<string>();

            // Example: 15 Nov 2023 to 2 Jan 2024 gives 11-2023, 12-2023 and 1-2024.
            for (DateTime date = beginDate; DateUtilities.GetStartOfMonth(date.Month, date.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year); date = date.AddMonths(1))
            {
                columns.Add(date.Month.ToString() + "-" + date.Year);
            }

            string hospitalClause = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            string faxDirectionClause;

            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                faxDirectionClause = string.Empty;
            }
            else
            {
                faxDirectionClause = faxDirection == "Inbound" ? " AND f.IsReceived = 1" : " AND f.IsReceived = 0";
            }

            // The t.Date bounds use the full dates, so partial end months count only days inside
            // the range.
            string query = string.Format(@"
SELECT GroupDescription AS [Department Group],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm 
                INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID 
                WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    where d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        and t.Date >= @BeginDate 
        and t.Date <= @EndDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY GroupDescription", string.Join("],[", columns.ToArray()), hospitalClause, faxDirectionClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate, endDate = endDate, hospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Weekly group sums, one column per label from GetWeekLabels.
        /// </summary>
        private DataTable GetGroupFaxPageSumByWeeks(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // Each label must match the query's WeekOfYear-Year text for its column to fill.
            List<string> columns = GetWeekLabels(beginDate, endDate);

            string hospitalClause = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            string faxDirectionClause;

            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                faxDirectionClause = string.Empty;
            }
            else
            {
                faxDirectionClause = faxDirection == "Inbound" ? " AND f.IsReceived = 1" : " AND f.IsReceived = 0";
            }

            // When hospitalId is null, teams with the same department name in different hospitals
            // also share one row, since the pivot groups only by GroupDescription.
            string query = string.Format(@"
SELECT GroupDescription AS [Department Group],
    [{0}]
FROM (
    SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm 
                INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID 
                WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate 
        AND t.Date <= @EndDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR [CombinedDate] IN (
            [{0}]
            )) AS PivotTable
ORDER BY GroupDescription", string.Join("],[", columns.ToArray()), hospitalClause, faxDirectionClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate, endDate = endDate, hospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Daily group sums, one column per calendar date in the range.
        /// </summary>
        private DataTable GetGroupFaxPageSumByDay(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            List<string> columns = new List<string>();

            //String formatting the dates (Cannot use dashes).
            for (DateTime date = beginDate; date <= endDate; date = date.AddDays(1))
            {
                // Same M/d/yyyy labels as the other daily builders, e.g. 1/9/2025.
                columns.Add(date.ToString("M/d/yyyy"));
            }

            string hospitalClause = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            string faxDirectionClause;

            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                faxDirectionClause = string.Empty;
            }
            else
            {
                faxDirectionClause = faxDirection == "Inbound" ? " AND f.IsReceived = 1" : " AND f.IsReceived = 0";
            }

            // Pivot cells for days with no faxes for a group come back null, not zero.
            string query = string.Format(@"
SELECT GroupDescription AS [Department Group],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm 
                INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID 
                WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate 
        AND t.Date <= @EndDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY GroupDescription", string.Join("],[", columns.ToArray()), hospitalClause, faxDirectionClause);

            using (SqlConnection conn = new SqlConnection(this.ConnectionString))
            {
                using (IDataReader reader = SqlMapper.ExecuteReader(conn, query, new { beginDate = beginDate, endDate = endDate, hospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360, CommandType.Text))
                {
                    DataTable resultsTable = new DataTable();
                    resultsTable.Load(reader);

                    return resultsTable;
                }
            }
        }

        /// <summary>
        /// Entry point for page sums per team. It validates and normalizes faxDirection like the
        /// other two and dispatches by the same exact slice names.
        /// </summary>
        public DataTable GetTeamFaxPageSumByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            HashSet<string> validFaxDirections = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Inbound", "Outbound", "Both Directions"
            };

            if (string.IsNullOrWhiteSpace(faxDirection) || !validFaxDirections.Contains(faxDirection.Trim()))
            {
                return new DataTable();
            }

            // Passes the listed spelling on so the team builders' comparisons match.
            validFaxDirections.TryGetValue(faxDirection.Trim(), out faxDirection);

            switch (timeSlice)
            {
                case "Days":
                    return GetTeamFaxPageSumByDay(beginDate, endDate, hospitalId, faxDirection);
                case "Weeks":
                    return GetTeamFaxPageSumByWeeks(beginDate, endDate, hospitalId, faxDirection);
                case "Months":
                    return GetTeamFaxPageSumByMonths(beginDate, endDate, hospitalId, faxDirection);
                case "Years":
                    return GetTeamFaxPageSumByYears(beginDate, endDate, hospitalId, faxDirection);
                default:
                    // Unknown slices return an empty table with no columns.
                    return new DataTable();
            }
        }
    }
}
