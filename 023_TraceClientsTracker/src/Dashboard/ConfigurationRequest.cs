/*
 * Carries a single client configuration string in a request.
 */
namespace Trace.Clients.Tracker.Dashboard
{
    public class ConfigurationRequest
    {
        public string ClientConfiguration { get; set; }
    }
}
