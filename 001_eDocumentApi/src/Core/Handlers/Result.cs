using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers
{
    /// <summary>
    /// The outcome of a handler, turned into the HTTP answer by ResultExtensions: a failure answers its status code
    /// (500 if none) and its message, a success its status code (200 if none) and its content.
    /// </summary>
    public class Result
    {
        public Result()
        {
            IsSuccess = true;
        }

        /// <summary>Success when the status code is 2xx.</summary>
        public Result(HttpStatusCode statusCode, string message)
        {
            StatusCode = statusCode;
            IsSuccess = (int)statusCode >= 200 && (int)statusCode < 300;
            Message = message;
        }

        public bool IsSuccess { get; set; }
        public HttpStatusCode? StatusCode { get; set; }
        public string Message { get; set; }

        /// <summary>Response headers, as name and value.</summary>
        public List<Tuple<string, string>> Headers { get; } = new List<Tuple<string, string>>();

        public virtual string GetContent()
        {
            return string.Empty;
        }
    }

    public class Result<T> : Result
    {
        public Result()
        {
        }

        public Result(T content)
        {
            Content = content;
        }

        public Result(HttpStatusCode statusCode, string message) : base(statusCode, message)
        {
        }

        public Result(HttpStatusCode statusCode, T content) : base(statusCode, null)
        {
            Content = content;
        }

        public T Content { get; set; }

        public override string GetContent()
        {
            return Content is string text ? text : JsonConvert.SerializeObject(Content);
        }
    }

    /// <summary>A file to download.</summary>
    public class AttachmentResult<T> : Result<T>
    {
        public AttachmentResult()
        {
        }

        public AttachmentResult(HttpStatusCode statusCode, string message) : base(statusCode, message)
        {
        }

        public AttachmentResult(T content, string fileName, string contentType) : base(content)
        {
            FileName = fileName;
            ContentType = contentType;
        }

        public string FileName { get; set; }
        public string ContentType { get; set; }
    }

    /// <summary>A JSON answer.</summary>
    public class JsonResult : Result<JToken>
    {
        public JsonResult()
        {
        }

        public JsonResult(JToken content) : base(content)
        {
        }

        public JsonResult(HttpStatusCode statusCode, string message) : base(statusCode, message)
        {
        }
    }
}
