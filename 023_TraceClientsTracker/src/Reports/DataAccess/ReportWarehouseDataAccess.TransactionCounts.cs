using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
	internal partial class ReportWarehouseDataAccess
	{
		#region Data Methods

		#region Submit Groups

		/// <summary>
		/// Gets the count of transactions by department group by day, for the specified date range
		/// Pivot query was chosen over dynamic columns because there are only a handfull of department groups
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetGroupTransactionCountsByDay(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			List<string> allDates = new List<string>();

			// One label per calendar day, with no leading zeros: 3/1/2024 to 3/3/2024 gives
			// 3/1/2024, 3/2/2024 and 3/3/2024. Each label must match, character for character, the
			// CombinedDate the SQL builds from t.Month, t.Day and t.Year. The "/" in a .NET custom
			// format is the current culture's date separator, so matching relies on that separator
			// being "/". The dates are expected at midnight: a begin of 3/1 10:00 with an end of
			// 3/3 00:00 stops after 3/2.
			for (DateTime begin = beginDate; begin <= endDate; begin = begin.AddDays(1))
				allDates.Add(begin.ToString("M/d/yyyy"));

			// Always appended. An empty or null hospitalId is sent as NULL, which makes the IS
			// NULL branch true and turns the filter off.
			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			// Added only when a type is given, so @TransactionTypeId is referenced only when it
			// has a value.
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			// The same bracketed label list fills both the SELECT columns and the PIVOT IN list.
			// Two days become [3/1/2024],[3/2/2024]. With beginDate after endDate the list is
			// empty and the SQL gets an empty bracketed name, so callers must pass beginDate no
			// later than endDate. A group is the department found through TeamMaster for the team
			// code, falling back to the team description when none is found. The subquery must
			// return at most one department per team code. The same three excluded hospital codes
			// appear in every query here and should be kept in step.
			var sql = String.Format(
@"
SELECT GroupDescription AS [Department Group],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
        1 AS TranCount,
        ISNULL((SELECT DepartmentName FROM Aldavo.dbo.DepartmentMaster dm
                INNER JOIN Aldavo.dbo.TeamMaster tm ON dm.DepartmentID = tm.DepartmentID
                WHERE tm.Team = d.TeamCode), d.TeamDescription) AS GroupDescription
    FROM transactionfact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate
        AND t.Date <= @EndDate
    ) AS SourceTable
pivot(COUNT(TranCount) FOR CombinedDate IN (
            [{0}]
            )) AS PivotTable
ORDER BY GroupDescription", String.Join("],[", allDates.ToArray()), hospitalFilter, transactionTypeFilter);

			// The @ on these anonymous-type members is C# verbatim identifier syntax, so the
			// properties, and Dapper's parameter names, are BeginDate, EndDate, HospitalId and
			// TransactionTypeId. The command timeout is 360 seconds.
			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate, @EndDate = endDate, @HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				// Load reads every row before the reader and connection are disposed, so the
				// returned table does not depend on the connection.
				allTransactions.Load(reader);

				return allTransactions;
			}
		}

		#endregion Submit Groups

		#region Teams

		/// <summary>
		/// Gets the count of transactions by team by the day, week, month or year specified
		/// Pivot query was chosen over dynamic columns because there should never be more than a few teams.
		/// </summary>
		/// <param name="timeSlice">The time slice for separation of transaction counts (Days, Weeks, Months, Years)</param>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		public DataTable GetTeamTransactionCountsByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			// The match is exact and case-sensitive. Any other value returns an empty table with
			// no columns, not null.
			switch (timeSlice)
			{
				case "Days":
					return this.GetTeamTransactionCountsByDay(beginDate, endDate, hospitalId, transactionTypeId);
				case "Weeks":
					return this.GetTeamTransactionCountsByWeeks(beginDate, endDate, hospitalId, transactionTypeId);
				case "Months":
					return this.GetTeamTransactionCountsByMonths(beginDate, endDate, hospitalId, transactionTypeId);
				case "Years":
					return this.GetTeamTransactionCountsByYears(beginDate, endDate, hospitalId, transactionTypeId);
				default:
					return new DataTable();
			}
		}

		/// <summary>
		/// Gets the count of transactions by team by the year for the time period specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetTeamTransactionCountsByYears(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			List<string> allDates = new List<string>();

			// One label per calendar year: 2022 to 2024 gives 2022, 2023 and 2024. A single year
			// gives just that year.
			if (beginDate.Year == endDate.Year)
				allDates.Add(beginDate.Year.ToString());
			else
			{
				for (var year = beginDate.Year; year <= endDate.Year; year++)
					allDates.Add(year.ToString());
			}

			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			// Here @BeginDate is the year number, compared with the integer t.Year. Only years in
			// the label list become columns.
			var sql = String.Format(
@"
SELECT TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT t.Year,
        1 AS TranCount,
        d.TeamDescription
    FROM transactionfact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Year >= @BeginDate
    ) AS SourceTable
