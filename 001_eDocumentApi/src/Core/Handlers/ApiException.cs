using System;
using System.Collections.Generic;
using System.Net;

namespace eDocument.Api.Core.Handlers
{
    /// <summary>A failure that is answered to the caller with its own status code, message and headers.</summary>
    public class ApiException : Exception
    {
        public ApiException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public ApiException(HttpStatusCode statusCode, string message, Exception innerException) : base(message, innerException)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }

        public List<Tuple<string, string>> Headers { get; } = new List<Tuple<string, string>>();
    }
}
