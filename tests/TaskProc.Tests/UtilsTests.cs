using System.Collections.Generic;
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

        [Fact]
        public void PaperParsesNamesAndCustomSizesAndFindsFormatsBySize()
        {
            decimal w = 0, h = 0;
            Assert.Equal(Paper.Format.Custom, Paper.ParseString("custom:8.5x11.25", ref w, ref h));
            Assert.Equal(8.5M, w);
            Assert.Equal(11.25M, h);
            Assert.Equal("Custom:8.5x11.25", Paper.MakeString(Paper.Format.Custom, w, h));
            Assert.Equal(Paper.Format.Unknown, Paper.ParseString("Custom:0x11", ref w, ref h));
            Assert.Equal(-1M, w);
            Assert.Equal(Paper.Format.A4, Paper.ParseString("A4", ref w, ref h));
            Assert.Equal(11.69M, h);
            Assert.Equal("Letter", Paper.MakeString(Paper.Format.ANSI_A));
            // landscape A4 in millimetres
            Assert.Equal(Paper.Format.A4, Paper.GetPaperFormatBySize(297, 210, Measurement.Unit.MM));
            Assert.Equal(Paper.Format.Custom, Paper.GetPaperFormatBySize(5, 5));
        }

        [Fact]
        public void IniFileKeepsSlotsQuotesAndTypes()
        {
            var ini = new IniFile("; comment\r\n[Query]\r\nFilepath = \"/tmp/a, b.pdf\" \r\nCopies=x\r\nSetHelper_FC_PDF=hid_adobereader,0\r\n" +
                                  "TrayIdForPages=1-3,260,4-,261\r\nPrintCutMarks=yes\r\nCoverPageTemplate=SABpAA==\r\n[EditOper_1]\r\nA=1\r\n");
            Assert.Equal("/tmp/a, b.pdf", ini.GetString("query", "FILEPATH", null));
            Assert.Equal(7, ini.GetInt("Query", "Copies", 7));
            Assert.Equal(HelperId.HID_AdobeReader, ini.GetEnum("Query", "SetHelper_FC_PDF", HelperId.HID_ALL_HELPERS));
            Assert.False(ini.GetBool("Query", "SetHelper_FC_PDF", true, 1));
            Assert.True(ini.GetBool("Query", "PrintCutMarks"));
            Assert.Equal(new Dictionary<string, int> { { "1-3", 260 }, { "4-", 261 } }, ini.Get_StringIntPairsDict("Query", "TrayIdForPages", null));
            Assert.Equal("Hi", ini.GetBlob("Query", "CoverPageTemplate").ToUnicodeString());
            Assert.Null(ini.EnumNames("Missing"));
            Assert.Equal(new[] { "SetHelper_FC_PDF" }, ini.EnumNames("Query", "SetHelper_"));
            Assert.Equal(new[] { "EditOper_1" }, ini.Clone("EditOper_").EnumSections());

            // slots are padded; a value with a comma or a quote is quoted and reads back whole
            ini.SetInt("Result", "F_0", 3, 2);
            ini.SetString("Result", "F_0", "x,\"y\"");
            Assert.Contains("F_0=\"x,\"\"y\"\"\",,3\r\n", ini.ToString());
            var back = new IniFile(ini.ToString());
            Assert.Equal("x,\"y\"", back.GetString("Result", "F_0", null));
            Assert.Equal(3, back.GetInt("Result", "F_0", 0, 2));

            var other = new IniFile("[Query]\r\nCopies=2\r\nNew=1\r\n");
            ini.Add(other, false);
            Assert.Equal(7, ini.GetInt("Query", "Copies", 7));
            Assert.True(ini.EntryExists("Query", "New"));
            ini.CopyEntryFrom(other, "Query", "Copies");
            Assert.Equal(2, ini.GetInt("Query", "Copies", 7));
        }
    }
}
