using System.Web.Http.Controllers;
using eDocument.Api.Common;

namespace eDocument.Core.Web
{
    public interface IApiUserProvider
    {
        /// <summary>The user of the request's token, or null when it has none or it is not valid.</summary>
        ApiUser GetApiUser(HttpActionContext actionContext);
    }

    /// <summary>
    /// Reads the token from the Authorization header (Bearer) or else from the JWT cookie, and checks it with the
    /// API's token key.
    /// </summary>
    public class WebApiUserProvider : IApiUserProvider
    {
        private readonly IConfigurationSettings _configurationSettings;

        public WebApiUserProvider(IConfigurationSettings configurationSettings)
        {
            _configurationSettings = configurationSettings;
        }

        public ApiUser GetApiUser(HttpActionContext actionContext)
        {
            var request = actionContext.Request;
            var authorization = request.Headers.Authorization;
            string token = authorization != null && authorization.Scheme.Equals("Bearer", System.StringComparison.OrdinalIgnoreCase)
                ? authorization.Parameter
                : JwtCookie.Get(request, _configurationSettings.JwtCookieName);
            return ApiUser.FromToken(token, _configurationSettings.JwtTokenKey);
        }
    }
}