pivot(COUNT(TranCount) FOR Year IN (
            [{0}]
            )) AS PivotTable
ORDER BY TeamDescription", String.Join("],[", allDates), hospitalFilter, transactionTypeFilter);

			// Only the year of beginDate is sent, and no EndDate parameter is passed.
			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate.Year, @HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				allTransactions.Load(reader);

				return allTransactions;
			}
		}

		/// <summary>
		/// Gets the count of transactions by team by the month for the time period specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetTeamTransactionCountsByMonths(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			List<string> allDates = new List<string>();

			// The test passes only month and year to GetStartOfMonth, so the day of beginDate does
			// not decide whether the last month is included. A begin of 1/31/2024 and an end of
			// 3/15/2024 step through 1/31, 2/29 and 3/29 (AddMonths clamps the day) and give
			// 1-2024, 2-2024 and 3-2024.
			for (DateTime begin = beginDate; DateUtilities.GetStartOfMonth(begin.Month, begin.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year); begin = begin.AddMonths(1))
				allDates.Add(begin.Month.ToString() + "-" + begin.Year.ToString());

			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			// The label "3-2024" must match CAST(t.Month) + '-' + CAST(t.Year). Neither side pads
			// the month.
			var sql = String.Format(
@"
SELECT TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        1 AS TranCount,
        d.TeamDescription
    FROM transactionfact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate
        AND t.Date <= @EndDate
    ) AS SourceTable
pivot(COUNT(TranCount) FOR [CombinedDate] IN (
            [{0}]
            )) AS PivotTable
ORDER BY TeamDescription", String.Join("],[", allDates.ToArray()), hospitalFilter, transactionTypeFilter);

			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate, @EndDate = endDate, @HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				allTransactions.Load(reader);

				return allTransactions;
			}
		}

		/// <summary>
		/// Gets the count of transactions by team by the week for the time period specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetTeamTransactionCountsByWeeks(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			// Each label must equal the "WeekOfYear-Year" text built from timedim, or that column
			// counts nothing.
			List<string> allDates = GetWeekLabels(beginDate, endDate);

			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			var sql = String.Format(
@"
SELECT TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        1 AS TranCount,
        d.TeamDescription
    FROM transactionfact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Date >= @BeginDate
        AND t.Date <= @EndDate
    ) AS SourceTable
pivot(COUNT(TranCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY TeamDescription", String.Join("],[", allDates.ToArray()), hospitalFilter, transactionTypeFilter);

			// HospitalId without the @ is the same property name as @HospitalId elsewhere, so it
			// binds to the same SQL parameter.
			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate, @EndDate = endDate, HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				allTransactions.Load(reader);

				return allTransactions;
			}
		}

		/// <summary>
		/// Gets the count of transactions by team by the day for the time period specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetTeamTransactionCountsByDay(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			List<string> allDates = new List<string>();

			for (DateTime begin = beginDate; begin <= endDate; begin = begin.AddDays(1))
				allDates.Add(begin.ToString("M/d/yyyy"));

			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			// Here the filters follow the date conditions directly with no space between them.
			// Both filter strings begin with a space, so the SQL still parses.
			var sql = String.Format(
@"
SELECT TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
        1 AS TranCount,
        d.TeamDescription
    FROM transactionfact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') and t.Date >= @BeginDate and t.Date <= @EndDate{1}{2}
    ) AS SourceTable
