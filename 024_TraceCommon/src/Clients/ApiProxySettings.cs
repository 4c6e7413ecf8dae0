namespace Trace.Common.Clients
{
    /// <summary>
    /// Proxy settings handed to ApiBridge by the client; the bridge's requests use the system
    /// proxy, so no setting is read from it.
    /// </summary>
    public class ApiProxySettings
    {
    }
}
