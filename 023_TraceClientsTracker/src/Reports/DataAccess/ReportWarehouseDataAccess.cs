using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Web;
using Dapper;
using Trace.Clients.Tracker.Reports.Models;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
	/// <summary>
	/// Data Access Class for using the Data Warehouse to run Tracker reports
	/// </summary>
	internal partial class ReportWarehouseDataAccess
	{
		#region Props

		public bool IsZeroIndexedTranTypes { get; set; }
		public string ConnectionString { get; set; }
		#endregion

		#region Constructor
		public ReportWarehouseDataAccess(string connection)
		{
			// Every method opens its own connection with this sanitized string.
			ConnectionString = connection.SanitizeConnectionString();
			var sql = @"IF EXISTS (SELECT 1 FROM [Reporting].[dbo].[TransactionTypeDim] WHERE TransactionTypeID = 0)
	SELECT 1
ELSE
	SELECT 0";
			using (SqlConnection cn = new SqlConnection(ConnectionString))
			{
				// IF EXISTS always yields exactly one row, so Single cannot fail on row count. The
				// flag is read once per instance and decides the pivot columns in
				// GetFaxCompletedCountByTime.
				this.IsZeroIndexedTranTypes = cn.Query<bool>(sql, null, null, true, null, CommandType.Text).Single();
			}
		}
		#endregion


		/// <summary>
		/// Gets the transaction type dim for tran type.
		/// </summary>
		/// <param name="tranType">Type of the tran.</param>
		/// <param name="subTranType">Type of the sub tran.</param>
		/// <returns></returns>
		public int GetTransactionTypeDimForTranType(string tranType, string subTranType)
		{
			using (var cn = new SqlConnection(ConnectionString))
			{
				// A null @SubTranType matches every sub type of the transaction type.
				var sql = @"select TransactionTypeId from TransactionTypeDim where TransactionType = @TranType and (SubTranType = @SubTranType or @SubTranType IS NULL)";
				var parameters = new {TranType = tranType, SubTranType = subTranType};
				// Single throws when no row matches, or when more than one matches, as can happen
				// with a null subTranType.
				return cn.Query<int>(sql, parameters, commandType: CommandType.Text).Single();
			}
		}

		public List<InboundFaxSevenDayTrendItem> GetInboundFaxTrendByHospital(string hospitalId)
		{
			var result = new List<InboundFaxSevenDayTrendItem>();
			using (var cn = new SqlConnection(ConnectionString))
			{
				string sql = "Reports_FaxInSevenDayTrend";
				var parameters = new { HospitalId = hospitalId };
				result = cn.Query<InboundFaxSevenDayTrendItem>(sql, parameters, commandType: CommandType.StoredProcedure).ToList();
			}
			return result;
		}

		/// <summary>
		/// Gets the fax counts by hour from the Fax database.
		/// </summary>
		/// <param name="faxSelection">The type of fax transactions to include in the results. Can be Inbound, Outbound, or Combined.</param>
		/// <param name="start">The start.</param>
		/// <param name="end">The end.</param>
		/// <param name="hospitalId">Optional param to restrict to counts by hospital, pass in null to pull counts across all hospitals</param>
		/// <param name="teamId">Optional param to restrict to counts by team, pass in null to pull counts across all teams</param>
		/// <returns></returns>
		public DataRow GetFaxCountsByHour(string faxSelection, DateTime start, DateTime end, string hospitalId, string teamId)
		{
			// Validate the faxSelection parameter
			if (faxSelection != "Inbound" && faxSelection != "Outbound" && faxSelection != "Combined")
			{
				// Validation happens before any SQL is built. The match is exact and
				// case-sensitive.
				throw new ArgumentException("Invalid faxSelection value. Allowed values are 'Inbound', 'Outbound', or 'Combined'.", nameof(faxSelection));
			}

			// Create the parameter object for the query
			var parameters = new DynamicParameters();
			parameters.Add("@BeginDate", start);
			parameters.Add("@EndDate", end);
			// An empty string becomes null so the "@HospitalId IS NULL" branch turns the filter
			// off.
			parameters.Add("@HospitalId", string.IsNullOrEmpty(hospitalId) ? null : hospitalId);
			parameters.Add("@TeamId", string.IsNullOrEmpty(teamId) ? null : teamId);

			// The filters are always appended. A null parameter makes them match every row, so the
			// SQL text does not vary with the arguments.
			string hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			string teamFilter = " and (@TeamId IS NULL OR d.TeamCode = @TeamId)";
			// Build the fax type condition string
			string isReceivedCondition = string.Empty;
			// "Combined" adds no condition, so both received and sent faxes are counted.
			if (faxSelection == "Inbound")
			{
				isReceivedCondition = " and f.IsReceived = 1";
			}
			else if (faxSelection == "Outbound")
			{
				isReceivedCondition = " and f.IsReceived = 0";
			}
			// Hours are pivoted into columns named "00" to "23". An hour with no faxes comes back
			// as NULL, not 0, because SUM has nothing to add. Both date bounds are inclusive.
			string sql = $@"
SELECT [0] AS [00],
    [1] AS [01],
    [2] AS [02],
    [3] AS [03],
    [4] AS [04],
    [5] AS [05],
    [6] AS [06],
    [7] AS [07],
    [8] AS [08],
    [9] AS [09],
    [10] AS [10],
    [11] AS [11],
    [12] AS [12],
    [13] AS [13],
    [14] AS [14],
    [15] AS [15],
    [16] AS [16],
    [17] AS [17],
    [18] AS [18],
    [19] AS [19],
    [20] AS [20],
    [21] AS [21],
    [22] AS [22],
    [23] AS [23]
FROM (
    SELECT t.Hour,
           1 as TranCount
    FROM FaxFact f
    INNER JOIN TimeDim t
        ON f.TimeID = t.TimeID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC')
      AND t.Date >= @BeginDate
      AND t.Date <= @EndDate{hospitalFilter}{teamFilter}{isReceivedCondition}
) AS SourceTable
PIVOT(SUM(TranCount) FOR HOUR IN (
    [0],
    [1],
    [2],
    [3],
    [4],
    [5],
    [6],
    [7],
    [8],
    [9],
    [10],
    [11],
    [12],
    [13],
    [14],
    [15],
    [16],
    [17],
    [18],
    [19],
    [20],
    [21],
    [22],
    [23]
)) AS PivotTable
";

			// Get the data
			using (var cn = new SqlConnection(ConnectionString))
			{
				using (var dr = cn.ExecuteReader(sql, parameters, null, null, CommandType.Text))
				{
					DataTable dataTable = new DataTable();

					dataTable.Load(dr);

					// Only the first row is used. Null is returned when the reader yields no rows.
					return dataTable.Rows.Count > 0 ? dataTable.Rows[0] : null;

				}
			}
		}

		/// <summary>
		/// Gets the fax counts by day of the week from the Fax database.
		/// </summary>
		/// <param name="faxSelection">The type of fax transactions to include in the results. Can be Inbound, Outbound, or Combined.</param>
		/// <param name="start">The start.</param>
		/// <param name="end">The end.</param>
		/// <param name="hospitalId">Optional param to restrict to counts by hospital, pass in null to pull counts across all hospitals</param>
		/// <param name="teamId">Optional param to restrict to counts by team, pass in null to pull counts across all teams</param>
		/// <returns></returns>
		public DataRow GetFaxCountsByDay(string faxSelection, DateTime start, DateTime end, string hospitalId, string teamId)
		{
			// This method does not validate faxSelection. Any value other than "Inbound" or
			// "Outbound" counts both directions.
			string hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			string teamFilter = " and (@TeamId IS NULL OR d.TeamCode = @TeamId)";
			// Build the fax type condition string
			string faxTypeCondition = string.Empty;
			if (faxSelection == "Inbound")
			{
				faxTypeCondition = " and f.IsReceived = 1";
			}
			else if (faxSelection == "Outbound")
			{
				faxTypeCondition = " and f.IsReceived = 0";
			}
			// Columns come back in the order 1 to 6, then 0, keeping their numeric names. The
			// meaning of each number is set by TimeDim.DayOfWeek.
			string sql = $@"
SELECT 
    [1],
    [2],
    [3],
    [4],
    [5],
    [6],
    [0]
FROM (
    SELECT t.DayOfWeek,
        1 as TranCount
    FROM FaxFact f
    INNER JOIN TimeDim t
        ON f.TimeID = t.TimeID
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') 
        AND t.Date >= @BeginDate 
        AND t.Date <= @EndDate{hospitalFilter}{teamFilter}{faxTypeCondition}
    ) AS SourceTable
PIVOT(SUM(TranCount) FOR DayOfWeek IN (
    [1],
    [2],
    [3],
    [4],
    [5],
    [6],
    [0]
        )) AS PivotTable
";

			var parameters = new {BeginDate = start, EndDate = end, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId, TeamId = string.IsNullOrEmpty(teamId) ? null : teamId};
			// Get the data
			using (var cn = new SqlConnection(ConnectionString))
			{
				using (var dr = cn.ExecuteReader(sql, parameters, null, null, CommandType.Text))
				{
					DataTable dataTable = new DataTable();

					dataTable.Load(dr);

					return dataTable.Rows.Count > 0 ? dataTable.Rows[0] : null;

				}
			}
		}

		/// <summary>
		/// Gets the fax completed counts by time.
		/// </summary>
		/// <param name="start">The start.</param>
		/// <param name="end">The end.</param>
		/// <param name="hospitalId">ID of the hospital.</param>
		/// <returns></returns>
		public DataTable GetFaxCompletedCountByTime(DateTime start, DateTime end, string hospitalId)
		{
			string hospitalFilter = " and (@HospitalId IS NULL OR d.HospitalCode = @HospitalId)";
			// These are TransactionTypeID values used as pivot columns. When the dimension has an
			// ID of 0, every ID sits one lower, so [9],[8] becomes [8],[7]. Both sets must shift
			// together, or the join compares different types.
			string firstColumns = "[9],[8]";
			string secondColumns = "[9]";
			if (IsZeroIndexedTranTypes)
			{
				firstColumns = "[8],[7]";
				secondColumns = "[8]";
			}
			// Only fixed fragments are concatenated here. Dates and hospital go in as parameters.
			// Teams with no completed faxes in the range have no SecondSet row, so the inner join
			// leaves them out.
			string sql = @"
SELECT
    FirstSet.Team,
    FirstSet.[Total Fax Inbound],
    SecondSet.[Fax Inbound Completed]
FROM
(

    SELECT TeamDescription AS [Team],
    " + secondColumns + @" AS [Total Fax Inbound]
FROM (
    SELECT tt.transactiontypeid,
        1 AS TranCount,
        d.TeamDescription
    FROM transactionfact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    INNER JOIN Aldavo.dbo.Aldavo v
        ON f.TrackingNumber = v.TrackNo
    INNER JOIN TransactionTypeDim tt
        ON tt.transactiontypeid = f.transactiontypeid
    WHERE d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') AND t.[Date] >= @BeginDate AND t.[Date] <= @EndDate " + hospitalFilter + @"
    ) AS SourceTable
pivot(COUNT(TranCount) FOR transactiontypeid IN (
            " + firstColumns + @"
            )) AS PivotTable
) as FirstSet
inner join
(
    SELECT TeamDescription AS [Team],
    " + secondColumns + @" AS [Fax Inbound Completed]
FROM (
    SELECT tt.transactiontypeid,
        1 AS TranCount,
        d.TeamDescription
    FROM transactionfact f
    INNER JOIN timedim t
        ON f.timeid = t.timeid
    INNER JOIN TeamDim d
        ON f.teamid = d.teamid
    INNER JOIN Aldavo.dbo.Aldavo v
        ON f.TrackingNumber = v.TrackNo
    INNER JOIN TransactionTypeDim tt
        ON tt.transactiontypeid = f.transactiontypeid
    WHERE v.Status = 'FC-DONE' and v.Complete = 'Y' and d.HospitalCode NOT IN ('1234567', 'MCO', 'SC') AND t.[Date] >= @BeginDate AND t.[Date] <= @EndDate " + hospitalFilter + @"
    ) AS SourceTable
pivot(COUNT(TranCount) FOR transactiontypeid IN (
            " + secondColumns + @"
            )) AS PivotTable
) as SecondSet
ON FirstSet.Team = SecondSet.Team
ORDER BY Team
";


			// Create the parameter object for the query
			var parameters = new {BeginDate = start, EndDate = end, HospitalId = string.IsNullOrEmpty(hospitalId) ? null : hospitalId};

			// Get the data
			using (var cn = new SqlConnection(ConnectionString))
			{
				using (var dr = cn.ExecuteReader(sql, parameters, null, null, CommandType.Text))
				{
					DataTable dataTable = new DataTable();

					dataTable.Load(dr);

					return dataTable;

				}
			}
		}

		/// <summary>
		/// Gets the product list.
		/// </summary>
		/// <returns></returns>
		public DataTable GetProductList()
		{
			// The three-part name reaches the Reporting database whatever the connection's default
			// database is.
			const string sql = @"SELECT [TransactionTypeID], [ApplicationName] FROM [Reporting].[dbo].[TransactionTypeDim] ORDER BY [ApplicationName]";
			using (var cn = new SqlConnection(ConnectionString))
			{
				using (var dr = cn.ExecuteReader(sql, null, null, null, CommandType.Text))
				{
					DataTable dataTable = new DataTable();

					dataTable.Load(dr);

					return dataTable;

				}
			}
		}

		/// <summary>
		/// Returns the number of the week in the year, using the Norwegian calendar rules.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns></returns>
		private int GetWeekOfYear(DateTime date)
		{
			// Week numbers follow the CalendarWeekRule and FirstDayOfWeek of the "no" culture, not
			// the current culture.
			CultureInfo culture = CultureInfo.CreateSpecificCulture("no");
			return culture.Calendar.GetWeekOfYear(date, culture.DateTimeFormat.CalendarWeekRule, culture.DateTimeFormat.FirstDayOfWeek);
		}

		/// <summary>
		/// One "WeekOfYear-Year" label per distinct week among the days from beginDate to endDate,
		/// in order; the year is the day's calendar year, so 30 Dec 2024 gives "53-2024" and
		/// 1 Jan 2025 gives "1-2025".
		/// </summary>
		private List<string> GetWeekLabels(DateTime beginDate, DateTime endDate)
		{
			var labels = new List<string>();
			for (var day = beginDate.Date; day <= endDate; day = day.AddDays(1))
			{
				var label = GetWeekOfYear(day) + "-" + day.Year;
				if (!labels.Contains(label))
				{
					labels.Add(label);
				}
			}
			return labels;
		}

		/// <summary>
		/// Gets the call duration and lengths.
		/// </summary>
		/// <param name="isAllVoiceTypes">if set to true, get all voice types</param>
		/// <param name="teamId">The team ID.</param>
		/// <param name="start">The start.</param>
		/// <param name="end">The end.</param>
		/// <returns></returns>
		internal DataTable GetCallDurationAndLengths(bool isAllVoiceTypes, string teamId, DateTime start, DateTime end)
		{
			// Transaction type IDs of the voice types to include
			var aldavoTranTypesToUse = isAllVoiceTypes ? "2,3,4,5,6" : "2,3";
			

			// {0} is filled by string.Format from one of two fixed ID lists chosen by the bool,
			// never from caller text. Style 108 renders seconds as hh:mm:ss, e.g. 3725 gives
			// 01:02:05. Durations of 24 hours or more wrap, e.g. 90000 gives 01:00:00. Unlike the
			// fax queries, EndDate is exclusive here. The WHERE on td.TeamCode drops rows without
			// a team, and a null teamId matches no rows.
			const string sql = @"
SELECT f.TrackingNumber
	,t.DATE as [Transaction Date]
	,u.LastName + ', ' + u.FirstName AS [Name]
	,IsNull(CONVERT(CHAR(8), DATEADD(second, f.CallDuration, 0), 108), '') AS CallDuration
	,IsNull(CONVERT(CHAR(8), DATEADD(second, f.CallRecordingLength, 0), 108), '') AS RecordingLength
	,IsNull(CONVERT(CHAR(8), DATEADD(second, f.CallDuration - f.CallRecordingLength, 0), 108), '') AS CallHoldTime
FROM Reporting.dbo.RecordingFact f
INNER JOIN Reporting.dbo.TimeDim t ON f.TimeID = t.TimeID
LEFT JOIN Reporting.dbo.UserDim u ON f.UserID = u.UserID
LEFT JOIN Reporting.dbo.TeamDim td ON f.TeamID = td.TeamID
WHERE f.TransactionTypeID IN ({0})
	AND td.TeamCode = @TeamID
    AND t.Date >= @BeginDate
    AND t.Date < @EndDate
ORDER BY u.LastName
	,u.FirstName
    , f.TrackingNumber
"; 
			var formattedSql = string.Format(sql, aldavoTranTypesToUse);
			var parameters = new {BeginDate = start, EndDate = end, TeamID = teamId };



			using (var cn = new SqlConnection(ConnectionString))
			{
				// The timeout is 360 seconds instead of the default, for long report queries.
				using (var dr = cn.ExecuteReader(formattedSql, parameters, null, 360, CommandType.Text))
				{
					DataTable dataTable = new DataTable();

					dataTable.Load(dr);

					return dataTable;
				}
			}
		}

		/// <summary>
		/// Gets the managers productivity report.
		/// </summary>
		/// <param name="hospitalId">
		/// Optional param to restrict by one Hospital.
		/// Set to -1 for all hospitals.
		/// </param>
		/// <param name="start">The start.</param>
		/// <param name="end">The end.</param>
		/// <returns></returns>
		internal DataTable GetManagersProductivityReport(string hospitalId, DateTime start, DateTime end)
		{
			using (var cn = new SqlConnection(ConnectionString))
			{
				try
				{
					// "-1" is the all-hospitals value. It switches to a procedure that takes no
					// HospitalId parameter.
					if (hospitalId == "-1")
					{
						using (var dr = cn.ExecuteReader("Reports_ManagerProductivityAll", new { BeginDate = start, EndDate = end }, null, 360, CommandType.StoredProcedure))
						{
							DataTable dt = new DataTable();

							dt.Load(dr);

							return dt;
						}
					}
					else
					{
						using (var dr = cn.ExecuteReader("Reports_ManagerProductivity", new { BeginDate = start, EndDate = end, HospitalId = hospitalId }, null, 360, CommandType.StoredProcedure))
						{
							DataTable dt = new DataTable();

							dt.Load(dr);

							return dt;
						}
					}
				}
				catch (Exception ex)
				{
					// Errors are logged and not rethrown. The caller gets an empty table with no
					// columns.
					Log.LogException(ApplicationEnum.Tracker, "ReportDataWarehouseDataAccess.GetManagersProductivityReport", "Error running manager productivity report", ex, System.Diagnostics.TraceEventType.Error);
					return new DataTable();
				}
			}
		}

		internal DataTable GetTransactionCallDurations(string teamId, int timeFrame)
		{
			DynamicParameters parameters = new DynamicParameters();
			string teamFilter = string.Empty;
			if (!string.IsNullOrEmpty(teamId))
			{
				// The parameter is added only with its filter, so the SQL and the parameter list
				// stay in step.
				teamFilter = " AND r.TranTeam = @TeamId";
				parameters.Add("@TeamId", teamId);
			}

			string sqlFilter = string.Empty;
			DateTime startDate;
			DateTime endDate;
			// Quarter boundaries come from DateUtilities, and the end is exclusive in the SQL.
			if (timeFrame == (int)ReturnDaysEnum.OnePreviousQuarter)
			{
				startDate = DateUtilities.GetStartOfCurrentQuarter();
				endDate = DateUtilities.GetEndOfCurrentQuarter();
				sqlFilter = "r.TranDate >= @StartDate and r.TranDate < @EndDate";
			}
			else if (timeFrame == (int)ReturnDaysEnum.TwoPreviousQuarter)
			{
				startDate = DateUtilities.GetStartOfCurrentQuarter().AddMonths(-3);
				// This is the quarter before the current one, with an exclusive end. For a current
				// quarter starting in month 4, the range runs from month 1 up to, but not
				// including, month 4.
				endDate = DateUtilities.GetStartOfDay(DateUtilities.GetStartOfCurrentQuarter());
				sqlFilter = "r.TranDate >= @StartDate and r.TranDate < @EndDate";
			}
			else
			{
				startDate = DateTime.Today;
				endDate = DateTime.Today;
			}
			parameters.Add("@StartDate", startDate);
			parameters.Add("@EndDate", endDate);

			string baseSql;
			// Relies on ReturnDaysEnum ordering: values below Year are read as a number of days
			// back, and the rest as quarter selectors.
			if (timeFrame < (int)ReturnDaysEnum.Year)
			{
				// The day count is applied as DATEADD(day, -@TimeFrame, getdate()), so 30 means
				// from 30 days before the server's current time, including the time of day.
				// StartDate and EndDate are bound but not referenced in this branch.
				parameters.Add("@TimeFrame", timeFrame);

				// READ UNCOMMITTED reads rows that may later roll back. Call Duration takes the
				// first non-null of the AV_Items length, the CallCopyQueue start-to-end seconds,
				// the sum of VCSegments lengths, and finally 0. DISTINCT collapses repeats that
				// the one-to-many LEFT JOINs can produce.
				baseSql = @"
SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
BEGIN TRANSACTION
SELECT DISTINCT
    r.TrackNo as [Tracking Number], 
    p.PatientNo as [Patient Number],
    p.[MRN],
    p.[AccountNumber] as [Account Number],
    p.[AdmitDate] as [Admitted],
    p.[FullName] AS [Patient Name],
    p.[DOB] as [Patient DOB],
    p.[InsCompName] as [Payer],
    c.Dnis as [DNIS],
    vc.TranDate as [Input],
    tt.Description as [Team],
    RHA.LastName + ', ' + RHA.FirstName AS [Entered By],
    CASE 
        WHEN vc.TranType = 'AV' THEN 'On-Demand'
        WHEN vc.TranType = 'CCM' THEN 'Auto-Record'
        WHEN vc.TranType = 'CCD' THEN 'Auto-Record'
        WHEN vc.TranType = 'SC' THEN 'VoiCentral'
        WHEN vc.TranType = 'MC' THEN 'Anywhere'
        ELSE vc.TranType
    END AS [Call Type],
    COALESCE(A.RecordingLength, DATEDIFF(ss, C.RecordingStart, C.RecordingEnd), (SELECT SUM([Length]) FROM VCSegments WHERE TrackNo = r.TrackNo), 0) AS [Call Duration]
FROM Aldavo.dbo.Aldavo AS r
    LEFT JOIN Aldavo.dbo.PatientDataView AS p 
        ON r.TrackNo = p.TrackNo
    INNER JOIN Aldavo.dbo.VCTCommonData AS vc 
        ON r.TrackNo = vc.TrackNo AND vc.TranType IN ('MC','AV','CCM','CCD','SC')
    INNER JOIN Aldavo.dbo.RHA AS RHA 
        ON r.DemRHA_ID = RHA.RHA_ID 
    LEFT JOIN Aldavo.dbo.TransactionStatus TS
        ON TS.TrackingNumber = r.TrackNo
    LEFT JOIN Aldavo.dbo.AV_Items A
        ON vc.TrackNo = A.TrackNo
    LEFT JOIN Aldavo.dbo.CallCopyQueue C
        ON vc.TrackNo = C.TrackingNumber
    LEFT JOIN Aldavo.dbo.TeamMaster tt
        ON r.TranTeam = tt.Team
WHERE r.TranDate >= DATEADD(day, -@TimeFrame, getdate())
  and vc.TranType IN ('AV', 'CCM', 'CCD', 'MC')
  AND vc.Status <> 'ABORTED'
  AND r.IsHidden = 0" + teamFilter + @"
ORDER BY vc.TranDate DESC
COMMIT TRANSACTION";



			}
			else
			{
				baseSql = @"
SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
BEGIN TRANSACTION
SELECT DISTINCT
    r.TrackNo as [Tracking Number],
    p.PatientNo as [Patient Number],
    p.[MRN],
    p.[AccountNumber] as [Account Number],
    p.[AdmitDate] as [Admitted],
    p.[FullName] AS [Patient Name],
    p.[DOB] as [Patient DOB],
    p.[InsCompName] as [Payer],
    c.Dnis as [DNIS],
    vc.TranDate as [Input],
    tt.Description as [Team],
    RHA.LastName + ', ' + RHA.FirstName AS [Entered By],
    CASE 
        WHEN vc.TranType = 'AV' THEN 'On-Demand'
        WHEN vc.TranType = 'CCM' THEN 'Auto-Record'
        WHEN vc.TranType = 'CCD' THEN 'Auto-Record'
        WHEN vc.TranType = 'SC' THEN 'VoiCentral'
        WHEN vc.TranType = 'MC' THEN 'Anywhere'
        ELSE vc.TranType
    END AS [Call Type],
    COALESCE(A.RecordingLength, DATEDIFF(ss, C.RecordingStart, C.RecordingEnd), (SELECT SUM([Length]) FROM VCSegments WHERE TrackNo = r.TrackNo), 0) AS [Call Duration]
FROM Aldavo.dbo.Aldavo AS r
    LEFT JOIN Aldavo.dbo.PatientDataView AS p 
        ON r.TrackNo = p.TrackNo
    INNER JOIN Aldavo.dbo.VCTCommonData AS vc 
        ON r.TrackNo = vc.TrackNo AND vc.TranType IN ('MC','AV','CCM','CCD','SC')
    INNER JOIN Aldavo.dbo.RHA AS RHA 
        ON r.DemRHA_ID = RHA.RHA_ID 
    LEFT JOIN Aldavo.dbo.TransactionStatus TS
        ON TS.TrackingNumber = r.TrackNo
    LEFT JOIN Aldavo.dbo.AV_Items A
        ON vc.TrackNo = A.TrackNo
    LEFT JOIN Aldavo.dbo.CallCopyQueue C
        ON vc.TrackNo = C.TrackingNumber
    LEFT JOIN Aldavo.dbo.TeamMaster tt
        ON r.TranTeam = tt.Team
WHERE " + sqlFilter + @"
  and vc.TranType IN ('AV', 'CCM', 'CCD','MC')
  AND vc.Status <> 'ABORTED'
  AND r.IsHidden = 0" + teamFilter + @"
ORDER BY vc.TranDate DESC
COMMIT TRANSACTION";
			}

			using (var cn = new SqlConnection(ConnectionString))
			{
				using (var dr = cn.ExecuteReader(baseSql, parameters, null, 360, CommandType.Text))
				{
					DataTable dataTable = new DataTable();

					dataTable.Load(dr);

					return dataTable;
				}
			}
		}

		/// <summary>
		/// Gets the user notification sent counts by time.
		/// </summary>
		/// <param name="timeSlice">The time slice. Values are 'Days', 'Weeks', 'Months', 'Years'</param>
		/// <param name="beginDate">The begin date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns></returns>
		public DataTable GetUserNotificationSentCountsByTime(string timeSlice, DateTime beginDate, DateTime endDate)
		{
			// The match is exact and case-sensitive. Any other value returns an empty table with
			// no columns.
			switch (timeSlice)
			{
				case "Days":
					return GetUserNotificationSentCountsByDay(beginDate, endDate);
				case "Weeks":
					return GetUserNotificationSentCountsByWeeks(beginDate, endDate);
				case "Months":
					return GetUserNotificationSentCountsByMonths(beginDate, endDate);
				case "Years":
					return GetUserNotificationSentCountsByYears(beginDate, endDate);
				default:
					return new DataTable();
			}
		}

		/// <summary>
		/// Gets the user notification sent counts for the given dates.
		/// </summary>
		/// <param name="beginDate">The begin date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns>DataTable of sent counts by day</returns>
		/// <remarks>
		/// Columns One to Three: last name, first name and team of each user.
		/// Then one column per day in the requested time frame, holding the count of notifications sent by that user on that day.
		/// If a user has no count for a particular date, the count will be 0 for that date. Date format is M/d/yyyy.
		/// </remarks>
		private DataTable GetUserNotificationSentCountsByDay(DateTime beginDate, DateTime endDate)
		{
			var dates = new List<string>();
			// The '/' in this format is the current culture's date separator, so these names match
			// the SQL CombinedDate only where that separator is '/'. The SQL casts month and day
			// without padding, so month 3, day 7 must come out as 3/7 and the four-digit year, not
			// 03/07.
			const string dateFormat = @"M/d/yyyy";
			// This makes one column per day, inclusive at both ends. Days 1 to 3 give three
			// columns. The time of day of beginDate carries into every step but is dropped by the
			// format.
			for (var dt = beginDate; dt <= endDate; dt = dt.AddDays(1))
			{
				dates.Add(dt.ToString(dateFormat));
			}

			// The same date list names the selected columns and the PIVOT IN list. COUNT gives 0
			// for a user with no notifications that day.
			string sql = $@"
SELECT LastName, FirstName, Team,
	[{string.Join("],[", dates.ToArray())}]
FROM (
	SELECT CAST(t.Month as varchar(2)) + '/' + CAST(t.Day as varchar(2)) + '/' + CAST(t.Year as varchar(4)) as [CombinedDate],
		1 AS NotifyCount,
		u.FirstName,
		u.LastName,
		team.[Description] as Team
	FROM NotificationFact f
	INNER JOIN TimeDim t
		ON t.TimeID = f.TimeID_Sent
	INNER JOIN UserDim u
		ON f.UserID_Sender = u.UserID
	INNER JOIN Aldavo.dbo.RHA r
		ON u.RhaID = r.RHA_ID
	INNER JOIN Aldavo.dbo.TeamMaster team
		ON r.HomeTeam = team.Team
	where r.HomeTeam <> '1234567' and team.HospitalID NOT IN ('MCO', 'SC', '1234567') and t.Date >= @BeginDate and t.Date <= @EndDate	) AS SourceTable
pivot(COUNT(NotifyCount) FOR [CombinedDate] IN (
			[{string.Join("],[", dates.ToArray())}]
			)) AS PivotTable
ORDER BY Team, LastName, FirstName";


			using (var cn = new SqlConnection(ConnectionString))
			{
				using (
					var dr = cn.ExecuteReader(sql, new { BeginDate = beginDate, EndDate = endDate }, null, 360,
						CommandType.Text))
				{
					DataTable dataTable = new DataTable();
					dataTable.Load(dr);
					return dataTable;
				}
			}
		}
	}
}
