using System;
using System.Net;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace eDocument.Core.Web.Filters
{
    /// <summary>
    /// On a controller behind ApiFilter: with requireToken, a request that ApiFilter did not authenticate is refused
    /// with 401.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class TokenFilterConfigAttribute : AuthorizationFilterAttribute
    {
        public TokenFilterConfigAttribute(bool requireToken)
        {
            RequireToken = requireToken;
        }

        public bool RequireToken { get; }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            if (RequireToken && ApiUser.FromPrincipal(actionContext.RequestContext.Principal) == null)
                actionContext.Response = new AuthenticationFailureResult("Missing or invalid token.", actionContext.Request, HttpStatusCode.Unauthorized)
                    .ExecuteAsync(System.Threading.CancellationToken.None).Result;
        }
    }
}
