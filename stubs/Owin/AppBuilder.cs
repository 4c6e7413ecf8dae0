// Stands in for the OWIN interface (Owin) and its Katana helpers (Microsoft.Owin Map, Microsoft.AspNet.WebApi.Owin
// UseWebApi, Microsoft.Owin.Cors UseCors), with the members the site calls. The site runs in System.Web: UseWebApi
// routes every request that no earlier route takes to Web API.
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Routing;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Host.SystemWeb;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        IAppBuilder Use(object middleware, params object[] args);

        /// <summary>A new builder for a branch of this application.</summary>
        IAppBuilder New();
    }

    public static class AppBuilderExtensions
    {
        public const string PathBaseKey = "host.PathBase";

        public static IAppBuilder Map(this IAppBuilder app, string pathMatch, Action<IAppBuilder> configuration)
        {
            if (pathMatch == null || !pathMatch.StartsWith("/")) throw new ArgumentException("Path must start with '/'.", nameof(pathMatch));
            IAppBuilder branch = app.New();
            branch.Properties[PathBaseKey] = PathBase(app) + pathMatch.TrimEnd('/');
            configuration(branch);
            return app.Use(branch);
        }

        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            string prefix = PathBase(app).TrimStart('/');
            RouteTable.Routes.Add(new Route((prefix.Length > 0 ? prefix + "/" : "") + "{*path}", new WebApiRouteHandler(configuration)));
            return app.Use(configuration);
        }

        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            return app.Use(options);
        }

        private static string PathBase(IAppBuilder app)
        {
            return app.Properties.TryGetValue(PathBaseKey, out object pathBase) ? (string)pathBase : "";
        }
    }
}
