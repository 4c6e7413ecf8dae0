/*
 * Names the server and application whose settings the database configuration loads.
 */
using LandaRen.Core.Servers;

namespace LandaRen.Core.Configuration
{
    public class ConfigurationOptions
    {
        public Server CurrentServer { get; set; }
        
        public ConfigurationType Application { get; set; }
    }
}
