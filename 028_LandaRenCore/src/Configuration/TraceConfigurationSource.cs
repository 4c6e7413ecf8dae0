using Microsoft.Extensions.Configuration;

namespace LandaRen.Core.Configuration
{
    /// <summary>
    /// Class combines the windows-compatible Microsoft.Extensions.Configuration with the Weblink6 configuration database injection.
    /// </summary>
    public class TraceConfigurationSource : IConfigurationSource
    {
        public readonly ConfigurationOptions Settings;
        public TraceConfigurationSource(ConfigurationOptions config)
            => Settings = config;

        /// <summary>
        /// Each Build creates a new provider that shares this same options instance, so later
        /// changes to it affect the next Load.
        /// </summary>
        public IConfigurationProvider Build(IConfigurationBuilder builder)
            => new TraceConfigurationProvider(this);
    }
}
