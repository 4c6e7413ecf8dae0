using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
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

        [Fact]
        public void AStoredEntryLoadsOnlyTheTypesASearchHolds()
        {
            var query = new SearchQuery { UserID = "jdoe" };
            query.Filters.AddFilter(new FilterOptionItem { CustomFieldType = Trace.Common.CustomFields.FieldTypeEnum.Text });
            Assert.Single(query.Filters.FilterCollection);

            var loaded = Favorites.DecodeQuery(Favorites.EncodeQuery(query));
            Assert.Equal(Trace.Common.CustomFields.FieldTypeEnum.Text, loaded.Filters.FilterCollection[0].CustomFieldType);

            // An entry holding anything but a search is refused before any object of it is made.
            using (var ms = new MemoryStream())
            {
                using (var encoder = new DeflateStream(ms, CompressionMode.Compress, false))
                {
                    new BinaryFormatter().Serialize(encoder, new Version(1, 2));
                }
                Assert.Throws<SerializationException>(() => Favorites.DecodeQuery(ms.ToArray()));
            }
        }
    }
}
