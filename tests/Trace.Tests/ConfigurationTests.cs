using LandaRen.Core.Configuration;
using LandaRen.Core.Configuration.Settings;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Trace.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Reads the program's appSettings alone: the database rows layered over them need SQL Server.
        /// </summary>
        private sealed class AppSettingsExportConfiguration : ExportConfiguration
        {
            public override void Initialize(ConfigurationOptions options)
            {
                Options = options;
                Config = new ConfigurationBuilder().LoadWebConfiguration().Build();
            }
        }

        [Fact]
        public void Web_config_source_loads_the_app_settings()
        {
            var config = new ConfigurationBuilder().LoadWebConfiguration().Build();

            Assert.Equal("125", config["PDF_ZOOM_PERCENT"]);
            Assert.Equal("/srv/trace/xslt", config["TRANSFER_QUEUE_FILL_XSLT_PATH"]);
            Assert.Null(config["NOT_A_SETTING"]);
        }

        [Fact]
        public void Export_configuration_types_settings_and_falls_back_to_defaults()
        {
            var export = new AppSettingsExportConfiguration();
            export.Initialize(new ConfigurationOptions());

            Assert.Equal(125, export.PdfZoomPercent);
            Assert.True(export.IsOutputXmlFileOnly);
            Assert.Equal("/srv/trace/xslt", export.TransferQueueFillXsltPath);
            Assert.Equal(100, export.TransferProcessBatchSize);
            Assert.Equal(30, export.TransferQueueFillDaysBackToPullRecords);
            Assert.True(export.IsServiceActive);
            Assert.Equal(string.Empty, export.CustomFooterFormat);
        }
    }
}