pivot(COUNT(TranCount) FOR [CombinedDate] IN (
        [{0}]
        )) AS PivotTable
ORDER BY TeamDescription", String.Join("],[", allDates), hospitalFilter, transactionTypeFilter);

			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate, @EndDate = endDate, @HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				allTransactions.Load(reader);

				return allTransactions;
			}
		}

		#endregion Teams

		#region Users

		/// <summary>
		/// Gets the count of transactions by user by the day, week, month or year specified
		/// Pivot query was chosen over dynamic columns because there should never be more than a few teams.
		/// </summary>
		/// <param name="timeSlice">The time slice for separation of transaction counts (Days, Weeks, Months, Years)</param>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		public DataTable GetUserTransactionCountsByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			// The match is exact and case-sensitive. Any other value returns an empty table with
			// no columns.
			switch (timeSlice)
			{
				case "Days":
					return this.GetUserTransactionCountsByDay(beginDate, endDate, hospitalId, transactionTypeId);
				case "Weeks":
					return this.GetUserTransactionCountsByWeeks(beginDate, endDate, hospitalId, transactionTypeId);
				case "Months":
					return this.GetUserTransactionCountsByMonths(beginDate, endDate, hospitalId, transactionTypeId);
				case "Years":
					return this.GetUserTransactionCountsByYears(beginDate, endDate, hospitalId, transactionTypeId);
				default:
					return new DataTable();
			}
		}

		/// <summary>
		/// Gets the count of transactions by user by the year for the time period specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetUserTransactionCountsByYears(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			List<string> allDates = new List<string>();

			if (beginDate.Year == endDate.Year)
				allDates.Add(beginDate.Year.ToString());
			else
			{
				for (var year = beginDate.Year; year <= endDate.Year; year++)
					allDates.Add(year.ToString());
			}

			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			// PIVOT groups on every non-pivoted column. Users with the same last name, first name
			// and team therefore share one row.
			var sql = String.Format(
@"
SELECT LastName, FirstName, TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT t.Year,
        1 AS TranCount,
        u.LastName,
        u.FirstName,
        d.TeamDescription
    FROM transactionfact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN UserDim u
        ON f.UserID = u.UserID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') {1} {2}
        AND t.Year >= @BeginDate
    ) AS SourceTable
