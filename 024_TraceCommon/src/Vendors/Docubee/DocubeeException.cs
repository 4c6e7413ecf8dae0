/*
 * Carries the HTTP status, response body, request URL and request JSON of a failed Docubee call,
 * so the caller can inspect them after catching it. The three constructors set the same four
 * properties and differ only in whether they pass a message and inner exception to the base
 * Exception. RequestContent is null for calls that send no JSON, such as uploads and downloads.
 */
using System;
using System.Net;

namespace Trace.Common.Vendors.Docubee
{
	public class DocubeeException : Exception
	{
		public DocubeeException(HttpStatusCode statusCode, string responseContent, string url, string requestContent = null)
		{
			this.StatusCode = statusCode;
			this.ResponseContent = responseContent;
			this.Url = url;
			this.RequestContent = requestContent;
		}

		public DocubeeException(HttpStatusCode statusCode, string responseContent, string message, string url, string requestContent = null) : base(message)
		{
			this.StatusCode = statusCode;
			this.ResponseContent = responseContent;
			this.Url = url;
			this.RequestContent = requestContent;
		}

		public DocubeeException(HttpStatusCode statusCode, string responseContent, string message, Exception innerException, string url, string requestContent = null) : base(message, innerException) 
		{
			this.StatusCode = statusCode;
			this.ResponseContent = responseContent;
			this.Url = url;
			this.RequestContent = requestContent;
		}

		public HttpStatusCode StatusCode { get; set; }
		public string ResponseContent { get; set; }
		public string Url { get; set; }
		public string RequestContent { get; set; }
	}
}
