/*
 * The builder calls this source to create a provider that reads appSettings.
 */
using Microsoft.Extensions.Configuration;

namespace LandaRen.Core.Configuration
{
    public class WebConfigSource : IConfigurationSource
    {
        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            return new WebConfigProvider();
        }
    }
}
