using LandaRen.Core.Servers;

namespace Trace.Integration.Lib.Api.Configuration
{
    /// <summary>
    /// The server and the settings the integration API services read.
    /// </summary>
    public interface IConfigurationProvider
    {
        Server Server { get; }
        string EpicDecryptionKey { get; }
        bool ConvertAutoIndexTimestampToServerTimezone { get; }
    }
}
