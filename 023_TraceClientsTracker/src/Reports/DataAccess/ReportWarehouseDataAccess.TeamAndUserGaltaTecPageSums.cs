/*
 * Builds the page-count pivot reports for teams and for users within teams. Each method turns the
 * date range into a list of bucket labels and splices them into a SQL PIVOT. The PIVOT sums
 * PageCount for 'SK' transactions, and the result is loaded into a DataTable.
 * GetUserGaltaTecPageSumByTime picks the user query by time slice. The labels built in C# must
 * equal the CombinedDate or Year text produced in SQL, because PIVOT fills only columns whose
 * names match a source value. Every query binds the same optional hospital filter and opens its
 * own connection.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Utilities = LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
    internal partial class ReportWarehouseDataAccess
    {
        /// <summary>
        ///     This creates the data table for reports grouped by weeks, and summed by pix cert page count with teams
        /// </summary>
        private DataTable GetTeamGaltaTecPageSumByWeeks(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            // Each label must equal the SQL text WeekOfYear-Year from timedim, e.g. "7-2024", or its
            // pivot column stays empty.
            var dateColumns = GetWeekLabels(beginDate, endDate);

            // This condition is always appended. A NULL @HospitalId makes it true, so no hospital
            // filter applies beyond the fixed exclusion list. A hospitalId that is one of the
            // excluded codes matches no rows at all.
            var hospitalIdString = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
            // The inner joins drop any transaction without a TransactionPageCount or
            // TransactionTypeDim row. The pivot sums NumPages per team and label, and a label with
            // no matching rows yields NULL, not zero.
            var sql = $@"
SELECT TeamDescription AS [Team],
			[{string.Join("],[", dateColumns)}]
FROM (
	SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
		d.TeamDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {hospitalIdString} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{string.Join("],[", dateColumns)}]
			)) AS PivotTable
ORDER BY TeamDescription";

            using (var connection = new SqlConnection(ConnectionString))
            {
                // An empty hospitalId is bound as null so the IS NULL branch of the filter
                // applies. The 360 is the command timeout in seconds.
                using (var reader = connection.ExecuteReader(sql, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
                {
                    var data = new DataTable();

                    // Load consumes every row before the reader and connection are disposed, so
                    // the returned table stays usable after the using blocks end.
                    data.Load(reader);

                    return data;
                }
            }
        }

        /// <summary>
        ///     This creates the data table for reports grouped by day, and summed by pix cert page count with teams
        /// </summary>
        private DataTable GetTeamGaltaTecPageSumByDay(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            // One label per day, with both ends included, for example 3/5/2024, 3/6/2024, 3/7/2024
            // for the fifth to the seventh. M and d carry no leading zeros, matching the SQL CAST
            // of Month and Day.
            var dateColumns = new List<string>();

            // The loop keeps beginDate's time of day. With begin 3/5 10:00 and end 3/7 00:00, the
            // third step is 3/7 10:00, which exceeds endDate, so only 3/5 and 3/6 are produced.
            for (DateTime date = beginDate; date <= endDate; date = date.AddDays(1))
            {
                dateColumns.Add(date.ToString("M/d/yyyy"));
            }

            var hospitalIdString = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
            var sql = $@"
SELECT TeamDescription AS [Team],
			[{string.Join("],[", dateColumns)}]
FROM (
	SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
		d.TeamDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {hospitalIdString} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{string.Join("],[", dateColumns)}]
			)) AS PivotTable
ORDER BY TeamDescription";

            using (var connection = new SqlConnection(ConnectionString))
            {
                using (var reader = connection.ExecuteReader(sql, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
                {
                    var data = new DataTable();

                    data.Load(reader);

                    return data;
                }
            }
        }

        /// <summary>
        /// Matches the exact, case-sensitive names Days, Weeks, Months and Years to the user-level
        /// queries.
        /// </summary>
        public DataTable GetUserGaltaTecPageSumByTime(string timeSlice,
                                                     DateTime beginDate,
                                                     DateTime endDate,
                                                     string hospitalId)
        {
            switch (timeSlice)
            {
                case "Days":
                    return GetUserGaltaTecPageSumByDay(beginDate, endDate, hospitalId);
                case "Weeks":
                    return GetUserGaltaTecPageSumByWeeks(beginDate, endDate, hospitalId);
                case "Months":
                    return GetUserGaltaTecPageSumByMonths(beginDate, endDate, hospitalId);
                case "Years":
                    return GetUserGaltaTecPageSumByYears(beginDate, endDate, hospitalId);
            }

            // Any other slice, including null, returns a DataTable with no columns and no rows.
            return new DataTable();
        }

        private DataTable GetUserGaltaTecPageSumByYears(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            var dateColumns = new List<string>();

            // Both branches give the years from beginDate.Year to endDate.Year inclusive. For
            // 2023-06-01 to 2025-02-01 that is 2023, 2024 and 2025.
            if (beginDate.Year == endDate.Year)
            {
                dateColumns.Add(beginDate.Year.ToString());
            }
            else
            {
                for (int i = beginDate.Year; i <= endDate.Year; i++)
                {
                    dateColumns.Add(i.ToString());
                }
            }

            var hospitalIdString = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
            // Year is pivoted directly, so the bracketed year labels must equal the year values.
            // The SQL filters only a lower year bound. Later years still reach the pivot but drop
            // out because the IN list stops at endDate.Year. The whole begin year counts, not just
            // the part from beginDate's day.
            var sql = $@"
SELECT LastName, FirstName, TeamDescription AS [Team],
	[{string.Join("],[", dateColumns)}]
FROM (
	SELECT t.Year,
		tpc.PageCount AS NumPages,
		u.LastName,
		u.FirstName,
		d.TeamDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN UserDim u
		ON f.UserID = u.UserID
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {hospitalIdString} AND t.Year >= @BeginDate
	) AS SourceTable
pivot(sum(NumPages) FOR Year IN (
			[{string.Join("],[", dateColumns)}]
			)) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName";

            using (var connection = new SqlConnection(ConnectionString))
            {
                // BeginDate is bound as the year number to compare with t.Year, and endDate is not
                // sent to SQL. The year list built above is the only upper limit.
                using (var reader = connection.ExecuteReader(sql, new { BeginDate = beginDate.Year, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
                {
                    var data = new DataTable();

                    data.Load(reader);

                    return data;
                }
            }
        }

        private DataTable GetUserGaltaTecPageSumByMonths(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            var dateColumns = new List<string>();

            // Comparing month starts makes partial months count. For 1/15/2024 to 3/2/2024, the
            // steps 1/15, 2/15 and 3/15 fall in months that start on or before March 1, giving
            // three labels. Stepping from the 31st lands on a shorter month's last day, which
            // keeps the month sequence intact.
            for (DateTime date = beginDate; Utilities.DateUtilities.GetStartOfMonth(date.Month, date.Year) <= Utilities.DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year); date = date.AddMonths(1))
            {
                // Month-Year with no leading zero, such as "3-2024", to match CAST(t.Month) + '-'
                // + CAST(t.Year) in the query.
                dateColumns.Add($"{date.Month}-{date.Year}");
            }

            var hospitalIdString = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
            // The month labels cover whole months, but the date filter is exact. So the first and
            // last months sum only the days inside the range. UserDim is inner-joined, so
            // transactions without a user row are left out.
            var sql = $@"
SELECT LastName, FirstName, TeamDescription AS [Team],
			[{string.Join("],[", dateColumns)}]
FROM (
	SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
		u.LastName,
		u.FirstName,
		d.TeamDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN UserDim u
		ON f.UserID = u.UserID
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {hospitalIdString} and t.Date >= @BeginDate and t.Date <= @EndDate
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{string.Join("],[", dateColumns)}]
			)) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName";

            using (var connection = new SqlConnection(ConnectionString))
            {
                using (var reader = connection.ExecuteReader(sql, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
                {
                    var data = new DataTable();

                    data.Load(reader);

                    return data;
                }
            }
        }

        /// <summary>
        ///     This creates the data table for reports grouped by weeks, and summed by pix cert page count with users and teams
        /// </summary>
        private DataTable GetUserGaltaTecPageSumByWeeks(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            // Uses the same WeekOfYear-Year label rule as the team week query, now broken down per
            // user as well as per team.
            var dateColumns = GetWeekLabels(beginDate, endDate);

            var hospitalIdString = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
            // Each row is one combination of last name, first name and team, ordered by team and
            // then by name. Two users with identical names on one team share a single row.
            var sql = $@"
SELECT LastName, FirstName, TeamDescription AS [Team],
			[{string.Join("],[", dateColumns)}]
FROM (
	SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
		u.LastName,
		u.FirstName,
		d.TeamDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN UserDim u
		ON f.UserID = u.UserID
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
    INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {hospitalIdString} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{string.Join("],[", dateColumns)}]
			)) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName";

            using (var connection = new SqlConnection(ConnectionString))
            {
                using (var reader = connection.ExecuteReader(sql, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
                {
                    var data = new DataTable();

                    data.Load(reader);

                    return data;
                }
            }
        }

        /// <summary>
        ///     This creates the data table for reports grouped by day, and summed by pix cert page count with users and teams
        /// </summary>
        private DataTable GetUserGaltaTecPageSumByDay(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            // Builds the same inclusive M/d/yyyy day labels as the team day query, so both reports
            // use the same columns for a given range.
            var dateColumns = new List<string>();

            for (DateTime date = beginDate; date <= endDate; date = date.AddDays(1))
            {
                dateColumns.Add(date.ToString("M/d/yyyy"));
            }

            var hospitalIdString = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
            // The pivot groups by every non-pivoted column: LastName, FirstName and
            // TeamDescription. A user whose transactions span two teams appears once under each
            // team.
            var sql = $@"
SELECT LastName, FirstName, TeamDescription AS [Team],
			[{string.Join("],[", dateColumns)}]
FROM (
	SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
		u.LastName,
		u.FirstName,
		d.TeamDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN UserDim u
		ON f.UserID = u.UserID
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
    INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {hospitalIdString} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{string.Join("],[", dateColumns)}]
			)) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName";

            using (var connection = new SqlConnection(ConnectionString))
            {
                // Begin and end dates are passed through unchanged. Because t.Date is compared
                // with <= @EndDate, whether rows dated on the end day are included depends on
                // endDate's time part and on how t.Date is stored.
                using (var reader = connection.ExecuteReader(sql, new { BeginDate = beginDate, EndDate = endDate, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
                {
                    var data = new DataTable();

                    data.Load(reader);

                    return data;
                }
            }
        }
    }
}
