/*
 * Credential kinds with fixed numbers starting at 2; no member has value 0 or 1.
 */
namespace Trace.Common.Credentials
{
    public enum CredentialType
    {

        RabbitMQ = 2,
        AzureDocumentIndexingApi = 3, 
        IguanaInbound = 4
    }
}
