/*
 * Turns handler Result objects and ApiException into Web API HttpResponseMessage objects. The
 * general overload checks the runtime type and forwards to a typed overload for byte-array
 * attachments, strings, JToken or JObject; any other result gets a plain string body. Each path
 * uses the result's own status code when one is set, or else 500 on failure and 200 on success. It
 * then copies the result's extra headers onto the response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using Newtonsoft.Json.Linq;

namespace eDocument.Api
{
    public static class ResultExtensions
    {
        public static HttpResponseMessage ToHttpResponseMessage(this Result result, HttpRequestMessage request)
        {
            if (result == null) throw new ArgumentNullException(nameof(result));
            if (request == null) throw new ArgumentNullException(nameof(request));

            HttpResponseMessage response;
            // The type tests run in order and the first match wins; a result that matches none of
            // them falls to the else branch.
            if (result is AttachmentResult<byte[]>)
            {
                response = ToHttpResponseMessage((AttachmentResult<byte[]>) result, request);
            }
            else if (result is Result<string>)
            {
                response = ToHttpResponseMessage((Result<string>) result, request);
            }
            else if (result is Result<JToken>)
            {
                response = ToHttpResponseMessage((Result<JToken>) result, request);
            }
            else if (result is Result<JObject>)
            {
                response = ToHttpResponseMessage((Result<JObject>) result, request);
            }
            else
            {
                response = request.CreateResponse();

                if (!result.IsSuccess)
                {
                    // Example: a failed result with no status code and no message becomes a 500
                    // with the body "no-message".
                    response.StatusCode = result.StatusCode ?? HttpStatusCode.InternalServerError;
                    response.Content = new StringContent(result.Message ?? "no-message");
                }
                else
                {
                    response.StatusCode = result.StatusCode ?? HttpStatusCode.OK;
                    response.Content = new StringContent(result.GetContent());
                }

                AddHeaders(result, response);
            }
          
            return response;
        }

        private static void AddHeaders(Result result, HttpResponseMessage response)
        {
            // A null or empty header list adds nothing; Headers.Add throws
            // InvalidOperationException for content headers such as Content-Type, so only response
            // headers belong in this list.
            if (result.Headers != null && result.Headers.Count > 0)
            {
                foreach (var header in result.Headers)
                    response.Headers.Add(header.Item1, header.Item2);
            }
        }

        public static HttpResponseMessage ToHttpResponseMessage(this AttachmentResult<byte[]> result, HttpRequestMessage request)
        {
            var response = request.CreateResponse();

            if (!result.IsSuccess)
            {
                response.StatusCode = result.StatusCode ?? HttpStatusCode.InternalServerError;
                // A placeholder body is written when a failure has no message, as in the generic path.
                response.Content = new StringContent(result.Message ?? "no-message");
            }
            else
            {
                response.StatusCode = result.StatusCode ?? HttpStatusCode.OK;
                response.Content = new ByteArrayContent(result.Content);
                // Marks the body as a download under the result's file name, and the result's
                // content type replaces the default one.
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
                response.Content.Headers.ContentDisposition.FileName = result.FileName;
                response.Content.Headers.ContentType = new MediaTypeHeaderValue(result.ContentType);
            }
            AddHeaders(result, response);

            return response;
        }

        public static HttpResponseMessage ToHttpResponseMessage(this Result<string> result, HttpRequestMessage request)
        {
            var response = request.CreateResponse();

            if (!result.IsSuccess)
            {
                response.StatusCode = result.StatusCode ?? HttpStatusCode.InternalServerError;
                response.Content = new StringContent(result.Message ?? "no-message");
            }
            else
            {
                response.StatusCode = result.StatusCode ?? HttpStatusCode.OK;
                // Unlike the generic path, success here sets an explicit UTF-8 text/plain content
                // type.
                response.Content = new StringContent(result.Content, System.Text.Encoding.UTF8, "text/plain");
            }

            AddHeaders(result, response);

            return response;
        }


        public static HttpResponseMessage ToHttpResponseMessage(this Result<JObject> result, HttpRequestMessage request)
        {
            // Both JSON overloads share one helper and pass Content as a JToken, which works
            // because JObject derives from JToken.
            return ToHttpResponseMessage(result, result.Content, request);
        }

        public static HttpResponseMessage ToHttpResponseMessage(this Result<JToken> result, HttpRequestMessage request)
        {
            return ToHttpResponseMessage(result, result.Content, request);
        }

        private static HttpResponseMessage ToHttpResponseMessage(Result result, JToken jToken, HttpRequestMessage request)
        {
            var response = request.CreateResponse();

            if (!result.IsSuccess)
            {
                response.StatusCode = result.StatusCode ?? HttpStatusCode.InternalServerError;
                // Unlike the other failure paths, a blank or whitespace message leaves the
                // response with no body instead of "no-message".
                if(!string.IsNullOrWhiteSpace(result.Message)) response.Content = new StringContent(result.Message);
            }
            else
            {
                response.StatusCode = result.StatusCode ?? HttpStatusCode.OK;
                // JToken.ToString() gives indented JSON text, which is sent as UTF-8
                // application/json.
                response.Content = new StringContent(jToken.ToString(), System.Text.Encoding.UTF8, "application/json");
            }

            AddHeaders(result, response);

            return response;
        }

        public static HttpResponseMessage ToHttpResponseMessage(this ApiException ex, HttpRequestMessage request)
        {
            var response = request.CreateResponse();
            // The exception supplies the status code directly, with no default, and its message
            // becomes the body.
            response.StatusCode  = ex.StatusCode;
            response.Content = new StringContent(ex.Message);
            
            // The headers are added with no null check, so ex.Headers must hold a collection, even
            // if that collection is empty.
            foreach (var entry in ex.Headers)
                response.Headers.Add(entry.Item1, entry.Item2);  

            return response;
        }
    }
}
