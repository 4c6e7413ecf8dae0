using System.Net;
using System.Web.Http.Filters;
using Common.Logging;
using eDocument.Api;
using eDocument.Api.Core.Handlers;

namespace eDocument.Core.Web.Filters
{
    /// <summary>
    /// Logs an exception that leaves an action and answers it as an ApiException: with its own status code,
    /// message and headers, or 500 and the message for any other exception.
    /// </summary>
    public class ApiExceptionFilterAttribute : ExceptionFilterAttribute
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ApiExceptionFilterAttribute).FullName);

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            var exception = actionExecutedContext.Exception;
            Log.Error($"{actionExecutedContext.Request.Method} {actionExecutedContext.Request.RequestUri}: {exception.Message}", exception);

            var apiException = exception as ApiException ?? new ApiException(HttpStatusCode.InternalServerError, exception.Message, exception);
            actionExecutedContext.Response = apiException.ToHttpResponseMessage(actionExecutedContext.Request);
        }
    }
}
