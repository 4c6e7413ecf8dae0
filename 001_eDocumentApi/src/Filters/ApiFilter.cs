/*
 * Authenticates each request from the user that ApiUserProvider extracts, and after the action
 * turns returned Result values into their own HTTP responses. A user that is found becomes the
 * request principal, which controllers read back through ApiUser.FromPrincipal(User). When no user
 * is found, the request stays anonymous without an error, so other filters or the action decide
 * access. ApiUserProvider is a settable property and must be assigned before use.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Api.Core.Handlers;
using eDocument.Model;
using Common.Logging;
using eDocument.Core.Web.Token;
using eDocument.Server;
using eDocument.Server.Common;
using eDocument.Oidc;

namespace eDocument.Api.Filters
{
	/// <summary>
	/// Authentication rules
	/// 
	///		Authentication based on Jwt Token
	/// </summary>
	public class ApiFilter : ActionFilterAttribute, IAuthenticationFilter
    {
        public IApiUserProvider ApiUserProvider { get; set; }
        public string TokenCookieName { get; set; }

        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            var apiUser = ApiUserProvider.GetApiUser(context.ActionContext);
            if (apiUser != null)
            {
                //is this session already logged out?
                if (SingleLogOut.IsLoggedOut(apiUser.SessionIndex))
                {
                    // For a session that is already logged out, the JWT cookie is removed, with
                    // the secure flag set when the request uses HTTPS, and no principal is
                    // attached.
                    JwtCookie.Remove(ServerConfigurationSettings.Instance.JwtCookieName, ServerConfigurationSettings.Instance.JwtCookieDomain,
                        context.Request.RequestUri.Scheme == Uri.UriSchemeHttps);
                    return Task.CompletedTask;
                }

                if (string.IsNullOrWhiteSpace(apiUser.IdHashed))
                {
                    // This check runs after the logout test, so a logged-out session never reaches
                    // this 400 response.
                    context.ErrorResult = new AuthenticationFailureResult("Empty username not allowed.", context.Request,
                        HttpStatusCode.BadRequest);
                    return Task.CompletedTask;
                }

                context.Principal = apiUser.ToPrincipal();
                // The principal is set on both the authentication context and the request context
                // so that later code sees the same principal.
                context.ActionContext.RequestContext.Principal = context.Principal;
            }
            return Task.CompletedTask;
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Exception != null)
                return;

            // Only ObjectContent whose value is a Result is rewritten, and other responses and
            // failed actions pass through unchanged.
            var result = actionExecutedContext.Response?.Content as ObjectContent;
            if (result?.Value is Result)
            {
                var data = (Result) result.Value;
                actionExecutedContext.Response = data.ToHttpResponseMessage(actionExecutedContext.Request);
            }
        }
    }
}
