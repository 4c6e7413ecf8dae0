/*
 * Extension methods that add the database settings source or the config file appSettings source to
 * a configuration builder, returning the builder so calls can chain.
 */
using Microsoft.Extensions.Configuration;

namespace LandaRen.Core.Configuration
{
    public static class TraceConfigurationExtensions
    {
        public static IConfigurationBuilder LoadTraceConfiguration(this IConfigurationBuilder builder, ConfigurationOptions config)
        {
            return builder.Add(new TraceConfigurationSource(config));
        }

        public static IConfigurationBuilder LoadWebConfiguration(this IConfigurationBuilder builder)
        {
            return builder.Add(new WebConfigSource());
        }
    }
}
