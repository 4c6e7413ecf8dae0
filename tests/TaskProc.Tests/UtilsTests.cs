using Utils;
using Xunit;

namespace TaskProc.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void MeasurementConvertsMillimetresToInchesAndPixels()
        {
            var m = new Measurement();
            m.FromMM(25.4M);
            Assert.Equal(1M, m.Value);
            Assert.Equal(96M, m.ToPixel());
            m.ConvertTo(Measurement.Unit.CM);
            Assert.Equal(2.54M, m.Value);
            Assert.Equal(Measurement.Unit.CM, m.ValueUnit);
        }

        [Fact]
        public void FuzzyComparisonTreatsTheOpenBandAsEqual()
        {
            Assert.True(FuzzyComparison.Equals(1.00M, 1.008M));
            Assert.False(FuzzyComparison.Equals(1.00M, 1.009M));
            Assert.False(FuzzyComparison.ConditionIsTrue(FuzzyComparison.Condition.GT, 1.008M, 1.00M));
            Assert.True(FuzzyComparison.ConditionIsTrue(FuzzyComparison.Condition.LE, 1.008M, 1.00M));
            Assert.True(FuzzyComparison.ConditionIsTrue(FuzzyComparison.Condition.GT, 1.02M, 1.00M));
        }
    }
}
