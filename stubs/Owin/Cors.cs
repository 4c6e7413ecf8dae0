// Stands in for Microsoft.Owin.Cors and the request type its policy resolver receives (Microsoft.Owin). The options are
// kept by the branch that uses them; the only such branch here is the SignalR one, which has no transport (see stubs/SignalR).
using System;
using System.Threading.Tasks;
using System.Web.Cors;

namespace Microsoft.Owin
{
    public interface IOwinRequest
    {
    }
}

namespace Microsoft.Owin.Cors
{
    public interface ICorsPolicyProvider
    {
        Task<CorsPolicy> GetCorsPolicyAsync(IOwinRequest request);
    }

    public class CorsPolicyProvider : ICorsPolicyProvider
    {
        public Func<IOwinRequest, Task<CorsPolicy>> PolicyResolver { get; set; }

        public Task<CorsPolicy> GetCorsPolicyAsync(IOwinRequest request)
        {
            return PolicyResolver(request);
        }
    }

    public class CorsOptions
    {
        public ICorsPolicyProvider PolicyProvider { get; set; }
    }
}
