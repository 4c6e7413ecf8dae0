using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
	internal partial class ReportWarehouseDataAccess
	{
		/// <summary>
		/// Gets the user notification sent counts by week.
		/// </summary>
		/// <param name="beginDate">The begin date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns>DataTable of sent counts by week</returns>
		/// <remarks>
		/// Columns One to Three: last name, first name and team of each user, then one column per week
		/// named week-year (for example 7-2024), with the Norwegian week numbering of GetWeekOfYear.
		/// </remarks>
		private DataTable GetUserNotificationSentCountsByWeeks(DateTime beginDate, DateTime endDate)
		{
			return GetUserNotificationSentCounts(GetWeekLabels(beginDate, endDate),
				"CAST(t.WeekOfYear as varchar(4)) + '-' + CAST(t.Year as varchar(4))",
				"t.Date >= @BeginDate and t.Date <= @EndDate",
				new { BeginDate = beginDate, EndDate = endDate });
		}

		/// <summary>
		/// Gets the user notification sent counts by month.
		/// </summary>
		/// <param name="beginDate">The begin date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns>DataTable of sent counts by month</returns>
		/// <remarks>
		/// One column per month from the month of beginDate to the month of endDate, named month-year
		/// (for example 3-2024).
		/// </remarks>
		private DataTable GetUserNotificationSentCountsByMonths(DateTime beginDate, DateTime endDate)
		{
			var dates = new List<string>();
			for (var dt = beginDate; DateUtilities.GetStartOfMonth(dt.Month, dt.Year) <= DateUtilities.GetStartOfMonth(endDate.Month, endDate.Year); dt = dt.AddMonths(1))
			{
				dates.Add(dt.Month + "-" + dt.Year);
			}

			return GetUserNotificationSentCounts(dates,
				"CAST(t.Month as varchar(4)) + '-' + CAST(t.Year as varchar(4))",
				"t.Date >= @BeginDate and t.Date <= @EndDate",
				new { BeginDate = beginDate, EndDate = endDate });
		}

		/// <summary>
		/// Gets the user notification sent counts by year.
		/// </summary>
		/// <param name="beginDate">The begin date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns>DataTable of sent counts by year</returns>
		/// <remarks>
		/// One column per year from the year of beginDate to the year of endDate, whole years.
		/// </remarks>
		private DataTable GetUserNotificationSentCountsByYears(DateTime beginDate, DateTime endDate)
		{
			var dates = new List<string>();
			for (var year = beginDate.Year; year <= endDate.Year; year++)
			{
				dates.Add(year.ToString());
			}

			return GetUserNotificationSentCounts(dates,
				"CAST(t.Year as varchar(4))",
				"t.Year >= @BeginYear and t.Year <= @EndYear",
				new { BeginYear = beginDate.Year, EndYear = endDate.Year });
		}

		/// <summary>
		/// Pivots the notifications sent per user into one count column per period. periodSql names
		/// the period of a row the same way as the column names in periods.
		/// </summary>
		private DataTable GetUserNotificationSentCounts(List<string> periods, string periodSql, string dateFilter, object parameters)
		{
			string columns = "[" + string.Join("],[", periods.ToArray()) + "]";
			string sql = $@"
SELECT LastName, FirstName, Team,
	{columns}
FROM (
	SELECT {periodSql} as [CombinedDate],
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
	where r.HomeTeam <> '1234567' and team.HospitalID NOT IN ('MCO', 'SC', '1234567') and {dateFilter}	) AS SourceTable
pivot(COUNT(NotifyCount) FOR [CombinedDate] IN (
			{columns}
			)) AS PivotTable
ORDER BY Team, LastName, FirstName";

			using (var cn = new SqlConnection(ConnectionString))
			{
				using (var dr = cn.ExecuteReader(sql, parameters, null, 360, CommandType.Text))
				{
					DataTable dataTable = new DataTable();
					dataTable.Load(dr);
					return dataTable;
				}
			}
		}
	}
}
