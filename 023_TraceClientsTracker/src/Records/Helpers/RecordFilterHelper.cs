using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Trace.Clients.Helpers;
using Trace.Clients.Tracker.Records.Models;

namespace Trace.Clients.Tracker.Records.Helpers
{
    /// <summary>
    /// Builds the SQL of the record search. The search runs over [AldaVo].[dbo].[UnifiedView]
    /// (alias uv, one row per transaction and patient) and the results are read from
    /// VCTCommonData (vc) and PatientDataView (p). Every filter value goes into the statement as a
    /// parameter of the SearchParameterHelper; the caller adds the global parameters @BeginDate,
    /// @EndDate, @UserId, @TraceUserId (and @TrackingNumber when a tracking number is given).
    /// </summary>
    public static class RecordFilterHelper
    {
        private const string SearchSource = "[AldaVo].[dbo].[UnifiedView] uv";

        /// <summary>
        /// The WHERE condition (without the keyword) of a search: the date range, visible records
        /// the user may access, the optional tracking number, then the filters joined by AND when
        /// the filter option is inclusive and by OR otherwise.
        /// </summary>
        public static string GetAdvancedSearchWhereClause(SearchQuery searchParams, SearchParameterHelper parameters, int? trackingNumber = null)
        {
            var sql = new StringBuilder(1024);
            sql.Append(@"uv.TranDate >= @BeginDate AND uv.TranDate <= @EndDate
AND uv.IsHidden = 0
AND EXISTS (SELECT 1 FROM [AldaVo].[dbo].[TeamSecGroup] tsg
    INNER JOIN [AldaVo].[dbo].[SecGroupMembers] sgm ON tsg.SecGroupID = sgm.SecGroupID
    WHERE tsg.Team = uv.TranTeam AND sgm.RHA_ID = @UserId)");

            if (trackingNumber.HasValue)
            {
                sql.Append(Environment.NewLine).Append("AND uv.TrackNo = @TrackingNumber");
            }

            var filters = searchParams.Filters;
            if (filters != null && filters.IsFiltered)
            {
                var conditions = new List<string>(filters.FilterCount);
                for (var i = 0; i < filters.FilterCount; i++)
                {
                    conditions.Add("(" + GetFilterCondition(filters[i], parameters) + ")");
                }

                sql.Append(Environment.NewLine).Append("AND (")
                    .Append(string.Join(filters.IsInclusive ? " AND " : " OR ", conditions))
                    .Append(")");
            }

            return sql.ToString();
        }

        /// <summary>
        /// The tracking numbers that match, for use as a derived table.
        /// </summary>
        public static string GetBaseSearchSelectStatement(string whereClause, SearchParameterHelper parameters)
        {
            return GetAdvancedSearchSelectForReporting(whereClause);
        }

        /// <summary>
        /// The matching tracking numbers paired with @TraceUserId, the two columns of
        /// Tracker_SearchResults.
        /// </summary>
        public static string GetAdvancedSearchTrackerSelectStatement(string whereClause, SearchParameterHelper parameters)
        {
            return "SELECT DISTINCT @TraceUserId AS TraceUserId, uv.TrackNo FROM " + SearchSource + Environment.NewLine + "WHERE " + whereClause;
        }

        /// <summary>
        /// The matching tracking numbers, to be inserted into a one-column table.
        /// </summary>
        public static string GetAdvancedSearchSelectForReporting(string whereClause)
        {
            return "SELECT DISTINCT uv.TrackNo FROM " + SearchSource + Environment.NewLine + "WHERE " + whereClause;
        }

        /// <summary>
        /// The result rows of the tracking numbers held in tableName. Without prefixSql the table
        /// is the shared Tracker_SearchResults, so only the rows of @TraceUserId are read; with
        /// prefixSql the statement fills the table itself and reads all of it.
        /// </summary>
        public static string GetUnifiedSearchSelectStatement(string cteSectionCustom, string selectSectionCustom, string joinTableCustom,
            bool isAscendingSort, string tableName, string prefixSql = null, int? timezoneOffset = null)
        {
            return BuildResultSelect(cteSectionCustom, selectSectionCustom, joinTableCustom, isAscendingSort, tableName,
                prefixSql, timezoneOffset, prefixSql == null);
        }

        /// <summary>
        /// The result rows of the tracking numbers of tableName, which is a derived table holding
        /// only this search's rows.
        /// </summary>
        public static string GetWorklistSearchSelectStatement(string cteSectionCustom, string selectSectionCustom, string joinTableCustom,
            bool isAscendingSort, string tableName, int? timezoneOffset = null)
        {
            return BuildResultSelect(cteSectionCustom, selectSectionCustom, joinTableCustom, isAscendingSort, tableName,
                null, timezoneOffset, false);
        }

        private static string BuildResultSelect(string cteSectionCustom, string selectSectionCustom, string joinTableCustom,
            bool isAscendingSort, string tableName, string prefixSql, int? timezoneOffset, bool isFilteredByTraceUser)
        {
            var sql = new StringBuilder(2048);
            if (!string.IsNullOrEmpty(prefixSql))
            {
                sql.AppendLine(prefixSql + ";");
            }

            if (!string.IsNullOrEmpty(cteSectionCustom))
            {
                sql.AppendLine(cteSectionCustom);
            }

            // The offset is a whole number of hours written as a number literal, never text.
            var autoTime = timezoneOffset.HasValue
                ? "DATEADD(hour, " + timezoneOffset.Value.ToString(CultureInfo.InvariantCulture) + ", vc.TranDate)"
                : "vc.TranDate";

            sql.Append(@"SELECT vc.TrackNo AS TrackingNumber,
    p.PatientNo AS PatientNumber,
    vc.TranDate AS TransactionDate,
    " + autoTime + @" AS AutoTime,
    vc.TranType,
    vc.Status,
    tt.Description AS Team,
    RHA.LastName + ', ' + RHA.FirstName AS EnteredBy,
    p.FullName AS PatientName,
    p.MRN,
    p.AccountNumber,
    p.DOB AS PatientDob,
    p.AdmitDate,
    p.InsCompName AS Payer
");
            if (!string.IsNullOrEmpty(selectSectionCustom))
            {
                sql.Append(selectSectionCustom);
            }

            sql.Append("FROM " + tableName + @" sr
    INNER JOIN [AldaVo].[dbo].[VCTCommonData] vc ON vc.TrackNo = sr.TrackNo
    INNER JOIN [AldaVo].[dbo].[Aldavo] r ON r.TrackNo = vc.TrackNo
    LEFT JOIN [AldaVo].[dbo].[PatientDataView] p ON p.TrackNo = vc.TrackNo
    LEFT JOIN [AldaVo].[dbo].[RHA] RHA ON r.DemRHA_ID = RHA.RHA_ID
    LEFT JOIN [AldaVo].[dbo].[TeamMaster] tt ON r.TranTeam = tt.Team
");
            if (!string.IsNullOrEmpty(joinTableCustom))
            {
                sql.Append(joinTableCustom);
            }

            if (isFilteredByTraceUser)
            {
                sql.AppendLine("WHERE sr.TraceUserId = @TraceUserId");
            }

            sql.Append("ORDER BY vc.TranDate " + (isAscendingSort ? "ASC" : "DESC") + ", vc.TrackNo, p.PatientNo");
            return sql.ToString();
        }

        /// <summary>
        /// The condition of one filter. Fields are compared through their value type; the yes/no
        /// fields (IsIndexed, IsSnoozed, ...) test their own condition.
        /// </summary>
        private static string GetFilterCondition(FilterOptionItem filter, SearchParameterHelper parameters)
        {
            switch (filter.Category)
            {
                case StandardSearchFieldTypeEnum.IsIndexed:
                    return GetYesNoCondition(filter, "(uv.VisitID IS NOT NULL OR uv.HL7_VisitID IS NOT NULL)");
                case StandardSearchFieldTypeEnum.PatientSystemIndexed:
                    return GetYesNoCondition(filter, "uv.HL7_VisitID IS NOT NULL");
                case StandardSearchFieldTypeEnum.IsArchived:
                    return GetYesNoCondition(filter, "uv.IsArchived = 1");
                case StandardSearchFieldTypeEnum.IsSnoozed:
                    return GetYesNoCondition(filter, "uv.IsSnoozed = 1");
                case StandardSearchFieldTypeEnum.IsUrgent:
                    return GetYesNoCondition(filter, "uv.IsUrgent = 1");
                case StandardSearchFieldTypeEnum.IsReserved:
                    return GetYesNoCondition(filter, "ISNULL(uv.ReservedUser, '') <> ''");
                case StandardSearchFieldTypeEnum.RecordType:
                    return GetRecordTypeCondition(filter, parameters);
                case StandardSearchFieldTypeEnum.Group:
                    return "uv.DemRHA_ID IN (SELECT sgm.RHA_ID FROM [AldaVo].[dbo].[SecGroupMembers] sgm WHERE "
                           + GetComparison(filter, "sgm.SecGroupID", parameters) + ")";
                case StandardSearchFieldTypeEnum.FaxInGroup:
                    return "uv.TranTeam IN (SELECT tsg.Team FROM [AldaVo].[dbo].[TeamSecGroup] tsg WHERE "
                           + GetComparison(filter, "tsg.SecGroupID", parameters) + ")";
                case StandardSearchFieldTypeEnum.Comments:
                    return "EXISTS (SELECT 1 FROM [AldaVo].[dbo].[VCNotes] n WHERE n.TrackNo = uv.TrackNo AND n.DeletedOn IS NULL AND "
                           + GetComparison(filter, "n.Note", parameters) + ")";
                case StandardSearchFieldTypeEnum.ActiveCommentType:
                    return "EXISTS (SELECT 1 FROM [AldaVo].[dbo].[VCNotes] n WHERE n.TrackNo = uv.TrackNo AND n.DeletedOn IS NULL AND "
                           + GetComparison(filter, "n.NoteType", parameters) + ")";
                case StandardSearchFieldTypeEnum.OcrTextSearch:
                    return "EXISTS (SELECT 1 FROM [AldaVo].[dbo].[TransactionOcrText] o WHERE o.TrackNo = uv.TrackNo AND "
                           + GetComparison(filter, "o.OcrText", parameters) + ")";
                case StandardSearchFieldTypeEnum.OcrTextSearchConfidence:
                    return "EXISTS (SELECT 1 FROM [AldaVo].[dbo].[TransactionOcrText] o WHERE o.TrackNo = uv.TrackNo AND "
                           + GetComparison(filter, "o.Confidence", parameters) + ")";
                case StandardSearchFieldTypeEnum.CustomField:
                    return GetCustomFieldCondition(filter, parameters);
                default:
                    return GetComparison(filter, GetColumn(filter.Category), parameters);
            }
        }

        /// <summary>
        /// The UnifiedView column of a field that is compared directly.
        /// </summary>
        private static string GetColumn(StandardSearchFieldTypeEnum category)
        {
            switch (category)
            {
                case StandardSearchFieldTypeEnum.TrackingNumber: return "uv.TrackNo";
                case StandardSearchFieldTypeEnum.PatientDateOfBirth: return "uv.DOB";
                case StandardSearchFieldTypeEnum.MedicalRecordNumber: return "uv.MRN";
                case StandardSearchFieldTypeEnum.AccountNumber: return "uv.AccountNumber";
                case StandardSearchFieldTypeEnum.InsuranceID: return "uv.InsuranceID";
                case StandardSearchFieldTypeEnum.PayerID: return "uv.PayerID";
                case StandardSearchFieldTypeEnum.PatientNameFirstLast: return "(uv.FirstName + ' ' + uv.LastName)";
                case StandardSearchFieldTypeEnum.PatientLastName: return "uv.LastName";
                case StandardSearchFieldTypeEnum.PatientFirstName: return "uv.FirstName";
                case StandardSearchFieldTypeEnum.User: return "uv.DemRHA_ID";
                case StandardSearchFieldTypeEnum.Team: return "uv.TranTeam";
                case StandardSearchFieldTypeEnum.AdmitDate: return "uv.AdmitDate";
                case StandardSearchFieldTypeEnum.FaxOutbound: return "uv.DestFaxNo";
                case StandardSearchFieldTypeEnum.FaxInbound: return "uv.Dnis";
                case StandardSearchFieldTypeEnum.FaxCertSender: return "uv.RemoteID";
                case StandardSearchFieldTypeEnum.FaxSourceNumber: return "uv.FaxSourceNumber";
                case StandardSearchFieldTypeEnum.VoiceAutoRecordReceivedFrom: return "uv.ReceivedFrom";
                case StandardSearchFieldTypeEnum.VoiceAutoRecordSentTo: return "uv.SentTo";
                case StandardSearchFieldTypeEnum.ExportStatus: return "uv.ExportStatus";
                case StandardSearchFieldTypeEnum.Hl7PatientStatus: return "uv.PatientStatus";
                case StandardSearchFieldTypeEnum.Hl7ServiceCode: return "uv.ServiceCode";
                case StandardSearchFieldTypeEnum.EpicHar: return "uv.EpicHar";
                case StandardSearchFieldTypeEnum.SnoozeDateTime: return "uv.DateSnooze";
                case StandardSearchFieldTypeEnum.CompletedOnDateTime: return "uv.CompletedDate";
                case StandardSearchFieldTypeEnum.ReservedUser: return "uv.ReservedUser";
                case StandardSearchFieldTypeEnum.WorkflowQueueId: return "uv.WorkflowQueueId";
                case StandardSearchFieldTypeEnum.TransactionStateChange: return "uv.Status";
                default:
                    throw new ArgumentOutOfRangeException(nameof(category), category, "Unexpected search field category");
            }
        }

        /// <summary>
        /// IsTrue gives the condition, IsFalse its negation, and any other comparison compares the
        /// condition with ComparisonBoolValue.
        /// </summary>
        private static string GetYesNoCondition(FilterOptionItem filter, string condition)
        {
            bool wanted;
            switch (filter.Comparison)
            {
                case FilterComparableOperatorEnum.IsTrue:
                    wanted = true;
                    break;
                case FilterComparableOperatorEnum.IsFalse:
                    wanted = false;
                    break;
                case FilterComparableOperatorEnum.NotEqual:
                    wanted = !filter.ComparisonBoolValue;
                    break;
                default:
                    wanted = filter.ComparisonBoolValue;
                    break;
            }

            return wanted ? condition : "NOT (" + condition + ")";
        }

        /// <summary>
        /// The record type value is a code of Enumerations.GetDbCode: "!ALL" matches every record,
        /// "F!ALL" every fax type, and any other code its TranType.
        /// </summary>
        private static string GetRecordTypeCondition(FilterOptionItem filter, SearchParameterHelper parameters)
        {
            var code = filter.ComparisonStringValue ?? string.Empty;
            string condition;
            if (code == Enumerations.GetDbCode(RecordTypeEnum.All))
            {
                condition = "1 = 1";
            }
            else if (code == Enumerations.GetDbCode(RecordTypeEnum.FaxCertAll))
            {
                condition = "uv.TranType IN ("
                            + parameters.AddFilterParameter(Enumerations.GetDbCode(RecordTypeEnum.FaxInbound)) + ", "
                            + parameters.AddFilterParameter(Enumerations.GetDbCode(RecordTypeEnum.FaxOutbound)) + ", "
                            + parameters.AddFilterParameter(Enumerations.GetDbCode(RecordTypeEnum.FaxArchivePaper)) + ")";
            }
            else
            {
                condition = "uv.TranType = " + parameters.AddFilterParameter(code);
            }

            return filter.Comparison == FilterComparableOperatorEnum.NotEqual ? "NOT (" + condition + ")" : condition;
        }

        /// <summary>
        /// A custom field matches when the transaction and patient hold a value of the field that
        /// passes the comparison; the value table follows the field's search format.
        /// </summary>
        private static string GetCustomFieldCondition(FilterOptionItem filter, SearchParameterHelper parameters)
        {
            string table;
            switch (filter.ComparisonValueType)
            {
                case SearchFieldFormatEnum.Date:
                case SearchFieldFormatEnum.DateRange:
                    table = "DateValue";
                    break;
                case SearchFieldFormatEnum.Boolean:
                    table = "BoolValue";
                    break;
                case SearchFieldFormatEnum.Integer:
                case SearchFieldFormatEnum.Number:
                    table = "NumberValue";
                    break;
                case SearchFieldFormatEnum.Dropdown:
                case SearchFieldFormatEnum.LargeList:
                    table = "SelectValue";
                    break;
                default:
                    table = "TextValue";
                    break;
            }

            var valueRows = "SELECT 1 FROM [AldaVo].[Custom].[" + table + "] cv WHERE cv.TrackNo = uv.TrackNo AND cv.PatientNo = uv.PatientNo AND cv.FieldID = "
                            + parameters.AddFilterParameter(filter.CustomFieldID);
            var sql = "EXISTS (" + valueRows + " AND " + GetComparison(filter, "cv." + table, parameters) + ")";

            // A blank value also means no value row at all.
            if (filter.Comparison == FilterComparableOperatorEnum.IsBlank || filter.Comparison == FilterComparableOperatorEnum.IsBlankOrEqual)
            {
                sql += " OR NOT EXISTS (" + valueRows + ")";
            }

            return sql;
        }

        /// <summary>
        /// Compares a column with the filter's value of its value type.
        /// </summary>
        private static string GetComparison(FilterOptionItem filter, string column, SearchParameterHelper parameters)
        {
            switch (filter.ComparisonValueType)
            {
                case SearchFieldFormatEnum.Date:
                case SearchFieldFormatEnum.DateRange:
                    return GetDateComparison(filter, column, parameters);
                case SearchFieldFormatEnum.Boolean:
                    return GetYesNoCondition(filter, column + " = 1");
                case SearchFieldFormatEnum.Integer:
                    return GetValueComparison(filter.Comparison, column, Convert.ToInt32(filter.ComparisonIntValue), parameters);
                case SearchFieldFormatEnum.Number:
                    return GetValueComparison(filter.Comparison, column, filter.ComparisonDoubleValue, parameters);
                default:
                    return GetTextComparison(filter.Comparison, column, filter.ComparisonStringValue ?? string.Empty, parameters);
            }
        }

        private static string GetTextComparison(FilterComparableOperatorEnum comparison, string column, string value, SearchParameterHelper parameters)
        {
            switch (comparison)
            {
                case FilterComparableOperatorEnum.Between:
                    return column + " LIKE '%' + " + parameters.AddFilterParameter(value) + " + '%'";
                case FilterComparableOperatorEnum.NotBetween:
                    return "ISNULL(" + column + ", '') NOT LIKE '%' + " + parameters.AddFilterParameter(value) + " + '%'";
                case FilterComparableOperatorEnum.StartsWith:
                    return column + " LIKE " + parameters.AddFilterParameter(value) + " + '%'";
                case FilterComparableOperatorEnum.EndsWith:
                    return column + " LIKE '%' + " + parameters.AddFilterParameter(value);
                case FilterComparableOperatorEnum.IsBlank:
                    return "ISNULL(" + column + ", '') = ''";
                case FilterComparableOperatorEnum.IsBlankOrEqual:
                    return "(ISNULL(" + column + ", '') = '' OR " + column + " = " + parameters.AddFilterParameter(value) + ")";
                default:
                    return GetValueComparison(comparison, column, value, parameters);
            }
        }

        private static string GetValueComparison(FilterComparableOperatorEnum comparison, string column, object value, SearchParameterHelper parameters)
        {
            switch (comparison)
            {
                case FilterComparableOperatorEnum.IsBlank:
                    return column + " IS NULL";
                case FilterComparableOperatorEnum.IsBlankOrEqual:
                    return "(" + column + " IS NULL OR " + column + " = " + parameters.AddFilterParameter(value) + ")";
                default:
                    return column + " " + GetOperator(comparison) + " " + parameters.AddFilterParameter(value);
            }
        }

        private static string GetOperator(FilterComparableOperatorEnum comparison)
        {
            switch (comparison)
            {
                case FilterComparableOperatorEnum.Equal: return "=";
                case FilterComparableOperatorEnum.NotEqual: return "<>";
                case FilterComparableOperatorEnum.LessThan: return "<";
                case FilterComparableOperatorEnum.LessThanOrEqual: return "<=";
                case FilterComparableOperatorEnum.GreaterThan: return ">";
                case FilterComparableOperatorEnum.GreaterThanOrEqual: return ">=";
                default:
                    throw new ArgumentOutOfRangeException(nameof(comparison), comparison, "Unexpected comparison for this value");
            }
        }

        /// <summary>
        /// Dates compare by whole day: "is on" the 5th matches any time of that day and "is after"
        /// the 5th starts on the 6th. A relative time frame (ComparisonTimespanValue) runs from its
        /// start, counted back from the time the statement runs, up to that time.
        /// </summary>
        private static string GetDateComparison(FilterOptionItem filter, string column, SearchParameterHelper parameters)
        {
            if (filter.ComparisonTimespanValue.HasValue && filter.ComparisonTimespanValue.Value != SearchRelativeTimeFrameEnum.NotRelative)
            {
                return column + " >= " + GetRelativeStart(filter.ComparisonTimespanValue.Value, parameters) + " AND " + column + " <= GETDATE()";
            }

            var day = filter.ComparisonDateValue.Date;
            switch (filter.Comparison)
            {
                case FilterComparableOperatorEnum.Equal:
                    return GetDayRange(column, day, day, parameters);
                case FilterComparableOperatorEnum.NotEqual:
                    return "NOT (" + GetDayRange(column, day, day, parameters) + ")";
                case FilterComparableOperatorEnum.LessThan:
                    return column + " < " + parameters.AddFilterParameter(day);
                case FilterComparableOperatorEnum.LessThanOrEqual:
                    return column + " < " + parameters.AddFilterParameter(day.AddDays(1));
                case FilterComparableOperatorEnum.GreaterThan:
                    return column + " >= " + parameters.AddFilterParameter(day.AddDays(1));
                case FilterComparableOperatorEnum.GreaterThanOrEqual:
                    return column + " >= " + parameters.AddFilterParameter(day);
                case FilterComparableOperatorEnum.Between:
                    return GetDayRange(column, day, filter.ComparisonDateEndValue.Date, parameters);
                case FilterComparableOperatorEnum.NotBetween:
                    return "NOT (" + GetDayRange(column, day, filter.ComparisonDateEndValue.Date, parameters) + ")";
                case FilterComparableOperatorEnum.IsBlank:
                    return column + " IS NULL";
                case FilterComparableOperatorEnum.IsBlankOrEqual:
                    return "(" + column + " IS NULL OR (" + GetDayRange(column, day, day, parameters) + "))";
                default:
                    throw new ArgumentOutOfRangeException(nameof(filter), filter.Comparison, "Unexpected comparison for a date");
            }
        }

        /// <summary>
        /// From the start of the first day up to the end of the last day.
        /// </summary>
        private static string GetDayRange(string column, DateTime firstDay, DateTime lastDay, SearchParameterHelper parameters)
        {
            return column + " >= " + parameters.AddFilterParameter(firstDay) + " AND " + column + " < " + parameters.AddFilterParameter(lastDay.AddDays(1));
        }

        /// <summary>
        /// The start of a relative time frame as SQL, with the same spans as the search date range:
        /// today from midnight, 1 to 180 days, a year, 548 days for 18 months and 100 years for
        /// any time.
        /// </summary>
        private static string GetRelativeStart(SearchRelativeTimeFrameEnum timeFrame, SearchParameterHelper parameters)
        {
            switch (timeFrame)
            {
                case SearchRelativeTimeFrameEnum.TodayOnly: return "CAST(CAST(GETDATE() AS date) AS datetime)";
                case SearchRelativeTimeFrameEnum.LastDay: return DaysBack(1, parameters);
                case SearchRelativeTimeFrameEnum.LastThreeDays: return DaysBack(3, parameters);
                case SearchRelativeTimeFrameEnum.LastWeek: return DaysBack(7, parameters);
                case SearchRelativeTimeFrameEnum.LastTwoWeeks: return DaysBack(14, parameters);
                case SearchRelativeTimeFrameEnum.LastThirtyDays: return DaysBack(30, parameters);
                case SearchRelativeTimeFrameEnum.LastSixtyDays: return DaysBack(60, parameters);
                case SearchRelativeTimeFrameEnum.LastNinetyDays: return DaysBack(90, parameters);
                case SearchRelativeTimeFrameEnum.LastOneEightyDays: return DaysBack(180, parameters);
                case SearchRelativeTimeFrameEnum.LastYear: return "DATEADD(year, -" + parameters.AddFilterParameter(1) + ", GETDATE())";
                case SearchRelativeTimeFrameEnum.Last18Months: return DaysBack(548, parameters);
                case SearchRelativeTimeFrameEnum.AtAnyTime: return "DATEADD(year, -" + parameters.AddFilterParameter(100) + ", GETDATE())";
                default:
                    throw new ArgumentOutOfRangeException(nameof(timeFrame), timeFrame, "Unexpected relative time frame");
            }
        }

        private static string DaysBack(int days, SearchParameterHelper parameters)
        {
            return "DATEADD(day, -" + parameters.AddFilterParameter(days) + ", GETDATE())";
        }
    }
}
