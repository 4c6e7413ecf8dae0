using System;
using System.Collections.Generic;
using System.Linq;
using LandaRen.Core.Configuration.Settings;
using Trace.Clients.Tracker.Records;
using Trace.Clients.Tracker.Records.DataAccess;
using Trace.Clients.Tracker.Records.Models;
using Xunit;

namespace Trace.Clients.Tracker.Tests
{
    /// <summary>
    /// The advanced search statement as SearchDataAccess.GetAdvancedSearchSql shows it: the
    /// DECLARE lines of its parameters, a blank line, then the statement. No database is needed.
    /// </summary>
    public class SearchSqlTests
    {
        private static (Dictionary<string, string> parameters, string statement) BuildSql(SearchQuery query)
        {
            var sql = new SearchDataAccess(string.Empty, new TrackerConfiguration()).GetAdvancedSearchSql(query, 42);
            var lines = sql.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            var declares = lines.TakeWhile(line => line.Length > 0).ToList();
            var parameters = declares.ToDictionary(
                line => line.Substring("DECLARE @".Length, line.IndexOf(" = ", StringComparison.Ordinal) - "DECLARE @".Length),
                line => line.Substring(line.IndexOf(" = ", StringComparison.Ordinal) + 3));
            return (parameters, string.Join(Environment.NewLine, lines.Skip(declares.Count + 1)));
        }

        private static FilterOptionItem TextFilter(StandardSearchFieldTypeEnum category, FilterComparableOperatorEnum comparison, string value)
        {
            return new FilterOptionItem { Category = category, Comparison = comparison, ComparisonValueType = SearchFieldFormatEnum.Text, ComparisonStringValue = value };
        }

        [Fact]
        public void FilterValuesGoInAsParametersJoinedAsTheFilterOptionSays()
        {
            var query = new SearchQuery { UserID = "jdoe", TimeFrame = SearchRelativeTimeFrameEnum.LastWeek };
            query.Filters.AddFilter(TextFilter(StandardSearchFieldTypeEnum.MedicalRecordNumber, FilterComparableOperatorEnum.Equal, "MR'7; DROP TABLE RHA"));
            query.Filters.AddFilter(TextFilter(StandardSearchFieldTypeEnum.PatientLastName, FilterComparableOperatorEnum.StartsWith, "Smi"));
            query.Filters.AddFilter(TextFilter(StandardSearchFieldTypeEnum.RecordType, FilterComparableOperatorEnum.Equal, Enumerations.GetDbCode(RecordTypeEnum.FaxCertAll)));

            query.Filters.IsInclusive = false;
            var (parameters, statement) = BuildSql(query);

            Assert.DoesNotContain("MR'7", statement);
            Assert.Contains("AND ((uv.MRN = @Filter0) OR (uv.LastName LIKE @Filter1 + '%') OR (uv.TranType IN (@Filter2, @Filter3, @Filter4)))", statement);
            Assert.Equal("MR'7; DROP TABLE RHA", parameters["Filter0"]);
            Assert.Equal("Smi", parameters["Filter1"]);
            Assert.Equal(new[] { "FCI", "FC", "FCA" }, new[] { parameters["Filter2"], parameters["Filter3"], parameters["Filter4"] });
            Assert.Equal("jdoe", parameters["UserId"]);
            Assert.Equal("42", parameters["TraceUserId"]);
            // Without the merge setting the user's rows are replaced through a temporary table.
            Assert.Contains("DELETE FROM [AldaVo].[dbo].Tracker_SearchResults WHERE TraceUserId = @TraceUserId", statement);

            query.Filters.IsInclusive = true;
            Assert.Contains("(uv.MRN = @Filter0) AND (uv.LastName LIKE @Filter1 + '%') AND", BuildSql(query).statement);
        }