pivot(COUNT(TranCount) FOR Year IN (
            [{0}]
            )) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName", String.Join("],[", allDates), hospitalFilter, transactionTypeFilter);

			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate.Year, @HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				allTransactions.Load(reader);

				return allTransactions;
			}
		}

		/// <summary>
		/// Gets the count of transactions by user by the month for the time period specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetUserTransactionCountsByMonths(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			List<string> allDates = new List<string>();

			for (DateTime begin = beginDate; DateUtilities.GetStartOfMonth(begin.Month, begin.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year); begin = begin.AddMonths(1))
				allDates.Add(begin.Month.ToString() + "-" + begin.Year.ToString());

			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			var sql = String.Format(
@"
SELECT LastName, FirstName, TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        1 AS TranCount,
        u.LastName,
        u.FirstName,
        d.TeamDescription
    FROM transactionfact f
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
pivot(COUNT(TranCount) FOR [CombinedDate] IN (
            [{0}]
            )) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName", String.Join("],[", allDates.ToArray()), hospitalFilter, transactionTypeFilter);

			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate, @EndDate = endDate, @HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				allTransactions.Load(reader);

				return allTransactions;
			}
		}

		/// <summary>
		/// Gets the count of transactions by user by the week for the time period specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>		/// <returns>The transaction counts</returns>
		private DataTable GetUserTransactionCountsByWeeks(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			List<string> allDates = GetWeekLabels(beginDate, endDate);

			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			var sql = String.Format(
@"
SELECT LastName, FirstName, TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4)) as [CombinedDate],
        1 AS TranCount,
        u.LastName,
        u.FirstName,
        d.TeamDescription
    FROM transactionfact f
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
pivot(COUNT(TranCount) FOR [CombinedDate] IN (
            [{0}]
            )) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName", String.Join("],[", allDates.ToArray()), hospitalFilter, transactionTypeFilter);

			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate, @EndDate = endDate, @HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				allTransactions.Load(reader);

				return allTransactions;
			}
		}

		/// <summary>
		/// Gets the count of transactions by user by the day for the time period specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalId">Optional hospital identifier</param>
		/// <param name="transactionTypeId">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetUserTransactionCountsByDay(DateTime beginDate, DateTime endDate, string hospitalId, int? transactionTypeId = null)
		{
			List<string> allDates = new List<string>();

			for (DateTime begin = beginDate; begin <= endDate; begin = begin.AddDays(1))
				allDates.Add(begin.ToString("M/d/yyyy"));

			var hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			var transactionTypeFilter = transactionTypeId.HasValue ? " and f.TransactionTypeID = @TransactionTypeId" : String.Empty;

			var sql = String.Format(
@"
SELECT LastName, FirstName, TeamDescription AS [Team],
    [{0}]
FROM (
    SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
        1 AS TranCount,
        u.LastName,
        u.FirstName,
        d.TeamDescription
    FROM transactionfact f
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
pivot(COUNT(TranCount) FOR [CombinedDate] IN (
            [{0}]
            )) AS PivotTable
ORDER BY TeamDescription, LastName, FirstName", String.Join("],[", allDates.ToArray()), hospitalFilter, transactionTypeFilter);

			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(sql, new { @BeginDate = beginDate, @EndDate = endDate, @HospitalId = (String.IsNullOrEmpty(hospitalId) ? null : hospitalId), @TransactionTypeId = transactionTypeId }, commandTimeout: 360, commandType: CommandType.Text))
			{
				DataTable allTransactions = new DataTable();
				allTransactions.Load(reader);

				return allTransactions;
			}
		}
		#endregion Users

		#region User Fax Indexing

		/// <summary>
		/// Gets the count of transactions by user by the day, week, month or year specified
		/// Pivot query was chosen over dynamic columns because there should never be more than a few teams.
		/// </summary>
		/// <param name="timeSlice">The time slice for separation of transaction counts (Days, Weeks, Months, Years)</param>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalID">Optional hospital identifier</param>
		/// <param name="transactionTypeID">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		public DataTable GetUserFaxIndexingCountsByTime(string timeSlice, DateTime beginDate, DateTime endDate, string hospitalID, int? transactionTypeID = null)
		{
			// The type id is passed on, but the fax queries use only whether it has a value.
			switch (timeSlice)
			{
				case "Days":
					return this.GetUserFaxIndexingCountsByDay(beginDate, endDate, hospitalID, transactionTypeID);

				case "Weeks":
					return this.GetUserFaxIndexingCountsByWeeks(beginDate, endDate, hospitalID, transactionTypeID);

				case "Months":
					return this.GetUserFaxIndexingCountsByMonths(beginDate, endDate, hospitalID, transactionTypeID);

				case "Years":
					return this.GetUserFaxIndexingCountsByYears(beginDate, endDate, hospitalID, transactionTypeID);

				default:
					return new DataTable();
			}
		}

		/// <summary>
		/// Gets the count of indexed transactions by user by the year and transaction type specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalID">Optional hospital identifier</param>
		/// <param name="transactionTypeID">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetUserFaxIndexingCountsByYears(DateTime beginDate, DateTime endDate, string hospitalID, int? transactionTypeID = null)
		{
			List<string> allDates = new List<string>();

			// One label per calendar year, both ends included.
			if (beginDate.Year == endDate.Year)
			{
				allDates.Add(beginDate.Year.ToString());
			}
			else
			{
				for (var year = beginDate.Year; year <= endDate.Year; year++)
				{
					allDates.Add(year.ToString());
				}
			}

			// The hospital here is TeamMaster.HospitalID, not the warehouse TeamDim.HospitalCode.
			var hospitalFilter = " and (@HospitalId IS NULL OR tm.HospitalID = @HospitalId)";
			// Only the presence of a type id matters. Its value is never sent, and when present
			// the query is limited to the fixed 'FCI' type.
			var transactionTypeFilter = transactionTypeID.HasValue ? " and v.TranType = 'FCI'" : string.Empty;

			// The inner query counts audit rows per tracking number, user, team and transaction
			// date, and PIVOT sums those counts into the year of v.TranDate. The date range is
			// applied to a.DateChanged, so the audit date selects the rows while the transaction
			// date picks the column. SUM leaves NULL where a user has nothing for a year, unlike
			// COUNT in the transaction queries, which yields 0.
			var sql = String.Format(
@"SELECT IndexTeamName [Indexed For Team]
    ,CalcFullName2 AS [User]
    ,[{0}]
FROM (
    SELECT YEAR(v.TranDate) AS Year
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
pivot(SUM(IndexCount) FOR Year IN ([{0}])) AS PivotTable
ORDER BY IndexTeamName
    ,CalcFullName2
", string.Join("],[", allDates.ToArray()), hospitalFilter, transactionTypeFilter);

			// No TransactionTypeId parameter is sent, because the type filter is a literal.
			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(
						sql,
						new
						{
							@BeginDate = beginDate,
							@EndDate = endDate,
							@HospitalId = (string.IsNullOrEmpty(hospitalID) ? null : hospitalID)
						},
						commandTimeout: 360,
						commandType: CommandType.Text))
			{
				DataTable results = new DataTable();
				results.Load(reader);

				// Set all columns readonly to false and allow null
				// This is extremely important as without it, the reports page can't
				// even created an empty array for the grid.
				foreach (DataColumn dc in results.Columns)
				{
					results.Columns[dc.ColumnName].ReadOnly = false;
					results.Columns[dc.ColumnName].AllowDBNull = true;
				}

				return results;
			}
		}

		/// <summary>
		/// Gets the count of indexed transactions by user by the month and transaction type specified
		/// </summary>
		/// <param name="beginDate">Report begin date</param>
		/// <param name="endDate">Report end date</param>
		/// <param name="hospitalID">Optional hospital identifier</param>
		/// <param name="transactionTypeID">Optional transaction type identifier.</param>
		/// <returns>The transaction counts</returns>
		private DataTable GetUserFaxIndexingCountsByMonths(DateTime beginDate, DateTime endDate, string hospitalID, int? transactionTypeID = null)
		{
			List<string> allDates = new List<string>();

			// Month labels are built the same way as in the team and user month queries, for
			// example 1-2024, 2-2024 and 3-2024 for 1/31/2024 to 3/15/2024.
			for (var begin = beginDate;
					DateUtilities.GetStartOfMonth(begin.Month, begin.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year);
					begin = begin.AddMonths(1))
				allDates.Add(begin.Month.ToString() + "-" + begin.Year.ToString());

			var hospitalFilter = " and (@HospitalId IS NULL OR tm.HospitalID = @HospitalId)";
			var transactionTypeFilter = transactionTypeID.HasValue ? " and v.TranType = 'FCI'" : string.Empty;

			// The column key is the month and year of v.TranDate, while rows are limited by
			// a.DateChanged between @BeginDate and @EndDate. An empty cell comes back as NULL from
			// SUM.
			var sql = String.Format(
@"SELECT IndexTeamName [Indexed For Team]
    ,CalcFullName2 AS [User]
    ,[{0}]
FROM (
    SELECT CAST(MONTH(v.TranDate) as varchar(4)) + '-' + CAST(YEAR(v.TranDate) as varchar(4)) AS CombinedDate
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
    ,CalcFullName2",
				string.Join("],[", allDates.ToArray()),
				hospitalFilter,
				transactionTypeFilter);

			using (var connection = new SqlConnection(ConnectionString))
			using (var reader = connection.ExecuteReader(
						sql,
						new
						{
							@BeginDate = beginDate,
							@EndDate = endDate,
							@HospitalId = (string.IsNullOrEmpty(hospitalID) ? null : hospitalID)
						},
						commandTimeout: 360,
						commandType: CommandType.Text))
			{
				DataTable results = new DataTable();
				results.Load(reader);

				// Set all columns readonly to false and allow null
				// This is extremely important as without it, the reports page can't
				// even created an empty array for the grid.
				foreach (DataColumn dc in results.Columns)
				{
					results.Columns[dc.ColumnName].ReadOnly = false;
					results.Columns[dc.ColumnName].AllowDBNull = true;
				}

				return results;
			}
		}

		#endregion User Fax Indexing
		#endregion Data Methods
	}
}
