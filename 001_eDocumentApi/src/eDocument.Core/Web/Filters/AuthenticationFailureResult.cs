using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace eDocument.Core.Web.Filters
{
    /// <summary>The answer to a request whose authentication failed: the status code with the reason as its text.</summary>
    public class AuthenticationFailureResult : IHttpActionResult
    {
        public AuthenticationFailureResult(string reasonPhrase, HttpRequestMessage request, HttpStatusCode statusCode)
        {
            ReasonPhrase = reasonPhrase;
            Request = request;
            StatusCode = statusCode;
        }

        public string ReasonPhrase { get; }
        public HttpRequestMessage Request { get; }
        public HttpStatusCode StatusCode { get; }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            var response = new HttpResponseMessage(StatusCode)
            {
                RequestMessage = Request,
                ReasonPhrase = ReasonPhrase,
                Content = new StringContent(ReasonPhrase ?? string.Empty)
            };
            return Task.FromResult(response);
        }
    }
}
