using System.Linq;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Lib.Api.Configuration
{
    public class TraceConfigurationProvider : IConfigurationProvider
    {
        #region Application Configuration Settings

        private const string EPIC_DECRYPTION_KEY = "EPIC_DECRYPTION_KEY";
        private const string CONVERT_AUTO_INDEX_TIMESTAMP_TO_SERVER_TIMEZONE = "CONVERT_AUTO_INDEX_TIMESTAMP_TO_SERVER_TIMEZONE";

        #endregion

        #region Public Properties

        /// <summary>
        /// The server object that simplifies access to Trace server connection strings.
        /// </summary>
        /// <value>
        /// A LandaRen.Core.Servers.Server instance.
        /// </value>
        public Server Server { get; private set; }
        /// <summary>
        /// The key to use to decrypt stored EPIC Webservice passwords.
        /// </summary>
        /// <value>
        /// The string containing the key to use to decrypt stored EPIC passwords.
        /// </value>
        public string EpicDecryptionKey { get; private set; }
        /// <summary>
        /// Denotes whether or not Trace should convert the timestamp provided in the events coming
        /// from the autoindexer to its local server timezone.
        /// </summary>
        public bool ConvertAutoIndexTimestampToServerTimezone { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the Server configuration into memory, then reads the application configuration
        /// from Trace's Configuration table. If nothing is specified, default values will be used.
        /// </summary>
        public TraceConfigurationProvider()
        {
            // Server must be built first because ApplicationConfig reads its settings through it.
            Server = new Server();

            var appConfig = new ApplicationConfig(this.Server);

            // Both settings come from the SystemHidden group; without a stored value the key is
            // empty and conversion is off.
            EpicDecryptionKey = appConfig.GetSettingValue(ApplicationConfigTypes.SystemHidden, TraceConfigurationProvider.EPIC_DECRYPTION_KEY, string.Empty);
            // The default is passed as the text of false so that Change.ToBool sees the same
            // string form as a stored value.
            ConvertAutoIndexTimestampToServerTimezone = Change.ToBool(appConfig.GetSettingValue(ApplicationConfigTypes.SystemHidden, TraceConfigurationProvider.CONVERT_AUTO_INDEX_TIMESTAMP_TO_SERVER_TIMEZONE, false.ToString()));
        }

        #endregion
    }
}
