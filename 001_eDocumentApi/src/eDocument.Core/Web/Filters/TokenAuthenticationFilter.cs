using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using eDocument.Oidc;

namespace eDocument.Core.Web.Filters
{
    /// <summary>
    /// The action needs a logged-in user: a request without a valid token, or whose session was logged out, is
    /// refused with 401. With useTransaction the action runs in one transaction, committed when it succeeds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class TokenAuthenticationFilter : ActionFilterAttribute, IAuthenticationFilter
    {
        private const string TransactionKey = "eDocument.TokenAuthenticationFilter.Transaction";

        public TokenAuthenticationFilter(bool useTransaction = false)
        {
            UseTransaction = useTransaction;
        }

        public bool UseTransaction { get; }

        /// <summary>Set by the container's filter provider.</summary>
        public IApiUserProvider ApiUserProvider { get; set; }

        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            ApiUser apiUser = ApiUserProvider.GetApiUser(context.ActionContext);
            if (apiUser == null || string.IsNullOrWhiteSpace(apiUser.IdHashed) || SingleLogOut.IsLoggedOut(apiUser.SessionIndex))
            {
                context.ErrorResult = new AuthenticationFailureResult("Missing or invalid token.", context.Request, HttpStatusCode.Unauthorized);
                return Task.CompletedTask;
            }

            context.Principal = apiUser.ToPrincipal();
            context.ActionContext.RequestContext.Principal = context.Principal;
            return Task.CompletedTask;
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // The actions run synchronously, on the thread of this filter. A scope with async flow is not used: Mono
            // commits its transaction twice and fails every completed scope.
            if (UseTransaction)
                actionContext.Request.Properties[TransactionKey] = new TransactionScope();
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (!actionExecutedContext.Request.Properties.TryGetValue(TransactionKey, out object value)) return;
            using (var transaction = (TransactionScope)value)
            {
                if (actionExecutedContext.Exception == null) transaction.Complete();
            }
        }
    }
}
