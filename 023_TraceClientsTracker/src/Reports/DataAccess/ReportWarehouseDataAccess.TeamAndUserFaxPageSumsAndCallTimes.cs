/*
 * Builds and runs SQL Server pivot queries against a reporting warehouse and returns each result
 * as a DataTable. The results are fax page sums per team or per user across year, month, week or
 * day columns, and last-month average call durations per hospital, group or team. Each fax method
 * builds a list of period labels that become the pivot columns, then splices those labels, a
 * hospital clause and a direction clause into the SQL text with string.Format; the hospital code
 * and date bounds go in as Dapper parameters. GetUserFaxPageSumByTime checks the direction and
 * picks the user method by timeSlice.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
    internal partial class ReportWarehouseDataAccess
    {
        /// <summary>
        /// Gets the number of pages sent and or received per team, pivoted on year.
        /// </summary>
        /// <param name="beginDate">The starting year</param>
        /// <param name="endDate">The ending year</param>
        /// <param name="faxDirection">fax direction (i.e. Inbound, Outbound, Both)</param>
        private DataTable GetTeamFaxPageSumByYears(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // Each label becomes a pivot column, so its text must equal a t.Year value for that
            // column to receive sums; a range starting in year N and ending in N+2 gives the three
            // columns N, N+1 and N+2.
            var years = new List<string>();

            // A same-year range adds one label, which is the same result the loop would give. If
            // beginDate's year is later than endDate's, neither branch adds a label and the column
            // list built below is empty.
            if (beginDate.Year == endDate.Year)
            {
                years.Add(beginDate.Year.ToString());
            }
            else
            {
                for (var i = beginDate.Year; i <= endDate.Year; i++)
                {
                    years.Add(i.ToString());
                }
            }

            // When @HospitalId is bound as null this clause matches every hospital; otherwise it
            // keeps only rows whose TeamDim hospital code equals it. The clause is SQL text
            // spliced in as {1}, while the code itself stays a parameter.
            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            // Null, empty or "Both Directions" adds no filter, "Inbound" keeps rows with
            // IsReceived = 1, and any other string is filtered as outbound. The comparisons are
            // ordinal and case-sensitive.
            var extraParameters = string.Empty;
            //not sure if the fax is specified to both or null, we should not append this then
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                // do nothing
            }
            else if (faxDirection == "Inbound")
            {
                extraParameters = " AND f.IsReceived = 1";
            }
            else
            {
                // outbound
                extraParameters = " AND f.IsReceived = 0";
            }

            // The join turns the labels N and N+1 into [N],[N+1], which is used for both the
            // SELECT list and the PIVOT IN list. TeamDescription is the only SourceTable column
            // that is neither pivoted nor summed, so PIVOT groups on it and teams sharing a
            // description share a row. A team with no pages in a listed year gets NULL there. The
            // WHERE clause bounds years from below only, and a year past endDate has no column to
            // appear in.
            var sqlString = string.Format(@"
SELECT TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT t.Year,
        f.FaxPageCount,
        d.TeamDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} 
        AND t.Year >= @BeginDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR Year IN (
            [{0}]
            )) AS PivotTable
ORDER BY TeamDescription", string.Join("],[", years.ToArray()), hospitalParameters, extraParameters);

            // DataTable.Load reads every row before the return, so disposing the reader and
            // connection afterwards leaves a fully filled table.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                // The arguments after the parameter object are a null transaction and a 360-second
                // command timeout. @BeginDate is bound to the year number because it is compared
                // with t.Year. An empty hospitalId becomes null so the hospital clause matches
                // all.
                using (
                    var rdr = dataConnection.ExecuteReader(
                        sqlString, new { BeginDate = beginDate.Year, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Gets the number of pages sent and or received per team, pivoted on months.
        /// </summary>
        /// <param name="beginDate">The starting year</param>
        /// <param name="endDate">The ending year</param>
        /// <param name="faxDirection">fax direction (i.e. Inbound, Outbound, Both)</param>
        private DataTable GetTeamFaxPageSumByMonths(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // The loop steps dt forward one month at a time from beginDate. It continues while
            // GetStartOfMonth for dt's month and year is not later than GetStartOfMonth for
            // endDate's, and it adds one label per step.
            var months = new List<string>();
            for (var dt = beginDate;
                LandaRen.Core.Utilities.DateUtilities.GetStartOfMonth(dt.Month, dt.Year) <=
                LandaRen.Core.Utilities.DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year);
                dt = dt.AddMonths(1))
            {
                // The label is the month then the year, with no zero padding, such as 3-Y. The SQL
                // builds the same text from CAST(t.Month) + '-' + CAST(t.Year). PIVOT matches this
                // text exactly, so a padded label such as 03-Y would leave its column empty.
                months.Add(dt.Month + "-" + dt.Year);
            }

            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            var extraParameters = string.Empty;
            //not sure if the fax is specified to both or null, we should not append this then
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                // do nothing
            }
            else if (faxDirection == "Inbound")
            {
                extraParameters = " AND f.IsReceived = 1";
            }
            else
            {
                // outbound
                extraParameters = " AND f.IsReceived = 0";
            }
            // Unlike the year query, rows are bounded on both sides by t.Date against @BeginDate
            // and @EndDate, and the pivot key is the CombinedDate text rather than a number.
            var sqlString = string.Format(@"
SELECT TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        d.TeamDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} 
        AND t.Date >= @BeginDate 
        AND t.Date <= @EndDate
    ) AS SourceTable
PIVOT(SUM(FaxPageCount) FOR [CombinedDate] IN (
            [{0}]
            )) AS PivotTable
ORDER BY TeamDescription", string.Join("],[", months.ToArray()), hospitalParameters, extraParameters);

            // Here @BeginDate and @EndDate carry the full DateTime values for the t.Date
            // comparisons, not just year numbers.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr = dataConnection.ExecuteReader(
                        sqlString,
                        new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Gets the number of pages sent and or received per team, pivoted on weeks.
        /// </summary>
        /// <param name="beginDate">The starting year</param>
        /// <param name="endDate">The ending year</param>
        /// <param name="faxDirection">fax direction (i.e. Inbound, Outbound, Both)</param>
        private DataTable GetTeamFaxPageSumByWeeks(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // GetWeekLabels supplies the pivot column names. Each one must equal the
            // WeekOfYear-Year text that the SQL builds, such as 5-Y for week 5, or the sums for
            // that week get no column.
            var weeks = GetWeekLabels(beginDate, endDate);

            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            var extraParameters = string.Empty;
            //not sure if the fax is specified to both or null, we should not append this then
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                // do nothing
            }
            else if (faxDirection == "Inbound")
            {
                extraParameters = " AND f.IsReceived = 1";
            }
            else
            {
                // outbound
                extraParameters = " AND f.IsReceived = 0";
            }

            // Week numbers are read from timedim's WeekOfYear column, so the week-numbering rule
            // lives in that table, not in this code.
            var sqlString = string.Format(@"
SELECT TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        d.TeamDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate
        AND t.Date <= @EndDate
    ) AS SourceTable
PIVOT(SUM(FaxPageCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY TeamDescription", string.Join("],[", weeks.ToArray()), hospitalParameters, extraParameters);

            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr = dataConnection.ExecuteReader(
                        sqlString,
                        new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Gets the number of teams and fax pages sent and or received per team, pivoted on day.
        /// </summary>
        /// <param name="beginDate">The starting year</param>
        /// <param name="endDate">The ending year</param>
        /// <param name="faxDirection">fax direction (i.e. Inbound, Outbound, Both)</param>
        private DataTable GetTeamFaxPageSumByDay(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // One label is added per calendar day from beginDate, stepping one day at a time while
            // dt is not past endDate; a three-day range gives three columns.
            var teams = new List<string>();
            for (var dt = beginDate; dt <= endDate; dt = dt.AddDays(1))
            {
                // The M/d/yyyy pattern gives the month and day without leading zeros and a
                // four-digit year. This mirrors the SQL text built from t.Month, t.Day and t.Year,
                // and PIVOT fills only a column whose name equals that text.
                teams.Add(dt.ToString("M/d/yyyy"));
            }


            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            var extraParameters = string.Empty;
            //not sure if the fax is specified to both or null, we should not append this then
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                // do nothing
            }
            else if (faxDirection == "Inbound")
            {
                extraParameters = " AND f.IsReceived = 1";
            }
            else
            {
                // outbound
                extraParameters = " AND f.IsReceived = 0";
            }

            // Rows are summed per team description and day. A day with no pages for a team comes
            // back as NULL, which the DataTable holds as DBNull.
            var sqlString = string.Format(@"
SELECT TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        d.TeamDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate 
        AND t.Date <= @EndDate
    ) AS SourceTable
PIVOT(SUM(FaxPageCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY TeamDescription", string.Join("],[", teams.ToArray()), hospitalParameters, extraParameters);

            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr =
                        dataConnection.ExecuteReader(sqlString, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Gets the number of pages sent or received per user and pivoted by the requested time slice (i.e. day, year, etc...).
        /// </summary>
        public DataTable GetUserFaxPageSumByTime(string timeSlice, DateTime beginDate, DateTime endDate,
            string hospitalId, string faxDirection)
        {
            // An unknown or blank direction returns a table with no columns instead of raising an
            // error. Values are trimmed and compared ignoring case; the matching listed value is
            // passed on.
            var allowedFaxDirections = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Inbound",
                "Outbound",
                "Both Directions"
            };
            // Because of this check, the user helpers below receive only one of the three listed
            // values and never a null or blank direction.
            if (string.IsNullOrWhiteSpace(faxDirection) || !allowedFaxDirections.Contains(faxDirection.Trim()))
            {
                return new DataTable();
            }
            // The listed spelling matters because the helpers compare with ==, which is
            // case-sensitive. Without this step " inbound " would pass the check above but then be
            // filtered as outbound.
            allowedFaxDirections.TryGetValue(faxDirection.Trim(), out faxDirection);

            // timeSlice must be exactly Days, Weeks, Months or Years, compared with case. Any
            // other value, including null, falls to the default and yields an empty table with no
            // columns.
            switch (timeSlice)
            {
                case "Days":
                    return GetUserFaxPageSumByDay(beginDate, endDate, hospitalId, faxDirection);

                case "Weeks":
                    return GetUserFaxPageSumByWeeks(beginDate, endDate, hospitalId, faxDirection);

                case "Months":
                    return GetUserFaxPageSumByMonths(beginDate, endDate, hospitalId, faxDirection);

                case "Years":
                    return GetUserFaxPageSumByYears(beginDate, endDate, hospitalId, faxDirection);

                default:
                    return new DataTable();
            }
        }

        /// <summary>
        /// Gets the number of pages sent and or received per user, pivoted on year.
        /// </summary>
        /// <param name="beginDate">The starting year</param>
        /// <param name="endDate">The ending year</param>
        /// <param name="faxDirection">fax direction (i.e. Inbound, Outbound, Both)</param>
        private DataTable GetUserFaxPageSumByYears(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // Year labels are built as in the team version: one pivot column for each year from
            // beginDate's through endDate's.
            var years = new List<string>();
          
            if (beginDate.Year == endDate.Year)
            {
                years.Add(beginDate.Year.ToString());
            }
            else
            {
                for (var i = beginDate.Year; i <= endDate.Year; i++)
                {
                    years.Add(i.ToString());
                }
            }

            // Same hospital clause as the team queries; the alias d is TeamDim, so the filter
            // applies to the team's hospital code.
            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            // Same direction mapping as the team methods. Coming through GetUserFaxPageSumByTime,
            // the value here is always one of the three listed spellings.
            var extraParameters = string.Empty;
            //not sure if the fax is specified to both or null, we should not append this then
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                // do nothing
            }
            else if (faxDirection == "Inbound")
            {
                extraParameters = " AND f.IsReceived = 1";
            }
            else
            {
                // outbound
                extraParameters = " AND f.IsReceived = 0";
            }

            // The UserDim join adds LastName and FirstName to the grouping columns, so each output
            // row is one name pair within one team description, sorted by team and then by name.
            // Users with identical first and last names in the same team fall into one row. A user
            // with faxes under several teams appears once per team.
            var sqlString = string.Format(@"
SELECT LastName, FirstName, TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT t.Year,
        f.FaxPageCount,
        u.LastName,
        u.FirstName,
        d.TeamDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN UserDim u
        ON f.UserID = u.UserID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    where d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} AND t.Year >= @BeginDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR Year IN (
        [{0}]
        )) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName", string.Join("],[", years.ToArray()), hospitalParameters, extraParameters);

            // The parameter values match the team year query: the year number for @BeginDate and
            // null for an empty hospital code.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr = dataConnection.ExecuteReader(
                        sqlString, new { BeginDate = beginDate.Year, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Gets the number of pages sent and or received per user, pivoted on months.
        /// </summary>
        /// <param name="beginDate">The starting year</param>
        /// <param name="endDate">The ending year</param>
        /// <param name="faxDirection">fax direction (i.e. Inbound, Outbound, Both)</param>
        private DataTable GetUserFaxPageSumByMonths(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // Builds the same month-year labels as the team month query; they must match the
            // CombinedDate text in the SQL below.
            var months = new List<string>();
            for (var dt = beginDate;
                LandaRen.Core.Utilities.DateUtilities.GetStartOfMonth(dt.Month, dt.Year) <=
                LandaRen.Core.Utilities.DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year);
                dt = dt.AddMonths(1))
            {
                // Produces labels such as 12-Y: month and year, unpadded, joined by a hyphen.
                months.Add(dt.Month + "-" + dt.Year);
            }

            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            var extraParameters = string.Empty;
            //not sure if the fax is specified to both or null, we should not append this then
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                // do nothing
            }
            else if (faxDirection == "Inbound")
            {
                extraParameters = " AND f.IsReceived = 1";
            }
            else
            {
                // outbound
                extraParameters = " AND f.IsReceived = 0";
            }
            // Rows are bounded by full DateTime values on both sides, pivoted on the month-year
            // text, and grouped by name pair and team description.
            var sqlString = string.Format(@"
SELECT LastName, FirstName, TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        u.LastName,
        u.FirstName,
        d.TeamDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN UserDim u
        ON f.UserID = u.UserID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    where d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} and t.Date >= @BeginDate and t.Date <= @EndDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName", string.Join("],[", months.ToArray()), hospitalParameters, extraParameters);

            // Dapper sends the DateTime values as they are for the t.Date comparisons; an empty
            // hospitalId becomes null.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr = dataConnection.ExecuteReader(
                        sqlString, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Gets the number of pages sent and or received per user, pivoted on weeks.
        /// </summary>
        /// <param name="beginDate">The starting year</param>
        /// <param name="endDate">The ending year</param>
        /// <param name="faxDirection">fax direction (i.e. Inbound, Outbound, Both)</param>
        private DataTable GetUserFaxPageSumByWeeks(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // The week labels come from the same helper as the team week query, so both reports
            // show the same set of week columns for the same range.
            var weeks = GetWeekLabels(beginDate, endDate);

            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            var extraParameters = string.Empty;
            //not sure if the fax is specified to both or null, we should not append this then
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                // do nothing
            }
            else if (faxDirection == "Inbound")
            {
                extraParameters = " AND f.IsReceived = 1";
            }
            else
            {
                // outbound
                extraParameters = " AND f.IsReceived = 0";
            }

            // The WeekOfYear-Year text is the pivot key. A week whose label is missing from the
            // list is still read from the warehouse but has no column to appear in.
            var sqlString = string.Format(@"
SELECT LastName, FirstName, TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        u.LastName,
        u.FirstName,
        d.TeamDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN UserDim u
        ON f.UserID = u.UserID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    where d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2} and t.Date >= @BeginDate and t.Date <= @EndDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName", string.Join("],[", weeks.ToArray()), hospitalParameters, extraParameters);

            // The 360-second timeout and the load-before-dispose order are the same as in the
            // other queries.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr = dataConnection.ExecuteReader(
                        sqlString, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Gets the number of pages sent and or received per user, pivoted on day.
        /// </summary>
        /// <param name="beginDate">The starting year</param>
        /// <param name="endDate">The ending year</param>
        /// <param name="faxDirection">fax direction (i.e. Inbound, Outbound, Both)</param>
        private DataTable GetUserFaxPageSumByDay(DateTime beginDate, DateTime endDate, string hospitalId, string faxDirection)
        {
            // Adds one day label per calendar day, starting at beginDate and stepping forward
            // until dt is past endDate.
            var days = new List<string>();
            for (var dt = beginDate;
                dt <= endDate;
               dt = dt.AddDays(1))
            {
                // Uses the same M/d/yyyy pattern as the team day query, so the column names line
                // up with the SQL's month/day/year text.
                days.Add(dt.ToString("M/d/yyyy"));
            }

            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            var extraParameters = string.Empty;
            //not sure if the fax is specified to both or null, we should not append this then
            if (string.IsNullOrEmpty(faxDirection) || faxDirection == "Both Directions")
            {
                // do nothing
            }
            else if (faxDirection == "Inbound")
            {
                extraParameters = " AND f.IsReceived = 1";
            }
            else
            {
                // outbound
                extraParameters = " AND f.IsReceived = 0";
            }

            // The SQL builds month, day and year as unpadded text joined by slashes, and PIVOT
            // sums each user's pages into the column with the matching name.
            var sqlString = string.Format(@"
SELECT LastName, FirstName, TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
        f.FaxPageCount,
        u.LastName,
        u.FirstName,
        d.TeamDescription
    FROM FaxFact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN UserDim u
        ON f.UserID = u.UserID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate 
        AND t.Date <= @EndDate
    ) AS SourceTable
pivot(sum(FaxPageCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName", string.Join("],[", days.ToArray()), hospitalParameters, extraParameters);

            // Each call opens its own connection, so these methods share no connection state with
            // one another.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr =
                        dataConnection.ExecuteReader(sqlString, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Averages recording call durations per hospital over the last month, with one column per
        /// transaction type id. The optional hospital code narrows the result to a single hospital.
        /// </summary>
        public DataTable GetHospitalAverageCallTimeReport(string hospitalId)
        {
            // The alias here is h (HospitalDim), reached through f.HospitalID, not the TeamDim
            // alias used by the other queries.
            var hospitalParameters =
                " and (@HospitalId IS NULL OR h.HospitalCode = @HospitalId)";

            // This is the pivot column list of five transaction type ids. The SELECT text below
            // must name exactly these ids, or SQL Server cannot resolve its columns.
            var pivotIndicessQueryText = "[2],\r\n    [3],\r\n    [4],\r\n    [5],\r\n    [11]";
            // Each id's average CallDuration is shown as hh:mm:ss text. DATEADD adds the seconds
            // to day zero and CONVERT style 108 keeps the time part, so an average of 125 becomes
            // 00:02:05. ISNULL turns a type with no calls into an empty string.
            var selectIndicesQueryText =
                "IsNull(CONVERT(CHAR(8),DATEADD(second,[2],0),108), '') AS [Trace Voice On-Demand],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[3],0),108), '') AS [Trace Voice Face-to-Face],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[4],0),108), '') AS [Trace Voice Auto-Record],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[5],0),108), '') AS [Trace Voice Anywhere],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[11],0),108), '') AS [Audio Import]";

            // When IsZeroIndexedTranTypes is true, every id is one lower (1, 2, 3, 4, 10 instead
            // of 2, 3, 4, 5, 11). Both texts are replaced together, so each output column name
            // moves with its id.
            if (IsZeroIndexedTranTypes)
            {
                pivotIndicessQueryText = "[1],\r\n        [2],\r\n        [3],\r\n        [4],\r\n        [10]";
                selectIndicesQueryText =
                    "IsNull(CONVERT(CHAR(8),DATEADD(second,[1],0),108), '') AS [Trace Voice On-Demand],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[2],0),108), '') AS [Trace Voice Face-to-Face],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[3],0),108), '') AS [Trace Voice Auto-Record],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[4],0),108), '') AS [Trace Voice Anywhere],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[10],0),108), '') AS [Audio Import]";
            }

            // Only recordings whose t.[Date] is later than one month before the server's GETDATE()
            // are averaged. PIVOT groups on HospitalDescription, giving one row per description in
            // alphabetical order.
            var sqlString = @"
SELECT HospitalDescription AS [Hospital],
    " + selectIndicesQueryText + @"
FROM (
    SELECT tt.transactiontypeid,
        f.CallDuration,
        h.HospitalDescription
    FROM RecordingFact f
    INNER JOIN TimeDim t
        ON t.TimeID = f.TimeID
    INNER JOIN HospitalDim h
        ON f.HospitalID = h.HospitalID
    INNER JOIN TransactionTypeDim tt
        ON tt.transactiontypeid = f.transactiontypeid
    WHERE h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') 
        and t.[Date] > dateadd(month, -1, getdate())
        " + hospitalParameters + @"
    ) AS SourceTable
pivot(AVG(CallDuration) FOR transactiontypeid IN (
        " + pivotIndicessQueryText + @"
        )) AS PivotTable
ORDER BY HospitalDescription";

            // Only @HospitalId is bound; an empty value becomes null, so all hospitals except the
            // three excluded codes are included.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr =
                        dataConnection.ExecuteReader(sqlString,
                            new { HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Averages last-month call durations per group. A group is the department name found for a
        /// team's code in a separate department database, or the team's description when no
        /// department is found.
        /// </summary>
        public DataTable GetGroupAverageCallTimeReport(string hospitalId)
        {
            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            // Same five ids as the hospital report; the pivot list and select list must stay in
            // step.
            var pivotIndicessQueryText = "[2],\r\n    [3],\r\n    [4],\r\n    [5],\r\n    [11]";
            var selectIndicesQueryText =
                "IsNull(CONVERT(CHAR(8),DATEADD(second,[2],0),108), '') AS [Trace Voice On-Demand],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[3],0),108), '') AS [Trace Voice Face-to-Face],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[4],0),108), '') AS [Trace Voice Auto-Record],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[5],0),108), '') AS [Trace Voice Anywhere],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[11],0),108), '') AS [Audio Import]";

            // Swaps both texts to the ids that are one lower, as in the hospital report.
            if (IsZeroIndexedTranTypes)
            {
                pivotIndicessQueryText = "[1],\r\n        [2],\r\n        [3],\r\n        [4],\r\n        [10]";
                selectIndicesQueryText =
                    "IsNull(CONVERT(CHAR(8),DATEADD(second,[1],0),108), '') AS [Trace Voice On-Demand],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[2],0),108), '') AS [Trace Voice Face-to-Face],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[3],0),108), '') AS [Trace Voice Auto-Record],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[4],0),108), '') AS [Trace Voice Anywhere],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[10],0),108), '') AS [Audio Import]";
            }

            // The department lookup is a scalar subquery, so it must find at most one department
            // for each team code; SQL Server raises an error when such a subquery returns several
            // rows. Teams that map to the same department name are pooled before averaging, giving
            // one average over all of their calls.
            var sqlString = @"
SELECT GroupDescription AS [Group],
    " + selectIndicesQueryText + @"
FROM (
    SELECT tt.transactiontypeid,
        f.CallDuration,
        ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription
    FROM RecordingFact f
    INNER JOIN TimeDim t
        ON t.TimeID = f.TimeID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    INNER JOIN TransactionTypeDim tt
        ON tt.transactiontypeid = f.transactiontypeid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') 
        and t.[Date] > dateadd(month, -1, getdate()) 
        " + hospitalParameters + @"
    ) AS SourceTable
pivot(AVG(CallDuration) FOR transactiontypeid IN (
        " + pivotIndicessQueryText + @"
        )) AS PivotTable
ORDER BY GroupDescription";

            // The hospital code filters on the team's hospital, so a group can mix teams only
            // within the chosen hospital.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr =
                        dataConnection.ExecuteReader(sqlString,
                            new { HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Same shape as the hospital report, but grouped by TeamDescription from TeamDim, with the
        /// hospital clause on the team's hospital code.
        /// </summary>
        public DataTable GetTeamAverageCallTimeReport(string hospitalId)
        {
            var hospitalParameters =
                " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";

            var pivotIndicessQueryText = "[2],\r\n    [3],\r\n    [4],\r\n    [5],\r\n    [11]";
            var selectIndicesQueryText =
                "IsNull(CONVERT(CHAR(8),DATEADD(second,[2],0),108), '') AS [Trace Voice On-Demand],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[3],0),108), '') AS [Trace Voice Face-to-Face],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[4],0),108), '') AS [Trace Voice Auto-Record],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[5],0),108), '') AS [Trace Voice Anywhere],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[11],0),108), '') AS [Audio Import]";

            // Replaces both the pivot ids and the select expressions with the ids that are one
            // lower, keeping the same output column names.
            if (IsZeroIndexedTranTypes)
            {
                pivotIndicessQueryText = "[1],\r\n        [2],\r\n        [3],\r\n        [4],\r\n        [10]";
                selectIndicesQueryText =
                    "IsNull(CONVERT(CHAR(8),DATEADD(second,[1],0),108), '') AS [Trace Voice On-Demand],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[2],0),108), '') AS [Trace Voice Face-to-Face],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[3],0),108), '') AS [Trace Voice Auto-Record],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[4],0),108), '') AS [Trace Voice Anywhere],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[10],0),108), '') AS [Audio Import]";
            }

            // Recordings are limited to the last month by t.[Date]. Teams with the same
            // description are averaged together in one row.
            var sqlString = @"
SELECT TeamDescription AS [Team],
    " + selectIndicesQueryText + @"
FROM (
    SELECT tt.transactiontypeid,
        f.CallDuration,
        d.TeamDescription
    FROM RecordingFact f
    INNER JOIN TimeDim t
        ON t.TimeID = f.TimeID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    INNER JOIN TransactionTypeDim tt
        ON tt.transactiontypeid = f.transactiontypeid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') 
        and t.[Date] > dateadd(month, -1, getdate()) 
        " + hospitalParameters + @"
    ) AS SourceTable
pivot(AVG(CallDuration) FOR transactiontypeid IN (
        " + pivotIndicessQueryText + @"
        )) AS PivotTable
ORDER BY TeamDescription";

            // An empty hospitalId becomes null, so every team outside the excluded hospital codes
            // is reported.
            using (var dataConnection = new SqlConnection(this.ConnectionString))
            {
                using (
                    var rdr =
                        dataConnection.ExecuteReader(sqlString,
                            new { HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, null, 360))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(rdr);
                    return dataTable;
                }
            }
        }
    }
}
