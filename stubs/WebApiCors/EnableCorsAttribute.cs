// Stands in for System.Web.Http.Cors (Microsoft.AspNet.WebApi.Cors): EnableCorsAttribute and HttpConfiguration.EnableCors,
// answering CORS requests in a message handler from the configured policy.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Cors;

namespace System.Web.Http.Cors
{
    public interface ICorsPolicyProvider
    {
        Task<CorsPolicy> GetCorsPolicyAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class EnableCorsAttribute : Attribute, ICorsPolicyProvider
    {
        private readonly CorsPolicy _policy = new CorsPolicy();

        /// <summary>Each argument is a comma-separated list; "*" allows any.</summary>
        public EnableCorsAttribute(string origins, string headers, string methods, string exposedHeaders)
        {
            if (string.IsNullOrEmpty(origins)) throw new ArgumentNullException(nameof(origins));
            _policy.AllowAnyOrigin = Fill(origins, _policy.Origins);
            _policy.AllowAnyHeader = Fill(headers, _policy.Headers);
            _policy.AllowAnyMethod = Fill(methods, _policy.Methods);
            Fill(exposedHeaders, _policy.ExposedHeaders);
        }

        public System.Collections.Generic.IList<string> Origins => _policy.Origins;

        public bool SupportsCredentials
        {
            get => _policy.SupportsCredentials;
            set => _policy.SupportsCredentials = value;
        }

        public Task<CorsPolicy> GetCorsPolicyAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(_policy);
        }

        private static bool Fill(string list, System.Collections.Generic.IList<string> target)
        {
            if (string.IsNullOrWhiteSpace(list)) return false;
            if (list.Trim() == "*") return true;
            foreach (var item in list.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                target.Add(item);
            return false;
        }
    }

    public static class HttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration, ICorsPolicyProvider defaultPolicyProvider)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(defaultPolicyProvider));
        }
    }

    /// <summary>
    /// Adds the Access-Control headers to answers for allowed origins (preflight requests are answered before
    /// Web API by the site's own OPTIONS module).
    /// </summary>
    public class CorsMessageHandler : DelegatingHandler
    {
        private readonly ICorsPolicyProvider _policyProvider;

        public CorsMessageHandler(ICorsPolicyProvider policyProvider)
        {
            _policyProvider = policyProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string origin = request.Headers.TryGetValues("Origin", out var values) ? values.FirstOrDefault() : null;
            if (origin == null)
                return await base.SendAsync(request, cancellationToken);

            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            CorsPolicy policy = await _policyProvider.GetCorsPolicyAsync(request, cancellationToken);
            string allowedOrigin = policy?.AllowedOrigin(origin);
            if (allowedOrigin == null) return response;

            response.Headers.Add("Access-Control-Allow-Origin", allowedOrigin);
            if (policy.SupportsCredentials) response.Headers.Add("Access-Control-Allow-Credentials", "true");
            if (policy.ExposedHeaders.Count > 0)
                response.Headers.Add("Access-Control-Expose-Headers", string.Join(",", policy.ExposedHeaders));
            return response;
        }
    }
}
