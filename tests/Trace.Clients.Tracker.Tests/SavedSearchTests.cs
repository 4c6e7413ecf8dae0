using System;
using Trace.Clients.Tracker.Records;
using Trace.Clients.Tracker.Records.Models;
using Xunit;

namespace Trace.Clients.Tracker.Tests
{
    public class SavedSearchTests
    {
        [Fact]
        public void AStoredSearchLoadsBackWithItsFilters()
        {
            var query = new SearchQuery
            {
                UserID = "jdoe",
                TimeFrame = SearchRelativeTimeFrameEnum.NotRelative,
                SearchBeginDate = new DateTime(2024, 1, 2),
                SearchEndDate = new DateTime(2024, 2, 3)
            };
            query.Filters.IsInclusive = true;
            query.Filters.AddFilter(new FilterOptionItem
            {
                Category = StandardSearchFieldTypeEnum.SnoozeDateTime,
                Comparison = FilterComparableOperatorEnum.GreaterThan,
                ComparisonValueType = SearchFieldFormatEnum.Date,
                ComparisonTimespanValue = SearchRelativeTimeFrameEnum.LastTwoWeeks
            });

            var loaded = Favorites.DecodeQuery(Favorites.EncodeQuery(query));

            Assert.Equal("jdoe", loaded.UserID);
            Assert.Equal(query.SearchEndDate, loaded.SearchEndDate);
            Assert.True(loaded.Filters.IsInclusive);
            Assert.Equal(1, loaded.Filters.FilterCount);
            Assert.Equal(StandardSearchFieldTypeEnum.SnoozeDateTime, loaded.Filters[0].Category);
            Assert.Equal(SearchRelativeTimeFrameEnum.LastTwoWeeks, loaded.Filters[0].ComparisonTimespanValue);
            Assert.Throws<ArgumentNullException>(() => Favorites.DecodeQuery(new byte[0]));
        }
    }
}
