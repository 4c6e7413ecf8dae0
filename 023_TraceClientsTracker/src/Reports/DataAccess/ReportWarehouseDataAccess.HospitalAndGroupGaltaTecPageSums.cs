/*
 * Builds SQL Server report queries as text, runs them through Dapper and returns each result as a
 * DataTable. One query averages call duration per user over the last month, pivoted by transaction
 * type. The others sum page counts of 'SK' transactions per hospital, per department group or per
 * team, pivoted into one column per day, week, month or year. Each public ...ByTime method picks a
 * private builder from the time-slice name. That builder lists the period labels in C#, splices
 * them into the PIVOT IN list, and the SQL computes a matching label for each row so its value
 * lands in the right column.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
    internal partial class ReportWarehouseDataAccess
    {
        /// <summary>
        /// Returns one row per user and team with the average call duration for each listed
        /// transaction type over the month before the database server's current time, formatted as
        /// text. A null or empty hospitalId reports every hospital outside the excluded codes.
        /// </summary>
        public DataTable GetUserAverageCallTimeReport(string hospitalId)
        {
            // This clause is always part of the query. When @HospitalId is NULL the OR makes it
            // true for every row, so one SQL text serves both the filtered and the unfiltered
            // case.
            string hospitalParam = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
            // These are the pivot columns, the transaction type ids that become output columns.
            // They must name the same ids as formattedCols below, or a formatted column would
            // refer to a column the pivot does not produce.
            string referencedCols = "[2],\r\n    [3],\r\n    [4],\r\n    [5],\r\n    [11]";
            // Each average in seconds is added to time zero and converted with style 108, giving
            // hh:mi:ss; for example 125 seconds becomes 00:02:05. A user with no calls of a type
            // gets NULL from the pivot, and IsNull shows it as an empty string.
            string formattedCols = "IsNull(CONVERT(CHAR(8),DATEADD(second,[2],0),108), '') AS [Trace Voice On-Demand],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[3],0),108), '') AS [Trace Voice Face-to-Face],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[4],0),108), '') AS [Trace Voice Auto-Record],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[5],0),108), '') AS [Trace Voice Anywhere],\r\n    IsNull(CONVERT(CHAR(8),DATEADD(second,[11],0),108), '') AS [Audio Import]";
            // When the class flag IsZeroIndexedTranTypes is set, every id is shifted down by one
            // (2,3,4,5,11 become 1,2,3,4,10) while the column aliases stay the same, so callers
            // see identical headers either way.
            if (IsZeroIndexedTranTypes)
            {
                referencedCols = "[1],\r\n        [2],\r\n        [3],\r\n        [4],\r\n        [10]";
                formattedCols = "IsNull(CONVERT(CHAR(8),DATEADD(second,[1],0),108), '') AS [Trace Voice On-Demand],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[2],0),108), '') AS [Trace Voice Face-to-Face],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[3],0),108), '') AS [Trace Voice Auto-Record],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[4],0),108), '') AS [Trace Voice Anywhere],\r\n        IsNull(CONVERT(CHAR(8),DATEADD(second,[10],0),108), '') AS [Audio Import]";
            }

            // The inner query yields one row per recording with its type id and duration. PIVOT
            // averages CallDuration per type and groups by all remaining columns (first name, last
            // name, team description), so a user on two teams appears once per team.
            string cmd = "\r\nSELECT LastName + ', ' + FirstName as [User], TeamDescription AS [Team],\r\n    " + formattedCols + "\r\nFROM (\r\n    SELECT tt.transactiontypeid,\r\n        f.CallDuration,\r\n        u.FirstName,\r\n        u.LastName,\r\n        d.TeamDescription\r\n    FROM RecordingFact f\r\n    INNER JOIN TimeDim t\r\n        ON t.TimeID = f.TimeID\r\n    INNER JOIN UserDim u\r\n        ON f.UserID = u.UserID\r\n    INNER JOIN TeamDim d\r\n        ON f.teamid = d.teamid\r\n    INNER JOIN TransactionTypeDim tt\r\n        ON tt.transactiontypeid = f.transactiontypeid\r\n    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') \r\n        and t.[Date] > dateadd(month, -1, getdate())\r\n        " + hospitalParam + "\r\n    ) AS SourceTable\r\npivot(AVG(CallDuration) FOR transactiontypeid IN (\r\n        " + referencedCols + "\r\n        )) AS PivotTable\r\nORDER BY TeamDescription, LastName, FirstName";

            // Dapper runs the text command with a 360 second timeout. An empty hospitalId is sent
            // as NULL so the IS NULL branch of hospitalParam turns the filter off.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                // Load reads every row before the using blocks dispose the reader and connection,
                // so the returned table stays usable after the connection closes.
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Dispatches on the exact, case-sensitive time-slice name. Any other value, including
        /// null, gives an empty DataTable with no columns rather than an error.
        /// </summary>
        public DataTable GetHospitalGaltaTecPageSumByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalId)
        {
            switch (timeSlice)
            {
                case "Days":
                    return GetHospitalGaltaTecPageSumByDay(beginDate, endDate, hospitalId);
                case "Weeks":
                    return GetHospitalGaltaTecPageSumByWeeks(beginDate, endDate, hospitalId);
                case "Months":
                    return GetHospitalGaltaTecPageSumByMonths(beginDate, endDate, hospitalId);
                case "Years":
                    return GetHospitalGaltaTecPageSumByYears(beginDate, endDate, hospitalId);
                default:
                    return new DataTable();
            }
        }

        /// <summary>
        /// Makes one column per calendar year from beginDate.Year to endDate.Year. For 2015 to 2017
        /// the labels are 2015, 2016 and 2017, and the pivot list becomes [2015],[2016],[2017].
        /// </summary>
        private DataTable GetHospitalGaltaTecPageSumByYears(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = new List<string>();

            // Equal years give a single label, and the loop below would produce that same single
            // label.
            if (beginDate.Year == endDate.Year)
            {
                dateParam.Add(beginDate.Year.ToString());
            }
            else
            {
                for (int i = beginDate.Year; i <= endDate.Year; i++)
                {
                    dateParam.Add(i.ToString());
                }
            }

            // Unlike the user report, the hospital filter is appended only when an id is given. An
            // empty string adds nothing, and every hospital not in the excluded list is returned.
            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and h.HospitalCode=@HospitalId";

            // Rows are filtered only from @BeginDate upward. Rows from years after endDate are
            // dropped because PIVOT creates columns only for the listed years. Whole years are
            // summed, so months before beginDate in its own year still count. {0} receives the
            // joined labels as the bracketed IN list, and {1} is the optional hospital clause.
            string cmd = string.Format(@"
SELECT HospitalDescription AS [Hospital],
	[{0}]
FROM (
	SELECT t.Year,
		tpc.PageCount AS NumPages,
		h.HospitalDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN HospitalDim h
		ON f.HospitalID = h.HospitalID
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} AND t.Year >= @BeginDate
	) AS SourceTable
pivot(sum(NumPages) FOR Year IN (
			[{0}]
			)) AS PivotTable
ORDER BY HospitalDescription", string.Join("],[", dateParam.ToArray()), facility);

            // BeginDate is sent as the year number to match the integer comparison against t.Year.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate.Year, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Makes one column per month the range touches, labelled month-year with no leading zero;
        /// 2017-11-15 to 2018-02-03 gives 11-2017, 12-2017, 1-2018 and 2-2018. The SQL limits rows
        /// to the exact dates, so the first and last months hold only the days inside the range.
        /// </summary>
        private DataTable GetHospitalGaltaTecPageSumByMonths(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = new List<string>();
            var currentDate = beginDate;
            // The loop compares month starts rather than the dates themselves, so the last month
            // is kept even when the cursor's day is past endDate's day. For example, a cursor of
            // 15 Feb against an end of 3 Feb still adds 2-2018.
            while (DateUtilities.GetStartOfMonth(currentDate.Month, currentDate.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year))
            {
                dateParam.Add(currentDate.Month.ToString() + "-" + currentDate.Year.ToString());
                // AddMonths clamps to the month's last day, so 31 Jan becomes 28 or 29 Feb. This
                // moves the day but never skips or repeats a month.
                currentDate = currentDate.AddMonths(1);
            }

            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and h.HospitalCode=@HospitalId";

            // The SQL label CAST(t.Month)+'-'+CAST(t.Year) has the same shape as the C# labels,
            // e.g. 1-2018, and that match is what puts each sum in a pivot column. Changing either
            // format alone leaves the columns NULL.
            string cmd = string.Format(@"
SELECT HospitalDescription AS [Hospital],
			[{0}]
FROM (
	SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
		h.HospitalDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN HospitalDim h
		ON f.HospitalID = h.HospitalID
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {1} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{0}]
			)) AS PivotTable
ORDER BY HospitalDescription", string.Join("],[", dateParam.ToArray()), facility);

            // Both dates are passed as parameters and act as inclusive bounds on t.Date.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate, EndDate = endDate, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Week labels come from GetWeekLabels. They must be spelled exactly like the SQL's
        /// WeekOfYear-Year value, or the matching columns come back NULL.
        /// </summary>
        private DataTable GetHospitalGaltaTecPageSumByWeeks(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = GetWeekLabels(beginDate, endDate);

            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and h.HospitalCode=@HospitalId";

            // PIVOT groups by the only remaining column, HospitalDescription, so hospitals sharing
            // a description are summed into one row.
            string cmd = string.Format(@"
SELECT HospitalDescription AS [Hospital],
			[{0}]
FROM (
	SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
		h.HospitalDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN HospitalDim h
		ON f.HospitalID = h.HospitalID
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {1} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{0}]
			)) AS PivotTable
ORDER BY HospitalDescription", string.Join("],[", dateParam.ToArray()), facility);

            // The whole result is loaded into the table before the connection is disposed.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate, EndDate = endDate, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Makes one column per calendar day while the cursor is at or before endDate, so both ends
        /// are included; 1/30/2017 to 2/1/2017 gives three columns. If endDate has an earlier time
        /// of day than beginDate, its day is left out.
        /// </summary>
        private DataTable GetHospitalGaltaTecPageSumByDay(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = new List<string>();
            var currentDate = beginDate;
            while (currentDate <= endDate)
            {
                // The M/d/yyyy format drops leading zeros to match the SQL label built from Month,
                // Day and Year, e.g. 2/1/2017.
                dateParam.Add(currentDate.ToString("M/d/yyyy"));
                currentDate = currentDate.AddDays(1);
            }

            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and h.HospitalCode=@HospitalId";

            // The whole label list becomes the PIVOT column list, so a long range produces one
            // output column per day.
            string cmd = string.Format(@"
SELECT HospitalDescription AS [Hospital],
			[{0}]
FROM (
	SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
		h.HospitalDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN HospitalDim h
		ON f.HospitalID = h.HospitalID
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and h.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {1} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{0}]
			)) AS PivotTable
ORDER BY HospitalDescription", string.Join("],[", dateParam.ToArray()), facility);

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate, EndDate = endDate, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// This is the same dispatch as the hospital report, but its builders group rows by
        /// department group instead of hospital. Unknown slices give an empty table.
        /// </summary>
        public DataTable GetGroupGaltaTecPageSumByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalId)
        {
            switch (timeSlice)
            {
                case "Days":
                    return GetGroupGaltaTecPageSumByDay(beginDate, endDate, hospitalId);
                case "Weeks":
                    return GetGroupGaltaTecPageSumByWeeks(beginDate, endDate, hospitalId);
                case "Months":
                    return GetGroupGaltaTecPageSumByMonths(beginDate, endDate, hospitalId);
                case "Years":
                    return GetGroupGaltaTecPageSumByYears(beginDate, endDate, hospitalId);
                default:
                    return new DataTable();
            }
        }

        private DataTable GetGroupGaltaTecPageSumByYears(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = new List<string>();

            if (beginDate.Year == endDate.Year)
            {
                dateParam.Add(beginDate.Year.ToString());
            }
            else
            {
                for (int i = beginDate.Year; i <= endDate.Year; i++)
                {
                    dateParam.Add(i.ToString());
                }
            }

            // Team rows carry their own HospitalCode, so both the filter and the excluded-code
            // list apply through TeamDim rather than HospitalDim.
            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and d.HospitalCode=@HospitalId";

            // GroupDescription is the department name found through TeamMaster for the team's
            // code, or the team description when no department matches. PIVOT groups only by that
            // column, so all teams of one department merge into one summed row. The scalar
            // subquery must find at most one department per team code, or SQL Server raises an
            // error.
            string cmd = string.Format(@"
SELECT GroupDescription AS [Department Group],
	[{0}]
FROM (
	SELECT t.Year,
		tpc.PageCount AS NumPages,
		ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription
	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} AND t.Year >= @BeginDate
	) AS SourceTable
pivot(sum(NumPages) FOR Year IN (
			[{0}]
			)) AS PivotTable
ORDER BY GroupDescription", string.Join("],[", dateParam.ToArray()), facility);

            // BeginDate again goes in as the year number for the t.Year comparison.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate.Year, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Uses the same month labelling as the hospital monthly report, e.g. 11-2017 through
        /// 2-2018, with rows limited to the exact date range.
        /// </summary>
        private DataTable GetGroupGaltaTecPageSumByMonths(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = new List<string>();
            var currentDate = beginDate;
            while (DateUtilities.GetStartOfMonth(currentDate.Month, currentDate.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year))
            {
                dateParam.Add(currentDate.Month.ToString() + "-" + currentDate.Year.ToString());
                currentDate = currentDate.AddMonths(1);
            }

            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and d.HospitalCode=@HospitalId";

            // The department lookup and grouping match the yearly group query; only the pivot key
            // and the exact date filter differ.
            string cmd = string.Format(@"
SELECT GroupDescription AS [Department Group],
			[{0}]
FROM (
	SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
        ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} and t.Date >= @BeginDate and t.Date <= @EndDate
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{0}]
			)) AS PivotTable
ORDER BY GroupDescription", string.Join("],[", dateParam.ToArray()), facility);

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate, EndDate = endDate, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Week columns come from GetWeekLabels and must match the SQL's WeekOfYear-Year labels for
        /// sums to appear.
        /// </summary>
        private DataTable GetGroupGaltaTecPageSumByWeeks(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = GetWeekLabels(beginDate, endDate);

            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and d.HospitalCode=@HospitalId";

            // Rows are grouped by department group as in the other group builders, with
            // WeekOfYear-Year as the pivot key.
            string cmd = string.Format(@"
SELECT GroupDescription AS [Department Group],
			[{0}]
FROM (
	SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
    ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {1} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{0}]
			)) AS PivotTable
ORDER BY GroupDescription", string.Join("],[", dateParam.ToArray()), facility);

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate, EndDate = endDate, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Makes day columns in M/d/yyyy form, one per day with both ends included, as in the
        /// hospital daily report.
        /// </summary>
        private DataTable GetGroupGaltaTecPageSumByDay(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            // Get a List of strings of date ranges in format ['1/20/2017',...]
            List<string> dateParam = new List<string>();
            var currentDate = beginDate;
            while (currentDate <= endDate)
            {
                dateParam.Add(currentDate.ToString("M/d/yyyy"));
                currentDate = currentDate.AddDays(1);
            }

            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and d.HospitalCode=@HospitalId";

            // The SQL builds Month/Day/Year without padding, e.g. 1/5/2017, which matches the C#
            // labels.
            string cmd = string.Format(@"
SELECT GroupDescription AS [Department Group],
			[{0}]
FROM (
	SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
		tpc.PageCount AS NumPages,
    ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription	FROM TransactionFact f
	INNER JOIN timedim t
		ON f.timeid = t.timeid
	INNER JOIN TeamDim d
		ON f.teamid = d.teamid
	INNER JOIN Aldavo.dbo.TransactionPageCount tpc
        ON f.TrackingNumber = tpc.TrackingNumber
    INNER JOIN TransactionTypeDim ttd
        ON f.TransactionTypeID = ttd.TransactionTypeID
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate {1} 
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{0}]
			)) AS PivotTable
ORDER BY GroupDescription", string.Join("],[", dateParam.ToArray()), facility);

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate, EndDate = endDate, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// This is the team-level version of the same dispatch; unknown slices give an empty table.
        /// </summary>
        public DataTable GetTeamGaltaTecPageSumByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalId)
        {
            switch (timeSlice)
            {
                case "Days":
                    return GetTeamGaltaTecPageSumByDay(beginDate, endDate, hospitalId);
                case "Weeks":
                    return GetTeamGaltaTecPageSumByWeeks(beginDate, endDate, hospitalId);
                case "Months":
                    return GetTeamGaltaTecPageSumByMonths(beginDate, endDate, hospitalId);
                case "Years":
                    return GetTeamGaltaTecPageSumByYears(beginDate, endDate, hospitalId);
                default:
                    return new DataTable();
            }
        }

        /// <summary>
        /// Rows are grouped by TeamDescription alone, so teams with the same description in
        /// different hospitals are added into one row unless a hospitalId narrows the query.
        /// </summary>
        private DataTable GetTeamGaltaTecPageSumByYears(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = new List<string>();

            if (beginDate.Year == endDate.Year)
            {
                dateParam.Add(beginDate.Year.ToString());
            }
            else
            {
                for (int i = beginDate.Year; i <= endDate.Year; i++)
                {
                    dateParam.Add(i.ToString());
                }
            }

            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and d.HospitalCode=@HospitalId";

            // The same open-ended year filter applies: only the listed years survive as columns,
            // and whole years are summed.
            string cmd = string.Format(@"
SELECT TeamDescription AS [Team],
	[{0}]
FROM (
	SELECT t.Year,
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
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} AND t.Year >= @BeginDate
	) AS SourceTable
pivot(sum(NumPages) FOR Year IN (
			[{0}]
			)) AS PivotTable
ORDER BY TeamDescription", string.Join("],[", dateParam.ToArray()), facility);

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate.Year, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Labels run from beginDate's month to endDate's month inclusive; 20 March to 5 April 2018
        /// gives 3-2018 and 4-2018. Each month holds only the days inside the range.
        /// </summary>
        private DataTable GetTeamGaltaTecPageSumByMonths(DateTime beginDate, DateTime endDate, string hospitalId)
        {
            List<string> dateParam = new List<string>();
            var currentDate = beginDate;
            while (DateUtilities.GetStartOfMonth(currentDate.Month, currentDate.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year))
            {
                dateParam.Add(currentDate.Month.ToString() + "-" + currentDate.Year.ToString());
                currentDate = currentDate.AddMonths(1);
            }

            var facility = string.IsNullOrEmpty(hospitalId) ? string.Empty : " and d.HospitalCode=@HospitalId";

            // As in the other monthly queries, the SQL month-year label must match the C# label
            // for a sum to land in its column.
            string cmd = string.Format(@"
SELECT TeamDescription AS [Team],
			[{0}]
FROM (
	SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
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
	where ttd.TransactionType = 'SK' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} and t.Date >= @BeginDate and t.Date <= @EndDate
	) AS SourceTable
pivot(sum(NumPages) FOR [CombinedDate] IN (
			[{0}]
			)) AS PivotTable
ORDER BY TeamDescription", string.Join("],[", dateParam.ToArray()), facility);

            // A team with no pages in a period gets NULL in that pivot column.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (IDataReader reader = conn.ExecuteReader(cmd, param: new { BeginDate = beginDate, EndDate = endDate, HospitalId = hospitalId }, commandTimeout: 360, commandType: CommandType.Text))
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }
    }
}
