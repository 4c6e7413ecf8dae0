/*
 * Sets Cache-Control on responses after an action runs: non-public endpoints get no-cache, and
 * public ones get a public max-age.
 */
using System;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http.Filters;
using eDocument.Api.Common;
using eDocument.Core.Web.Filters;

namespace eDocument.Api.Filters
{
    internal sealed class CacheControlAttribute : ActionFilterAttribute
    {
        public static IConfigurationSettings ConfigurationSettings { get; set; }

        public int MaxAge { get; set; }

        private bool IsPublic { get; set; }

        public CacheControlAttribute(bool isPublic)
        {
            const int CACHING_MINS = 20;
            // 20 minutes × 60 gives 1200 seconds. A named MaxAge argument can override it, and a
            // value of 0 or less adds no header for public endpoints.
            this.MaxAge = CACHING_MINS * 60; //mins => seconds
            this.IsPublic = isPublic;
        }

        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            if (context.Response == null)
                return;

            // Under System.Web the no-cache setting goes through the response cache of
            // HttpContext.Current. Without that context, the header is set directly as private,
            // no-cache.
            if (!this.IsPublic)
            {
                //HACK: As long as OWIN is used for authentication & authorization.
                if (HttpContext.Current != null)
                    HttpContext.Current.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                else
                {
                    context.Response.Headers.CacheControl = new CacheControlHeaderValue
                    {
                        Private = true,
                        NoCache = true
                    };
                }
            }
            else if (this.MaxAge > 0)
            {
                context.Response.Headers.CacheControl = new CacheControlHeaderValue
                {
                    Public = true,
                    MaxAge = TimeSpan.FromSeconds(this.MaxAge)
                };
            }

            base.OnActionExecuted(context);
        }
    }
}
