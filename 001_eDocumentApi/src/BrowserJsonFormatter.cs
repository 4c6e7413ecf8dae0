/*
 * Lets Web API answer requests that accept text/html, as browsers send, with indented JSON, while
 * the Content-Type header still reports application/json.
 */
using System;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace eDocument.Api
{
    public class BrowserJsonFormatter : JsonMediaTypeFormatter
    {
        public BrowserJsonFormatter()
        {
            this.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
            this.SerializerSettings.Formatting = Formatting.Indented;
        }

        public override void SetDefaultContentHeaders(Type type, HttpContentHeaders headers, MediaTypeHeaderValue mediaType)
        {
            base.SetDefaultContentHeaders(type, headers, mediaType);
            // Replaces the text/html type the base chose, so clients parse the body as JSON.
            headers.ContentType = new MediaTypeHeaderValue("application/json");
        }
    }
}
