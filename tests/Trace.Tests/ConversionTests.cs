using System;
using LandaRen.Core.Utilities;
using Xunit;

namespace Trace.Tests
{
    public class ConversionTests
    {
        [Theory]
        [InlineData("true", true)]
        [InlineData(" Y ", true)]
        [InlineData("1", true)]
        [InlineData("-3", true)]
        [InlineData("off", false)]
        [InlineData("0", false)]
        [InlineData("maybe", false)]
        [InlineData("", false)]
        public void ToBool_reads_setting_text(string text, bool expected)
        {
            Assert.Equal(expected, Change.ToBool(text));
        }

        [Fact]
        public void ToBool_falls_back_to_the_default_for_missing_or_unreadable_values()
        {
            Assert.True(Change.ToBool(null, true));
            Assert.True(Change.ToBool(DBNull.Value, true));
            Assert.True(Change.ToBool("maybe", true));
            Assert.False(Change.ToBool("no", true));
            Assert.True(Change.ToBool(2.5m));
        }

        [Fact]
        public void ToInt_and_ToNullableInt_take_whole_numbers_only()
        {
            Assert.Equal(42, " 42 ".ToInt());
            Assert.Equal(-1, Change.ToInt("1.5", -1));
            Assert.Equal(-1, Change.ToInt(DBNull.Value, -1));
            Assert.Equal(7, ((object)7L).ToInt());
            Assert.Equal(0, Change.ToInt("99999999999"));
            Assert.Null(Change.ToNullableInt("abc"));
            Assert.Null(Change.ToNullableInt(null));
            Assert.Equal(12, "12".ToNullableInt());
        }

        [Theory]
        [InlineData("1-3,5", new[] { 1, 2, 3, 5 })]
        [InlineData(" 2 ; 4 - 5 ", new[] { 2, 4, 5 })]
        [InlineData("8-6", new[] { 8, 7, 6 })]
        [InlineData("3-3", new[] { 3 })]
        [InlineData("0,x,2-,-1,4", new[] { 4 })]
        [InlineData("", new int[0])]
        [InlineData(null, new int[0])]
        public void ParsePageRange_expands_lists_and_ranges(string range, int[] expected)
        {
            Assert.Equal(expected, NumUtil.ParsePageRange(range));
        }

        [Fact]
        public void IsInteger_rejects_fractions_and_non_numbers()
        {
            Assert.True(NumUtil.IsInteger(12.0));
            Assert.True(NumUtil.IsInteger(-3));
            Assert.False(NumUtil.IsInteger(12.5));
            Assert.False(NumUtil.IsInteger(double.NaN));
            Assert.False(NumUtil.IsInteger(double.PositiveInfinity));
        }

        [Theory]
        [InlineData("Provider=SQLOLEDB;Server=127.0.0.1;Database=aldavo;Integrated Security=SSPI", "Data Source=127.0.0.1;Initial Catalog=aldavo;Integrated Security=True")]
        [InlineData("  \"Data Source=127.0.0.1;User ID=trace;Password=pw\"  ", "Data Source=127.0.0.1;User ID=trace;Password=pw")]
        [InlineData(null, "")]
        [InlineData("   ", "")]
        [InlineData("not a connection string", "not a connection string")]
        public void SanitizeConnectionString_gives_SqlClient_form(string input, string expected)
        {
            Assert.Equal(expected, input.SanitizeConnectionString());
        }

        [Fact]
        public void Date_helpers_give_month_day_and_quarter_boundaries()
        {
            Assert.Equal(new DateTime(2024, 2, 1), DateUtilities.GetStartOfMonth(2, 2024));
            Assert.Equal(new DateTime(2024, 2, 29), new DateTime(2024, 2, 29, 23, 59, 59).GetStartOfDay());

            var start = DateUtilities.GetStartOfCurrentQuarter();
            var end = DateUtilities.GetEndOfCurrentQuarter();
            Assert.Equal(1, start.Day);
            Assert.Equal(0, (start.Month - 1) % 3);
            Assert.InRange(DateTime.Today, start, end.AddTicks(-1));
            Assert.Equal(start.AddMonths(3), end);

            var ago = 30.Days().Ago();
            Assert.InRange((DateTime.Now - ago).TotalDays, 29.99, 30.01);
        }

        [Fact]
        public void RemoveInvalidXmlElementNameChars_leaves_a_usable_element_name()
        {
            var name = "1st Visit #".RemoveInvalidXmlElementNameChars();
            Assert.Equal("stVisit", name);
            System.Xml.XmlConvert.VerifyName(name);
            Assert.Equal(string.Empty, "123".RemoveInvalidXmlElementNameChars());
        }
    }
}
