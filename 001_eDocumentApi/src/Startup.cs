/*
 * Builds the OWIN pipeline for the API at host startup. Configuration builds the production
 * ApiState from the referenced assemblies and real dependencies and hands off to
 * ConfigurationInternal, which tests can call with their own state. ConfigurationInternal creates
 * the directories and builds the Web API configuration with CORS, attribute routes and formatters.
 * It branches /signalr to its own SignalR pipeline with CORS, gets the Autofac lifetime scope from
 * WebApiApplication.Application_Start, and then registers the Autofac and Web API middleware in
 * that order. Any startup failure is stored in StartupException, logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Compilation;
using System.Web.Cors;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.Dispatcher;
using System.Web.Routing;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Model;
using eDocument.Server.Common;
using Owin;
using Microsoft.Owin.Cors;
using System.IO.Abstractions;

namespace eDocument.Api
{
    public class Startup
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Startup).FullName);
        /// <summary>
        /// Set by ConfigurationInternal when startup fails, so the cause can still be read after
        /// the rethrow.
        /// </summary>
        public static Exception StartupException { get; set; }

        /// <summary>
        /// Called by the middleware by reading Startup (by convention)
        /// Or if you are testing then from the unittests
        /// </summary>
        /// <see cref="https://msdn.microsoft.com/en-us/library/dn305236.aspx"/>
        /// <param name="app"></param>
        public static void Configuration(IAppBuilder app)
        {
            var allAssemblies = BuildManager.GetReferencedAssemblies().Cast<System.Reflection.Assembly>().ToArray();
            ApiState apiState = new ApiState(
                new DefaultDbFactory(), 
                new ServerConfigurationSettings(),
                new FileSystem(),
                new DefaultClock(),
                allAssemblies,
                false
                );
        
           ConfigurationInternal(app, apiState, false, allAssemblies);
        }

        public static void ConfigurationInternal(IAppBuilder app, ApiState apiState, bool mocking, IEnumerable<System.Reflection.Assembly> assemblies)
        {
            if (apiState == null) throw new ArgumentNullException(nameof(apiState));

            try
            {
                apiState.CreateDirectories();

                HttpConfiguration httpConfiguration = new HttpConfiguration();

                var assemblyResolver = new AssemblyResolver(typeof(Startup).Assembly);
                // Swaps the service that Web API uses to find controller assemblies for one built
                // from this assembly.
                httpConfiguration.Services.Replace(typeof(IAssembliesResolver), assemblyResolver);

                var cors = ConfigureCors(httpConfiguration, apiState.ConfigurationSettings);

                // The /signalr branch is registered before the Autofac and Web API middleware, so
                // requests under that path are handled by the branch and never reach them.
                ConfigureSignalR(app, cors);

                ConfigureWebApiRoutes(httpConfiguration);
                
                var lifetimeScope = WebApiApplication.Application_Start(httpConfiguration, apiState, mocking, assemblies);
           
                // The Autofac middleware must come before UseWebApi so that the request lifetime
                // scope exists when controllers are resolved.
                app.UseAutofacMiddleware(lifetimeScope);

                app.UseAutofacWebApi(httpConfiguration);
                app.UseWebApi(httpConfiguration);          
            }
            catch (Exception e)
            {
                StartupException = e;
                Log.Fatal(e.Message, e);
                throw;
            }
        }

        private static void ConfigureWebApiRoutes(HttpConfiguration httpConfiguration)
        {
            // Logs API Exceptions and passed to consumer as a Api Exception
            httpConfiguration.Filters.Add(new ApiExceptionFilterAttribute());

            // Keeps classic ASP.NET routing away from .axd handlers and the listed .ashx
            // endpoints, so their own handlers serve them.
            RouteTable.Routes.Ignore("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.Ignore("minid/consumer.ashx");
            RouteTable.Routes.Ignore("minid/slo.ashx");

            // Sets the allowed TLS versions for the whole process, so it affects every outbound
            // connection that goes through ServicePointManager.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            httpConfiguration.MapHttpAttributeRoutes();
            // Appended after the default JSON formatter, so it mainly handles requests that accept
            // text/html.
            httpConfiguration.Formatters.Add(new BrowserJsonFormatter());
            // Only the default JSON formatter gets this setting: date-like strings stay strings
            // instead of becoming DateTime values.
            httpConfiguration.Formatters.JsonFormatter.SerializerSettings.DateParseHandling = Newtonsoft.Json.DateParseHandling.None;
        }

        private static EnableCorsAttribute ConfigureCors(HttpConfiguration httpConfig, IConfigurationSettings configurationSettings)
        {
            EnableCorsAttribute cors;

            // Passed as the exposed-headers argument, so browser scripts can read these custom
            // headers on cross-origin responses.
            var headers = "X-edoc-api-auth, X-edoc-api-auth-exp-min, X-edoc-requiredSecurityLevel, X-edoc-requiredIdentityProviders, X-edoc-gotoPrompt, X-edoc-userLoggedInWithSecurityLevel, X-edoc-ShortName, X-edoc-RefId, x-edoc-submittoken, content-disposition,x-edoc-auth,x-edoc-refresh,x-edoc-authexpired,authorization";
            if (configurationSettings.IsDebug)
            {
                cors = new EnableCorsAttribute("*", "*", "*", headers);
                cors.SupportsCredentials = true;
            }
            else
            {
                var origins = configurationSettings.CorsOrigins;
                // CorsOrigins is a comma-separated list of origins that EnableCorsAttribute
                // parses; both branches allow credentials.
                cors = new EnableCorsAttribute(origins, "*", "*", headers);
                cors.SupportsCredentials= true;
            }
            httpConfig.EnableCors(cors);
            return cors;
        }

        private static void ConfigureSignalR(IAppBuilder app, EnableCorsAttribute cors)
        {
            app.Map("/signalr", map =>
            {
                var corsPolicyProvider = new CorsPolicyProvider
                {
                    PolicyResolver = context =>
                    {
                        // The policy is rebuilt on each request from the origin list of the Web
                        // API CORS attribute, and it allows any header and method.
                        var policy = new CorsPolicy();
                        policy.AllowAnyHeader = true;
                        policy.AllowAnyMethod = true;
                        policy.SupportsCredentials = true;
                        cors.Origins.ToList().ForEach(o => policy.Origins.Add(o));
                        return Task.FromResult(policy);
                    }
                };

                var corsOptions = new CorsOptions
                {
                    PolicyProvider = corsPolicyProvider
                };

                map.UseCors(corsOptions);
                map.RunSignalR();
            });
        }
    }
}
