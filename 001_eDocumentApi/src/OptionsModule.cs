/*
 * Answers CORS preflight OPTIONS requests at the start of the ASP.NET pipeline and ends them
 * there, so they never reach Web API. In debug mode any requesting origin is echoed back;
 * otherwise only origins in the configured comma-separated list get CORS headers. The static
 * ConfigurationSettings must be assigned before the first OPTIONS request arrives.
 */
using System;
using System.Linq;
using System.Web;
using eDocument.Core.Web;
using Newtonsoft.Json;
using eDocument.Api.Common;

namespace eDocument.Api
{
    public class OptionsModule : IHttpModule
    {
        public static IConfigurationSettings ConfigurationSettings { get; set; }

        public void Init(HttpApplication context)
        {
            context.BeginRequest +=
                (sender, args) =>
                {
                    HttpApplication app = (HttpApplication)sender;
                    if (app.Request.HttpMethod == "OPTIONS")
                    {
                        bool isDebug = ConfigurationSettings.IsDebug;
                        var origin = app.Request.Headers["Origin"];
                        if (isDebug)
                        {
                            app.Response.AddHeader("Access-Control-Allow-Origin", origin);
                        }
                        else
                        {
                            var corsOrigins = ConfigurationSettings.CorsOrigins;
                            var origins = corsOrigins.Split(',');
                            if (origins.Contains(origin))app.Response.AddHeader("Access-Control-Allow-Origin", origin);
                            else
                            {
                                // An unlisted origin still gets status 200 but no CORS headers, so
                                // the browser refuses to send the real request.
                                app.Response.StatusCode = 200;
                                app.Response.End();
                                return;
                            }
                        }

                        app.Response.StatusCode = 200;

                        // These lists tell the browser which request headers and methods the
                        // following real request may use.
                        app.Response.AddHeader("Access-Control-Allow-Headers", "content-type, cache-control, x-requested-with, x-edoc-api-meta, x-edoc-api-meta2, content-disposition, x-edoc-submittoken, authorization");
                        app.Response.AddHeader("Access-Control-Allow-Credentials", "true");
                        app.Response.AddHeader("Access-Control-Allow-Methods", "POST,PUT,GET,OPTIONS,DELETE");

                        app.Response.AddHeader("Content-Type", "application/json");
                        app.Response.End();
                    }
                };
        }

        public void Dispose() {}
    }
}