        [Fact]
        public void TheTwoQuerySearchNarrowsToTheGivenTrackingNumber()
        {
            var query = new SearchQuery { UserID = "jdoe", TimeFrame = SearchRelativeTimeFrameEnum.LastWeek };
            // No database is named, so the first step fails and reports the statement it ran.
            var error = Assert.Throws<InvalidOperationException>(() =>
                new SearchDataAccess(string.Empty, new TrackerConfiguration()).SetupAdvancedSearchTwoQueryTracker(query, 42, 1052));

            Assert.Contains("AND uv.TrackNo = @TrackingNumber", error.Message);
        }

        [Fact]
        public void TheHtmlFilterDescriptionShowsTheTypedTextAsText()
        {
            var filter = TextFilter(StandardSearchFieldTypeEnum.PatientLastName, FilterComparableOperatorEnum.Equal, "Smith & Jones");

            Assert.EndsWith("&quot;<strong>Smith &amp; Jones</strong>&quot;", filter.GetFilterDescriptionHtml(null, null));
            Assert.EndsWith("'Smith & Jones'", filter.GetFilterDescription(null, null));
        }

        [Fact]
        public void SearchRangeUsesTheGivenDatesOrCountsBackFromNow()
        {
            var fixedRange = new SearchQuery
            {
                UserID = "jdoe",
                TimeFrame = SearchRelativeTimeFrameEnum.NotRelative,
                SearchBeginDate = new DateTime(2023, 2, 1, 8, 30, 0),
                SearchEndDate = new DateTime(2023, 3, 15, 17, 0, 0)
            };
            var parameters = BuildSql(fixedRange).parameters;
            Assert.Equal(fixedRange.SearchBeginDate, DateTime.Parse(parameters["BeginDate"]));
            Assert.Equal(fixedRange.SearchEndDate, DateTime.Parse(parameters["EndDate"]));

            var lastWeek = new SearchQuery { UserID = "jdoe", TimeFrame = SearchRelativeTimeFrameEnum.LastWeek, SearchBeginDate = new DateTime(2000, 1, 1) };
            parameters = BuildSql(lastWeek).parameters;
            var end = DateTime.Parse(parameters["EndDate"]);
            Assert.InRange(end, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(end.AddDays(-7), DateTime.Parse(parameters["BeginDate"]));

            var today = new SearchQuery { UserID = "jdoe", TimeFrame = SearchRelativeTimeFrameEnum.TodayOnly };
            Assert.Equal(DateTime.Today, DateTime.Parse(BuildSql(today).parameters["BeginDate"]));
        }

        [Fact]
        public void DateFiltersCompareWholeDaysOrARelativeSpanEndingNow()
        {
            var query = new SearchQuery { UserID = "jdoe", TimeFrame = SearchRelativeTimeFrameEnum.AtAnyTime };
            query.Filters.IsInclusive = true;
            query.Filters.AddFilter(new FilterOptionItem
            {
                Category = StandardSearchFieldTypeEnum.AdmitDate,
                Comparison = FilterComparableOperatorEnum.Equal,
                ComparisonValueType = SearchFieldFormatEnum.Date,
                ComparisonDateValue = new DateTime(2024, 5, 6, 13, 45, 0)
            });
            query.Filters.AddFilter(new FilterOptionItem
            {
                Category = StandardSearchFieldTypeEnum.CompletedOnDateTime,
                Comparison = FilterComparableOperatorEnum.Between,
                ComparisonValueType = SearchFieldFormatEnum.DateRange,
                ComparisonTimespanValue = SearchRelativeTimeFrameEnum.LastThirtyDays
            });

            var (parameters, statement) = BuildSql(query);

            Assert.Contains("(uv.AdmitDate >= @Filter0 AND uv.AdmitDate < @Filter1)", statement);
            Assert.Equal(new DateTime(2024, 5, 6), DateTime.Parse(parameters["Filter0"]));
            Assert.Equal(new DateTime(2024, 5, 7), DateTime.Parse(parameters["Filter1"]));
            Assert.Contains("(uv.CompletedDate >= DATEADD(day, -@Filter2, GETDATE()) AND uv.CompletedDate <= GETDATE())", statement);
            Assert.Equal("30", parameters["Filter2"]);
        }
    }
}
